/*
 * Names and describes the visit index issue for its platform subclasses, which add the queries and
 * batch steps.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
  abstract class IncorrectVisitIndexIssue : Issue
  {
    protected override string OnGetName()
    {
      return IncorrectVisitIndexResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return IncorrectVisitIndexResources.ISSUE_DESCRIPTION;
    }
  }
}
