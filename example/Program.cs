using System;
using Analytics.StandIn;
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Database;

namespace Example
{
  /// <summary>
  /// Does the host's part: analyses every issue of a platform, fixes what is fixable and analyses
  /// again. Usage: Example MicrosftSqlServer|OracleDatabaseServer "connection string"
  /// </summary>
  internal static class Program
  {
    private static int Main(string[] args)
    {
      if (args.Length != 2)
      {
        Console.Error.WriteLine("usage: Example MicrosftSqlServer|OracleDatabaseServer \"connection string\"");
        return 2;
      }

      Platform platform = (Platform)Enum.Parse(typeof(Platform), args[0]);

      // The stand-in's factory runs the scripts on PostgreSQL. A real SQL Server takes
      // Microsoft.Data.SqlClient.SqlClientFactory.Instance, a real Oracle server
      // Oracle.ManagedDataAccess.Client.OracleClientFactory.Instance.
      DataContext context = new DataContext(StandInFactory.Instance, args[1]);

      foreach (IIssue issue in IssueFactory.Create(platform))
      {
        Console.WriteLine(issue.Name);
        Findings findings = issue.Analyse(context);
        Print(findings);

        if (findings.IsFixable)
        {
          issue.Progress += (sender, e) => Console.WriteLine("  {0} {1} of {2}", e.Status, e.Completed, e.Maximum);
          issue.Fix(context);
          Print(issue.Analyse(context));
        }
      }

      return 0;
    }

    private static void Print(Findings findings)
    {
      Console.WriteLine("  " + findings);
      if (findings.Message != null)
        Console.WriteLine("  " + findings.Message);
    }
  }
}
