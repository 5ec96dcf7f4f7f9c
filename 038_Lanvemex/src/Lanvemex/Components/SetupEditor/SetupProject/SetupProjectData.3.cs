/*
 * Reads carriage-speed rows, speed settings and reclaiming rows from child elements of XML
 * sections into the project's tables and Msec fields, sets Visibility flags from attributes on the
 * document root, and writes tables and settings back out as XML sections. Each loader walks the
 * children of the section it is given, parses numbers with the invariant culture, and on the first
 * unparseable value puts the section name into ErrorMessage and returns false; rows added before
 * that point stay in their table. SaveNode maps one section name to its save method, while SaveAll
 * runs the save methods in a fixed order and appends every non-null section. Save methods return
 * null when their table is empty or, for some, when no section of that name was loaded, so those
 * sections are left out of the output.
 */
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.SetupEditor.SetupProject
{
    public partial class SetupProjectData : BindingBase
    {
        /// <summary>
        /// Turns each child whose local name, after its first four characters, parses as a ushort
        /// into an Index-type row; for example, a child named ABCD12 gives Index 12 and
        /// MsecIndexString "12". Children whose suffix is not a number are skipped without error,
        /// and a name shorter than four characters makes Substring throw. Returns true when every
        /// numbered child parsed.
        /// </summary>
        private bool LoadCarriageSpeedTable(XElement rootElement)
        {
            foreach (var xCarriageSpeed in rootElement.Elements())
            {
                // ushort.TryParse fails for negative numbers or values above 65535, so such
                // children are skipped rather than rejected.
                var isValueAvailable = ushort.TryParse(xCarriageSpeed.Name.LocalName.Substring(4), out var ushortValue);
                if (isValueAvailable)
                {
                    var valueAttribute = xCarriageSpeed.Attribute("Value");
                    var comment = xCarriageSpeed.Attribute("Comment");

                    // A missing Value attribute becomes an empty string, which fails to parse, so
                    // a numbered child without Value aborts the load. Only a leading sign and a
                    // decimal point are allowed: "12.5" and "-3" parse, while "1,5", "1e3" and "
                    // 12.5" with leading white space do not.
                    var hasParsedValue = double.TryParse(valueAttribute?.Value ?? string.Empty, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out var doubleValue);
                    if (!hasParsedValue)
                    {
                        // The message carries the section tag and the parsed index, for example
                        // "_MSECIND-DATA_: 12". Rows added from earlier children remain in
                        // TableCarriageSpeed after the early return.
                        ErrorMessage = $"_MSECIND-DATA_: {ushortValue}";
                        return false;
                    }

                    var itm = TableCarriageSpeed.CreateNewItem();

                    itm.Index = ushortValue;
                    itm.ItemType = CarriageSpeedType.Index;
                    itm.MsecIndexString = ushortValue.ToString();
                    itm.Speed = doubleValue;

                    // Description is set only for a present, non-empty Comment; otherwise the item
                    // keeps whatever CreateNewItem gave it.
                    if (!string.IsNullOrEmpty(comment?.Value))
                    {
                        itm.Description = comment.Value;
                    }

                    TableCarriageSpeed.AddItem(itm);
                }
            }

            return true;
        }

        /// <summary>
        /// Switches on the exact child name: MSECI, MSECC and MSECK set scalar fields on Msec,
        /// MSEC0 and MSEC1 add rows to TableCarriageSpeed, and any other name is ignored. The
        /// scalar cases accept a missing Value attribute and then keep the previous Msec value.
        /// </summary>
        private bool LoadCarriageSpeedConfiguration(XElement rootElement)
        {
            foreach (var xCarriageSpeedElement in rootElement.Elements())
            {
                var localName = xCarriageSpeedElement.Name.LocalName;


                switch (localName)
                {
                    // A missing Value leaves Msec.MSECI unchanged, but a Value that is present and
                    // fails to parse, including an empty string, aborts with the element name in
                    // ErrorMessage.
                    case "MSECI":
                        {
                            var valueAttribute = xCarriageSpeedElement.Attribute("Value");
                            if (valueAttribute != null)
                            {
                                var hasParsedValue = double.TryParse(valueAttribute.Value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out var doubleValue);
                                if (!hasParsedValue)
                                {
                                    ErrorMessage = "_MSEC-DATA_: " + xCarriageSpeedElement.Name.LocalName;
                                    return false;
                                }
                                Msec.MSECI = doubleValue;
                            }

                            var comment = xCarriageSpeedElement.Attribute("Comment");
                            // Nothing follows the switch inside the loop, so continue here acts
                            // the same as break. An empty or missing Comment leaves the previous
                            // MSECIComment in place.
                            if (string.IsNullOrEmpty(comment?.Value))
                            {
                                continue;
                            }
                            Msec.MSECIComment = comment.Value;
                        }
                        break;
                    // Same rules as MSECI, applied to MSECC and MSECCComment.
                    case "MSECC":
                        {
                            var valueAttribute = xCarriageSpeedElement.Attribute("Value");
                            if (valueAttribute != null)
                            {
                                var hasParsedValue = double.TryParse(valueAttribute.Value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out var doubleValue);
                                if (!hasParsedValue)
                                {
                                    ErrorMessage = "_MSEC-DATA_: " + xCarriageSpeedElement.Name.LocalName;
                                    return false;
                                }
                                Msec.MSECC = doubleValue;
                            }

                            var comment = xCarriageSpeedElement.Attribute("Comment");
                            if (string.IsNullOrEmpty(comment?.Value))
                            {
                                continue;
                            }
                            Msec.MSECCComment = comment.Value;
                        }
                        break;
                    // Value holds two comma-separated parts, a speed parsed as double and a row
                    // count parsed as ushort; for example "2.5,10" sets MSECK to 2.5 and MSECKRows
                    // to 10. Unlike MSECI and MSECC, an empty Value is skipped rather than
                    // rejected.
                    case "MSECK":
                        {
                            var valueAttribute = xCarriageSpeedElement.Attribute("Value");
                            var valueAttributeString = valueAttribute?.Value;
                            if (!string.IsNullOrEmpty(valueAttributeString))
                            {
                                var split = valueAttribute.Value.Split(",".ToCharArray());
                                // Any other number of parts aborts the load; "2.5" and "2.5,10,3"
                                // both fail here.
                                if (split.Length != 2)
                                {
                                    ErrorMessage = "_MSEC-DATA_: " + xCarriageSpeedElement.Name.LocalName;
                                    return false;
                                }

                                var hasParsedValue = double.TryParse(split[0], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out var doubleValue);
                                if (!hasParsedValue)
                                {
                                    ErrorMessage = "_MSEC-DATA_: " + xCarriageSpeedElement.Name.LocalName;
                                    return false;
                                }
                                // MSECK is stored before the row count is checked, so a bad second
                                // part returns false with the new MSECK already set.
                                Msec.MSECK = doubleValue;

                                // The row count uses the current culture and integer style, so
                                // "10" is accepted, while "-1", "70000" and "10.5" fail.
                                var hasParsedValueInt = ushort.TryParse(split[1], out var valueRows);

                                if (!hasParsedValueInt)
                                {
                                    ErrorMessage = "_MSEC-DATA_: " + xCarriageSpeedElement.Name.LocalName;
                                    return false;
                                }

                                Msec.MSECKRows = valueRows;
                            }

                            var comment = xCarriageSpeedElement.Attribute("Comment");
                            if (string.IsNullOrEmpty(comment?.Value))
                            {
                                continue;
                            }
                            Msec.MSECKComment = comment.Value;
                        }
                        break;
                    // Both names share one block. Unlike the scalar cases, a missing Value becomes
                    // an empty string and aborts the load. The values are stored as table rows
                    // with a fixed Index of 0 or 1 and the enum member name as MsecIndexString, so
                    // they sit in TableCarriageSpeed beside the numbered rows.
                    case "MSEC0":
                    case "MSEC1":
                        {
                            var valueAttribute = xCarriageSpeedElement.Attribute("Value");
                            var comment = xCarriageSpeedElement.Attribute("Comment");

                            var valueAttributeString = valueAttribute?.Value ?? string.Empty;

                            var hasParsedValue = double.TryParse(valueAttributeString, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out var doubleValue);
                            if (!hasParsedValue)
                            {
                                ErrorMessage = "_MSEC-DATA_: " + xCarriageSpeedElement.Name.LocalName;
                                return false;
                            }

                            var itm = TableCarriageSpeed.CreateNewItem();

                            // The case labels admit only MSEC0 and MSEC1, so the else branch
                            // always means MSEC1.
                            if (xCarriageSpeedElement.Name.LocalName == "MSEC0")
                            {
                                itm.ItemType = CarriageSpeedType.MSEC0;
                                itm.Index = 0;
                                itm.MsecIndexString = CarriageSpeedType.MSEC0.ToString();
                            }
                            else
                            {
                                itm.ItemType = CarriageSpeedType.MSEC1;
                                itm.Index = 1;
                                itm.MsecIndexString = CarriageSpeedType.MSEC1.ToString();
                            }

                            itm.Speed = doubleValue;

                            if (!string.IsNullOrEmpty(comment?.Value))
                            {
                                itm.Description = comment.Value;
                            }

                            TableCarriageSpeed.AddItem(itm);
                        }
                        break;
                    default:
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Turns each child that has a Value attribute and whose name, after its first three
        /// characters, parses as a ushort into a TableReclaiming row; for example, a child named
        /// ABC7 gives Index 7. Children without Value or without a numeric suffix are skipped, but
        /// a Value that fails to parse aborts with "_PNP-DATA_: " and the index in ErrorMessage.
        /// </summary>
        private bool LoadReclaiming(XElement rootElement)
        {
            foreach (var xReclaiming in rootElement.Elements())
            {
                var value = xReclaiming.Attribute("Value");
                var comment = xReclaiming.Attribute("Comment");

                // The null check on value comes first, so Substring runs only for children that
                // have a Value. A name shorter than three characters with a Value makes Substring
                // throw.
                if (value != null && ushort.TryParse(xReclaiming.Name.LocalName.Substring(3), out var ushortValue))
                {
                    var hasParsedValue = double.TryParse(value.Value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo, out var doubleValue);

                    if (!hasParsedValue)
                    {
                        ErrorMessage = $"_PNP-DATA_: {ushortValue}";
                        return false;
                    }

                    var itm = TableReclaiming.CreateNewItem();

                    itm.Index = ushortValue;
                    itm.Value = doubleValue;

                    if (!string.IsNullOrEmpty(comment?.Value))
                    {
                        itm.Description = comment.Value;
                    }

                    TableReclaiming.AddItem(itm);
                }
            }

            return true;
        }

        /// <summary>
        /// Sets Visibility flags from attributes on the document root, and a missing attribute
        /// always yields false. Every flag is assigned on each call except ShowAsconLeftSide and
        /// ShowAsconRightSide, which are set only when ShowAscon is true and otherwise keep their
        /// previous values.
        /// </summary>
        private void LoadAttributes(XElement xDocRoot)
        {
            // Case-sensitive exact match, so "01" or " 1" do not count as "1".
            bool IsAttributeValueSet(XElement root, string attributeName, string attributeValue)
            {
                var att = root.Attribute(attributeName);
                return att != null && att.Value == attributeValue;
            }

            // A value that is not an integer counts as false instead of throwing. int.TryParse
            // uses the current culture here.
            bool IsAttributeValueGreater(XElement root, string attributeName, int attributeValue)
            {
                var att = root.Attribute(attributeName);
                if (att != null)
                {
                    if (!int.TryParse(att.Value, out int value))
                        return false;

                    return value > attributeValue;
                }

                return false;
            }

            Visibility.ShowTakeDownAux = IsAttributeValueGreater(xDocRoot, "SD_e_SYS_HilfsabzugTyp", 0);
            Visibility.ShowTakeDownBelt = IsAttributeValueSet(xDocRoot, "SD_e_SYS_BandabzugTyp", "1");
            Visibility.HasComb = IsAttributeValueSet(xDocRoot, "SD_e_SYS_KammTyp", "1");
            Visibility.ShowStitchLengthSecond = IsAttributeValueSet(xDocRoot, "SD_e_SYS_ZweiteFestigkeitTyp", "1");
            Visibility.ShowReclaiming = IsAttributeValueSet(xDocRoot, "SD_e_SYS_VorkulierenTyp", "1");
            Visibility.ShowStitchLengthInMm = IsAttributeValueSet(xDocRoot, "SD_b_BO_SetupNPInMM", "1");
            Visibility.ShowFournisseur = IsAttributeValueSet(xDocRoot, "SD_e_SYS_FournisseurModus", "1");
            // ShowAscon needs a value above 6. The left side then needs a value above 7, and the
            // right side needs exactly "7" or "9": a value of 7 shows only the right side, 8 only
            // the left, 9 both, and 10 only the left.
            Visibility.ShowAscon = IsAttributeValueGreater(xDocRoot, "SD_e_SYS_AutoGarnUeberwachung", 6);
            if (Visibility.ShowAscon)
            {
                Visibility.ShowAsconLeftSide = IsAttributeValueGreater(xDocRoot, "SD_e_SYS_AutoGarnUeberwachung", 7);
                Visibility.ShowAsconRightSide = IsAttributeValueSet(xDocRoot, "SD_e_SYS_AutoGarnUeberwachung", "7") ||
                                                IsAttributeValueSet(xDocRoot, "SD_e_SYS_AutoGarnUeberwachung", "9");
            }
            // ShowYPI and IsAdfMachine use the same attribute and the same test, so after this
            // call they always hold the same value.
            Visibility.ShowYPI = IsAttributeValueSet(xDocRoot, "SD_b_SYS_AFDFMaschine", "1");
            Visibility.IsTandemMode = IsAttributeValueGreater(xDocRoot, "SD_e_SYS_TandemModus", 0);
            Visibility.IsAdfMachine = IsAttributeValueSet(xDocRoot, "SD_b_SYS_AFDFMaschine", "1");
            Visibility.ShowPresserFootCorrection = IsAttributeValueGreater(xDocRoot, "SD_e_SYS_EinstreiferTyp", 0);
        }

        /// <summary>
        /// Builds the XML section for one section name by dispatching on its exact, case-sensitive
        /// local name, so "_WpF-DATA_" must keep its lowercase p. Unknown names return null, and so
        /// can a matched save method when it has nothing to write. The names _MC1, _YLCOPDATA,
        /// _YLCNPC and _MC2 are passed on to SaveOriginalElement unchanged.
        /// </summary>
        public XElement SaveNode(XElement root)
        {
            return root.Name.LocalName switch
            {
                "_RS-DATA_" => Save_RS_DATA_(),
                "_MSEC-DATA_" => Save_MSEC_DATA_(),
                "_MSECK-DATA_" => Save_MSECK_DATA_(),
                "_MSECIND-DATA_" => Save_MSECIND_DATA_(),
                "_PNP-DATA_" => SaveReclaiming(),
                "_VCI-DATA_" => SaveRackingCorrection(),
                "_WMF-DATA_" => SaveTakeDownMain(),
                "_WBF-DATA_" => SaveTakeDownBelt(),
                "_WpF-DATA_" => SaveTakeDownAuxiliary(),
                "_NP-DATA_" => SaveStitchLength(),
                "_NPS-DATA_" => SaveStitchLengthSecond(),
                "_NPGK-DATA_" => SaveStitchLengthGroup(),
                "_MC1-DATA_" => SaveOriginalElement(root.Name.LocalName),
                "_COMMENT-DATA_" => SaveComment(),
                "_NPK-DATA_" => SaveNpk(),
                "_NPSK-DATA_" => SaveNpsk(),
                "_NPR-DATA_" => SaveNpr(),
                "_WM-DATA_" => SaveWM(),
                "_ESCI-DATA_" => SavePresserFootCorrection(),
                "_SFOINIT-DATA_" => SaveSFOIIndex(),
                "_SFOI-DATA_" => SaveSFOI(),
                "_SFYGA-DATA_" => SaveSFYGA(),
                "_YPI-DATA_" => SaveYpi(),
                "_YCI-DATA_" => SaveYci(),
                "_YCI2-DATA_" => SaveYci2(),
                "_YCLI-DATA_" => SaveYcli(),
                "_YDI-DATA_" => SaveYdi(),
                "_YW-DATA_" => SaveYw(),
                "_YLCOPMODE-DATA_" => SaveAsconMode(),
                "_YLCOPDATA-DATA_" => SaveOriginalElement(root.Name.LocalName),
                "_YLCLEFTYC-DATA_" => SaveAsconWheelToYCConfig(true),
                "_YLCRIGHTYC-DATA_" => SaveAsconWheelToYCConfig(false),
                "_YLCCOMMON-DATA_" => SaveAsconCorrectionConfig(),
                "_YLCLEFTCOR-DATA_" => SaveAsconCorrections(true),
                "_YLCRIGHTCOR-DATA_" => SaveAsconCorrections(false),
                "_YLC5COR-DATA_" => SaveAsconCorrectionOriginal(),
                "_YLC5REGWIDTH-DATA_" => SaveAsconMinWidthOriginal(),
                "_YLCLEFTYARN-DATA_" => SaveYlcYarn(true),
                "_YLCRIGHTYARN-DATA_" => SaveYlcYarn(false),
                "_YLCNPC-DATA_" => SaveOriginalElement(root.Name.LocalName),
                "_YU-DATA_" => SaveYarnCarrierEngagingWidth(),
                "_YO-DATA_" => SaveYarnCarrierLeftEngagingWidth(),
                "_MC2-DATA_" => SaveOriginalElement(root.Name.LocalName),
                _ => null,
            };
        }

        /// <summary>
        /// Calls the same save methods as SaveNode and appends each non-null result to
        /// setupElement, so the output order follows this sequence and not the order sections were
        /// loaded. setupElement is not cleared first, so children it already has stay ahead of the
        /// new sections. The filled element then becomes the root of a new XDocument.
        /// </summary>
        public XDocument SaveAll(XElement setupElement)
        {
            XElement element;

            element = Save_RS_DATA_();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = Save_MSEC_DATA_();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = Save_MSECK_DATA_();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = Save_MSECIND_DATA_();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveReclaiming();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveRackingCorrection();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveTakeDownMain();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveTakeDownBelt();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveTakeDownAuxiliary();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveStitchLength();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveStitchLengthSecond();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveStitchLengthGroup();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveOriginalElement("_MC1-DATA_");
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveComment();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveNpk();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveNpsk();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveNpr();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveWM();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SavePresserFootCorrection();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveSFOIIndex();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveSFOI();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveSFYGA();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYpi();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYci();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYci2();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYcli();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYdi();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYw();
            if (element != null)
                setupElement.Add(element);
            
            element = null;
            element = SaveAsconMode();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveOriginalElement("_YLCOPDATA-DATA_");
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconWheelToYCConfig(true);
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconWheelToYCConfig(false);
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconCorrectionConfig();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconCorrections(true);
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconCorrections(false);
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconCorrectionOriginal();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveAsconMinWidthOriginal();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYlcYarn(true);
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYlcYarn(false);
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveOriginalElement("_YLCNPC-DATA_");
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYarnCarrierEngagingWidth();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveYarnCarrierLeftEngagingWidth();
            if (element != null)
                setupElement.Add(element);

            element = null;
            element = SaveOriginalElement("_MC2-DATA_");
            if (element != null)
                setupElement.Add(element);

            var setupDoc = new XDocument();
            setupDoc.Add(setupElement);
            return setupDoc;
        }

        /// <summary>
        /// Writes one child per carrier, named by its Name, with Value "left,right,NCC". Widths use
        /// one decimal and CultureInfoForSave; with a period as the decimal separator, widths 12.34
        /// and 5 with NCCValue 3 give "12.3,5.0,3". Returns null when the table is empty.
        /// </summary>
        private XElement SaveYarnCarrierEngagingWidth()
        {
            if (!TableYarnCarrier.Items.Any())
                return null;

            var ele = new XElement("_YU-DATA_");

            foreach (var CarrierX in TableYarnCarrier.Items)
            {
                // For names starting with "YW", the first W, which is the second character, is
                // removed; "YW3" becomes "Y3". The item's Name in the table is changed too, not
                // just the output.
                if (CarrierX.Name.StartsWith("YW"))
                {
                    var indexOf = CarrierX.Name.IndexOf("W", System.StringComparison.Ordinal);
                    CarrierX.Name = CarrierX.Name.Remove(indexOf, 1);
                }

                // The carrier name is used as the element name, so it must be a valid XML name or
                // the XElement constructor throws.
                var entry = new XElement(CarrierX.Name);

                var value = "";
                value += CarrierX.EngagingWidthLeft.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += CarrierX.EngagingWidthRight.ToString("0.0", CultureInfoForSave);
                value += ",";
                // String interpolation formats NCCValue with the current culture, not with
                // CultureInfoForSave.
                value += $"{CarrierX.NCCValue}";

                entry.SetAttributeValue("Value", value);
                // Setting an attribute to null removes it, so the empty-string fallback keeps a
                // Comment attribute on every entry.
                entry.SetAttributeValue("Comment", CarrierX.Description ?? string.Empty);

                ele.Add(entry);
            }

            return ele;
        }

        /// <summary>
        /// Same layout as the carrier section, but Value has only the two widths and names are
        /// written without rewriting.
        /// </summary>
        private XElement SaveYarnCarrierLeftEngagingWidth()
        {
            if (!TableYarnCarrierLeftWidth.Items.Any())
                return null;

            var ele = new XElement("_YO-DATA_");

            foreach (var CarrierX in TableYarnCarrierLeftWidth.Items)
            {
                var entry = new XElement(CarrierX.Name);

                var value = "";
                value += CarrierX.EngagingWidthLeft.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += CarrierX.EngagingWidthRight.ToString("0.0", CultureInfoForSave);


                entry.SetAttributeValue("Value", value);
                entry.SetAttributeValue("Comment", CarrierX.Description ?? string.Empty);

                ele.Add(entry);
            }

            return ele;
        }

        /// <summary>
        /// Writes one side's yarn rows. It returns null only when TableYarn is entirely empty, so a
        /// side with no rows still produces an empty section element.
        /// </summary>
        private XElement SaveYlcYarn(bool isLeft)
        {
            if (!TableYarn.Items.Any())
                return null;

            var name = "_YLCLEFTYARN-DATA_";
            if (!isLeft)
            {
                name = "_YLCRIGHTYARN-DATA_";
            }

            var xml = new XElement(name);
            var itmsOnSide = TableYarn.Items.Where((itm) => itm.IsLeft == isLeft);

            foreach (var itm in itmsOnSide)
            {
                // The element name embeds the wheel number; wheel 2 gives "Wheel2Yarn-1".
                var xmlElement = new XElement("Wheel" + itm.YarnMeasureWheel.ToString() + "Yarn-1");

                var value = "";

                // Value is quality with one decimal, then threads in yarn, thread count and the
                // integer value of QualityUnit, joined by commas.
                value += itm.Quality.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += $"{itm.ThreadsInYarn}";
                value += ",";
                value += $"{itm.ThreadCount}";
                value += ",";
                value += $"{(int)itm.QualityUnit}";
                xmlElement.SetAttributeValue("Value", value);
                // Description is passed as is, so a null description leaves out the Comment
                // attribute, unlike the carrier sections.
                xmlElement.SetAttributeValue("Comment", itm.Description);

                xml.Add(xmlElement);
            }

            return xml;
        }

        /// <summary>
        /// Written only when a section of this name was among loadedElements; the values themselves
        /// come from Ascon, not from the loaded element. Both numbers are formatted by
        /// interpolation with the current culture.
        /// </summary>
        private XElement SaveAsconMinWidthOriginal()
        {
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_YLC5REGWIDTH-DATA_") is null)
            {
                return null;
            }

            var rootElement = new XElement("_YLC5REGWIDTH-DATA_");

            var value = "";
            value += $"{Ascon.YlcMinDistanceOriginal}";
            value += ",";
            value += $"{Ascon.YlcMinDistanceOriginalChangedNeedles}";

            var xml = new XElement("YarnRegWidth");
            xml.SetAttributeValue("Value", value);
            xml.SetAttributeValue("Comment", Ascon.YlcMinDistanceOriginalDescription);

            rootElement.Add(xml);

            return rootElement;
        }

        /// <summary>
        /// Written only when this section was loaded; it holds a single YarnCor entry with one
        /// decimal.
        /// </summary>
        private XElement SaveAsconCorrectionOriginal()
        {
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_YLC5COR-DATA_") is null)
            {
                return null;
            }

            var rootElement = new XElement("_YLC5COR-DATA_");
            var xml = new XElement("YarnCor");
            xml.SetAttributeValue("Value", Ascon.YlcCorrectionOriginal.ToString("0.0", CultureInfoForSave));
            xml.SetAttributeValue("Comment", Ascon.YlcCorrectionOriginalDescription);

            rootElement.Add(xml);

            return rootElement;
        }

        /// <summary>
        /// Writes one correction per measure wheel on the given side, as an element
        /// "Wheel{Index}Cor" with one decimal and an empty Comment. An empty side still yields an
        /// empty section as long as the table has any wheel.
        /// </summary>
        private XElement SaveAsconCorrections(bool isLeft)
        {
            if (!TableYarnMeasureWheel.Items.Any())
                return null;

            var name = "_YLCLEFTCOR-DATA_";
            if (!isLeft)
            {
                name = "_YLCRIGHTCOR-DATA_";
            }

            var xml = new XElement(name);
            var measWheelOnSide = TableYarnMeasureWheel.Items.Where((itm) => itm.IsLeft == isLeft);

            foreach (var measWheel in measWheelOnSide)
            {
                var xmlElement = new XElement("Wheel" + measWheel.Index.ToString() + "Cor");
                xmlElement.SetAttributeValue("Value", measWheel.Correction.ToString("0.0", CultureInfoForSave));
                xmlElement.SetAttributeValue("Comment", string.Empty);

                xml.Add(xmlElement);
            }

            return xml;
        }

        /// <summary>
        /// Written only when this section was loaded; it always has two children, Cor and MaxError,
        /// each with one decimal in CultureInfoForSave.
        /// </summary>
        private XElement SaveAsconCorrectionConfig()
        {
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_YLCCOMMON-DATA_") is null)
            {
                return null;
            }

            var rootElement = new XElement("_YLCCOMMON-DATA_");

            var xmlCor = new XElement("Cor");
            xmlCor.SetAttributeValue("Value", Ascon.YlcCorrectionAllWheels.ToString("0.0", CultureInfoForSave));
            xmlCor.SetAttributeValue("Comment", Ascon.YlcCorrectionAllWheelsDescription);

            rootElement.Add(xmlCor);

            var xmlMaxError = new XElement("MaxError");
            xmlMaxError.SetAttributeValue("Value", Ascon.YlcMaxDeviationPerRow.ToString("0.0", CultureInfoForSave));
            xmlMaxError.SetAttributeValue("Comment", Ascon.YlcMaxDeviationPerRowDescription);

            rootElement.Add(xmlMaxError);

            return rootElement;
        }
    }
}
