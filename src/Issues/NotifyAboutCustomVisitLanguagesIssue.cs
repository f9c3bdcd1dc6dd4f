/*
 * Shared base for the visit-language issue. It holds a map from a language name to its
 * replacement, filled from the "LanguagesMap" configuration section or passed in directly. It also
 * fixes the batch size and takes the name and description from resources. Subclasses supply the
 * SQL for each database.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
    using System.Collections.Generic;
    using System.Configuration;

    internal abstract class NotifyAboutCustomVisitLanguagesIssue : Issue
    {
        protected NotifyAboutCustomVisitLanguagesIssue(Dictionary<string, string> languageMapToFix)
        {
            LanguageMapToFix = languageMapToFix;
        }

        /// <summary>
        /// Any exception is swallowed here, for example a missing section (null) or a name added
        /// twice. Entries added before the failure stay in the map.
        /// </summary>
        protected NotifyAboutCustomVisitLanguagesIssue()
            : this(new Dictionary<string, string>())
        {
            try
            {
                var section = ConfigurationManager.GetSection("LanguagesMap") as LanguagesMapSection;
                foreach (LanguageElement language in section.LanguagesMap)
                {
                    LanguageMapToFix.Add(language.Name, language.Value);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public Dictionary<string, string> LanguageMapToFix { get; set; }

        protected override int BatchSize
        {
            get
            {
                // Each batch handles up to 2000 rows.
                return 2000;
            }
        }

        protected override string OnGetDescription()
        {
            return NotifyAboutCustomVisitLanguagesResources.ISSUE_DESCRIPTION;
        }

        protected override string OnGetName()
        {
            return NotifyAboutCustomVisitLanguagesResources.ISSUE_NAME;
        }
    }
}
