/*
 * Checks that a pattern file exists and builds a summary of its contents, with lines separated by
 * <br>, for display. For the zip-based pattern types, it opens the archive and reads every entry
 * ending in metablock.xml. From each one it collects the pattern names with their runtimes, the
 * schema and software versions, and the machine name, which it splits into machine type and gauge.
 * All of this is joined into info. A missing or unreadable file shows a translated message box and
 * returns false.
 */
namespace Phx.Helper;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

/// <summary>
/// Class to check if a pattern file exists.
/// </summary>
internal static class CheckFileExisting
{
    /// <summary>
    /// Checks if file exist and if so, returns info about the the amount of patterns, the used gauge,
    /// the software versions and the file schema.
    /// </summary>
    /// <param name="file">String containing name and filepath for the file to check.</param>
    /// <param name="info">Info about content of the Uploaded .spf file.</param>
    /// <returns>The return bool is answering the question, if the file is existing or not.</returns>
    public static bool CheckFile(string file, out string info)
    {
        // The out value must be set on every path, so info stays empty whenever false is returned.
        info = string.Empty;

        string filename = file;

        // The name is tested with Contains rather than by its extension, so the substring can
        // appear anywhere in the path. A path matching none of the handled types skips both
        // branches and returns true with an empty info.
        if ((file.Contains(".spf") == true) || (file.Contains(".sdpf") == true) || (file.Contains(".spfkw") == true))
        {
            if (File.Exists(filename))
            {
                ZipArchive archive;
                try
                {
                    // An archive that cannot be opened, or is not a valid zip, lands in the catch.
                    // That shows the translated message and reports the file as not usable.
                    archive = ZipFile.OpenRead(filename);
                }
                catch
                {
                    var resourceString = TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_CantOpenFile"];
                    _ = PhxMessageBox.Show(resourceString.ToString());
                    return false;
                }

                string sMachineEquipment = string.Empty;
                string sMachineName = string.Empty;
                string sFileSchemaVersion = string.Empty;
                string sLastVersion = string.Empty;
                List<string> sSinglePatternNames = [];

                using (archive)
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Every matching entry is processed. Later entries overwrite the version
                        // and machine fields, while their pattern entries are appended to the
                        // list.
                        if (entry.FullName.EndsWith("metablock.xml"))
                        {
                            string content;
                            using (Stream stream = entry.Open())
                            {
                                using StreamReader reader = new(stream);
                                content = reader.ReadToEnd();
                            }

                            XmlDocument xmldoc = new();
                            // If the metablock content is not well-formed XML, LoadXml throws.
                            // That exception is not caught in this method.
                            xmldoc.LoadXml(content);
                            XmlNodeList nodes = xmldoc.SelectNodes("//SinglePatterns");
                            // When the tag is absent, the indexer yields null and the field stays
                            // null. Appending null to the StringBuilder later adds nothing, so
                            // that summary line ends after its label.
                            sFileSchemaVersion = xmldoc.GetElementsByTagName("FileSchema")[0]?.InnerText;
                            sLastVersion = xmldoc.GetElementsByTagName("LastVersion")[0]?.InnerText;
                            string machinequipment = xmldoc.GetElementsByTagName("MachineName")[0]?.InnerText;

                            if (machinequipment != null)
                            {
                                // The text is split at the last comma. For example, "A, B, X7"
                                // gives the machine name "A, B" and the gauge "X7". Without a
                                // comma, both stay empty.
                                int index = machinequipment.LastIndexOf(',');
                                if (index != -1)
                                {
                                    sMachineEquipment = machinequipment.Substring(index + 1);
                                    sMachineEquipment = sMachineEquipment.Trim();
                                    sMachineName = machinequipment.Substring(0, index);
                                }
                            }

                            if (nodes is not null)
                            {
                                // Each element named SinglePatterns anywhere in the document adds
                                // one entry: its Name, a <br>, then its runtime.
                                foreach (XmlElement node in nodes)
                                {
                                    StringBuilder sBuilderSinglePatternAttributes = new();
                                    _ = sBuilderSinglePatternAttributes.Append(Convert.ToString(node.GetAttribute("Name")));
                                    _ = sBuilderSinglePatternAttributes.Append("<br>");
                                    // GetAttribute returns an empty string for a missing
                                    // attribute, so patterns without a Runtime show a zero runtime
                                    // instead of a bare label.
                                    if (string.IsNullOrEmpty(Convert.ToString(node.GetAttribute("Runtime"))))
                                    {
                                        _ = sBuilderSinglePatternAttributes.Append("Runtime: 00:00:00");
                                    }
                                    else
                                    {
                                        _ = sBuilderSinglePatternAttributes.Append("Runtime: " + Convert.ToString(node.GetAttribute("Runtime")));
                                    }

                                    sSinglePatternNames.Add(sBuilderSinglePatternAttributes.ToString());
                                }
                            }
                        }
                    }
                }

                // The summary starts with a <br>, then one entry per pattern, then the fixed
                // system-type, version, gauge, machine and schema lines.
                StringBuilder sbInformation = new();
                _ = sbInformation.Append("<br>");

                foreach (string singlePattern in sSinglePatternNames)
                {
                    _ = sbInformation.Append(singlePattern);
                    _ = sbInformation.Append("<br>");
                }

                _ = sbInformation.Append("Pattern system type: k.innovation CREATE");
                // Only names containing ".sdpf" get the DESIGN suffix. The other names from the
                // archive branch get PLUS.
                _ = sbInformation.Append(file.Contains(".sdpf") == true ? " DESIGN" : " PLUS");
                _ = sbInformation.Append("<br>");
                _ = sbInformation.Append("k.innovation CREATE Software-Version: V");
                _ = sbInformation.Append(sLastVersion);
                _ = sbInformation.Append("<br>");
                _ = sbInformation.Append("Gauge: ");
                _ = sbInformation.Append(sMachineEquipment);
                _ = sbInformation.Append("<br>");
                _ = sbInformation.Append("Type of Machine: ");
                _ = sbInformation.Append(sMachineName);
                _ = sbInformation.Append("<br>");
                _ = sbInformation.Append("File Schema: ");
                _ = sbInformation.Append(sFileSchemaVersion);
                info = sbInformation.ToString();
            }
            else
            {
                var resourceString = TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_FileNotExisting"];
                _ = PhxMessageBox.Show(resourceString.ToString());
                return false;
            }
        }
        else if (file.Contains(".mdv"))
        {
            // This type is only checked for existence and never opened, so its summary is a single
            // fixed system-type line.
            if (File.Exists(filename))
            {
                StringBuilder sbInformation = new();
                _ = sbInformation.Append("Pattern system type: M1plus®");
                info = sbInformation.ToString();
            }
            else
            {
                var resourceString = TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_FileNotExisting"];
                _ = PhxMessageBox.Show(resourceString.ToString());
                return false;
            }
        }

        // Reached both for existing files of a handled type and for paths of any other type, which
        // are not checked for existence.
        return true;
    }
}
