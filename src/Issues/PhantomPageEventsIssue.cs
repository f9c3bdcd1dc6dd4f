/*
 * Supplies the resource name and description shared by the phantom page events issue variants.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
  abstract class PhantomPageEventsIssue : Issue
  {
    protected override string OnGetName()
    {
      return PhantomPageEventsResources.ISSUE_NAME;
    }

    protected override string OnGetDescription()
    {
      return PhantomPageEventsResources.ISSUE_DESCRIPTION;
    }
  }
}
