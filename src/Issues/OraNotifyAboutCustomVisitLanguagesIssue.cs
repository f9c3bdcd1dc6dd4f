/*
 * Oracle form of the issue. It returns a null search query and reports zero rows from both prepare
 * and batch processing. It keeps only the shared language map, name and description from the base.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
    using System.Data;

    internal class OraNotifyAboutCustomVisitLanguagesIssue : NotifyAboutCustomVisitLanguagesIssue
    {
        public OraNotifyAboutCustomVisitLanguagesIssue()
        {
        }

        protected override string SearchQuery { get { return null; } }

        protected override long OnPrepare(IDbConnection connection)
        {
            return 0;
        }

        protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
        {
            return 0;
        }
    }
}
