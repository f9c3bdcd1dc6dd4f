namespace Sitecore.DMS.Tools.Optimization.Issues
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class NotifyAboutCustomVisitLanguagesResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal NotifyAboutCustomVisitLanguagesResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Sitecore.DMS.Tools.Optimization.Issues.NotifyAboutCustomVisitLanguagesResources" +
                            "", typeof(NotifyAboutCustomVisitLanguagesResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ERROR_TEXT {
            get {
                return ResourceManager.GetString("ERROR_TEXT", resourceCulture);
            }
        }
        
        internal static string ISSUE_DESCRIPTION {
            get {
                return ResourceManager.GetString("ISSUE_DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string ISSUE_NAME {
            get {
                return ResourceManager.GetString("ISSUE_NAME", resourceCulture);
            }
        }
        
        internal static string SQL_ANALYSE {
            get {
                return ResourceManager.GetString("SQL_ANALYSE", resourceCulture);
            }
        }
        
        internal static string SQL_CREATE_TODO_TABLE {
            get {
                return ResourceManager.GetString("SQL_CREATE_TODO_TABLE", resourceCulture);
            }
        }
        
        internal static string SQL_GET_BROKEN_LANGUAGES {
            get {
                return ResourceManager.GetString("SQL_GET_BROKEN_LANGUAGES", resourceCulture);
            }
        }
        
        internal static string SQL_IS_SUPPORTED {
            get {
                return ResourceManager.GetString("SQL_IS_SUPPORTED", resourceCulture);
            }
        }
        
        internal static string SQL_POPULATE_TODO_TABLE {
            get {
                return ResourceManager.GetString("SQL_POPULATE_TODO_TABLE", resourceCulture);
            }
        }
        
        internal static string SQL_PROCESS_BATCH {
            get {
                return ResourceManager.GetString("SQL_PROCESS_BATCH", resourceCulture);
            }
        }
    }
}
