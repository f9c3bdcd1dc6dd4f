/*
 * Checks the issues that fill a missing item URL or visit language from related pages, and the
 * issue that maps custom visit languages. Each test builds its own database and inserts rows in
 * which #n is the id with number n. It then takes the single issue of the wanted type from
 * IssueFactory for a platform and checks the Analyse summary, the row count Fix returns and the
 * rows left. The second Analyse runs on the same DataContext that Fix changed, so its summary
 * counts the fixed rows.
 */
using System;
using Sitecore.DMS.Tools.Optimization;
using Sitecore.DMS.Tools.Optimization.Issues;
using Xunit;
using static Optimization.Tests.StandInDatabase;

namespace Optimization.Tests
{
  /// <summary>
  /// The item URL and visit language issues.
  /// </summary>
  public class LanguageIssueTests
  {
    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void ItemsTakeTheUrlOfTheirPages(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Item 1 already has a URL. Item 2 is NULL and its pages offer NULL and 'x'. Item 3 is
        // empty, so it counts as missing, and its page offers 'y'. Item 4's only page has an empty
        // URL. That gives 3 errors of 4, 2 of them fixable, and item 4 stays as the one error
        // left.
        db.Execute("INSERT INTO Items (ItemId, Url) VALUES (#1, 'a'), (#2, NULL), (#3, ''), (#4, NULL);"
          + "INSERT INTO Pages (PageId, ItemId, Url) VALUES (#11, #1, 'b'), (#21, #2, NULL), (#22, #2, 'x'), (#31, #3, 'y'), (#41, #4, '')");
        var issue = Issue<MissingItemUrlIssue>(platform);

        db.AnalyseFixAnalyse(issue,
          "4 entries inspected, 3 errors found (75.00%), 2 entries can be fixed.", 2, "4 entries inspected, 1 errors found (25.00%), 0 entries can be fixed.");
        // Item 1 keeps 'a' rather than its page's 'b', and item 4 stays NULL.
        Assert.Equal("1,a;2,x;3,y;4,null", db.Rows("SELECT ItemId, Url FROM Items ORDER BY ItemId"));
        // A pass that changes nothing ends the fix.
        Assert.Equal(0L, issue.Fix(db.Context));
      }
    }

    [Theory]
    [InlineData(Platform.MicrosftSqlServer)]
    [InlineData(Platform.OracleDatabaseServer)]
    public void VisitsTakeTheLanguageOfTheirFirstPageThatHasOne(Platform platform)
    {
      using (var db = new StandInDatabase())
      {
        // Visit 2's pages by PageIndex are 0 with '', 1 with 'fr' and 2 with 'de', so the lowest
        // index with a non-empty language gives 'fr'. Visit 3's empty language counts as missing,
        // and visit 4's page has no language to give.
        db.Execute("INSERT INTO Visits (VisitId, Language) VALUES (#1, 'en'), (#2, NULL), (#3, ''), (#4, NULL);"
          + "INSERT INTO Pages (PageId, VisitId, PageIndex, Language) VALUES (#11, #1, 1, 'de'),"
          + " (#21, #2, 2, 'de'), (#22, #2, 1, 'fr'), (#23, #2, 0, ''), (#31, #3, 1, 'nl'), (#41, #4, 1, NULL)");

        db.AnalyseFixAnalyse(Issue<MissingVisitLanguageIssue>(platform),
          "4 entries inspected, 3 errors found (75.00%), 2 entries can be fixed.", 2, "4 entries inspected, 1 errors found (25.00%), 0 entries can be fixed.");
        Assert.Equal("1,en;2,fr;3,nl;4,null", db.Rows("SELECT VisitId, Language FROM Visits ORDER BY VisitId"));
      }
    }

    /// <summary>
    /// The test run's App.config maps "custom" to "en"; "klingon" has no mapping.
    /// </summary>
    [Fact]
    public void CustomLanguagesAreMappedOrNamed()
    {
      using (var db = new StandInDatabase())
      {
        // Visits 5 and 6, with NULL and empty language, are left out of the 4 inspected. The two
        // 'custom' rows are the fixable errors, and 'klingon' is an error that is only named.
        db.Execute("INSERT INTO Visits (VisitId, Language) VALUES (#1, 'en-US'), (#2, 'custom'), (#3, 'custom'), (#4, 'klingon'), (#5, NULL), (#6, '')");
        var issue = Issue<NotifyAboutCustomVisitLanguagesIssue>(Platform.MicrosftSqlServer);

        var findings = issue.Analyse(db.Context);
        Assert.Equal("4 entries inspected, 3 errors found (75.00%), 2 entries can be fixed.", findings.ToString());
        Assert.Contains("('klingon')", findings.Message);
        Assert.DoesNotContain("custom", findings.Message);

        Assert.Equal(2L, issue.Fix(db.Context));
        Assert.Equal("1,en-US;2,en;3,en;4,klingon;5,null;6,", db.Rows("SELECT VisitId, Language FROM Visits ORDER BY VisitId"));
        Assert.Equal("4 entries inspected, 1 errors found (25.00%), 0 entries can be fixed.", issue.Analyse(db.Context).ToString());
      }
    }

    [Fact]
    public void CustomLanguagesNeedTheLanguageIndex()
    {
      using (var db = new StandInDatabase())
      {
        // Without IDX_Language, Analyse fails with a plain Exception whose message names that
        // index.
        db.Execute("DROP INDEX IDX_Language");

        var exception = Assert.Throws<Exception>(() => Issue<NotifyAboutCustomVisitLanguagesIssue>(Platform.MicrosftSqlServer).Analyse(db.Context));
        Assert.Contains("IDX_Language", exception.Message);
      }
    }
  }
}
