using System;
using System.Xml;

namespace GalvoZa.WellChildModule.KnowledgeBaseEditor
{
    /// <summary>
    /// An XmlDocument that can be used to read and write program settings.
    /// 
    /// We could use the built-in settings functionality (which uses strongly-typed
    /// settings). However, it was not easy to convert from this FormsApp1.Properties.Settings.Default 
    /// to a dynamic context where the setting name is passed in (e.g., the Java version).
    /// 
    /// We could have created a wrapper class around the Settings, too, but the 
    /// .settings files created weird files and made it difficult to use this
    /// in .NET 1.1.
    /// </summary>
    public class Configuration : XmlDocument
    {
        public Configuration()
        {
        }

        /// <summary>
        /// Writes this XML settings document to disk.  Must be implemented by subclass
        /// to decide where it will write to.
        /// </summary>
        public virtual void Write()
        {
            // Subclasses must override this; calling the base version always throws.
            throw new Exception("Must be implemented by subclass");
        }

        /// <summary>
        ///  Sets up defaults if name is missing, and converts result to an int.
        /// </summary>
        /// <param name="aString"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public int Get(string aString, int defaultValue)
        {
            // A missing setting is written into the document with the default, so a later Write
            // saves it. For example, Get("x", 5) with no "x" stores "5" and returns 5.
            String val = Get(aString);

            // if does not exist, create it w/ placeholder
            if (val == null)
            {
                Put(aString, defaultValue.ToString());
            }
            try
            {
                // Stored text that does not parse, such as "abc", returns the default and is left
                // unchanged in the document.
                return val == null ? defaultValue : int.Parse(val);
            }
            catch (Exception nfe)
            {
                Console.WriteLine(nfe.Message);
                return defaultValue;
            }
        }

        public bool Get(string aString, bool defaultValue)
        {
            String val = Get(aString);

            // if does not exist, create it w/ placeholder
            if (val == null)
            {
                Put(aString, defaultValue);
            }

            // Only "true", in any case, reads as true; "yes" or "1" read as false. Put(bool)
            // stores "True", which reads back as true.
            return val != null ? val.ToLower().Equals("true") : defaultValue;
        }

        public string Get(string aString, string defaultValue)
        {

            String val = Get(aString);

            // if does not exist, create it w/ placeholder
            if (val == null)
            {
                Put(aString, defaultValue);
            }

            return val ?? defaultValue;
        }

        public string Get(string aString)
        {
            // Names must not contain a single quote because the name is placed inside a quoted
            // XPath literal. The "//" search matches a setting at any depth, and the first match
            // wins.
            XmlNode n = SelectSingleNode("//setting[@name='" + aString + "']");
            return n == null ? null : n.InnerText;
        }

        public void Put(string aName, int aValue)
        {
            Put(aName, aValue.ToString());
        }
        public void Put(string aName, bool aValue)
        {
            Put(aName, aValue.ToString());
        }

        /// <summary>
        /// Adds a name-value pair to the current document
        /// </summary>
        /// <param name="aName"></param>
        /// <param name="aValue"></param>
        public void Put(string aName, string aValue)
        {
            try
            {
                Console.WriteLine("Putting " + aName + "::" + aValue);

                // The "settings" root is created on the first Put, so an empty document can take
                // values.
                if (DocumentElement == null)
                {
                    XmlElement root = CreateElement("settings");

                    AppendChild(root);
                }

                XmlNode setting = SelectSingleNode("//setting[@name='" + aName + "']");
                if (setting == null)
                {
                    XmlElement newEl = CreateElement("setting");
                    XmlAttribute attr = CreateAttribute("name");

                    attr.Value = aName;
                    newEl.Attributes.Append(attr);

                    // The "value" text is replaced at once; a setting's value is the element's
                    // text, not a child element.
                    XmlNode value = CreateTextNode("value");
                    value.Value = aValue;
                    newEl.AppendChild(value);

                    DocumentElement.AppendChild(newEl);
                }
                else
                {
                    XmlNode value;
                    // A setting with no children gets a new text node; otherwise its first child
                    // is overwritten.
                    if (setting.ChildNodes.Count == 0)
                    {
                        value = CreateTextNode("value");
                        setting.AppendChild(value);
                    }
                    else {
                        value = setting.ChildNodes[0];
                    }
                    value.Value = aValue;
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so Put never throws and the caller gets no failure
                // signal.
                Console.WriteLine(e.ToString());
            }
        }
    }
}
