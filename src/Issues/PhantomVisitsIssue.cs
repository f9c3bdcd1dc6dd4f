/*
 * Supplies the resource name and description shared by the phantom visits issue variants.
 */
using Sitecore.DMS.Tools.Optimization.Database;

namespace Sitecore.DMS.Tools.Optimization.Issues
{
  abstract class PhantomVisitsIssue : Issue
  {
    protected override string OnGetName()
    {
      return PhantomVisitsResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return PhantomVisitsResources.ISSUE_DESCRIPTION;
    }
  }
}
