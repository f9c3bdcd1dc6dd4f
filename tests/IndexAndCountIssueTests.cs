using System.Linq;
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Issues;
using Xunit;
using static Optimization.Tests.StandInDatabase;

namespace Optimization.Tests
{
  /// <summary>
  /// The issues of wrong indexes, counts and durations.
  /// </summary>
  public class IndexAndCountIssueTests
  {
    /// <summary>
    /// The id number g of generate_series, as SQL.
    /// </summary>
    private const string GeneratedId = "('00000000-0000-0000-0000-' || lpad(g::text, 12, '0'))::uuid";

    /// <summary>
    /// The expected Rows output for 1 through 70 in order, joined by ";" like the other expected
    /// row strings.
    /// </summary>
    private static readonly string s_OneToSeventy = string.Join(";", Enumerable.Range(1, 70));

    [Fact]
    public void VisitsTakeTheirPlaceAmongTheirVisitorsVisits()
    {
      using (var db = new StandInDatabase())
      {
        // 70 visits indexed backwards, more than a batch; two right ones that start together.
        db.Execute("INSERT INTO Visits (VisitId, VisitorId, VisitIndex, StartDateTime) SELECT " + GeneratedId
          + ", #1, 71 - g, TIMESTAMP '2020-01-01' + g * INTERVAL '1 minute' FROM generate_series(1, 70) g;"
          + "INSERT INTO Visits (VisitId, VisitorId, VisitIndex, StartDateTime) VALUES (#201, #2, 1, '2020-01-01'), (#202, #2, 2, '2020-01-01')");

        // Only visitor 1's 70 visits are wrong, and 70 of 72 is 97.22%. Visitor 2's two visits
        // share a start time but already hold 1 and 2, so they are not counted as errors.
        db.AnalyseFixAnalyse(Issue<IncorrectVisitIndexIssue>(Platform.MicrosftSqlServer),
          "72 entries inspected, 70 errors found (97.22%), 70 entries can be fixed.", 70, "72 entries inspected, no errors found.");
        // Ordered by start time, visitor 1's visits were indexed 70 down to 1; after the fix they
        // must read 1 to 70.
        Assert.Equal(s_OneToSeventy, db.Rows("SELECT VisitIndex FROM Visits WHERE VisitorId = '00000000-0000-0000-0000-000000000001' ORDER BY StartDateTime"));
      }
    }

    [Fact]
    public void PagesTakeTheirPlaceAmongTheirVisitsPages()
    {
      using (var db = new StandInDatabase())
      {
        // 70 pages indexed backwards, more than a batch of 16; two right ones at the same time.
        db.Execute("INSERT INTO Pages (PageId, VisitId, PageIndex, DateTime) SELECT " + GeneratedId
          + ", #1, 71 - g, TIMESTAMP '2020-01-01' + g * INTERVAL '1 second' FROM generate_series(1, 70) g;"
          + "INSERT INTO Pages (PageId, VisitId, PageIndex, DateTime) VALUES (#201, #2, 1, '2020-01-01'), (#202, #2, 2, '2020-01-01')");

        // Only visit 1's 70 pages are wrong, 70 of 72 or 97.22%. Visit 2's two pages at the same
        // moment already hold 1 and 2, so they count as right.
        db.AnalyseFixAnalyse(Issue<IncorrectPageIndexIssue>(Platform.MicrosftSqlServer),
          "72 entries inspected, 70 errors found (97.22%), 70 entries can be fixed.", 70, "72 entries inspected, no errors found.");
        // Page g was seeded at g seconds with index 71 - g, so ordering by time must now give 1 to
        // 70.
        Assert.Equal(s_OneToSeventy, db.Rows("SELECT PageIndex FROM Pages WHERE VisitId = '00000000-0000-0000-0000-000000000001' ORDER BY DateTime"));
      }
    }

    [Fact]
    public void VisitorsTakeTheirNumberOfVisits()
    {
      using (var db = new StandInDatabase())
      {
        // Visitor 1 has its 2 visits and visitor 4 its 0. Visitor 2 claims 5 but has 1, and
        // visitor 3 holds NULL with none, which gives 2 errors of 4.
        db.Execute("INSERT INTO Visitors (VisitorId, VisitCount) VALUES (#1, 2), (#2, 5), (#3, NULL), (#4, 0);"
          + "INSERT INTO Visits (VisitId, VisitorId) VALUES (#11, #1), (#12, #1), (#13, #2)");

        db.AnalyseFixAnalyse(Issue<IncorrectVisitorVisitCountIssue>(Platform.MicrosftSqlServer),
          "4 entries inspected, 2 errors found (50.00%), 2 entries can be fixed.", 2, "4 entries inspected, no errors found.");
        // The fix writes the real counts, so the NULL becomes 0 rather than staying null.
        Assert.Equal("1,2;2,1;3,0;4,0", db.Rows("SELECT VisitorId, VisitCount FROM Visitors ORDER BY VisitorId"));
      }
    }

    [Fact]
    public void VisitsTakeTheirNumberOfPages()
    {
      using (var db = new StandInDatabase())
      {
        // Visit 1 has its 2 pages and visit 4 its 0. Visit 2 claims 5 but has 1, and visit 3 holds
        // NULL with none: 2 errors of 4.
        db.Execute("INSERT INTO Visits (VisitId, PageCount) VALUES (#1, 2), (#2, 5), (#3, NULL), (#4, 0);"
          + "INSERT INTO Pages (PageId, VisitId) VALUES (#11, #1), (#12, #1), (#13, #2)");

        db.AnalyseFixAnalyse(Issue<IncorrectVisitPageCountIssue>(Platform.MicrosftSqlServer),
          "4 entries inspected, 2 errors found (50.00%), 2 entries can be fixed.", 2, "4 entries inspected, no errors found.");
        // The real page counts are written, so the NULL turns into 0.
        Assert.Equal("1,2;2,1;3,0;4,0", db.Rows("SELECT VisitId, PageCount FROM Visits ORDER BY VisitId"));
      }
    }

    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void NegativePageDurationsBecomeZero(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Only negative durations are errors: -3 and -1 must become 0, while 5 stays and the NULL
        // is neither counted nor changed.
        db.Execute("INSERT INTO Pages (PageId, Duration) VALUES (#11, 5), (#12, -3), (#13, NULL), (#14, -1)");

        db.AnalyseFixAnalyse(Issue<NegativePageDurationIssue>(platform),
          "4 entries inspected, 2 errors found (50.00%), 2 entries can be fixed.", 2, "4 entries inspected, no errors found.");
        Assert.Equal("11,5;12,0;13,null;14,0", db.Rows("SELECT PageId, Duration FROM Pages ORDER BY PageId"));
      }
    }
  }
}
