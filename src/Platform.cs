namespace Sitecore.DMS.Tools.Optimization
{
  /// <summary>
  /// Supported database platforms.
  /// </summary>
  public enum Platform
  {
    /// <summary>
    /// Indicates Microst Sql Server.
    /// </summary>
    MicrosftSqlServer,

    /// <summary>
    /// Indicates Oracle Database Server.
    /// </summary>
    OracleDatabaseServer
  }
}
