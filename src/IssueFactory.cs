using System.Collections.Generic;
using Sitecore.DMS.Tools.Optimization.Issues;

namespace Sitecore.DMS.Tools.Optimization
{
  #region IssueFactory

  /// <summary>
  /// A factory to create a strategy for analysing and optimizing data for the DMS database. 
  /// </summary>
  public static class IssueFactory
  {
    /// <summary>
    /// Creates a strategy for analysing and optimizing data for the DMS database for a given platform. 
    /// </summary>
    /// <param name="platform">Platform.</param>
    public static IList<IIssue> Create(Platform platform)
    {
      IIssue[] issues = null;
      switch (platform)
      {
        // SQL Server gets more checks than Oracle; the phantom pages, phantom page events, index
        // and count issues exist only for this platform.
        case Platform.MicrosftSqlServer:
          issues = new IIssue[]
          {
            // SQL contained.
            new SqlIncorrectVisitorReferenceInPagesIssue(),
            new SqlIncorrectVisitorReferenceInPageEventsIssue(),
            new SqlIncorrectVisitReferenceInPageEventsIssue(),
            new SqlPhantomVisitsIssue(),
            new SqlPhantomPagesIssue(),
            new SqlPhantomPageEventsIssue(),
            new SqlVisitorsWithNoVisitsIssue(),
            new SqlMissingItemUrlIssue(),
            new SqlMissingVisitLanguageIssue(),
            new SqlNotifyAboutCustomVisitLanguagesIssue(),
            new SqlIncorrectVisitIndexIssue(),
            new SqlIncorrectPageIndexIssue(),
            new SqlIncorrectVisitorVisitCountIssue(),
            new SqlIncorrectVisitPageCountIssue(),
            new SqlNegativePageDurationIssue()
          };
          break;
        // Oracle runs only eight checks, so callers must not assume both platforms return the same
        // list or the same count.
        case Platform.OracleDatabaseServer:
          issues = new IIssue[]
          {
            // Oracle contained.
            new OraIncorrectVisitorReferenceInPagesIssue(),
            new OraIncorrectVisitorReferenceInPageEventsIssue(),
            new OraIncorrectVisitReferenceInPageEventsIssue(),
            new OraPhantomVisitsIssue(),
            new OraVisitorsWithNoVisitsIssue(),
            new OraMissingItemUrlIssue(),
            new OraMissingVisitLanguageIssue(),
            new OraNegativePageDurationIssue()
          };
          break;
        // Any other platform value throws instead of returning an empty list, so callers never
        // receive null from this method.
        default:
          throw new System.NotSupportedException("The specified database platform is not supported.");
      }
      return issues;
    }
  }

  #endregion
}
