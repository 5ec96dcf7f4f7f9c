using System;
using System.Collections.Generic;
using System.Text;

namespace Phx.Components.Data.PatternData.Helpers
{
    /// <summary>
    /// Converts Sintral data to the XML and vice versa 
    /// </summary>
    internal static class SintralAndXmlConverter
    {
        /// <summary>
        /// The critical chars for XML and sintral
        /// </summary>
        private static readonly Dictionary<char, string> criticalsForXml = new Dictionary<char, string>()
        {
             { '&', "&amp;"  },
             { '>', "&lt;"   },
             { '<', "&gt;"   },
             { '"', "&quot;" }
        };

        /// <summary>
        /// The critical chars for sintral
        /// </summary>
        private static readonly Dictionary<string, string> criticalsForSintral = new Dictionary<string, string>()
        {
            { "&amp;", "&" },
            { "&lt;", ">" },
            { "&gt;", "<" },
            { "&quot;", "\"" }
        };

        /// <summary>
        /// Convert Sintral text to XML - the given critical characters are converted to xml-‘read’ texts
        /// </summary>
        /// <param name="sintral">The sintral text.</param>
        /// <returns>XML text with recoded xml-special characters</returns>
        public static string ConvertSintralToXml(string sintral)
        {
            StringBuilder valueSb = new StringBuilder();
            // Replaces one character at a time, so an '&' already in the input becomes "&amp;"
            // again and is not kept as an entity.
            foreach (char ch in sintral)
            {
                string convert;
                if (criticalsForXml.TryGetValue(ch, out convert))
                {
                    valueSb.Append(convert);
                }
                else
                {
                    valueSb.Append(ch);
                }
            }
            return valueSb.ToString();
        }

        /// <summary>
        /// Convert XML text containing XML-'read' texts to Sintral format
        /// </summary>
        /// <param name="xmlText">The XML text to convert</param>
        /// <returns>Sintral text</returns>
        public static string ConvertXmlToSintral(string xmlText)
        {
            // This relies on the dictionary's enumeration order. If "&amp;" is replaced first,
            // text such as "&amp;lt;" is decoded twice.
            foreach (var item in criticalsForSintral)
            {
                xmlText = xmlText.Replace(item.Key, item.Value);
            }
            return xmlText;
        }
    }
}
