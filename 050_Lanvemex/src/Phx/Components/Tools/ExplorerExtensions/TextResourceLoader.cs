/*
 * Provides localized display strings for the shell extensions from XML files embedded in this
 * assembly. Every GetText call first runs LoadLanguage, which picks a language from a per-user
 * registry value or the UI culture. Only when that language differs from the loaded one does it
 * refill the shared translationMemory cache. GetTextbyGID turns a "gid:" reference into a TPL_ key
 * before looking it up. Missing keys come back as "#KM " followed by the key instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Phx.Components.Tools.ExplorerExtensions
{
    public static class TextResourceLoader
    {
        /// <summary>
        /// Holds only keys starting with ExplorerExtension_, stored as written, and TPL_, stored
        /// upper-cased; it is shared by all callers for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, string> translationMemory = new Dictionary<string, string>();
        private static CultureInfo currentCulture;

        /// <summary>
        /// This is null until the first GetText call; formatting with a null provider falls back to
        /// the current culture.
        /// </summary>
        public static IFormatProvider CurrentLanguage => currentCulture;

        private static void LoadLanguage()
        {
            // An absent or empty registry value falls back to the UI culture's two-letter code,
            // for example "de".
            string cultureIso = string.Empty;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Dalranix\Phx"))
            {
                if (key != null)
                {
                    cultureIso = (string) key.GetValue("CurrentLanguage", string.Empty);
                }
            }

            if (string.IsNullOrEmpty(cultureIso))
            {
                cultureIso = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }

            // The cache is reloaded only when the chosen code differs from the loaded culture's
            // two-letter name. The first call always loads, because currentCulture starts as null.
            if (cultureIso != currentCulture?.TwoLetterISOLanguageName)
            {
                currentCulture = new CultureInfo(cultureIso);
                translationMemory.Clear();
                var assembly = Assembly.GetExecutingAssembly();
                // For culture "de" this requests Phx.Translation.Text_de.xml; when no such
                // resource exists, the English file is tried.
                string resourceName = "Phx.Translation.Text" + "_" + currentCulture.TwoLetterISOLanguageName.Substring(0, 2) + ".xml";
                Stream stream = assembly.GetManifestResourceStream(resourceName);
                if (stream == null)
                {
                    resourceName = "Phx.Translation.Text" + "_en" + ".xml";
                    stream = assembly.GetManifestResourceStream(resourceName);
                    if (stream == null)
                    {
                        // With neither resource present, the cache cleared above stays empty, so
                        // every lookup yields the #KM fallback.
                        EventLog eventLog = new EventLog(Utility.LogName);
                        eventLog.Source = $"TextResourceLoader ({Version.VERSION})";
                        eventLog.WriteEntry("Failed to locate basic resources", EventLogEntryType.Error);
                        return;
                    }
                }
                using (StreamReader sr = new StreamReader(stream))
                {
                    var xdoc = XDocument.Load(sr);
                    if (xdoc.Root == null)
                    {
                        EventLog eventLog = new EventLog(Utility.LogName);
                        eventLog.Source = $"TextResourceLoader ({Version.VERSION})";
                        eventLog.WriteEntry("Failed to read basic resources", EventLogEntryType.Error);
                        return;
                    }
                    foreach (var data in xdoc.Root.Elements("data"))
                    {
                        var nameAttribute = data.Attribute("name");
                        // A data element without a name, or a matching one without a value, stops
                        // the loading; entries read before it are kept.
                        if (nameAttribute == null)
                        {
                            EventLog eventLog = new EventLog(Utility.LogName);
                            eventLog.Source = $"TextResourceLoader ({Version.VERSION})";
                            eventLog.WriteEntry("Basic resources structure failure", EventLogEntryType.Error);
                            return;
                        }

                        if (nameAttribute.Value.StartsWith("ExplorerExtension_"))
                        {
                            var element = data.Element("value");
                            if (element == null)
                            {
                                EventLog eventLog = new EventLog(Utility.LogName);
                                eventLog.Source = $"TextResourceLoader ({Version.VERSION})";
                                eventLog.WriteEntry("Basic resources structure failure", EventLogEntryType.Error);
                                return;
                            }

                            // Indexer assignment lets a later duplicate name replace an earlier
                            // one.
                            translationMemory[nameAttribute.Value] = element.Value;
                        }
                        if (nameAttribute.Value.StartsWith("TPL_"))
                        {
                            var element = data.Element("value");
                            if (element == null)
                            {
                                EventLog eventLog = new EventLog(Utility.LogName);
                                eventLog.Source = $"TextResourceLoader ({Version.VERSION})";
                                eventLog.WriteEntry("Basic resources structure failure", EventLogEntryType.Error);
                                return;
                            }

                            // TPL_ keys are stored upper-cased because GetTextbyGID upper-cases
                            // the key it builds, so the two match regardless of the case in the
                            // file.
                            translationMemory[nameAttribute.Value.ToUpper()] = element.Value;
                        }
                    }
                }
                stream.Dispose();
            }
        }

        public static string GetText(string textKey)
        {
            LoadLanguage();
            // For a missing key, GetText("ExplorerExtension_X") returns "#KM ExplorerExtension_X".
            if (!translationMemory.TryGetValue(textKey, out string returnText))
            {
                return "#KM " + textKey;
            }

            // A value starting with '@' holds Base64 of UTF-8 text. A lone "@" yields an empty
            // string, and malformed Base64 throws FormatException to the caller.
            if (!string.IsNullOrEmpty(returnText) && returnText[0] == '@')
            {
                returnText = returnText.Substring(1);
                if (!string.IsNullOrEmpty(returnText))
                {
                    byte[] bytes = Convert.FromBase64String(returnText);
                    returnText = Encoding.UTF8.GetString(bytes);
                }
            }

            return returnText;
        }

        public static string GetTextbyGID(string textKey)
        {
            if (!string.IsNullOrEmpty(textKey))
            {
                // For "gid:{ab12}" the index is 0, Substring(5) gives "ab12}", dropping the last
                // character leaves "ab12", and the key becomes "TPL_AB12". Text before "gid:" is
                // ignored, and fewer than two characters after "gid:" make a Substring call throw.
                int gidIndex = textKey.IndexOf("gid:", StringComparison.OrdinalIgnoreCase);
                if (gidIndex >= 0)
                {
                    string gid = textKey.Substring(gidIndex + 5);
                    gid = gid.Substring(0, gid.Length - 1);
                    textKey = "TPL_" + gid.ToUpper();
                    return GetText(textKey);
                }
            }
            // Null, empty, or keys without "gid:" are returned unchanged, so plain names print as
            // they are.
            return textKey;
        }
    }
}
