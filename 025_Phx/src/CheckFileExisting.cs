/*
 * Validates a pattern archive before extraction and builds the list of single patterns it offers.
 * The map.xml entry is read first to create one SinglePatternInfo per SinglePattern element. Each
 * machine-program (.sin) entry then marks its matching pattern as having a machine file. Every
 * failure is reported to the user here and returned as false, so the caller only has to test the
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;
using Phx.Helper;
using Phx.Translation;

namespace Phx
{
    static class CheckFileExisting
    {
        /// <summary>
        /// Returns true only when the file exists, opens as a zip and holds at least one .sin
        /// entry; the out list is always assigned, and it stays empty when the file is missing or
        /// cannot be opened.
        /// </summary>
        public static bool CheckFile(string file, out List<SinglePatternInfo> singlePatternInfos)
        {
            bool retVal;
            singlePatternInfos = new List<SinglePatternInfo> { };
            var arg1          = file;
            var fileName      = Path.GetFileNameWithoutExtension(arg1);
            if (File.Exists(arg1))
            {
                ZipArchive archive;

                // Any failure to open the file, for example because it is not a zip or is locked,
                // is turned into a message and a false result.
                try
                {
                    archive = ZipFile.OpenRead(arg1);
                }
                catch
                {
                    ResourceString errorText = TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_CantOpenFile"];
                    PhxMessageBox.Show(errorText.ToString());
                    return false ;
                }  
                var containsSIN = false;
                var xmlString   = string.Empty;
                // Sorting map.xml to the front makes xmlString hold the map before any .sin entry
                // is matched against it; the archive is disposed when the loop ends.
                using (archive)
                foreach (var entry in archive.Entries.OrderBy(e => e.FullName.EndsWith("map.xml") ? 0 : 1))
                {
                    //get jqr or sin and save machine program name
                    if ((entry.FullName.EndsWith("map.xml")))
                    {
                        using (var stream = entry.Open())
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                xmlString = reader.ReadToEnd();
                            }
                        }

                        var listSinglePattern = new XmlDocument();
                        listSinglePattern.LoadXml(xmlString);
                        var nodes = listSinglePattern.SelectNodes("//SinglePattern");
                        if (nodes != null)
                        {
                            foreach (XmlElement element in nodes)
                            {
                                // Number must parse as an integer, because Convert.ToInt32 throws
                                // on a missing or non-numeric attribute.
                                var info = new SinglePatternInfo(element.GetAttribute("Name"), Convert.ToInt32(element.GetAttribute("Number")),fileName);
                                singlePatternInfos.Add(info);
                            }
                        }
                    }

                    if (entry.FullName.Contains(".sin"))
                    {
                        containsSIN = true;
                        // Takes the last six characters of the entry name to find the pattern
                        // number. For SinglePattern12.sin that is "12.sin", which starts with a
                        // digit, so "12" is kept. For SinglePattern7.sin it is "n7.sin", so only
                        // "7" is kept.
                        var end = entry.FullName.Substring(entry.ToString().Length - 6);
                        if (end[0] != '1' && end[0] != '2' && end[0] != '3' && end[0] != '4' && end[0] != '5' &&  end[0] != '6' && end[0] != '7' && end[0] != '8' && end[0] != '9' )
                        {
                            end = end[1].ToString();
                        }
                        else
                        {
                            end = end.Substring(0, 2);
                        }
                        var listSinglePattern = new XmlDocument();
                        listSinglePattern.LoadXml(xmlString);
                        var nodes = listSinglePattern.SelectNodes("//SinglePattern");
                        if (nodes != null)
                        {
                            
                            foreach (XmlElement element in nodes)
                            {
                                // Numbers are compared as strings; the matching pattern is then
                                // looked up in the list by its name.
                                if (element.GetAttribute("Number") == end)
                                {
                                    var patternName = element.GetAttribute("Name");
                                    var info = singlePatternInfos.First(x => x.SinglePatternName == patternName);
                                    info.SintralFileExists = true;
                                }
                            }
                        }
                    }       
                }
                // An archive without any .sin entry has nothing to extract, so it is rejected even
                // when map.xml listed patterns.
                if (!containsSIN)
                {
                    ResourceString errorText = TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_FileDoesNotContainMachineProgram"];
                    PhxMessageBox.Show(errorText.ToString());
                    return false;
                }
                retVal = true;
            }
            else
            {
                ResourceString errorText = TranslationManager.Translation["ExtractFromSpf_MessageBox_Label_FileNotExisting"];
                PhxMessageBox.Show(errorText.ToString());
                return false;
            }

            return retVal;
        }
    }
}
