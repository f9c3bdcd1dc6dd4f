/*
 * Supplies the resource name and description shared by the visitor visit count issue variants.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
  abstract class IncorrectVisitorVisitCountIssue : Issue
  {
    protected override string OnGetName()
    {
      return IncorrectVisitorVisitCountResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return IncorrectVisitorVisitCountResources.ISSUE_DESCRIPTION;
    }
  }
}
