namespace Sitecore.DMS.Tools.Optimization
{
  /// <summary>
  /// Supported database platforms.
  /// </summary>
  public enum Platform
  {
    /// <summary>
    /// Indicates Microsoft SQL Server.
    /// </summary>
    MicrosftSqlServer,

    /// <summary>
    /// Indicates Oracle Database Server.
    /// </summary>
    OracleDatabaseServer
  }
}
