using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Issues;
using Xunit;
using static Optimization.Tests.StandInDatabase;

namespace Optimization.Tests
{
  /// <summary>
  /// The factory's lists, and the analysis and fix that every issue runs through.
  /// </summary>
  public class IssueTests
  {
    [Fact]
    public void FactoryListsEachPlatformsIssuesAndRefusesAnotherPlatform()
    {
      // Distinct types are counted, so 15 and 8 are the numbers of issue classes per platform; the
      // cast value 2 is expected to be refused.
      Assert.Equal(15, IssueFactory.Create(Platform.MicrosftSqlServer).Select(issue => issue.GetType()).Distinct().Count());
      Assert.Equal(8, IssueFactory.Create(Platform.OracleDatabaseServer).Select(issue => issue.GetType()).Distinct().Count());
      Assert.Throws<NotSupportedException>(() => IssueFactory.Create((Platform)2));
    }

    [Fact]
    public void FixReportsProgressBatchByBatch()
    {
      using (var db = new StandInDatabase())
      {
        // Seventy visits of visitor 1000, with no Visitors rows inserted, so every one is a
        // phantom to delete.
        db.Execute(string.Join(";", Enumerable.Range(1, 70).Select(n => "INSERT INTO Visits (VisitId, VisitorId) VALUES (#" + n + ", #1000)")));
        var issue = Issue<PhantomVisitsIssue>(Platform.MicrosftSqlServer);
        var events = new List<string>();
        issue.Progress += (sender, e) => events.Add(e.Status + " " + e.Completed + "/" + e.Maximum);

        // Fix returns the total of work rows completed, here all 70.
        Assert.Equal(70L, issue.Fix(db.Context));

        // Progress reads 0/0 before the work table is filled, then shows the total of 70 after
        // preparing. It then gives the running count after each batch, 64 and then the last 6,
        // before finishing at 70.
        Assert.Equal(new[] { "Initializing... 0/0", "Processing... 0/70", "Processing... 64/70", "Processing... 70/70", "Finishing... 70/70" }, events);
      }
    }

    /// <summary>
    /// A trigger fails the first deletes of visits, after they are done, with the given error; a
    /// sequence, which no rollback resets, counts the attempts.
    /// </summary>
    [Theory]
    [InlineData("40P01", 2, false)] // a deadlock: rolled back and retried
    [InlineData("P0001", 1, true)] // any other error: rolled back and thrown, never retried
    public void FixRetriesTemporaryErrorsOnly(string sqlState, long attempts, bool thrown)
    {
      using (var db = new StandInDatabase())
      {
        db.Execute("INSERT INTO Visits (VisitId, VisitorId) VALUES (#1, #1000)");
        db.Execute("CREATE SEQUENCE Attempts; CREATE FUNCTION Fail() RETURNS trigger AS $$ BEGIN"
          + " IF nextval('Attempts') = 1 THEN RAISE EXCEPTION 'failed' USING ERRCODE = '" + sqlState + "'; END IF;"
          + " RETURN NULL; END $$ LANGUAGE plpgsql;"
          + " CREATE TRIGGER Fail AFTER DELETE ON Visits FOR EACH STATEMENT EXECUTE FUNCTION Fail()");
        var issue = Issue<PhantomVisitsIssue>(Platform.MicrosftSqlServer);

        if (thrown)
          Assert.Throws<PostgresException>(() => issue.Fix(db.Context));
        else
          Assert.Equal(1L, issue.Fix(db.Context));

        // last_value gives the attempts made: 2 when the retry ran, 1 when the error was thrown.
        // The visit count, 0 or 1, shows whether the delete stuck.
        Assert.Equal(attempts, db.Scalar("SELECT last_value FROM Attempts"));
        Assert.Equal(thrown ? 1L : 0L, db.Scalar("SELECT COUNT(*) FROM Visits"));
      }
    }

    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void PhantomVisitsAreFoundAndDeleted(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        db.Execute("INSERT INTO Visitors (VisitorId) VALUES (#1);"
          + "INSERT INTO Visits (VisitId, VisitorId) VALUES (#11, #1), (#12, #2), (#13, NULL)");

        // Visit 12 points at a missing visitor and visit 13 at none, so 2 of 3 (66.67%) are
        // phantoms. After they are deleted, 1 visit is left to inspect.
        db.AnalyseFixAnalyse(Issue<PhantomVisitsIssue>(platform),
          "3 entries inspected, 2 errors found (66.67%), 2 entries can be fixed.", 2, "1 entries inspected, no errors found.");
        Assert.Equal("11", db.Rows("SELECT VisitId FROM Visits"));
      }
    }
  }
}
