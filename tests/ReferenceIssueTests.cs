/*
 * Checks the issues that copy a visitor or visit id from the parent row into pages and page
 * events. It also checks the issues that delete pages and page events with no parent and visitors
 * with no visits. Each test fills its own database using #n ids and runs Analyse, Fix and Analyse
 * on the issue for a platform. It then compares the ids left in the table, written as their
 * numbers.
 */
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Issues;
using Xunit;
using static Optimization.Tests.StandInDatabase;

namespace Optimization.Tests
{
  /// <summary>
  /// The issues of wrong references and of rows whose parent does not exist.
  /// </summary>
  public class ReferenceIssueTests
  {
    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void PagesTakeTheVisitorOfTheirVisit(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Page 12 names visitor 200 while visit 1 has 100, and page 13 has no visitor, so both
        // take their visit's visitor. Page 14 points to visit 9, which does not exist, so it is
        // neither counted nor changed and keeps 300.
        db.Execute("INSERT INTO Visits (VisitId, VisitorId) VALUES (#1, #100), (#2, #200);"
          + "INSERT INTO Pages (PageId, VisitId, VisitorId) VALUES (#11, #1, #100), (#12, #1, #200), (#13, #2, NULL), (#14, #9, #300)");

        db.AnalyseFixAnalyse(Issue<IncorrectVisitorReferenceInPagesIssue>(platform),
          "4 entries inspected, 2 errors found (50.00%), 2 entries can be fixed.", 2, "4 entries inspected, no errors found.");
        Assert.Equal("11,100;12,100;13,200;14,300", db.Rows("SELECT PageId, VisitorId FROM Pages ORDER BY PageId"));
      }
    }

    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void PageEventsTakeTheVisitorOfTheirVisit(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Same layout as the page test: event 22 has the wrong visitor, event 23 has NULL, and
        // event 24's visit 9 does not exist, so 2 of 4 are errors.
        db.Execute("INSERT INTO Visits (VisitId, VisitorId) VALUES (#1, #100), (#2, #200);"
          + "INSERT INTO PageEvents (PageEventId, VisitId, VisitorId) VALUES (#21, #1, #100), (#22, #1, #200), (#23, #2, NULL), (#24, #9, #300)");

        db.AnalyseFixAnalyse(Issue<IncorrectVisitorReferenceInPageEventsIssue>(platform),
          "4 entries inspected, 2 errors found (50.00%), 2 entries can be fixed.", 2, "4 entries inspected, no errors found.");
        Assert.Equal("21,100;22,100;23,200;24,300", db.Rows("SELECT PageEventId, VisitorId FROM PageEvents ORDER BY PageEventId"));
      }
    }

    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void PageEventsTakeTheVisitOfTheirPage(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Events take the visit of their page. Event 22 goes from 2 to 1 and event 23 from NULL to
        // 2. Event 24, whose page 19 does not exist, keeps visit 5.
        db.Execute("INSERT INTO Pages (PageId, VisitId) VALUES (#11, #1), (#12, #2);"
          + "INSERT INTO PageEvents (PageEventId, PageId, VisitId) VALUES (#21, #11, #1), (#22, #11, #2), (#23, #12, NULL), (#24, #19, #5)");

        db.AnalyseFixAnalyse(Issue<IncorrectVisitReferenceInPageEventsIssue>(platform),
          "4 entries inspected, 2 errors found (50.00%), 2 entries can be fixed.", 2, "4 entries inspected, no errors found.");
        Assert.Equal("21,1;22,1;23,2;24,5", db.Rows("SELECT PageEventId, VisitId FROM PageEvents ORDER BY PageEventId"));
      }
    }

    [Fact]
    public void PagesOfNoVisitAreDeleted()
    {
      using (var db = new StandInDatabase())
      {
        // Page 12's visit 2 does not exist and page 13 has no visit, so both count as errors: 2 of
        // 3 gives 66.67%. The second Analyse inspects only the 1 row left.
        db.Execute("INSERT INTO Visits (VisitId) VALUES (#1);"
          + "INSERT INTO Pages (PageId, VisitId) VALUES (#11, #1), (#12, #2), (#13, NULL)");

        db.AnalyseFixAnalyse(Issue<PhantomPagesIssue>(Platform.MicrosftSqlServer),
          "3 entries inspected, 2 errors found (66.67%), 2 entries can be fixed.", 2, "1 entries inspected, no errors found.");
        Assert.Equal("11", db.Rows("SELECT PageId FROM Pages"));
      }
    }

    [Fact]
    public void PageEventsOfNoPageAreDeleted()
    {
      using (var db = new StandInDatabase())
      {
        // Event 22 points to page 12, which does not exist, so 1 of 2 events is deleted and 1
        // remains to inspect.
        db.Execute("INSERT INTO Pages (PageId) VALUES (#11);"
          + "INSERT INTO PageEvents (PageEventId, PageId) VALUES (#21, #11), (#22, #12)");

        db.AnalyseFixAnalyse(Issue<PhantomPageEventsIssue>(Platform.MicrosftSqlServer),
          "2 entries inspected, 1 errors found (50.00%), 1 entries can be fixed.", 1, "1 entries inspected, no errors found.");
        Assert.Equal("21", db.Rows("SELECT PageEventId FROM PageEvents"));
      }
    }

    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void VisitorsWithNoVisitsAreDeleted(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Only visitor 1 has a visit, so visitors 2 and 3 are deleted and 1 row remains to
        // inspect.
        db.Execute("INSERT INTO Visitors (VisitorId) VALUES (#1), (#2), (#3);"
          + "INSERT INTO Visits (VisitId, VisitorId) VALUES (#11, #1)");

        db.AnalyseFixAnalyse(Issue<VisitorsWithNoVisitsIssue>(platform),
          "3 entries inspected, 2 errors found (66.67%), 2 entries can be fixed.", 2, "1 entries inspected, no errors found.");
        Assert.Equal("1", db.Rows("SELECT VisitorId FROM Visitors"));
      }
    }
  }
}
