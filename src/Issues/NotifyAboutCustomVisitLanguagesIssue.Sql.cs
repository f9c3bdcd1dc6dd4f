/*
 * SQL Server form of the visit-language issue. Each entry point first confirms that an index
 * exists on Visits.Language. It then fills SQL templates from resources with two lists: every
 * culture name known to .NET, and the configured language map. Analysis runs SearchQuery through
 * the base class. If some affected rows can't be fixed, it adds the languages returned by the
 * broken-language query to the message. Prepare builds the work table and returns its row count,
 * and each batch runs the process script sized by BatchSize.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using Sitecore.DMS.Tools.Optimization.Database;

    internal class SqlNotifyAboutCustomVisitLanguagesIssue : NotifyAboutCustomVisitLanguagesIssue
    {
        /// <summary>
        /// Builds text such as "('en'),('en-US')" from all cultures, skipping the invariant culture
        /// because its Name is empty.
        /// </summary>
        protected virtual string LegacyCultures { get
            {
                var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                return string.Join(",", cultures
                    .Where(i => i.Name != string.Empty)
                    .Select(i => string.Format("('{0}')", i.Name)).ToArray()); } }
        
        /// <summary>
        /// Slot {0} of the template takes the culture list and slot {1} takes the mapping text.
        /// </summary>
        protected override string SearchQuery
        {
            get
            {
                var supportedCultures = LegacyCultures;
                var mapping = LanguageMapToFixString;
                return string.Format(
                    NotifyAboutCustomVisitLanguagesResources.SQL_ANALYSE, supportedCultures, mapping);
            }
        }

        private string LanguageMapToFixString
        {
            get
            {
                // Empty when the map is empty. Otherwise the text starts with a comma so it can
                // follow other rows in the template. For example, the entry "en-uk" to "en-GB"
                // gives ",('en-uk', 'en-GB')".
                var mapping = string.Empty;
                if (LanguageMapToFix.Count > 0)
                {
                    mapping = ",";
                    mapping += string.Join(",", LanguageMapToFix
                        .Select(i => string.Format("('{0}', '{1}')", EscapeSqlLiteral(i.Key), EscapeSqlLiteral(i.Value))).ToArray());
                }

                return mapping;
            }
        }

        /// <summary>
        /// Doubles each single quote, so O'x becomes O''x inside the literal. Null is returned as
        /// null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The check query must return at least one row. If it returns none, this throws with the
        /// statement that creates the index.
        /// </summary>
        public virtual void Initialize(IDbConnection connection)
        {
            using (var command = DataContext.CreateCommand(connection, this.CheckIndexSql("Visits", "Language"), CommandType.Text))
            {
                using var reader = command.ExecuteReader();
                if (!reader.Read())
                {
                    throw new Exception(
                        "Index for Visits.Language does not exist, execute script before running : CREATE NONCLUSTERED INDEX [IDX_Language] ON [dbo].[Visits] ([Language]); ");
                }

                reader.Close();
            }
        }

        protected virtual string CheckIndexSql(string table, string column)
        {
            return string.Format(NotifyAboutCustomVisitLanguagesResources.SQL_IS_SUPPORTED, table, column);
        }

        protected override Findings OnAnalyse(DataContext context)
        {
            using var connection = context.CreateConnection();
            this.Initialize(connection);
            var findings = base.OnAnalyse(context);
            // Counts rows that are affected but not fixable. For example, Affected 10 and Fixable
            // 7 leaves 3, so the message is rebuilt.
            if (findings.Affected - findings.Fixable > 0)
            {
                // Each returned language is quoted as "('x')" before it is placed in ERROR_TEXT.
                var brokenLanguages = string.Join(",", GetBrokenLanguages(connection)
                    .Select(i => string.Format("('{0}')", i)).ToArray());
                findings.Message = string.Format(NotifyAboutCustomVisitLanguagesResources.ERROR_TEXT, brokenLanguages);
            }
            
            return findings;
        }

        /// <summary>
        /// Only the mapping fills this template. The count comes from the first column of the first
        /// row, and 0 is returned when no row comes back.
        /// </summary>
        protected override long OnPrepare(IDbConnection connection)
        {
            this.Initialize(connection);
            var mapping = LanguageMapToFixString;
            using (var command = DataContext.CreateCommand(
                connection, string.Format(NotifyAboutCustomVisitLanguagesResources.SQL_CREATE_TODO_TABLE, mapping),
                CommandType.Text))
            {
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return 0;
                    }

                    return reader.GetInt64(0);
                }
            }
        }

        protected override long OnProcessBatch(IDbConnection connection, IDbTransaction transaction)
        {
            long result;
            using (var command = DataContext.CreateBatchCommand(
                connection, transaction, NotifyAboutCustomVisitLanguagesResources.SQL_PROCESS_BATCH, "@batch", this.BatchSize))
            {
                result = command.ExecuteNonQuery();
            }

            return result;
        }

        /// <summary>
        /// Reads the first column of each row as text. It uses the same culture and mapping lists
        /// as SearchQuery.
        /// </summary>
        private IEnumerable<string> GetBrokenLanguages(IDbConnection connection)
        {
            var brokenLanguages = new List<string>();
            this.Initialize(connection);
            var cultures = LegacyCultures;
            var mapping = LanguageMapToFixString;
            var sql = string.Format(NotifyAboutCustomVisitLanguagesResources.SQL_GET_BROKEN_LANGUAGES, cultures, mapping);
            using (var command = DataContext.CreateCommand(connection, sql, CommandType.Text))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    brokenLanguages.Add(reader[0].ToString());
                }
            }

            return brokenLanguages;
        }
    }
}
