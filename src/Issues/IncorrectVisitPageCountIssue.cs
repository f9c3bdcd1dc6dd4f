/*
 * Names and describes the visit page count issue for its platform subclasses, which add the
 * queries and batch steps.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
  abstract class IncorrectVisitPageCountIssue : Issue
  {
    protected override string OnGetName()
    {
      return IncorrectVisitPageCountResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return IncorrectVisitPageCountResources.ISSUE_DESCRIPTION;
    }
  }
}
