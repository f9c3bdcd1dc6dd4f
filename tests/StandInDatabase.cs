using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Analytics.StandIn;
using Npgsql;
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Database;
using Xunit;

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
    /// The issue of type T in the factory's list for the platform.
    /// </summary>
    public static T Issue<T>(Platform platform) where T : IIssue
    {
      return IssueFactory.Create(platform).OfType<T>().Single();
    }

    /// <summary>
    /// Runs SQL in which #n stands for the id number n.
    /// </summary>
    public void Execute(string sql)
    {
      sql = Regex.Replace(sql, @"#(\d+)", match => string.Format("'00000000-0000-0000-0000-{0:D12}'", long.Parse(match.Groups[1].Value)));
      using (var connection = new NpgsqlConnection(ConnectionString))
      {
        connection.Open();
        using (var command = new NpgsqlCommand(sql, connection))
          command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// The rows of a query as text: rows apart by ";", columns by ",", ids by their number.
    /// </summary>
    public string Rows(string sql)
    {
      var rows = new List<string>();
      using (var connection = new NpgsqlConnection(ConnectionString))
      {
        connection.Open();
        using (var command = new NpgsqlCommand(sql, connection))
        using (var reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            rows.Add(string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(i =>
              reader.IsDBNull(i) ? "null" : reader.GetValue(i) is Guid id ? long.Parse(id.ToString().Substring(24)).ToString() : reader.GetValue(i).ToString())));
          }
        }
      }
      return string.Join(";", rows);
    }

    /// <summary>
    /// Analyses the issue, fixes it and analyses it again, checking each result.
    /// </summary>
    public void AnalyseFixAnalyse(IIssue issue, string before, long rows, string after)
    {
      Assert.Equal(before, issue.Analyse(Context).ToString());
      Assert.Equal(rows, issue.Fix(Context));
      Assert.Equal(after, issue.Analyse(Context).ToString());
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
