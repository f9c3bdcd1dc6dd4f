using System;
using System.IO;
using System.Linq;
using Analytics.StandIn;
using Npgsql;
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Optimization.Tests
{
  /// <summary>
  /// A database of its own on the stand-in server, made from the stubs' schema and dropped at the end.
  /// The server is the one that stubs/start-postgres.sh starts, or the one STANDIN_SERVER names.
  /// </summary>
  internal sealed class StandInDatabase : IDisposable
  {
    private static readonly string s_Server =
      Environment.GetEnvironmentVariable("STANDIN_SERVER") ?? "Host=localhost;Username=postgres;Password=postgres";

    private readonly string m_Name = "test_" + Guid.NewGuid().ToString("N");

    public StandInDatabase()
    {
      using (var connection = new NpgsqlConnection(s_Server + ";Database=postgres"))
      {
        connection.Open();
        using (var command = new NpgsqlCommand("CREATE DATABASE " + m_Name, connection))
          command.ExecuteNonQuery();
      }

      ConnectionString = s_Server + ";Database=" + m_Name;
      Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
      Context = new DataContext(StandInFactory.Instance, ConnectionString);
    }

    public string ConnectionString { get; private set; }

    public DataContext Context { get; private set; }

    /// <summary>
    /// The text of id number n, as a SQL literal.
    /// </summary>
    public static string Id(int n)
    {
      return string.Format("'00000000-0000-0000-0000-{0:D12}'", n);
    }

    /// <summary>
    /// The issue of type T in the factory's list for the platform.
    /// </summary>
    public static T Issue<T>(Platform platform) where T : IIssue
    {
      return IssueFactory.Create(platform).OfType<T>().Single();
    }

    public void Execute(string sql)
    {
      using (var connection = new NpgsqlConnection(ConnectionString))
      {
        connection.Open();
        using (var command = new NpgsqlCommand(sql, connection))
          command.ExecuteNonQuery();
      }
    }

    public object Scalar(string sql)
    {
      using (var connection = new NpgsqlConnection(ConnectionString))
      {
        connection.Open();
        using (var command = new NpgsqlCommand(sql, connection))
          return command.ExecuteScalar();
      }
    }

    public void Dispose()
    {
      using (var connection = new NpgsqlConnection(s_Server + ";Database=postgres"))
      {
        connection.Open();
        using (var command = new NpgsqlCommand("DROP DATABASE " + m_Name + " WITH (FORCE)", connection))
          command.ExecuteNonQuery();
      }
    }
  }
}
