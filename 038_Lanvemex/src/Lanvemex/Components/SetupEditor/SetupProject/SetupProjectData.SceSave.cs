/*
 * Builds the XML sections of an SCE setup file from the project's in-memory tables, with one
 * private method per section. Each table method returns null when its table is empty. Otherwise it
 * returns a wrapper such as "_NP-DATA_" holding one child per item, in table order. Each child is
 * named from a prefix plus the item's Index and carries a comma-joined "Value" plus the item's
 * Description as "Comment". The MSEC sections and SaveOriginalElement read loadedElements, so
 * their output depends on the file previously loaded.
 */
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// Stores the setup project data and saves it in the SCE format.
    /// </summary>
    public partial class SetupProjectData : BindingBase
    {
        /// <summary>
        /// Always returns the section, even with no comment anywhere. As a side effect it
        /// overwrites Configuration.Comment with the first non-null comment found in TableOther, so
        /// that value is saved and also kept in the configuration.
        /// </summary>
        private XElement SaveComment()
        {
            // An empty string counts as a comment here, because only null is skipped.
            var setupTableItemOther = TableOther.Items.FirstOrDefault(b => b.Comment != null);

            if (setupTableItemOther is not null)
            {
                Configuration.Comment = setupTableItemOther.Comment;
            }

            var result = new XElement("_COMMENT-DATA_");

            var commentElement = new XElement("Comment");

            commentElement.SetAttributeValue("Value", "");
            // SetAttributeValue with a null value writes no attribute, so a null
            // Configuration.Comment leaves the element without a Comment attribute.
            commentElement.SetAttributeValue("Comment", Configuration.Comment);

            result.Add(commentElement);

            return result;
        }

        /// <summary>
        /// Writes one child per group, with its value rounded to one decimal. For example, Index 3
        /// and NpValue 12.34 give NPGK3 Value="12.3".
        /// </summary>
        private XElement? SaveStitchLengthGroup()
        {
            if (!TableStitchLengthGroup.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_NPGK-DATA_");

            foreach (var item in TableStitchLengthGroup.Items)
            {
                var element = new XElement("NPGK" + item.Index.ToString());

                string value = "";

                value += item.NpValue.ToString("0.0", CultureInfoForSave);

                element.SetAttributeValue("Value", value);
                // A null Description produces no Comment attribute on the child; the same holds in
                // every table method below.
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Same layout as the stitch length group section, using the NPS prefix and the item's
        /// Value rounded to one decimal.
        /// </summary>
        private XElement? SaveStitchLengthSecond()
        {
            if (!TableStitchLengthSecond.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_NPS-DATA_");

            foreach (var item in TableStitchLengthSecond.Items)
            {
                var element = new XElement("NPS" + item.Index.ToString());

                string value = "";

                value += item.Value.ToString("0.0", CultureInfoForSave);

                element.SetAttributeValue("Value", value);
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Value holds four positional fields: open instruction, rotation speed, pressure and
        /// system number. For example, 2, 12, 3 and 1 give "2,12,3,1".
        /// </summary>
        private XElement? SaveTakeDownAuxiliary()
        {
            if (!TableTakeDownAuxiliary.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_WpF-DATA_");

            foreach (var item in TableTakeDownAuxiliary.Items)
            {
                var element = new XElement("WpF" + item.Index.ToString());
                string value = "";

                // When no open instruction is set, the first field stays empty but the commas
                // still follow, for example ",12,3,1", so later fields keep their positions.
                if (item.TakeDownAuxiliaryOpenInstruction.HasValue)
                {
                    value += $"{(int)item.TakeDownAuxiliaryOpenInstruction.Value}";
                }

                value += $",{item.RotationSpeed}";
                value += $",{item.Pressure}";
                value += $",{item.SystemNumber}";

                element.SetAttributeValue("Value", value);
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Value holds three fields, and the belt action picks the code and which of the other two
        /// carry data. For example, Wb with 5.2 gives "0,5.2,1", and WbRelieve with
        /// BeltRelieveValue 120 gives "1,0.0,12".
        /// </summary>
        private XElement? SaveTakeDownBelt()
        {
            if (!TableTakeDownBelt.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_WBF-DATA_");

            foreach (var item in TableTakeDownBelt.Items)
            {
                var element = new XElement("WBF" + item.Index.ToString());
                string value = "";

                switch (item.BeltAction)
                {
                    case BeltActionType.Wb:
                        value += "0";
                        value += "," + item.BeltWbValue.ToString("0.0", CultureInfoForSave);
                        value += ",1";
                        break;

                    case BeltActionType.WbRelieve:
                        value += "1";
                        value += ",0.0";
                        // The relieve value is divided by ten and then rounded to a whole number,
                        // so 127 is written as "13".
                        value += "," + (item.BeltRelieveValue / 10.0).ToString("0", CultureInfoForSave);
                        break;

                    case BeltActionType.WbOpen:
                        value += "2,0.0,1";
                        break;
                    // Any other action leaves Value empty, but the child is still written.
                    default:
                        break;
                }

                element.SetAttributeValue("Value", value);
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Value holds nine positional fields, from the min and max values through to the comb
        /// control.
        /// </summary>
        private XElement? SaveTakeDownMain()
        {
            if (!TableTakeDownMain.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_WMF-DATA_");

            foreach (var item in TableTakeDownMain.Items)
            {
                var element = new XElement("WMF" + item.Index.ToString());
                string value = "";

                // A null MinValue or MaxValue appends nothing, so its field is empty while the
                // following comma still keeps the other fields in place.
                value += item.MinValue?.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += item.MaxValue?.ToString("0.0", CultureInfoForSave);
                value += $",{item.MinNeedles}";
                value += $",{item.MaxNeedles}";
                value += $",{item.Impulse}";
                value += $",{item.TurnBack}";
                value += $",{item.StopMotionControl}";
                value += $",{item.BlockingControl}";
                value += $",{item.CombControl}";

                element.SetAttributeValue("Value", value);
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Value holds nineteen positional fields: correction, direction and overracking for each
        /// bed, with speeds in between. Directions are written as the enum's numeric value.
        /// </summary>
        private XElement? SaveRackingCorrection()
        {
            if (!TableRackingCorrection.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_VCI-DATA_");

            foreach (var item in TableRackingCorrection.Items)
            {
                var element = new XElement("VCI" + item.Index.ToString());
                string value = "";

                value += $"{item.CorrectionNeedleBedRear}";
                value += $",{(int)item.DirectionNeedleBedRear}";
                value += $",{item.SpeedNeedleBedRear}";
                value += $",{item.OverrackingNeedleBedRear}";
                value += $",{item.CorrectionAdditionalBedLeft}";
                value += $",{(int)item.DirectionAdditionalBedLeft}";
                value += $",{item.OverrackingAdditionalBedLeft}";
                value += $",{item.CorrectionAdditionalBedRight}";
                value += $",{(int)item.DirectionAdditionalBedRight}";
                value += $",{item.OverrackingAdditionalBedRight}";
                // The left and right additional beds have no speed of their own; this single
                // shared speed is written after the right bed's overracking.
                value += $",{item.SpeedAdditionalBedDivided}";
                value += $",{item.CorrectionAdditionalBedFront}";
                value += $",{(int)item.DirectionAdditionalBedFront}";
                value += $",{item.OverrackingAdditionalBedFront}";
                value += $",{item.SpeedAdditionalBedFront}";
                value += $",{item.CorrectionAdditionalBedRear}";
                value += $",{(int)item.DirectionAdditionalBedRear}";
                value += $",{item.OverrackingAdditionalBedRear}";
                value += $",{item.SpeedAdditionalBedRear}";

                element.SetAttributeValue("Value", value);
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Writes one value per item, rounded to one decimal, under the PNP prefix.
        /// </summary>
        private XElement? SaveReclaiming()
        {
            if (!TableReclaiming.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_PNP-DATA_");

            foreach (var item in TableReclaiming.Items)
            {
                var element = new XElement("PNP" + item.Index.ToString());

                element.SetAttributeValue("Value", item.Value.ToString("0.0", CultureInfoForSave));
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Unlike the other tables, the value is written with two decimals, for example 10.456
        /// gives "10.46". A second attribute, Value2, carries the group key and a protect flag.
        /// </summary>
        private XElement? SaveStitchLength()
        {
            if (!TableStitchLength.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_NP-DATA_");

            foreach (var item in TableStitchLength.Items)
            {
                var element = new XElement("NP" + item.Index.ToString());

                element.SetAttributeValue("Value", item.NpValue.ToString("0.00", CultureInfoForSave));

                // Only an explicit false writes 0; any other value writes 1. For example, group
                // key 4 with protection on gives Value2="4,1".
                int protect = item.IsProtect != false ? 1 : 0;

                element.SetAttributeValue("Value2", $"{item.TableItemStitchLengthGroupKey},{protect}");
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }

        /// <summary>
        /// Returns the loaded element with this name unchanged, or null if the loaded file had
        /// none. The match compares the full XName, including any namespace, unlike the LocalName
        /// checks in the MSEC methods.
        /// </summary>
        private XElement? SaveOriginalElement(string name)
        {
            var element = loadedElements.FirstOrDefault(itm => itm.Name == name);

            return element;
        }

        /// <summary>
        /// Only carriage speed items of type MSEC are written here. If the table has items but none
        /// are MSEC, the result is an empty wrapper rather than null.
        /// </summary>
        private XElement? Save_MSECIND_DATA_()
        {
            if (!TableCarriageSpeed.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_MSECIND-DATA_");

            foreach (var item in TableCarriageSpeed.Items)
            {
                if (item.ItemType == CarriageSpeedType.MSEC)
                {
                    var element = new XElement("MSEC" + item.Index.ToString());
                    element.SetAttributeValue("Value", item.Speed.ToString("0.00", CultureInfoForSave));
                    element.SetAttributeValue("Comment", item.Description);
                    dataElement.Add(element);
                }
            }

            return dataElement;
        }

        /// <summary>
        /// Written only if the loaded file had this section. The values come from Msec, not from a
        /// table, and "Value" joins the speed at two decimals with the row count, for example
        /// "1.50,3".
        /// </summary>
        private XElement? Save_MSECK_DATA_()
        {
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_MSECK-DATA_") == null)
            {
                return null;
            }

            var mseckData = new XElement("_MSECK-DATA_");

            var mseckElement = new XElement("MSECK");
            var mseckF = Msec.MSECK;
            mseckElement.SetAttributeValue("Value", $"{mseckF.ToString("0.00", CultureInfoForSave)},{Msec.MSECKRows}");
            // Replacing null with an empty string keeps the Comment attribute present, unlike the
            // table items.
            mseckElement.SetAttributeValue("Comment", Msec.MSECKComment ?? string.Empty);
            mseckData.Add(mseckElement);

            return mseckData;
        }

        /// <summary>
        /// Also written only if the loaded file had this section. MSECI and MSECC always appear,
        /// taken from Msec.
        /// </summary>
        private XElement? Save_MSEC_DATA_()
        {
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_MSEC-DATA_") == null)
            {
                return null;
            }

            var msecData = new XElement("_MSEC-DATA_");

            var msecIElement = new XElement("MSECI");
            var msecI = Msec.MSECI;
            msecIElement.SetAttributeValue("Value", msecI.ToString("0.00", CultureInfoForSave));
            msecIElement.SetAttributeValue("Comment", Msec.MSECIComment ?? string.Empty);
            msecData.Add(msecIElement);

            var msecCElement = new XElement("MSECC");
            var msecC = Msec.MSECC;
            msecCElement.SetAttributeValue("Value", msecC.ToString("0.00", CultureInfoForSave));
            msecCElement.SetAttributeValue("Comment", Msec.MSECCComment ?? string.Empty);
            msecData.Add(msecCElement);

            // Only the first MSEC1 item is used, and the child is left out when the table has
            // none; the MSEC0 lookup below works the same way.
            var msec1Item = TableCarriageSpeed.Items.FirstOrDefault(itm => itm.ItemType == CarriageSpeedType.MSEC1);
            if (msec1Item != null)
            {
                var msec1Element = new XElement("MSEC1");
                msec1Element.SetAttributeValue("Value", msec1Item.Speed.ToString("0.00", CultureInfoForSave));
                msec1Element.SetAttributeValue("Comment", msec1Item.Description);
                msecData.Add(msec1Element);
            }

            var msec0Item = TableCarriageSpeed.Items.FirstOrDefault(itm => itm.ItemType == CarriageSpeedType.MSEC0);
            if (msec0Item != null)
            {
                var msec0Element = new XElement("MSEC0");
                msec0Element.SetAttributeValue("Value", msec0Item.Speed.ToString("0.00", CultureInfoForSave));
                msec0Element.SetAttributeValue("Comment", msec0Item.Description);
                msecData.Add(msec0Element);
            }

            return msecData;
        }

        private XElement? Save_RS_DATA_()
        {
            if (!TableCycle.Items.Any())
            {
                return null;
            }

            var dataElement = new XElement("_RS-DATA_");

            foreach (var item in TableCycle.Items)
            {
                var element = new XElement("RS" + item.Index.ToString());

                // The value is passed unformatted, so LINQ to XML's own conversion produces its
                // text rather than CultureInfoForSave with a fixed pattern.
                element.SetAttributeValue("Value", item.Value);
                element.SetAttributeValue("Comment", item.Description);

                dataElement.Add(element);
            }

            return dataElement;
        }
    }
}
