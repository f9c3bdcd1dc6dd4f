// Stand-in for the SQL Server and Oracle providers: a DbProviderFactory over Npgsql, so that the
// library's scripts run against PostgreSQL. Its commands turn "CREATE TABLE #name" into
// "CREATE TEMP TABLE name" and drop the "#" of every other "#name"; nothing else is rewritten.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Npgsql;

namespace Analytics.StandIn
{
  /// <summary>
  /// Provider factory of the stand-in database, handed to DataContext in place of a real server's.
  /// </summary>
  public sealed class StandInFactory : DbProviderFactory
  {
    /// <summary>
    /// The one instance of the factory.
    /// </summary>
    public static readonly StandInFactory Instance = new StandInFactory();

    private StandInFactory()
    {
    }

    /// <summary>
    /// Creates a connection whose commands map SQL Server's temporary tables.
    /// </summary>
    public override DbConnection CreateConnection()
    {
      return new StandInConnection(new NpgsqlConnection());
    }
  }

  /// <summary>
  /// A PostgreSQL connection whose commands map SQL Server's temporary tables.
  /// </summary>
  internal sealed class StandInConnection : DbConnection
  {
    private readonly NpgsqlConnection m_Connection;

    public StandInConnection(NpgsqlConnection connection)
    {
      this.m_Connection = connection;
    }

    public override string ConnectionString
    {
      get { return this.m_Connection.ConnectionString; }
      set { this.m_Connection.ConnectionString = value; }
    }

    public override string Database
    {
      get { return this.m_Connection.Database; }
    }

    public override string DataSource
    {
      get { return this.m_Connection.DataSource; }
    }

    public override string ServerVersion
    {
      get { return this.m_Connection.ServerVersion; }
    }

    public override ConnectionState State
    {
      get { return this.m_Connection.State; }
    }

    public override void ChangeDatabase(string databaseName)
    {
      this.m_Connection.ChangeDatabase(databaseName);
    }

    public override void Open()
    {
      this.m_Connection.Open();
    }

    public override void Close()
    {
      this.m_Connection.Close();
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return this.m_Connection.BeginTransaction(isolationLevel);
    }

    protected override DbCommand CreateDbCommand()
    {
      return new StandInCommand(this, this.m_Connection.CreateCommand());
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        this.m_Connection.Dispose();
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// A PostgreSQL command that maps SQL Server's temporary tables in its text.
  /// </summary>
  internal sealed class StandInCommand : DbCommand
  {
    private static readonly Regex s_CreateTemporaryTable = new Regex(@"CREATE\s+TABLE\s+#", RegexOptions.IgnoreCase);
    private static readonly Regex s_TemporaryTable = new Regex(@"#(?=\w)");

    private readonly StandInConnection m_Connection;
    private readonly NpgsqlCommand m_Command;

    public StandInCommand(StandInConnection connection, NpgsqlCommand command)
    {
      this.m_Connection = connection;
      this.m_Command = command;
    }

    public override string CommandText
    {
      get
      {
        return this.m_Command.CommandText;
      }
      set
      {
        string sql = value == null ? null : s_CreateTemporaryTable.Replace(value, "CREATE TEMP TABLE ");
        this.m_Command.CommandText = sql == null ? null : s_TemporaryTable.Replace(sql, string.Empty);
      }
    }

    public override int CommandTimeout
    {
      get { return this.m_Command.CommandTimeout; }
      set { this.m_Command.CommandTimeout = value; }
    }

    public override CommandType CommandType
    {
      get { return this.m_Command.CommandType; }
      set { this.m_Command.CommandType = value; }
    }

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource
    {
      get { return this.m_Command.UpdatedRowSource; }
      set { this.m_Command.UpdatedRowSource = value; }
    }

    protected override DbConnection DbConnection
    {
      get { return this.m_Connection; }
      set { }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return this.m_Command.Parameters; }
    }

    protected override DbTransaction DbTransaction
    {
      get { return this.m_Command.Transaction; }
      set { this.m_Command.Transaction = (NpgsqlTransaction)value; }
    }

    public override void Cancel()
    {
      this.m_Command.Cancel();
    }

    public override int ExecuteNonQuery()
    {
      return this.m_Command.ExecuteNonQuery();
    }

    public override object ExecuteScalar()
    {
      return this.m_Command.ExecuteScalar();
    }

    public override void Prepare()
    {
      this.m_Command.Prepare();
    }

    protected override DbParameter CreateDbParameter()
    {
      return this.m_Command.CreateParameter();
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return this.m_Command.ExecuteReader(behavior);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        this.m_Command.Dispose();
      base.Dispose(disposing);
    }
  }
}
