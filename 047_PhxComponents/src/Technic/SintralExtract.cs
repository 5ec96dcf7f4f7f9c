/*
 * Packs the knitting program files of one pattern from the project's working directory into a new
 * zip archive at the target path, naming each entry after the target file name plus a fixed
 * extension. Source files that don't exist are skipped without error, and the machine
 * configuration file is first regenerated from the technic state when there is one. Thumbnail and
 * logo images are rendered on the UI dispatcher thread when one is set, written to temporary
 * files, copied into the archive and then deleted. Any failure shows a translated error box and
 * returns no names.
 */
#nullable enable
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.MachineReport;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Phx.Components.UI.Dialogs.Common;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Holds no state, so each call builds a complete archive from scratch and calls don't affect
    /// one another.
    /// </summary>
    internal class SintralExtract : ISintralExtract
    {
        /// <summary>
        /// Returns the entry names for the program, jacquard, setup, correction and config files
        /// that were packed; the bitmap, preview and logo images go into the archive but never into
        /// this list.
        /// </summary>
        public IEnumerable<string> ExtractMcFile(ISinglePatternData singlePattern, string targetFilename)
        {
            var patternProject = singlePattern.Order.PatternCollection.PatternProject;
            var extractedFiles = new List<string>();
            try
            {
                // ZipArchiveMode.Create opens the file with FileMode.CreateNew, which throws on an
                // existing file, so an old archive must be removed first.
                if (File.Exists(targetFilename))
                {
                    File.Delete(targetFilename);
                }

                // The archive is disposed when the try block ends, which writes the zip directory
                // before the names are returned; on an exception it is disposed too, and the
                // partly filled file stays on disk.
                using var zip = ZipFile.Open(targetFilename, ZipArchiveMode.Create);
                var patternFilename = Path.GetFileNameWithoutExtension(targetFilename);
                // A target such as ".zip" has an empty name part, so the archive stays empty and
                // an empty list is returned.
                if (!string.IsNullOrEmpty(patternFilename))
                {
                    var filename = singlePattern.KnitProgram.SintralFileName;

                    // Paths are built by plain concatenation with no separator inserted, so
                    // WorkingDirectory must already end in one for the file to be found.
                    if (File.Exists(patternProject.WorkingDirectory + filename))
                    {
                        var extractedFile = zip.CreateEntryFromFile(patternProject.WorkingDirectory + filename, patternFilename + ".sin", CompressionLevel.Optimal);
                        extractedFiles.Add(extractedFile.Name);
                    }

                    filename = singlePattern.KnitProgram.JacquardFileName;
                    if (File.Exists(patternProject.WorkingDirectory + filename))
                    {
                        // The jacquard entry drops everything up to the first dot: a target
                        // "ABC.123.zip" gives name "ABC.123" and entry "123.jac", while a name
                        // with no dot gives IndexOf -1, start index 0 and the whole name.
                        var extractedFile = zip.CreateEntryFromFile(patternProject.WorkingDirectory + filename, patternFilename.Substring(patternFilename.IndexOf('.') + 1) + ".jac", CompressionLevel.Optimal);
                        extractedFiles.Add(extractedFile.Name);
                    }

                    // The setup file is packed only when the knit program asks for it, even if the
                    // file exists.
                    if (singlePattern.KnitProgram.DoExtractSetupFile)
                    {
                        filename = singlePattern.KnitProgram.SetupFileName;
                        if (File.Exists(patternProject.WorkingDirectory + filename))
                        {
                            var extractedFile = zip.CreateEntryFromFile(patternProject.WorkingDirectory + filename, patternFilename + ".setx", CompressionLevel.Optimal);
                            extractedFiles.Add(extractedFile.Name);
                        }
                    }

                    filename = singlePattern.KnitProgram.AsconMasterPieceFileName;
                    if (File.Exists(patternProject.WorkingDirectory + filename))
                    {
                        var extractedFile = zip.CreateEntryFromFile(patternProject.WorkingDirectory + filename, patternFilename + ".stx", CompressionLevel.Optimal);
                        extractedFiles.Add(extractedFile.Name);
                    }

                    filename = singlePattern.KnitProgram.AsconCorrectionFileName;
                    if (File.Exists(patternProject.WorkingDirectory + filename))
                    {
                        var extractedFile = zip.CreateEntryFromFile(patternProject.WorkingDirectory + filename, patternFilename + ".stxc", CompressionLevel.Optimal);
                        extractedFiles.Add(extractedFile.Name);
                    }

                    filename = singlePattern.KnitProgram.ConfigExchangeFileName;

                    // With a technic state, the config exchange file is rewritten from it before
                    // the existence check below, so that check then finds a freshly written file;
                    // without one, only a file already on disk is packed.
                    if (singlePattern.TechnicState != null)
                    {
                        // A new report is resolved from the container on each call and filled
                        // before writing, so no earlier data carries over.
                        var machineReport = DependencyInjectionFactory.GetInstance<IMachineReport>();
                        machineReport.Fill(singlePattern.TechnicState);
                        machineReport.WriteXml(patternProject.WorkingDirectory + filename);
                    }

                    if (File.Exists(patternProject.WorkingDirectory + filename))
                    {
                        var extractedFile = zip.CreateEntryFromFile(patternProject.WorkingDirectory + filename, patternFilename + ".cfgx", CompressionLevel.Optimal);
                        extractedFiles.Add(extractedFile.Name);
                    }

                    if (singlePattern.TechnicState != null)
                    {
                        // Image work runs directly when no dispatcher is set or the caller is
                        // already on its thread; otherwise it is marshalled to that thread in the
                        // else branch.
                        if (ApplicationSettings.UIDispatcher == null
                            || ApplicationSettings.UIDispatcher.CheckAccess())
                        {
                            // The same 256 by 256 thumbnail feeds both the BMP and the PNG entry,
                            // so it is rendered only once.
                            var thubmnailBitmap = singlePattern.DesignState.CreateThumbnail(new Dimension<int>(256, 256));
                            // Path.GetTempPath already ends with a separator, so this path
                            // contains a doubled one, which Windows path handling accepts.
                            var bmpPath = Path.GetTempPath() + @"\" + patternFilename + ".bmp";
                            var bmpBitmapEncoder = new BmpBitmapEncoder();
                            bmpBitmapEncoder.Frames.Add(BitmapFrame.Create(thubmnailBitmap));
                            using (var fileStream = new FileStream(bmpPath, FileMode.Create))
                            {
                                bmpBitmapEncoder.Save(fileStream);
                            }

                            // The BMP entry is named after the pattern, e.g. "ABC.123.bmp", and
                            // uses the default compression level.
                            zip.CreateEntryFromFile(bmpPath, Path.GetFileName(bmpPath));
                            // The entry already holds a copy of the data, so a failed delete only
                            // leaves a temporary file behind and is ignored.
                            try
                            {
                                File.Delete(bmpPath);
                            }
                            catch
                            {
                            }


                            // also create a thumbnail.png for the wz
                            var pngPath = Path.GetTempPath() + @"\" + patternFilename + ".png";
                            var pngBitmapEncoder = new PngBitmapEncoder();
                            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(thubmnailBitmap));
                            using (var fileStream = new FileStream(pngPath, FileMode.Create))
                            {
                                pngBitmapEncoder.Save(fileStream);
                            }

                            // The PNG entry has the fixed name "preview.png" regardless of the
                            // pattern name.
                            zip.CreateEntryFromFile(pngPath, "preview.png");
                            try
                            {
                                File.Delete(pngPath);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // Invoke is synchronous, so this thread waits until the lambda
                            // finishes; the captured archive is therefore still open and the
                            // entries are written before the method goes on to the logo.
                            ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                // Same steps as the direct branch: render once, encode to BMP and
                                // PNG, copy each temporary file into the archive, then delete it.
                                var thubmnailBitmap = singlePattern.DesignState.CreateThumbnail(new Dimension<int>(256, 256));
                                var bmpPath = Path.GetTempPath() + @"\" + patternFilename + ".bmp";
                                var bmpBitmapEncoder = new BmpBitmapEncoder();
                                bmpBitmapEncoder.Frames.Add(BitmapFrame.Create(thubmnailBitmap));
                                using (var fileStream = new FileStream(bmpPath, FileMode.Create))
                                {
                                    bmpBitmapEncoder.Save(fileStream);
                                }

                                zip.CreateEntryFromFile(bmpPath, Path.GetFileName(bmpPath));
                                try
                                {
                                    File.Delete(bmpPath);
                                }
                                catch
                                {
                                }


                                // also create a thumbnail.png for the wz
                                var pngPath = Path.GetTempPath() + @"\" + patternFilename + ".png";
                                var pngBitmapEncoder = new PngBitmapEncoder();
                                pngBitmapEncoder.Frames.Add(BitmapFrame.Create(thubmnailBitmap));
                                using (var fileStream = new FileStream(pngPath, FileMode.Create))
                                {
                                    pngBitmapEncoder.Save(fileStream);
                                }

                                zip.CreateEntryFromFile(pngPath, "preview.png");
                                try
                                {
                                    File.Delete(pngPath);
                                }
                                catch
                                {
                                }

                            }));
                        }
                    }

                    
                    // Add company logo if any
                    if (patternProject.PatternCollection.MetaData.ImageCompanyLogoAsData != null
                        && patternProject.PatternCollection.MetaData.ImageCompanyLogoAsData.Length > 0)
                    {
                        // Reached only when the project metadata holds non-empty logo bytes; the
                        // same dispatcher split as for the thumbnail applies.
                        if (ApplicationSettings.UIDispatcher == null
                            || ApplicationSettings.UIDispatcher.CheckAccess())
                        {
                            var imageCompanyLogo = new PngBitmapEncoder();
                            // The bytes are decoded into a frame and then re-encoded, so any
                            // format the WPF decoders recognise ends up in the archive as PNG.
                            imageCompanyLogo.Frames.Add(BitmapFrame.Create(new MemoryStream(patternProject.PatternCollection.MetaData.ImageCompanyLogoAsData)));
                            // GetTempPath ends with a separator, so the name is appended directly
                            // here.
                            var imageCompanyPath = Path.GetTempPath() + "logo.png";
                            using (var fileStream = new FileStream(imageCompanyPath, FileMode.Create))
                            {
                                imageCompanyLogo.Save(fileStream);
                            }

                            // The logo entry always has the fixed name "logo.png" and is not added
                            // to the returned list.
                            zip.CreateEntryFromFile(imageCompanyPath,"logo.png");
                            try
                            {
                                File.Delete(imageCompanyPath);
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // Runs the logo steps on the dispatcher thread and blocks until they
                            // finish, so the archive is still open when the entry is created.
                            ApplicationSettings.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                var imageCompanyLogo = new PngBitmapEncoder();
                                imageCompanyLogo.Frames.Add(BitmapFrame.Create(new MemoryStream(patternProject.PatternCollection.MetaData.ImageCompanyLogoAsData)));
                                var imageCompanyPath = Path.GetTempPath() + "logo.png";
                                using (var fileStream = new FileStream(imageCompanyPath, FileMode.Create))
                                {
                                    imageCompanyLogo.Save(fileStream);
                                }

                                zip.CreateEntryFromFile(imageCompanyPath,"logo.png");
                                try
                                {
                                    File.Delete(imageCompanyPath);
                                }
                                catch
                                {
                                }

                            }));
                        }
                    }
                }
            }
            catch
            {
                // Any exception from file access, report writing or image encoding ends up here,
                // and the user is told the extraction failed.
                PhxMessageBox.Show(TranslationManager.Translation["MsgBox_ExtractSintralFailed_Text"].ToString(),
                    TranslationManager.Translation["MsgBox_ExtractSintralFailed_Title"].ToString(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
                // Names collected before the failure are discarded, so callers see an empty result
                // rather than a partial one.
                return Array.Empty<string>();
            }

            // Reached only after the archive has been disposed and written out, so every listed
            // entry is present in the file.
            return extractedFiles.AsEnumerable();
        }
    }
}
