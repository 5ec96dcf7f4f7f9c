/*
 * Exports a pattern's stitch length table to a semicolon-separated text file or an XML file, and
 * reads such files back into the table. Both exports walk TableStitchLength in order and keep only
 * the items that IsItemVisible accepts for the given TableFilter. Each row takes its values from
 * the pattern's edited state; in reporting-state mode, the values stored on MainNode for the
 * pattern's gauge id replace them. Both imports match entries by Key, change existing items in
 * place, and add new items to the table only after all their fields are set. Stored values are
 * hundredths: exports divide by 100 and imports multiply by 100. Failures are caught and shown in
 * an error message box.
 */
using Phx.Translation;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using System.Xml;
using System.Collections.Generic;

namespace Phx.Components.Business
{
    /// <summary>
    /// Has no fields, so each call works only on the pattern and path passed to it. The CSV and XML
    /// exports share IsItemVisible and the two GetPowerTensionSettings mappings with the imports.
    /// </summary>
    internal class ExportNp : IExportNp
    {
        /// <summary>
        /// Writes one header line and then one 11-field row for each visible item. The header's
        /// fifth field records the unit, and ImportNpTableCsv later reads that unit back to decide
        /// whether the values are NP or mm.
        /// </summary>
        public void ExportNpTableCsv(ISinglePatternData? singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm)
        {
            // A missing pattern collection, or a null or empty path, ends the call silently: no
            // file is created and no message is shown.
            if (singlePattern?.PatternProject.PatternCollection == null || path == null || path.Length <= 0)
            {
                return;
            }

            // The item table that is exported row by row, in its own order.
            var singleProjectTsl = singlePattern?.PatternProject.TableStitchLength;
            // The group table, used only to turn an item's group key into the NpgkIndex that goes
            // into the NPGK column.
            var singleProjectNpgk = singlePattern?.PatternProject.TableStitchLengthGroup;

            // Declared outside the try so the catch block can dispose it; on success, disposing
            // the StreamWriter closes it.
            FileStream? outputFile = null;

            try
            {
                // Create file and stream writer
                outputFile = new FileStream(path, FileMode.Create);

                //export values
                using (StreamWriter output = new StreamWriter(outputFile))
                {
                    // The gauge label heads the value column. For example, with gauge 12 the
                    // header field is "E 12", or "E 12mm" in mm mode.
                    string gauge = "E " + singlePattern.PatternProject.PatternCollection.MachineData.Attrib.Gauges.Gauge;

                    //write table header
                    if (isStitchLengthInMm)
                    {
                        // Both header variants have 11 fields. The importer treats the first
                        // 11-field line it meets as the header and looks for "mm" in its fifth
                        // field.
                        output.WriteLine("ID;KEY;NP;NPJ;" + gauge + "mm;Description;NPGK;Protect;*;O;set");
                    }
                    else
                    {
                        // The NP header has no "mm" suffix, so an import in NP mode accepts it,
                        // and an import in mm mode rejects it.
                        output.WriteLine("ID;KEY;NP;NPJ;" + gauge + ";Description;NPGK;Protect;*;O;set");
                    }

                    //export all tsl values
                    int index = 1;

                    // Every item in the table is visited, but only visible ones are written and
                    // counted.
                    foreach (ITableItemRefStitchLength item in singleProjectTsl)
                    {
                        // Visibility depends on the filter and on whether the pattern uses the
                        // item's key.
                        if (IsItemVisible(singlePattern, item, isReportingStateProject, filter))
                        {
                            //edited values
                            string npValue = String.Format("{0:N3}", item.GetNpValue(singlePattern) / 100.0);

                            // In mm mode the mm value replaces the NP value in the same column.
                            // For example, GetMmValue 350 gives "3.500". N3 formats with the
                            // current culture, so the decimal and group separators follow it.
                            if (isStitchLengthInMm)
                            {
                                npValue = String.Format("{0:N3}", item.GetMmValue(singlePattern) / 100.0);
                            }

                            // Commas and semicolons in the description are replaced with spaces
                            // before the row is written.
                            string desc = TranslationManager.GetTextByGID(item.GetDescription(singlePattern)!).Replace(',', ' ').Replace(';', ' ');

                            //value settings preparation
                            string vs = GetPowerTensionSettings(item.GetPowerTensionSettings(singlePattern));

                            //protect state
                            bool isProtect = item.GetIsProtect(singlePattern)!;

                            //actual values if no filter applied
                            if (isReportingStateProject)
                            {
                                //get pattern gauge value
                                var patternGaugeId = singlePattern?.PatternProject.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;
                                // Takes the first stored record whose GaugeId equals the pattern's
                                // gauge. With no gauge collection the id falls back to 0; with no
                                // match, the edited values from above stay.
                                var gaugeNpMmValues = item.MainNode.GaugeNpMmValues.FirstOrDefault(_value => _value.GaugeId == patternGaugeId);

                                //replace values with edited or actual values
                                if (gaugeNpMmValues != null)
                                {
                                    // In NP mode only a non-null stored NpValue overrides. For
                                    // example, NpValue 275 becomes "2.750".
                                    if (!isStitchLengthInMm && gaugeNpMmValues.NpValue != null)
                                    {
                                        npValue = String.Format("{0:N3}", (gaugeNpMmValues.NpValue.Value) / 100.0);
                                    }
                                }

                                // In mm mode only a non-null stored MmValue overrides; the NP
                                // value is never written in this mode.
                                if (isStitchLengthInMm && gaugeNpMmValues != null)
                                {
                                    if (gaugeNpMmValues.MmValue != null)
                                    {
                                        npValue = String.Format("{0:N3}", (gaugeNpMmValues.MmValue.Value) / 100.0);
                                    }
                                }

                                // Reporting mode also takes description, setting and protect state
                                // from MainNode, even when no gauge record matched. Separators are
                                // blanked again so the row keeps 11 fields.
                                desc = TranslationManager.GetTextByGID(item.MainNode.Description).Replace(',', ' ').Replace(';', ' ');
                                // A missing setting falls back to the enum's default value before
                                // it is mapped to text.
                                vs = GetPowerTensionSettings(item.MainNode.PowerTensionSettings.GetValueOrDefault());
                                // A missing protect state is written as 0.
                                isProtect = item.MainNode.IsProtect.GetValueOrDefault();
                            }

                            //process data
                            int npgk = 0;

                            // A group key of 0 means the item has no group, and the column stays
                            // 0; the importer maps 0 back to key 0.
                            if (item.TableItemStitchLengthGroupKey.Key > 0)
                            {
                                // The indexer lookup expects the group key to exist in the group
                                // table. Any exception it raises ends the export through the catch
                                // block.
                                npgk = singleProjectNpgk![item.TableItemStitchLengthGroupKey].NpgkIndex;
                            }
                            //write line
                            output.WriteLine(index + ";" + item.Key + ";" + item.NpIndex + ";" + vs + ";" + npValue + ";" + desc + ";" + npgk + ";" + Convert.ToByte(isProtect) + ";" + Convert.ToByte(item.IsFavorite) + ";" + Convert.ToByte(item.IsOverwritable) + ";" + Convert.ToByte(item.IsInSetup));

                            // ID counts only written rows, starting at 1, so it is the row's
                            // position in the file and not the item key.
                            index++;
                        }

                    }
                }
            }
            catch (Exception)
            {
                // FileMode.Create has already truncated the file, so a failure leaves a partial or
                // empty file behind.
                outputFile?.Dispose();
                // A missing translation text falls back to an empty string for the message and the
                // caption.
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString() ?? "",
                    TranslationManager.Translation["Error"].ToString() ?? "",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes an np-table root holding one np-entry per visible item, each with a
        /// description/lang element and a values/value element. After the writer closes, the file
        /// is read back and its first line is replaced with a fixed XML declaration.
        /// </summary>
        public void ExportNpTableXml(ISinglePatternData? singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm)
        {
            //Checking
            if (singlePattern?.PatternProject.PatternCollection == null || path == null || path.Length <= 0)
            {
                return;
            }

            // Unlike the CSV export, the group table is not needed, because group indexes are not
            // written to XML.
            var singleProjectTsl = singlePattern?.PatternProject.TableStitchLength;

            //write to XML
            XmlWriterSettings settings = new XmlWriterSettings();
            // Indentation applies only until the root gets text content below; after that, the
            // explicit newline strings shape the layout.
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.NewLineOnAttributes = false;
            settings.OmitXmlDeclaration = false;

            // Cleared in the catch block so the header rewrite after the try runs only on a
            // completely written file.
            bool isSaving = true;
            FileStream? outputFile = null;
            // Built from a fixed declaration plus every line of the written file except the first.
            string fileContentWithHeader;

            try
            {
                // Truncates or creates the target file before anything is written.
                outputFile = new FileStream(path, FileMode.Create);

                using (XmlWriter writer = XmlWriter.Create(outputFile, settings))
                {
                    // Same "E <gauge>" label as the CSV header, but with no unit suffix; it fills
                    // the gauge attribute of every value element.
                    string gauge = "E " + singlePattern.PatternProject.PatternCollection.MachineData.Attrib.Gauges.Gauge;

                    //Write xml content
                    writer.WriteStartDocument();

                    //root element
                    writer.WriteStartElement("np-table");
                    // WriteString closes the np-table start tag first, so this text and the lines
                    // after it are written as character content of np-table, not as real
                    // attributes. Because the element then has mixed content, the writer stops
                    // indenting inside it.
                    writer.WriteString("\n    xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
                    writer.WriteString("\n    xsi:noNamespaceSchemaLocation=\"file:C:\\Program Files (x86)\\Dalranix\\M1plus\\schemas\\snpx_1.0.xsd\"");
                    writer.WriteString("\n    version=\"1.0\"");
                    writer.WriteString("\n    type=\"pattern\" import-behaviour=\"overwrite-table\"");
                    // WriteRaw emits the character unescaped as part of the root's content.
                    writer.WriteRaw(">");

                    // Takes the first two characters of the UI language, for example "de" from
                    // "de-DE". A language string shorter than two characters throws, and the catch
                    // block handles it.
                    string language = TranslationManager.CurrentLanguage.Substring(0, 2);

                    foreach (ITableItemRefStitchLength item in singleProjectTsl)
                    {
                        if (IsItemVisible(singlePattern, item, isReportingStateProject, filter))
                        {
                            //edited values
                            string vs = GetPowerTensionSettings(item.GetPowerTensionSettings(singlePattern));
                            // The favorite attribute is filled from IsFavorite; the item's protect
                            // state is not written to XML.
                            string isProtected = item.IsFavorite ? "true" : "false";
                            string isSintral = item.IsUsedInSintralFunction ? "true" : "false";

                            // The NP value uses two decimals in the current culture, and mm uses
                            // the invariant culture. For example, 350 becomes "3.50" in both when
                            // the culture uses a point. The import parses np and mm with the same
                            // cultures.
                            string npValue = String.Format("{0:N2}", item.GetNpValue(singlePattern) / 100.0);
                            string mmValue = (item.GetMmValue(singlePattern) / 100.0).ToString("0.00", NumberFormatInfo.InvariantInfo);

                            // The full translated description is kept with its commas and
                            // semicolons, because the attribute writer escapes the text.
                            string desc = TranslationManager.GetTextByGID(item.GetDescription(singlePattern)!);

                            string key = item.Key.ToString();

                            //replace values with edited or actual values
                            if (isReportingStateProject)
                            {
                                //value settings preparation
                                vs = GetPowerTensionSettings(item.MainNode.PowerTensionSettings.GetValueOrDefault());

                                //get pattern gauge value
                                var patternGaugeId = singlePattern?.PatternProject.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;
                                // Same gauge lookup as the CSV export. If nothing matches, the
                                // edited np and mm values stay.
                                var gaugeNpMmValues = item.MainNode.GaugeNpMmValues.FirstOrDefault(_value => _value.GaugeId == patternGaugeId);

                                //replace values with edited or actual values
                                if (gaugeNpMmValues != null)
                                {
                                    // Unlike the CSV export, reporting mode here replaces the NP
                                    // and mm values independently, whatever the unit flag says.
                                    if (gaugeNpMmValues.NpValue != null)
                                    {
                                        npValue = String.Format("{0:N2}", (gaugeNpMmValues.NpValue.Value) / 100.0);
                                    }
                                }

                                if (gaugeNpMmValues != null)
                                {
                                    if (gaugeNpMmValues.MmValue != null)
                                    {
                                        // A null MmValue keeps the edited mm value from above.
                                        mmValue = (gaugeNpMmValues.MmValue.Value / 100.0).ToString("0.00", NumberFormatInfo.InvariantInfo);
                                    }
                                }

                                // In reporting mode the description comes from MainNode, while
                                // favorite and sintral still come from the item itself.
                                desc = TranslationManager.GetTextByGID(item.MainNode.Description);
                            }
                            //begin tsl item with entry element
                            writer.WriteString("\n  ");
                            // The entry attributes are index, pts-type, key, favorite and sintral,
                            // which are the names ImportNpTableXml switches on.
                            writer.WriteStartElement("np-entry");
                            writer.WriteAttributeString("index", item.NpIndex.ToString());
                            writer.WriteAttributeString("pts-type", vs);
                            writer.WriteAttributeString("key", key);
                            writer.WriteAttributeString("favorite", isProtected);
                            writer.WriteAttributeString("sintral", isSintral);
                            writer.WriteString("\n    ");
                            writer.WriteStartElement("description");
                            writer.WriteString("\n      ");
                            writer.WriteStartElement("lang");
                            writer.WriteAttributeString("id", language);
                            writer.WriteAttributeString("text", desc); //output the entire Description text (not only the parts, whix are shown in table view)

                            // Closes lang as a self-closing element; the WriteFullEndElement calls
                            // below give description and values explicit end tags.
                            writer.WriteEndElement();
                            writer.WriteString("\n    ");
                            writer.WriteFullEndElement();
                            writer.WriteString("\n    ");
                            writer.WriteStartElement("values");
                            writer.WriteString("\n      ");
                            // One value element per entry, for the pattern's gauge only; stored
                            // values for other gauges are not exported.
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("gauge", gauge);
                            writer.WriteAttributeString("np", npValue);
                            writer.WriteAttributeString("mm", mmValue);
                            writer.WriteEndElement();
                            writer.WriteString("\n    ");
                            writer.WriteFullEndElement();

                            //close entry element
                            writer.WriteString("\n  ");
                            // Ends np-entry after the manual newline and indent that line up its
                            // closing tag.
                            writer.WriteFullEndElement();
                        }
                    }
                    // Puts the root's closing tag on its own line, since the writer adds no
                    // indentation inside mixed content.
                    writer.WriteString("\n");

                    //root element
                    writer.WriteFullEndElement();
                    writer.WriteEndDocument();
                    // Closing flushes the writer and releases the file, so it can be reopened for
                    // reading below.
                    writer.Close();
                    outputFile?.Dispose();
                }

            }
            catch (Exception)
            {
                // Tells the code after the try to skip the header rewrite.
                isSaving = false;
                outputFile?.Dispose();
                PhxMessageBox.Show(TranslationManager.Translation["MainWindow_SaveFailed_MsgBox"].ToString() ?? "",
                    TranslationManager.Translation["Error"].ToString() ?? "",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

            // Nothing is read back or rewritten after a failed write.
            if (!isSaving)
            {
                return;
            }

            //patch command line and fileStream versions into one solution
            //without this, loading and reading of this XMl file doesnt work with .NET framework
            fileContentWithHeader = new string("<?xml version =\"1.0\" encoding=\"utf-8\"?>\n");

            // Reads the just-written file line by line. The first line, which holds the writer's
            // own declaration, is dropped, and line endings become "\n".
            using (StreamReader sr = System.IO.File.OpenText(path))
            {
                bool firstLine = true;

                //read lines from cmdline version (./bin....)
                while (true)
                {
                    // ReadLine returns null at end of file, which ends the loop.
                    string s = sr.ReadLine();

                    if (s == null)
                    {
                        break;
                    }

                    //skip frist line because of xml header
                    if (!firstLine)
                    {
                        // Every line after the first is kept in order, each followed by a newline.
                        fileContentWithHeader += s;
                        fileContentWithHeader += "\n";
                    }

                    // Cleared after the first pass, so only one line is ever skipped.
                    firstLine = false;
                }
            }

            //save patched lines back to file
            using (StreamWriter outputFile2 = new StreamWriter(path, false))
            {
                // Overwrites the file with the fixed declaration followed by the rest of the
                // content; the StreamWriter uses UTF-8 without a byte order mark.
                outputFile2.Write(fileContentWithHeader);
            }
        }

        /// <summary>
        /// Reads the file line by line and uses only lines that split into exactly 11 fields. The
        /// first such line is the header and sets the unit. Each later line updates or creates the
        /// item with the same key. Rows handled before an exception stay applied.
        /// </summary>
        public void ImportNpTableCsv(ISinglePatternData? singlePattern, string path, bool isReportingStateProject, TableFilter filter,
            bool isStitchLengthInMm)
        {
            //Checking
            if (singlePattern?.PatternProject.PatternCollection == null || path == null || path.Length <= 0)
            {
                return;
            }

            var singleProjectTsl = singlePattern?.PatternProject.TableStitchLength;
            var singleProjectNpgk = singlePattern?.PatternProject.TableStitchLengthGroup;

            // Values from the file are written into the gauge record for this id only.
            byte gaugeId = singlePattern!.PatternProject.PatternCollection.MachineData.Attrib.Gauges.GaugeId;

            try
            {
                //read data from file
                using (System.IO.StreamReader sr = new StreamReader(path))
                {
                    string fileContent;
                    // Set until the first 11-field line has been read, so every later 11-field
                    // line is treated as data.
                    bool readHeader = true;
                    // Decided once from the header and applied to every data row.
                    bool readMm = false;

                    while (true)
                    {
                        // The null check below ends the loop at end of file.
                        fileContent = sr.ReadLine()!;

                        if (fileContent == null)
                        {
                            break;
                        }

                        //get columns
                        string[] columns = fileContent.Split(';');

                        // Blank lines and lines with another field count are skipped silently. The
                        // export blanks semicolons in descriptions so its rows keep 11 fields.
                        if (columns.Length == 11)
                        {
                            if (readHeader)
                            {
                                //read header
                                string unit = columns[4];
                                // Looks for "mm" anywhere in the unit field. For example, "E 12mm"
                                // finds it at index 4 and sets readMm, while "E 12" gives -1.
                                int countMm = unit.IndexOf("mm", StringComparison.Ordinal);

                                // The length test adds nothing once IndexOf has found a match,
                                // since a match implies a non-empty string.
                                if (-1 != countMm && 0 < unit.Length)
                                {
                                    readMm = true;
                                }

                                //for Np only
                                if (!readMm && isStitchLengthInMm)
                                {
                                    // A file without mm values cannot be imported in mm mode; the
                                    // message is shown and reading stops.
                                    PhxMessageBox.Show(TranslationManager.Translation["ExportNp_NpValue_MsgBox"].ToString() ?? "",
                                        TranslationManager.Translation["Error"].ToString() ?? "",
                                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    // Leaving at the header means no data row from the file is
                                    // applied.
                                    break;
                                }

                                //for Mm only
                                if (readMm && !isStitchLengthInMm)
                                {
                                    // The reverse mismatch: mm values cannot be imported while NP
                                    // values are shown.
                                    PhxMessageBox.Show(TranslationManager.Translation["ExportNp_MmValue_MsgBox"].ToString() ?? "",
                                        TranslationManager.Translation["Error"].ToString() ?? "",
                                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                                    break;
                                }

                                // All 11-field lines after this one go to the data branch.
                                readHeader = false;
                            }
                            else
                            {
                                //read data
                                Key16 key = new Key16 { Key = Convert.ToUInt16(columns[1]) };
                                // Stays null when the NP column is empty, which clears the item's
                                // NpIndex below.
                                ushort? npValue = null;

                                if (0 < columns[2].Length)
                                {
                                    // Convert.ToUInt16 throws on non-integer text; the catch block
                                    // shows the exception message and earlier rows stay applied.
                                    npValue = Convert.ToUInt16(columns[2]);
                                }

                                // Indexes of 255 or more are treated as "no index", so 255 becomes
                                // null. A null value compares false and stays null.
                                if (npValue >= 255)
                                {
                                    npValue = null;
                                }

                                // Text that none of the known strings matches maps to Variable.
                                PowerTensionSettingsMode mode = GetPowerTensionSettings(columns[3]);

                                // Parses with the current culture and scales to hundredths by a
                                // truncating cast. For example, "3.500" gives 350, and an empty
                                // field gives 0.
                                ushort tslValue = 0 < columns[4].Length ? (ushort)(Convert.ToDouble(columns[4]) * 100) : (ushort)0;

                                // The description text is stored exactly as read into
                                // MainNode.Description.
                                string desc = columns[5];
                                // A group index that is not a whole number throws and aborts the
                                // rest of the import.
                                ushort npgk = Convert.ToUInt16(columns[6]);
                                // Each flag is true for any value above 0, so "2" reads as true.
                                // Non-numeric text throws.
                                bool prot = (Convert.ToUInt16(columns[7]) > 0);
                                bool fav = (Convert.ToUInt16(columns[8]) > 0);
                                bool over = (Convert.ToUInt16(columns[9]) > 0);
                                bool repl = (Convert.ToUInt16(columns[10]) > 0);

                                // Matches on the numeric key value; when several items share it,
                                // the first one wins.
                                ITableItemRefStitchLength existingItem = singleProjectTsl.FirstOrDefault(i => i.Key.Key == key.Key)!;
                                bool isNewItem = false;

                                if (existingItem == null)
                                {
                                    // CreateItem only builds the item; it joins the table through
                                    // Add at the end of this row.
                                    existingItem = singleProjectTsl.CreateItem()!;
                                    existingItem.Key = key;
                                    isNewItem = true;
                                }

                                // Overwrites NpIndex even when it is null, so an empty column
                                // clears an existing index.
                                existingItem.NpIndex = npValue;
                                existingItem.MainNode.PowerTensionSettings = mode;

                                IStitchLengthGaugeNpMmValue? gaugeValues = null;

                                // Finds the record for the pattern's gauge; records for other
                                // gauges are left untouched.
                                gaugeValues = existingItem.MainNode.GaugeNpMmValues.FirstOrDefault(a => a.GaugeId == gaugeId);

                                if (gaugeValues == null)
                                {
                                    // Creates and attaches a record when the item has none for
                                    // this gauge yet.
                                    gaugeValues = existingItem.MainNode.CreateGaugeNpMmValue(gaugeId);
                                    existingItem.MainNode.AddGaugeNpMmValue(gaugeValues);
                                }

                                // Only the file's unit is written; the other unit's stored value
                                // stays as it was. A value of 0 becomes null.
                                if (readMm)
                                {
                                    gaugeValues.MmValue = (0 < tslValue ? tslValue : null);
                                }
                                else
                                {
                                    gaugeValues.NpValue = (0 < tslValue ? tslValue : null);
                                }

                                existingItem.MainNode.Description = desc;

                                // NPGK 0 means "no group" and resets the key to 0, mirroring the
                                // export.
                                if (npgk == 0)
                                {
                                    existingItem.TableItemStitchLengthGroupKey = (Key16)0;
                                }
                                else
                                {
                                    // Looks for an existing group with this NpgkIndex; Key16.Empty
                                    // signals that none was found.
                                    Key16 gotNpgk = singleProjectNpgk!.FirstOrDefault(i => i.NpgkIndex == npgk)?.Key ?? Key16.Empty;

                                    if (Key16.Empty.Key == gotNpgk.Key)
                                    {
                                        //Workaround for incompatibility between:
                                        //NPGK ('Protect' attribute); 
                                        //Np grouping (when exporting) and
                                        //TSL/NPGK ('SamplingDetectionMode_FreeArm') (when importing)
                                        gotNpgk = singleProjectNpgk.GetNextFreeKey();

                                        // Creating the group with the read index means later rows
                                        // with the same NPGK find it in the lookup above instead
                                        // of creating another group.
                                        var item1 = singleProjectNpgk.CreateItem(gotNpgk);

                                        item1.NpgkIndex = npgk;
                                    }

                                    // Both the found key and the newly created key end up on the
                                    // item.
                                    existingItem.TableItemStitchLengthGroupKey = gotNpgk;
                                }

                                // Protect is stored on MainNode, while the other three flags are
                                // stored on the item itself, matching where the export reads them.
                                existingItem.MainNode.IsProtect = prot;
                                existingItem.IsFavorite = fav;
                                existingItem.IsOverwritable = over;
                                existingItem.IsInSetup = repl;

                                // Only items created in this row are added; existing items were
                                // changed in place.
                                if (isNewItem)
                                {
                                    singleProjectTsl.Add(existingItem);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the exception's own message and returns; no rows are rolled back.
                PhxMessageBox.Show(ex.Message, TranslationManager.Translation["Error"].ToString() ?? "",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Loads the whole file into an XmlDocument and, if the root is np-table, processes its
        /// np-entry children. Each entry's attributes are read first. Entries with a non-empty key
        /// then update or create the matching item, and their description and values children fill
        /// the text and the current gauge's values.
        /// </summary>
        public void ImportNpTableXml(ISinglePatternData singlePattern, string path, bool isReportingStateProject, TableFilter filter, bool isStitchLengthInMm)
        {
            if (singlePattern?.PatternProject.PatternCollection == null || path == null || path.Length <= 0)
            {
                return;
            }

            var singleProjectTsl = singlePattern?.PatternProject.TableStitchLength;

            byte gaugeId = singlePattern!.PatternProject.PatternCollection.MachineData.Attrib.Gauges.GaugeId;

            try
            {
                //read data from file
                using (System.IO.StreamReader sr = new StreamReader(path))
                {
                    // The whole file is read into memory before parsing.
                    string fileContent = sr.ReadToEnd();

                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, the document does not fetch external resources such as
                    // DTDs while loading.
                    xmlDoc.XmlResolver = null;
                    // Malformed XML throws, and the catch block shows the parser's message.
                    xmlDoc.LoadXml(fileContent);

                    XmlNode? rootNode = xmlDoc.DocumentElement;

                    // A root with another name makes the import do nothing, without a message.
                    if (rootNode?.Name == "np-table")
                    {
                        //get all table items
                        var itemList = rootNode.SelectNodes("np-entry");

                        // Only direct np-entry children of the root are returned, and nested ones
                        // are ignored.
                        if (itemList != null)
                        {
                            //foreach item read main attributes
                            foreach (XmlNode item in itemList)
                            {
                                // These defaults apply whenever an attribute is missing, so an
                                // existing item gets a null index, Variable mode and false flags.
                                ushort? npValue = null;
                                PowerTensionSettingsMode mode = PowerTensionSettingsMode.Variable;
                                Key16 key = Key16.Empty;
                                bool favorite = false;
                                bool sintral = false;

                                // Entries with no child nodes are skipped entirely, even if their
                                // attributes carry a key.
                                if (item.Attributes != null && item.HasChildNodes)
                                {
                                    // Attributes are read in document order; unknown names fall
                                    // through the switch.
                                    for (int p = 0; p < item.Attributes.Count; p++)
                                    {
                                        string attrName = item.Attributes[p].Name;
                                        string attrValue = item.Attributes[p].Value;

                                        switch (attrName)
                                        {
                                            case "index":
                                                //read item attributes
                                                if (0 < attrValue.Length)
                                                {
                                                    // A non-integer index throws and aborts the rest of
                                                    // the import. Unlike the CSV import, values of 255
                                                    // or more are kept.
                                                    npValue = Convert.ToUInt16(attrValue);
                                                }
                                                else
                                                {
                                                    npValue = null;
                                                }
                                                break;
                                            case "pts-type":
                                                // Unknown pts-type text maps to Variable.
                                                mode = GetPowerTensionSettings(attrValue);
                                                break;
                                            case "key":
                                                // An entry whose key is 0 or missing stays equal to
                                                // Key16.Empty and is skipped below.
                                                key.Key = Convert.ToUInt16(attrValue);
                                                break;
                                            case "favorite":
                                                // Only the exact lowercase text "true" counts, so
                                                // "True" reads as false.
                                                favorite = ("true" == attrValue);
                                                break;
                                            case "sintral":
                                                sintral = ("true" == attrValue);
                                                break;
                                        }
                                    }

                                    //check if is valid item, if yes process
                                    if (key.Key != Key16.Empty.Key)
                                    {
                                        //detect if item should be created
                                        ITableItemRefStitchLength existingItem = singleProjectTsl.FirstOrDefault(i => i.Key.Key == key.Key)!;
                                        // Existing items are updated in place; only new ones are
                                        // added after their children are read.
                                        bool isNewItem = false;

                                        if (existingItem == null)
                                        {
                                            // The new item gets the key read from the entry.
                                            existingItem = singleProjectTsl.CreateItem()!;
                                            existingItem.Key = key;
                                            isNewItem = true;
                                        }

                                        // Like the CSV import, this overwrites the index even when
                                        // it is null.
                                        existingItem.NpIndex = npValue;
                                        existingItem.MainNode.PowerTensionSettings = mode;
                                        existingItem.IsFavorite = favorite;
                                        // Sintral usage comes only from XML, because the CSV
                                        // format has no column for it.
                                        existingItem.IsUsedInSintralFunction = sintral;

                                        //get item values subentry in item main tag
                                        IStitchLengthGaugeNpMmValue? gaugeValues = null;

                                        // All values from the entry go into the record for the
                                        // pattern's gauge.
                                        gaugeValues = existingItem.MainNode.GaugeNpMmValues.FirstOrDefault(a => a.GaugeId == gaugeId);

                                        if (gaugeValues == null)
                                        {
                                            // Created and attached before the children are read,
                                            // so value elements always have a record to write to.
                                            gaugeValues = existingItem.MainNode.CreateGaugeNpMmValue(gaugeId);
                                            existingItem.MainNode.AddGaugeNpMmValue(gaugeValues);
                                        }

                                        //foreach item subentry
                                        for (int i = 0; i < item.ChildNodes.Count; i++)
                                        {
                                            // Child nodes with other names, such as comments or
                                            // text, fall through the switch.
                                            string subEntryName = item.ChildNodes[i]?.Name;

                                            switch (subEntryName)
                                            {
                                                // Every lang element's text attribute is applied in
                                                // order, so with several languages the last one
                                                // wins. The id attribute is not compared.
                                                case "description":

                                                    // Taken from the same index just matched in the
                                                    // switch.
                                                    XmlNode descriptionNode = item.ChildNodes[i];

                                                    //itterate through desc to find matching language id
                                                    for (int y = 0; y < descriptionNode.ChildNodes.Count; y++)
                                                    {

                                                        // Only lang children are examined; other nodes
                                                        // inside description are skipped.
                                                        if (descriptionNode.ChildNodes[y]?.Name == "lang")
                                                        {
                                                            XmlNode langNode = descriptionNode.ChildNodes[y];

                                                            // A lang element with no text attribute leaves the
                                                            // description unchanged.
                                                            for (int p = 0; p < langNode.Attributes.Count; p++)
                                                            {
                                                                string attrName = langNode.Attributes[p].Name;
                                                                string attrValue = langNode.Attributes[p].Value;

                                                                switch (attrName)
                                                                {
                                                                    case "text":
                                                                        existingItem.MainNode.Description = attrValue;
                                                                        break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    break;

                                                // Every value element is applied in turn, and its
                                                // gauge attribute is not compared. The last
                                                // element's np and mm values therefore end up in the
                                                // current gauge's record.
                                                case "values":

                                                    // The element matched as "values" in the switch.
                                                    XmlNode valuesNode = item.ChildNodes[i];

                                                    //itterate through all values to find matching gauge
                                                    for (int y = 0; y < valuesNode.ChildNodes.Count; y++)
                                                    {
                                                        // Only value elements are read; other child nodes
                                                        // are skipped.
                                                        if (valuesNode.ChildNodes[y]?.Name == "value")
                                                        {
                                                            XmlNode

                                                                valueNode = valuesNode.ChildNodes[y];
                                                            //read values attributes
                                                            for (int p = 0; p < valueNode.Attributes.Count; p++)
                                                            {
                                                                string attrName = valueNode.Attributes[p].Name;
                                                                string attrValue = valueNode.Attributes[p].Value;

                                                                switch (attrName)
                                                                {
                                                                    case "np":
                                                                        if (0 < attrValue.Length)
                                                                        {
                                                                            // Parses with the current culture, as the export
                                                                            // formatted it, then scales to hundredths by a
                                                                            // truncating cast. For example, "3.50" gives 350.
                                                                            gaugeValues.NpValue = (ushort)(Convert.ToDouble(attrValue) * 100);
                                                                        }
                                                                        else
                                                                        {
                                                                            // An empty np attribute clears the stored value; a
                                                                            // missing attribute leaves it unchanged.
                                                                            gaugeValues.NpValue = null;
                                                                        }
                                                                        break;
                                                                    case "mm":
                                                                        if (0 < attrValue.Length)
                                                                        {
                                                                            // Parsed with the invariant culture, which matches
                                                                            // the export's "0.00" invariant format. For example,
                                                                            // "2.75" gives 275.
                                                                            gaugeValues.MmValue = (ushort)(Convert.ToDouble(attrValue, NumberFormatInfo.InvariantInfo) * 100);
                                                                        }
                                                                        else
                                                                        {
                                                                            // An empty mm attribute clears the stored value.
                                                                            gaugeValues.MmValue = null;
                                                                        }
                                                                        break;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    break;
                                            }
                                        }

                                        // The item enters the table only after its attributes and
                                        // child values are set.
                                        if (isNewItem)
                                        {
                                            singleProjectTsl.Add(existingItem);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the exception message; entries processed before the failure stay applied.
                PhxMessageBox.Show(ex.Message, TranslationManager.Translation["Error"].ToString() ?? "",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Decides whether an export includes an item. Setup shows items that the pattern uses, are
        /// in setup or are used in a sintral function. Used adds favorites to those. Own shows
        /// non-firmware items and Standard shows firmware items, whether the pattern uses them or
        /// not. Any other filter value hides everything.
        /// </summary>
        public static bool IsItemVisible(ISinglePatternData? singlePattern, ITableItemRefStitchLength item, bool isReportingStateProject, TableFilter filter)
        {
            //Rules
            //if an item is used in the pattern, then always show and do not filter
            bool isUsedInPattern = false;
            // Without a pattern, no item counts as used, so only the item's own flags decide.
            if (singlePattern != null)
            {
                // An item counts as used when its key appears among the pattern's
                // stitch length table keys.
                if (singlePattern.UsedInformation
                    .GetUsedTableKeys(TableKind.StitchLength).Contains(item.Key)) // NeedlePenetration (other version): the stitch length table, whose items this exports
                {
                    // Use by the pattern only matters for the Setup and Used filters.
                    isUsedInPattern = true;
                }
            }

            //according to selected filter etc.
            return filter switch
            {
                TableFilter.Setup => (isUsedInPattern ||
                                          item.IsInSetup ||
                                          item.IsUsedInSintralFunction)
                                          ,
                TableFilter.Own => (!item.IsFirmware
                                        ),
                TableFilter.Standard => (item.IsFirmware
                                        ),
                TableFilter.Used => (isUsedInPattern ||
                                          item.IsUsedInSintralFunction ||
                                          item.IsInSetup ||
                                          item.IsFavorite)
                                   ,
                _ => (false)
            };
        }

        /// <summary>
        /// Maps a setting mode to the text written in the CSV column and the pts-type attribute.
        /// Unknown modes are written as "==", the Variable text.
        /// </summary>
        private static string GetPowerTensionSettings(PowerTensionSettingsMode mode)
        {
            return mode switch
            {
                PowerTensionSettingsMode.Variable => "==",
                PowerTensionSettingsMode.Fixed => "!",
                PowerTensionSettingsMode.SwingStroke => "extra row",
                _ => "=="
            };
        }

        /// <summary>
        /// The inverse of the mapping above, used by both imports. For example, "extra row" returns
        /// SwingStroke, and any unknown or empty text returns Variable, so every known mode
        /// survives a round trip.
        /// </summary>
        private static PowerTensionSettingsMode GetPowerTensionSettings(string str)
        {
            return str switch
            {
                "==" => PowerTensionSettingsMode.Variable,
                "!" => PowerTensionSettingsMode.Fixed,
                "extra row" => PowerTensionSettingsMode.SwingStroke,
                _ => PowerTensionSettingsMode.Variable
            };
        }
    }

}
