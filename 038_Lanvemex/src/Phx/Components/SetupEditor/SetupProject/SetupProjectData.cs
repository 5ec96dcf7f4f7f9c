/*
 * Builds the XML sections of a setup project for saving: each private Save method turns one table
 * or settings object into a section element such as _YCI-DATA_ or _NPK-DATA_, with one child
 * element per entry. Each child carries a Value attribute and usually a Comment attribute. A
 * method returns null instead of an element to mark a section that is not saved. Some methods do
 * this when their table has no items. Others do it when no element of the section's name is in
 * loadedElements, and the YCI and YCI2 methods require both conditions. Numeric fields are mostly
 * packed into one comma-separated Value string in a fixed order, formatted with CultureInfoForSave
 * to one or two decimals.
 */
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Phx.Components.SetupEditor.SetupProject
{
    public partial class SetupProjectData : BindingBase
    {
        /// <summary>
        /// Builds the wheel section for one side: isLeft picks both the element name and which
        /// items are written. The emptiness test covers the whole table, so if only the other side
        /// has items, this returns an empty element rather than null.
        /// </summary>
        private XElement SaveAsconWheelToYCConfig(bool isLeft)
        {
            //Ein leeres Drehrad-Config-Element wird nicht gespeichert
            if (!TableYarnMeasureWheel.Items.Any())
            {
                return null;
            }

            string elementName = "_YLCRIGHTYC-DATA_";
            if (isLeft)
            {
                elementName = "_YLCLEFTYC-DATA_";
            }

            XElement xWheel = new XElement(elementName);
            // Items of the opposite side are skipped, and the remaining items keep the order of
            // TableYarnMeasureWheel.Items.
            foreach (SetupTableItemYarnMeasureWheel wheelItem in TableYarnMeasureWheel.Items.Where(itm => itm.IsLeft == isLeft))
            {
                // The child name comes from the item index, so Index 3 gives Wheel3. Two items
                // with the same index on one side would produce two sibling elements with the same
                // name.
                var wheelNode = new XElement($"Wheel{wheelItem.Index}");
                // String interpolation formats the key with the current culture and turns a null
                // key into an empty Value rather than a missing one.
                var keyValue = $"{wheelItem.YYarnCarrierKey}";
                wheelNode.SetAttributeValue("Value", keyValue);
                wheelNode.SetAttributeValue("Ycd", wheelItem.YCUNumber);
                // SetAttributeValue with a null value leaves the attribute out, so an item without
                // a Description has no Comment attribute.
                wheelNode.SetAttributeValue("Comment", wheelItem.Description);

                xWheel.Add(wheelNode);
            }

            return xWheel;
        }

        /// <summary>
        /// Writes the operating-mode section only if one is among loadedElements. The loaded
        /// element serves only as a presence check; the values written come from Ascon.
        /// </summary>
        private XElement SaveAsconMode()
        {
            XElement xMessage = null;

            XElement mode = loadedElements.FirstOrDefault(x => x.Name.LocalName == "_YLCOPMODE-DATA_");
            if (mode == null)
            {
                return null;
            }

            xMessage = new XElement("_YLCOPMODE-DATA_");
            var valueElement = new XElement("OpMode");
            // The mode is cast to int, so it is stored as a number, not as a name.
            valueElement.SetAttributeValue("Value", (int)Ascon.YlcWorkingMode);
            // A null description becomes an empty Comment attribute here instead of being left
            // out.
            valueElement.SetAttributeValue("Comment", Ascon.YlcWorkingModeDescription ?? "");
            xMessage.Add(valueElement);


            return xMessage;
        }

        /// <summary>
        /// Each child takes the table item's own Name as its element name and carries the cabinet
        /// width as its Value.
        /// </summary>
        private XElement SaveYw()
        {
            #region Ywip

            //Wenn keine Trägerbreiten beschrieben wurden, wird das gesamte YW nicht gespeichert
            if (!TableYarnCarrierWidth.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_YW-DATA_");
            // Only items whose Name starts with YW are written. A table that has items but none
            // with that prefix yields an empty _YW-DATA_ element, not null.
            foreach (var itm in TableYarnCarrierWidth.Items.Where(b => b.Name.StartsWith("YW")))
            {
                XElement positionItm = new XElement(itm.Name);

                // CabinetWidth is an int and is written without a format string.
                int num = itm.CabinetWidth;
                positionItm.SetAttributeValue("Value", num);
                positionItm.SetAttributeValue("Comment", itm.Description ?? string.Empty);
                xMessage.Add(positionItm);
            }
            #endregion

            return xMessage;
        }
        /// <summary>
        /// Writes one child per track positioning value of every YDI table item. Each child's Value
        /// holds that track's left and right positions.
        /// </summary>
        private XElement SaveYdi()
        {
            #region YDI
            //Wenn keine Trägerverstellungen beschrieben wurden, wird die gesamte YDI nicht gespeichert
            if (!TableYdi.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_YDI-DATA_");
            foreach (SetupTableItemYdi itm in TableYdi.Items)
            {
                string elementName = "YCI19_2-";
                if (itm.IsYD)
                {
                    elementName = "YD-YD";
                }

                // Children are created per positioning value, so an item without values adds
                // nothing to the section.
                foreach (SetupTableItemYdiTrackPositioningValue xyPosition in itm.TrackPositioningValues)
                {
                    // For ordinary items the prefix is rebuilt from the index, so Index 2 and
                    // Track 5 give YDI2-YD5. Items with IsYD all share the prefix YD-YD, giving
                    // YD-YD5 for Track 5.
                    if (!itm.IsYD)
                    {
                        elementName = "YDI" + itm.Index + "-YD";
                    }

                    XElement track = new XElement(elementName + xyPosition.Track);
                    string value = "";
                    // Both positions are written with one decimal through CultureInfoForSave and
                    // joined by a comma, for example 12.5,-3.0.
                    value += xyPosition.PositionLeft.ToString("0.0", CultureInfoForSave);
                    value += ",";
                    value += xyPosition.PositionRight.ToString("0.0", CultureInfoForSave);
                    track.SetAttributeValue("Value", value);
                    track.SetAttributeValue("Comment", itm.Description);
                    xMessage.Add(track);
                }
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Writes the extended correction layout. It needs items in TableYci and also a _YCI2-DATA_
        /// element in loadedElements, so a project loaded without that section does not get one on
        /// save.
        /// </summary>
        private XElement SaveYci2()
        {
            #region YCI2

            //Wenn keine Trägerkorrekturen beschrieben wurden, wird die gesamte YCI oder die gesamte YCI2 nicht gespeichert
            //Zusatzbedingung: Naechste Version Horizontal und vertikal geteilt
            if (!TableYci.Items.Any() || loadedElements.FirstOrDefault(x => x.Name.LocalName == "_YCI2-DATA_") == null)
            {
                return null;
            }

            XElement xMessage = new XElement("_YCI2-DATA_");
            foreach (SetupTableItemYci itm in TableYci.Items)
            {
                string elementName = "YCI19_2-";
                // Items with IsYc use the fixed prefix YC_2-. Other items get YCI plus their index
                // plus _2-, so Index 4 and an item Name N give YCI4_2-N.
                if (itm.IsYc)
                {
                    elementName = "YC_2-";
                }

                foreach (SetupTableItemYciCorrectionValue item in itm.YarnCarrierCorrectionTableViewModel.CorrectionValues)
                {
                    if (!itm.IsYc)
                    {
                        elementName = "YCI" + itm.Index + "_2-";
                    }

                    XElement yci = new XElement(elementName + item.Name);

                    // The Value has eight comma-separated slots: left, right, intarsia left,
                    // intarsia right, engaging width, height offset, carriage speed and speed
                    // reduction. A null field leaves its slot empty but keeps its comma, so
                    // positions never shift. For example, left 2.5, right null, both intarsia
                    // values 0, the next three null and a reduction formatting as 1 give
                    // 2.5,,0.0,0.0,,,,1.
                    string value = "";
                    if (item.CorrectionValueLeft.HasValue)
                    {
                        value += item.CorrectionValueLeft.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.CorrectionValueRight.HasValue)
                    {
                        value += item.CorrectionValueRight.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.IntarsiaCorrectionValueLeft.HasValue)
                    {
                        value += item.IntarsiaCorrectionValueLeft.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.IntarsiaCorrectionValueRight.HasValue)
                    {
                        value += item.IntarsiaCorrectionValueRight.Value.ToString("0.0", CultureInfoForSave);
                    }

                    value += ",";
                    if (item.EngagingWidth.HasValue)
                    {
                        value += item.EngagingWidth.Value.ToString("0.0", CultureInfoForSave);
                    }

                    value += ",";
                    if (item.HeightOffset.HasValue)
                    {
                        value += item.HeightOffset.Value.ToString("0.0", CultureInfoForSave);
                    }

                    value += ",";
                    // Carriage speed keeps two decimals, while the other numeric slots keep one.
                    if (item.CarriageSpeed.HasValue)
                    {
                        value += item.CarriageSpeed.Value.ToString("0.00", CultureInfoForSave);
                    }
                    value += ",";
                    // The reduction is written through string interpolation, which uses the
                    // current culture rather than CultureInfoForSave.
                    value += $"{item.CarriageSpeedReduction}";

                    yci.SetAttributeValue("Value", value);

                    // CorrTop and CorrBottom are taken without a null check and are always written
                    // with one decimal.
                    yci.SetAttributeValue("CorrTop", item.CorrectionValueRaised.ToString("0.0", CultureInfoForSave));
                    yci.SetAttributeValue("CorrBottom", item.CorrectionValueLowered.ToString("0.0", CultureInfoForSave));

                    // A missing autarkic speed still writes the A-MSEC attribute, with an empty
                    // value.
                    if (item.CarriageSpeedAutarkic.HasValue)
                    {
                        yci.SetAttributeValue("A-MSEC", item.CarriageSpeedAutarkic.Value.ToString("0.00", CultureInfoForSave));
                    }
                    else
                    {
                        yci.SetAttributeValue("A-MSEC", "");
                    }

                    // F is 1 only when IsAutomaticAdjust is true; false and null both give 0.
                    if (item.IsAutomaticAdjust.HasValue)
                    {
                        yci.SetAttributeValue("F", item.IsAutomaticAdjust.Value ? 1 : 0);
                    }
                    else
                    {
                        yci.SetAttributeValue("F", 0);
                    }

                    yci.SetAttributeValue("Comment", itm.Description);

                    xMessage.Add(yci);
                }
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Writes the shorter correction layout from the same TableYci. It needs items and a loaded
        /// _YCI-DATA_ element. The Value holds six slots: left, right, intarsia left, intarsia
        /// right, carriage speed and reduction. It has no engaging width, height offset, CorrTop,
        /// CorrBottom or A-MSEC.
        /// </summary>
        private XElement SaveYci()
        {
            #region YCI

            //Wenn keine Trägerkorrekturen beschrieben wurden, wird die gesamte YCI nicht gespeichert
            if (!TableYci.Items.Any() || loadedElements.FirstOrDefault(x => x.Name.LocalName == "_YCI-DATA_") == null)
            {
                return null;
            }

            XElement xMessage = new XElement("_YCI-DATA_");
            foreach (SetupTableItemYci itm in TableYci.Items)
            {
                string elementName = "YCI1-";
                if (itm.IsYc)
                {
                    elementName = "YC-";
                }

                foreach (SetupTableItemYciCorrectionValue item in itm.YarnCarrierCorrectionTableViewModel.CorrectionValues)
                {
                    if (!itm.IsYc)
                    {
                        // Ordinary items get YCI plus their index plus a dash, so Index 1 and Name
                        // N give YCI1-N. Items with IsYc share the prefix YC-.
                        elementName = "YCI" + itm.Index + "-";
                    }

                    XElement yci = new XElement(elementName + item.Name);

                    string value = "";
                    if (item.CorrectionValueLeft.HasValue)
                    {
                        value += item.CorrectionValueLeft.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.CorrectionValueRight.HasValue)
                    {
                        value += item.CorrectionValueRight.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.IntarsiaCorrectionValueLeft.HasValue)
                    {
                        value += item.IntarsiaCorrectionValueLeft.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.IntarsiaCorrectionValueRight.HasValue)
                    {
                        value += item.IntarsiaCorrectionValueRight.Value.ToString("0.0", CultureInfoForSave);
                    }
                    value += ",";
                    if (item.CarriageSpeed.HasValue)
                    {
                        value += item.CarriageSpeed.Value.ToString("0.00", CultureInfoForSave);
                    }
                    value += ",";
                    value += $"{item.CarriageSpeedReduction}";

                    // Empty slots work as in SaveYci2, so a left correction of 1.0 with all other
                    // fields null and a reduction formatting as 0 give 1.0,,,,,0.
                    yci.SetAttributeValue("Value", value);

                    if (item.IsAutomaticAdjust.HasValue)
                    {
                        yci.SetAttributeValue("F", item.IsAutomaticAdjust.Value ? 1 : 0);
                    }
                    else
                    {
                        yci.SetAttributeValue("F", 0);
                    }

                    yci.SetAttributeValue("Comment", itm.Description);

                    xMessage.Add(yci);
                }
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Written whenever TableYcli has items. Unlike the YCI sections, there is no check against
        /// loadedElements.
        /// </summary>
        private XElement SaveYcli()
        {
            #region YCLI

            //Wenn keine Trägerkorrekturen beschrieben wurden, wird die gesamte YCLI nicht gespeichert
            if (!TableYcli.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_YCLI-DATA_");
            foreach (SetupTableItemYcli itm in TableYcli.Items)
            {
                string elementName = "YCLI-";
                if (itm.IsYcl)
                {
                    elementName = "YCL-";
                }

                foreach (SetupTableItemYcliCorrectionValue item in itm.YarnCarrierWarpCorrectionTableViewModel.CorrectionValues)
                {
                    // Ordinary items use YCLI plus their index plus a dash, and items with IsYcl
                    // share the prefix YCL-.
                    if (!itm.IsYcl)
                    {
                        elementName = "YCLI" + itm.Index + "-";
                    }

                    var ycli = new XElement(elementName + item.Name);

                    // Each correction goes into its own attribute instead of a packed Value. Null
                    // becomes 0.0, so a missing correction and a zero correction are saved alike.
                    // Formatting here uses CultureInfo.InvariantCulture, which gives a dot as
                    // decimal separator.
                    ycli.SetAttributeValue("KLa", (item.CorrectionValueHorizontalLeft ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("KLb", (item.CorrectionValueHorizontalRight ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Cv", (item.CorrectionValueVertical ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Cvb", (item.CorrectionValueVerticalLayingStart ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Cva", (item.CorrectionValueVerticalLayingEnd ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Sc", (item.CorrectionSwing ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Scb", (item.CorrectionSwingLayingStart ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Sca", (item.CorrectionSwingLayingEnd ?? 0.0).ToString("0.0", CultureInfo.InvariantCulture));
                    // A missing autarkic speed defaults to 200, written as 200.00.
                    ycli.SetAttributeValue("A-MSEC", (item.AutarcicSpeed ?? 200).ToString("0.00", CultureInfo.InvariantCulture));
                    ycli.SetAttributeValue("Comment", itm.Description);

                    xMessage.Add(ycli);
                }
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Writes one YPI child per table item, named YPI plus the item index.
        /// </summary>
        private XElement SaveYpi()
        {
            #region YPI
            //Wenn keine Positionen beschrieben wurden, wird die gesamte YPI nicht gespeichert
            if (!TableYpi.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_YPI-DATA_");
            foreach (SetupTableItemYpi itm in TableYpi.Items)
            {
                XElement positionItm = new XElement("YPI" + itm.Index);
                string value = "";
                // All four fields are formatted directly, so every slot is filled. The order is
                // engaging width left, height offset left, engaging width right and height offset
                // right, for example 10.0,1.5,10.0,-1.5.
                value += itm.EngagingWidthLeft.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += itm.HeightOffsetToLeft.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += itm.EngagingWidthRight.ToString("0.0", CultureInfoForSave);
                value += ",";
                value += itm.HeightOffsetToRight.ToString("0.0", CultureInfoForSave);
                positionItm.SetAttributeValue("Value", value);
                positionItm.SetAttributeValue("Comment", itm.Description);

                xMessage.Add(positionItm);
            }
            #endregion
            return xMessage;
        }

        private XElement SaveSFYGA()
        {
            #region SFYGA
            //Wenn keine Zuordnungen beschrieben wurden, wird die gesamte SFYGA nicht gespeichert
            if (!TableSFYGA.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_SFYGA-DATA_");
            foreach (SetupTableSFYGAItem itm in TableSFYGA.Items)
            {
                // The child is named after the carrier, SFYGA- followed by YarnCarrierName. The
                // Value is the group and the model item joined by a comma, both through
                // interpolation.
                XElement positionItm = new XElement("SFYGA-" + itm.YarnCarrierName);
                string value = "";
                value += $"{itm.FournisseurGroup}";
                value += ",";
                value += $"{itm.FournisseurModelItem}";
                positionItm.SetAttributeValue("Value", value);
                positionItm.SetAttributeValue("Comment", itm.Description);

                xMessage.Add(positionItm);
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Writes one child per entry of TableSfo, named SFOI plus the index, a dash and the group.
        /// Index 1 with group 2 gives SFOI1-2.
        /// </summary>
        private XElement SaveSFOI()
        {
            #region SFOI
            //Wenn keine Messeranpassung beschrieben wurde, wird die gesamte SFOI nicht gespeichert
            if (!TableSfo.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_SFOI-DATA_");
            foreach (SetupTableItemSfo item in TableSfo.Items)
            {
                XElement cp = new XElement("SFOI" + item.Index + "-" + item.FournisseurGroup);
                // The Value has four slots: working, lowering and commute corrections with one
                // decimal, then the operation mode cast to int. Null fields leave empty slots, so
                // a working correction of 0.5 and mode 1 give 0.5,,,1.
                string value = "";
                if (item.WorkingCorrection.HasValue)
                {
                    value += item.WorkingCorrection.Value.ToString("0.0", CultureInfoForSave);
                }
                value += ",";
                if (item.LoweringCorrection.HasValue)
                {
                    value += item.LoweringCorrection.Value.ToString("0.0", CultureInfoForSave);
                }
                value += ",";
                if (item.CommuteCorrection.HasValue)
                {
                    value += item.CommuteCorrection.Value.ToString("0.0", CultureInfoForSave);
                }
                value += ",";
                if (item.OperationMode.HasValue)
                {
                    value += $"{(int)item.OperationMode.Value}";
                }

                cp.SetAttributeValue("Value", value);
                cp.SetAttributeValue("Comment", item.Description);
                // BackCorr becomes empty text when REC has no value. PermBack is passed as it is,
                // so a null PREC leaves that attribute out, because SetAttributeValue drops null
                // values.
                cp.SetAttributeValue("BackCorr", item.REC.HasValue ? item.REC : "");
                cp.SetAttributeValue("PermBack", item.PREC);

                xMessage.Add(cp);
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Writes the _SFOINIT-DATA_ section, one child per entry of TableSfoInit named SFOINIT-
        /// plus the index. The Value adds a fifth slot for windings after the same four slots as
        /// SFOI.
        /// </summary>
        private XElement SaveSFOIIndex()
        {
            #region SFOI
            //Wenn keine Strickfäden verwendet werden, wird die gesamte SFOIIndex nicht gespeichert
            if (!TableSfoInit.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_SFOINIT-DATA_");
            foreach (SetupTableItemSfoInit item in TableSfoInit.Items)
            {
                XElement cp = new XElement("SFOINIT-" + item.Index);
                string value = "";
                if (item.WorkingCorrection.HasValue)
                {
                    value += item.WorkingCorrection.Value.ToString("0.0", CultureInfoForSave);
                }
                value += ",";
                if (item.LoweringCorrection.HasValue)
                {
                    value += item.LoweringCorrection.Value.ToString("0.0", CultureInfoForSave);
                }
                value += ",";
                if (item.CommuteCorrection.HasValue)
                {
                    value += item.CommuteCorrection.Value.ToString("0.0", CultureInfoForSave);
                }
                value += ",";
                if (item.OperationMode.HasValue)
                {
                    value += $"{(int)item.OperationMode.Value}";
                }
                value += ",";
                // Windings are cast to int, so any fractional part is cut off.
                if (item.Windings.HasValue)
                {
                    value += $"{(int)item.Windings.Value}";
                }

                cp.SetAttributeValue("Value", value);
                cp.SetAttributeValue("Comment", item.Description);
                cp.SetAttributeValue("BackCorr", item.REC.HasValue ? item.REC : "");
                // Both REC and PREC fall back to empty text here, so BackCorr and PermBack are
                // always present.
                cp.SetAttributeValue("PermBack", item.PREC.HasValue ? item.PREC : "");

                xMessage.Add(cp);
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Writes one ESCI child per table item. The four presser foot corrections are packed in
        /// the order W down, W up, E down, E up, each with one decimal.
        /// </summary>
        private XElement SavePresserFootCorrection()
        {
            #region ESC
            //Wenn keine Positionen beschrieben wurden, wird die gesamte ESCI nicht gespeichert
            if (!TablePresserFootCorrection.Items.Any())
            {
                return null;
            }

            XElement xMessage = new XElement("_ESCI-DATA_");
            foreach (SetupTableItemPresserFootCorrection itm in TablePresserFootCorrection.Items)
            {
                XElement itemElement = new XElement("ESCI" + itm.Index);
                string value = "";
                value += itm.WPresserFootDownCorrectionNic32.ToString("0.0", CultureInfoForSave);
                value += "," + itm.WPresserFootUpCorrectionNic32.ToString("0.0", CultureInfoForSave);
                value += "," + itm.EPresserFootDownCorrectionNic32.ToString("0.0", CultureInfoForSave);
                value += "," + itm.EPresserFootUpCorrectionNic32.ToString("0.0", CultureInfoForSave);
                itemElement.SetAttributeValue("Value", value);
                itemElement.SetAttributeValue("Comment", itm.Description);
                xMessage.Add(itemElement);
            }
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Written only if _WM-DATA_ is among loadedElements. The section always has exactly two
        /// children, WMP and WMKP, filled from WmPercent.
        /// </summary>
        private XElement SaveWM()
        {
            #region WM
            //Wenn WM noch nicht geladen wurde, wird auch nichts gespeichert
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_WM-DATA_") == null)
            {
                return null;
            }

            XElement xMessage = new XElement("_WM-DATA_");
            XElement itmStd = new XElement("WMP");
            // The values are passed without CultureInfoForSave, so their text comes from
            // SetAttributeValue's own conversion. A null value or comment leaves that attribute
            // out.
            itmStd.SetAttributeValue("Value", WmPercent.ValueWmP);
            itmStd.SetAttributeValue("Comment", WmPercent.CommentWmP);
            xMessage.Add(itmStd);
            XElement itmSto = new XElement("WMKP");
            itmSto.SetAttributeValue("Value", WmPercent.ValueWmKP);
            itmSto.SetAttributeValue("Comment", WmPercent.CommentWmKP);
            xMessage.Add(itmSto);
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Written only if _NPR-DATA_ was loaded. It contains a single NPR child.
        /// </summary>
        private XElement SaveNpr()
        {
            #region NPR
            //Wenn NPR noch nicht geladen wurde, wird auch nichts gespeichert
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_NPR-DATA_") == null)
            {
                return null;
            }

            XElement xMessage = new XElement("_NPR-DATA_");
            XElement itmStd = new XElement("NPR");
            string valueNpr = "";
            // The four values are packed as front-left, rear-left, front-right and rear-right,
            // each with two decimals.
            valueNpr += Npr.FrontToLeft.ToString("0.00", CultureInfoForSave);
            valueNpr += "," + Npr.RearToLeft.ToString("0.00", CultureInfoForSave);
            valueNpr += "," + Npr.FrontToRight.ToString("0.00", CultureInfoForSave);
            valueNpr += "," + Npr.RearToRight.ToString("0.00", CultureInfoForSave);
            itmStd.SetAttributeValue("Value", valueNpr);
            itmStd.SetAttributeValue("Comment", Npr.Comment);
            xMessage.Add(itmStd);
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Written only if _NPSK-DATA_ was loaded. The single NPSK value keeps one decimal.
        /// </summary>
        private XElement SaveNpsk()
        {
            #region NPSK
            //Wenn NPSK noch nicht geladen wurde, wird auch nichts gespeichert
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_NPSK-DATA_") == null)
            {
                return null;
            }

            XElement xMessage = new XElement("_NPSK-DATA_");
            XElement itmStd = new XElement("NPSK");
            itmStd.SetAttributeValue("Value", Npsk.Value.ToString("0.0", CultureInfoForSave));
            itmStd.SetAttributeValue("Comment", Npsk.Comment);
            xMessage.Add(itmStd);
            #endregion
            return xMessage;
        }

        /// <summary>
        /// Written only if _NPK-DATA_ was loaded. The single NPK value keeps two decimals, unlike
        /// NPSK.
        /// </summary>
        private XElement SaveNpk()
        {
            #region NPK
            //Wenn NPK noch nicht geladen wurde, wird auch nichts gespeichert
            if (loadedElements.FirstOrDefault(x => x.Name.LocalName == "_NPK-DATA_") == null)
            {
                return null;
            }

            XElement xMessage = new XElement("_NPK-DATA_");
            XElement itmStd = new XElement("NPK");
            itmStd.SetAttributeValue("Value", Npk.Value.ToString("0.00", CultureInfoForSave));
            itmStd.SetAttributeValue("Comment", Npk.Comment);
            xMessage.Add(itmStd);
            #endregion
            return xMessage;
        }
    }
}
