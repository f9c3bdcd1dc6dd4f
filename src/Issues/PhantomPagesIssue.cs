/*
 * Names and describes the phantom pages issue for its platform subclasses, which add queries and
 * batch steps.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
  abstract class PhantomPagesIssue : Issue
  {
    protected override string OnGetName()
    {
      return PhantomPagesResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return PhantomPagesResources.ISSUE_DESCRIPTION;
    }
  }
}
