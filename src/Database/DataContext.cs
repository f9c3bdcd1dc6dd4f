using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Microsoft.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;

namespace Sitecore.DMS.Tools.Optimization.Database
{
  /// <summary>
  /// Access to the analytics database: opens connections from a provider factory, builds commands
  /// and reads the findings of a data quality query.
  /// </summary>
  public class DataContext
  {
    /// <summary>
    /// SQL Server's error number for a transaction chosen as a deadlock victim.
    /// </summary>
    private const int SQL_DEADLOCK_VICTIM = 1205;

    /// <summary>
    /// SQL Server client's error number for a timeout.
    /// </summary>
    private const int SQL_TIMEOUT = -2;

    /// <summary>
    /// Oracle's error number for a deadlock detected while waiting for a resource (ORA-00060).
    /// </summary>
    private const int ORA_DEADLOCK = 60;

    private readonly DbProviderFactory m_Factory;
    private readonly string m_ConnectionString;

    /// <summary>
    /// Initializes a new instance of the <see cref="DataContext"/> class.
    /// </summary>
    /// <param name="factory">The provider factory of the database platform.</param>
    /// <param name="connectionString">The connection string of the analytics database.</param>
    public DataContext(DbProviderFactory factory, string connectionString)
    {
      this.m_Factory = factory;
      this.m_ConnectionString = connectionString;
    }

    /// <summary>
    /// Creates a new connection from the factory and opens it.
    /// </summary>
    public IDbConnection CreateConnection()
    {
      DbConnection connection = this.m_Factory.CreateConnection();
      connection.ConnectionString = this.m_ConnectionString;
      connection.Open();
      return connection;
    }

    /// <summary>
    /// Creates a command on the connection.
    /// </summary>
    public static IDbCommand CreateCommand(IDbConnection connection, string sql, CommandType commandType)
    {
      return CreateCommand(connection, null, sql, commandType);
    }

    /// <summary>
    /// Creates a command on the connection that runs in the transaction.
    /// </summary>
    public static IDbCommand CreateCommand(IDbConnection connection, IDbTransaction transaction, string sql, CommandType commandType)
    {
      IDbCommand command = connection.CreateCommand();
      command.Transaction = transaction;
      command.CommandText = sql;
      command.CommandType = commandType;
      return command;
    }

    /// <summary>
    /// Creates a text command with one parameter, of the given name, that holds the batch size.
    /// </summary>
    public static IDbCommand CreateBatchCommand(IDbConnection connection, IDbTransaction transaction, string sql, string parameterName, int batchSize)
    {
      IDbCommand command = CreateCommand(connection, transaction, sql, CommandType.Text);

      IDbDataParameter parameter = command.CreateParameter();
      parameter.ParameterName = parameterName;
      parameter.DbType = DbType.Int32;
      parameter.Value = batchSize;
      command.Parameters.Add(parameter);

      return command;
    }

    /// <summary>
    /// Runs a data quality query and reads its one row (Entries, Affected, Fixable) into findings.
    /// </summary>
    /// <param name="name">The issue name.</param>
    /// <param name="command">The query.</param>
    public Findings ExecuteDataQualityQuery(string name, IDbCommand command)
    {
      using (IDataReader reader = command.ExecuteReader())
      {
        if (!reader.Read())
          return new Findings(name, null, null, null);

        return new Findings(
          name,
          ReadCount(reader, "Entries"),
          ReadCount(reader, "Affected"),
          ReadCount(reader, "Fixable"));
      }
    }

    /// <summary>
    /// Tells whether an error is temporary, a deadlock or a timeout, so that the work may be retried.
    /// </summary>
    public bool IsTemporaryErrorCondition(Exception exception)
    {
      SqlException sqlException = exception as SqlException;
      if (sqlException != null)
        return sqlException.Number == SQL_DEADLOCK_VICTIM || sqlException.Number == SQL_TIMEOUT;

      OracleException oracleException = exception as OracleException;
      if (oracleException != null)
        return oracleException.Number == ORA_DEADLOCK;

      DbException dbException = exception as DbException;
      return dbException != null && dbException.IsTransient;
    }

    /// <summary>
    /// Reads a count column; a database null is read as null.
    /// </summary>
    private static long? ReadCount(IDataRecord record, string column)
    {
      object value = record[column];
      if (value == null || value == DBNull.Value)
        return null;

      return Convert.ToInt64(value, CultureInfo.InvariantCulture);
    }
  }
}
