/*
 * Writes one selected single pattern from a pattern archive into a zip named after the machine
 * type and the pattern's Sintral name. Entries are walked with map.xml first, so the machine type
 * and pattern number are known before the other entries are checked. Every entry that resolves
 * inside the temp directory is extracted there. Files for the pattern number with a .sin, .jac,
 * .setx or .cfgx extension are copied into the target zip under new names. Each temp copy is then
 * deleted.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Xml;

using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;

using Phx.Translation;

namespace Phx
{
    public class ExtractSinglePatternToZip
    {
        /// <summary>
        /// Returns the outcome of the last matched file added to the zip. It returns false when
        /// nothing matched, the machine type is empty or the overwrite was declined. filePath is
        /// set to the target zip path once any entry has been processed.
        /// </summary>
        public bool ExtractToZip(string spfFile, string patternName,string selectedFolder, string sintralName, out string filePath)
        {
            var containsSIN  = false;
            var patternNum   = string.Empty;
            var machineName  = string.Empty;
            var zipFile      = string.Empty;
            filePath  = string.Empty;
            using (var archive = ZipFile.OpenRead(spfFile))
            {
            foreach (var entry in archive.Entries.OrderBy(e => e.FullName.EndsWith("map.xml") ? 0 : 1))
            {
                
                //get jqr or sin and save machine program name
                if ((entry.FullName.EndsWith("map.xml")))
                {
                    string xmlString;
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
                    var nodesNumericAssignment = listSinglePattern.SelectNodes("//NumericAssignments");
                    if (nodesNumericAssignment != null)
                        foreach (var node in nodesNumericAssignment)
                        {
                            // When several NumericAssignments exist, the last one's
                            // SintralTypeName is used, and an empty value on any of them aborts
                            // the whole extraction.
                            machineName =((XmlElement)node).GetAttribute("SintralTypeName");
                            if (machineName == string.Empty)
                            {
                                ResourceString errorText = TranslationManager.Translation["ExtractFromSpf_MachinNameNotFound_Label"];
                                PhxMessageBox.Show(errorText.ToString());
                                return false;
                            }
                        }
                    if (nodes != null)
                    {
                        foreach (XmlElement element in nodes)
                        {
                            // Keeps the number of the last SinglePattern whose Name equals
                            // patternName; with no match, patternNum stays empty and no entry name
                            // below can match.
                            if (element.GetAttribute("Name") == patternName)
                            {
                                patternNum = element.GetAttribute("Number");                               
                            }
                        }
                    }
                    
                    // Example: machine type K1 and a Sintral name that stays Shirt after
                    // MakeMachineCompatibleFilename give K1.Shirt.zip in the selected folder.
                    zipFile = machineName + "." + sintralName.MakeMachineCompatibleFilename() + ".zip";
                    if (File.Exists(selectedFolder + "\\" + zipFile))
                    {
                        ResourceString caption = TranslationManager.Translation["ExtractFromSpf_OverwriteFile_Label"];
                        var overwriteText = string.Format(caption.ToString(), zipFile);

                        caption = TranslationManager.Translation["ExtractFromSpf_OverwriteFile_Title"];
                        if (PhxMessageBox.Show(
                                overwriteText,
                                caption.ToString(),
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Information,
                                false
                            )
                            == MessageBoxResult.No)
                        {
                            return false;
                        }
                        // Deleting first means the zip is rebuilt from scratch, because
                        // AddFileToArchive opens it with OpenOrCreate and would otherwise add to
                        // the old entries.
                        File.Delete(selectedFolder + "\\" + zipFile);
                    }
                }
                

                // Entries whose resolved path would leave the temp directory, such as names
                // containing ..\, are skipped and never written to disk.
                if (!IsInsideTempDirectory(ApplicationSettings.Directories.TempDirectory + entry.FullName))
                {
                    continue;
                }

                // ExtractToFile without the overwrite flag throws when the file already exists, so
                // any leftover copy is removed first.
                if (File.Exists(ApplicationSettings.Directories.TempDirectory + entry.FullName))
                {
                    File.Delete(ApplicationSettings.Directories.TempDirectory + entry.FullName);
                }
                entry.ExtractToFile(ApplicationSettings.Directories.TempDirectory + entry.FullName);

                // Example: with patternNum 3, SinglePattern3.sin becomes K1.Shirt.sin inside the
                // zip; the .jac file below gets no machine prefix and becomes Shirt.jac.
                if (entry.FullName == "SinglePattern" + patternNum + ".sin")
                {
                    var jacName = machineName + "." + sintralName.MakeMachineCompatibleFilename() + ".sin";
                    containsSIN = AddFileToArchive(selectedFolder, zipFile, jacName, entry);
                }

                if (entry.FullName == "SinglePattern" + patternNum + ".jac")
                {
                    var jacName = sintralName.MakeMachineCompatibleFilename() + ".jac";
                    containsSIN = AddFileToArchive(selectedFolder, zipFile, jacName, entry);
                }

                if (entry.FullName == "SinglePattern" + patternNum + ".setx")
                {
                    var jacName = machineName + "." + sintralName.MakeMachineCompatibleFilename() + ".setx";
                    containsSIN = AddFileToArchive(selectedFolder, zipFile, jacName, entry);
                }

                if (entry.FullName == "SinglePattern" + patternNum + ".cfgx")
                {
                    var jacName = machineName + "." + sintralName.MakeMachineCompatibleFilename() + ".cfgx";
                    containsSIN = AddFileToArchive(selectedFolder, zipFile, jacName, entry);
                }

                filePath = selectedFolder + "\\" + zipFile;
                // The temp copy is removed for every entry, including map.xml and unmatched ones,
                // after a matched one has been added.
                File.Delete(ApplicationSettings.Directories.TempDirectory + entry.FullName);
            }
            }

            return containsSIN;
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the candidate to lie strictly below
        /// the base. With base C:\Tmp\, a.sin resolves to C:\Tmp\a.sin and passes, while ..\a.sin
        /// resolves to C:\a.sin and fails. The appended separator keeps a sibling such as C:\Tmp2
        /// from passing, and an empty temp setting falls back to the current directory.
        /// </summary>
        private static bool IsInsideTempDirectory(string path)
        {
            var tempDirectory = ApplicationSettings.Directories.TempDirectory;
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(tempDirectory) ? "." : tempDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            var fullPath = Path.GetFullPath(path);
            return fullPath.Length > basePath.Length
                   && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Opens or creates the target zip in update mode for each file, so successive calls add
        /// entries to the same archive; any exception, such as a locked zip, yields false instead
        /// of propagating.
        /// </summary>
        private bool AddFileToArchive(string selectedFolder, string zipFileName,  string newFilename, ZipArchiveEntry entry)
        {
            var success = true;
            try
            {
                using (var stream = new FileStream(
                           selectedFolder + "\\" + zipFileName,
                           FileMode.OpenOrCreate))
                {
                    using (var fsZip = new ZipArchive(stream, ZipArchiveMode.Update))
                    {
                        fsZip.CreateEntryFromFile( // here is the update
                            ApplicationSettings.Directories.TempDirectory + entry.FullName,
                            newFilename ?? string.Empty);

                    }
                }
            }
            catch
            {
                success = false;
            }

            return success;
        }
    }
}
