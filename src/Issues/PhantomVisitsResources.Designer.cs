namespace Sitecore.DMS.Tools.Optimization.Issues
{
    /// <summary>
    /// A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class PhantomVisitsResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal PhantomVisitsResources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sitecore.DMS.Tools.Optimization.Issues.PhantomVisitsResources", typeof(PhantomVisitsResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ISSUE_DESCRIPTION
        {
            get
            {
                return ResourceManager.GetString("ISSUE_DESCRIPTION", resourceCulture);
            }
        }

        internal static string ISSUE_NAME
        {
            get
            {
                return ResourceManager.GetString("ISSUE_NAME", resourceCulture);
            }
        }

        internal static string ORA_ANALYSE
        {
            get
            {
                return ResourceManager.GetString("ORA_ANALYSE", resourceCulture);
            }
        }

        internal static string ORA_CREATE_TODO_TABLE
        {
            get
            {
                return ResourceManager.GetString("ORA_CREATE_TODO_TABLE", resourceCulture);
            }
        }

        internal static string ORA_DROP_TODO_TABLE
        {
            get
            {
                return ResourceManager.GetString("ORA_DROP_TODO_TABLE", resourceCulture);
            }
        }

        internal static string ORA_POPULATE_TODO_TABLE
        {
            get
            {
                return ResourceManager.GetString("ORA_POPULATE_TODO_TABLE", resourceCulture);
            }
        }

        internal static string ORA_PROCESS_BATCH
        {
            get
            {
                return ResourceManager.GetString("ORA_PROCESS_BATCH", resourceCulture);
            }
        }

        internal static string ORA_REMOVE_BATCH
        {
            get
            {
                return ResourceManager.GetString("ORA_REMOVE_BATCH", resourceCulture);
            }
        }

        internal static string SQL_ANALYSE
        {
            get
            {
                return ResourceManager.GetString("SQL_ANALYSE", resourceCulture);
            }
        }

        internal static string SQL_CREATE_TODO_TABLE
        {
            get
            {
                return ResourceManager.GetString("SQL_CREATE_TODO_TABLE", resourceCulture);
            }
        }

        internal static string SQL_POPULATE_TODO_TABLE
        {
            get
            {
                return ResourceManager.GetString("SQL_POPULATE_TODO_TABLE", resourceCulture);
            }
        }

        internal static string SQL_PROCESS_BATCH
        {
            get
            {
                return ResourceManager.GetString("SQL_PROCESS_BATCH", resourceCulture);
            }
        }

        internal static string SQL_REMOVE_BATCH
        {
            get
            {
                return ResourceManager.GetString("SQL_REMOVE_BATCH", resourceCulture);
            }
        }
    }
}
