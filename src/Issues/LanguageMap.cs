/*
 * Reads a configuration section whose "Languages" collection holds name/value elements. The
 * section hands back the collection, and the collection creates a LanguageElement for each entry
 * as the configuration is parsed and keys each one by its Name.
 */
namespace Sitecore.DMS.Tools.Optimization.Issues
{
    using System.Configuration;

    public class LanguagesMapSection : ConfigurationSection
    {
        [ConfigurationProperty("Languages")]
        public LanguagesMapCollection LanguagesMap
        {
            get
            {
                return (LanguagesMapCollection)this["Languages"];
            }
        }
    }

    [ConfigurationCollection(typeof(LanguageElement))]
    public class LanguagesMapCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Looks up an element by its position in the collection, not by its name.
        /// </summary>
        public LanguageElement this[int idx]
        {
            get
            {
                return (LanguageElement)BaseGet(idx);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new LanguageElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The name attribute is the element key, so entries are told apart by name alone.
            return ((LanguageElement)element).Name;
        }
    }

    public class LanguageElement : ConfigurationElement
    {
        /// <summary>
        /// Required and used as the key, so each entry must supply a name.
        /// </summary>
        [ConfigurationProperty("name", DefaultValue = "", IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        /// <summary>
        /// Optional, and it falls back to an empty string when the attribute is missing.
        /// </summary>
        [ConfigurationProperty("value", DefaultValue = "", IsKey = false, IsRequired = false)]
        public string Value
        {
            get { return (string)this["value"]; }
            set { this["value"] = value; }
        }
    }
}
