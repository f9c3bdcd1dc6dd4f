/*
 * Checks the four forms of the Findings text: no counts at all, null counts, counts with no
 * errors, and errors with a percentage.
 */
using Sitecore.DMS.Tools.Optimization;
using Xunit;

namespace Optimization.Tests
{
  /// <summary>
  /// The report that Findings gives of an analysis.
  /// </summary>
  public class FindingsTests
  {
    [Fact]
    public void ReportTellsEachKindOfFindings()
    {
      Assert.Equal("Not applicable.", new Findings("issue").ToString());
      Assert.Equal("Not initialized.", new Findings("issue", null, null, null).ToString());
      Assert.Equal("10 entries inspected, no errors found.", new Findings("issue", 10, 0, 0).ToString());
      // 50 errors of 2000 entries is 2.5%, shown with two decimals as 2.50%.
      Assert.Equal("2000 entries inspected, 50 errors found (2.50%), 40 entries can be fixed.", new Findings("issue", 2000, 50, 40).ToString());
    }
  }
}
