/*
 * Reads setup sections from XML into the project's tables and settings objects, with one private
 * Load method per section, each given that section's root element. Most list-style loaders walk
 * every child element and take a row index from the digits after a fixed-length name prefix. They
 * then split the Value attribute on commas, parse the fields with invariant culture and add one
 * row per element; single-value sections read only the first child. A loader either returns true,
 * or sets ErrorMessage to a short code and returns false, and rows added before a failure stay in
 * their table. LoadStitchLengthGroup reads TableStitchLength, so stitch lengths must be loaded
 * before groups.
 */
namespace Phx.Components.SetupEditor.SetupProject
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.SetupEditor.SetupProject.Tables;

    public partial class SetupProjectData : Phx.Components.UI.BasicControls.BaseClasses.BindingBase
    {
        /// <summary>
        /// Builds take-down auxiliary rows from each child that has a Value attribute and whose
        /// local name, after its first three characters, parses as an unsigned 16-bit index; other
        /// children are skipped without error. The Value must split into exactly four fields,
        /// otherwise loading stops with false. A field that does not parse becomes null instead of
        /// failing, so "2,,15,1" yields a row with open instruction 2, no rotation speed, pressure
        /// 15 and system number 1.
        /// </summary>
        private bool LoadTakeDownAuxiliary(XElement rootElement)
        { 
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");
                if ((valueAttribute != null) && ushort.TryParse(name.LocalName.Substring(3), out var index))
                {
                    // Splitting keeps empty fields, so "2,,15,1" still counts four and passes the
                    // length check below.
                    var numbers = valueAttribute.Value.Split(",".ToCharArray());
                    // A wrong count ends the whole load, not just this element; rows already added
                    // from earlier elements stay in the table.
                    if (numbers.Length != 4)
                    {
                        this.ErrorMessage = "_WpF-DATA_";
                        return false;
                    }

                    var tableItem = new SetupTableItemTakeDownAuxiliary()
                    {
                        Index = index,
                    };

                    // The integer is cast to the enum without being checked against its defined
                    // members, so any value that fits an int is kept as it is.
                    if (int.TryParse(numbers[0], out var open))
                    {
                        tableItem.TakeDownAuxiliaryOpenInstruction =
                            (TakeDownAuxiliaryOpenInstruction)open;
                    }
                    else
                    {
                        tableItem.TakeDownAuxiliaryOpenInstruction = null;
                    }

                    // byte.TryParse accepts only 0 to 255, so "300" or "-1" leaves the speed null
                    // rather than raising an error.
                    if (byte.TryParse(numbers[1], out var rotationSpeed))
                    {
                        tableItem.RotationSpeed = rotationSpeed;
                    }
                    else
                    {
                        tableItem.RotationSpeed = null;
                    }
                    
                    if (byte.TryParse(numbers[2], out var pressure))
                    {
                        tableItem.Pressure = pressure;
                    }
                    else
                    {
                        tableItem.Pressure = null;
                    }

                    if (byte.TryParse(numbers[3], out var systemNumber))
                    {
                        tableItem.SystemNumber = systemNumber;
                    }
                    else
                    {
                        tableItem.SystemNumber = null;
                    }

                    // An absent or empty Comment leaves Description as the new item set it.
                    if (!string.IsNullOrEmpty(commentAttribute?.Value))
                    {
                        tableItem.Description = commentAttribute.Value;
                    }

                    TableTakeDownAuxiliary.AddItem(tableItem);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds take-down belt rows from children with a Value and a numeric name suffix after
        /// three characters. The first of exactly three fields selects the belt action, and the
        /// action decides which of the other two fields is read: 0 reads field 1 as the Wb value, 1
        /// reads field 2 as the relieve value, and 2 reads neither. An action outside 0 to 2, or
        /// one that does not parse, leaves BeltAction as the new item set it, yet the row is still
        /// added.
        /// </summary>
        private bool LoadTakeDownBelt(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");
                if (valueAttribute != null)
                {
                    // The item is created before the index check but is added only when the suffix
                    // parses, so elements with a non-numeric suffix are dropped without an error.
                    var tableItem = new SetupTableItemTakeDownBelt();
                    if (ushort.TryParse(name.LocalName.Substring(3), out var index))
                    {
                        var numbers = valueAttribute.Value.Split(",".ToCharArray());
                        // A wrong field count stops the whole load with false, even though each
                        // action reads at most one of the two value fields.
                        if (numbers.Length != 3)
                        {
                            this.ErrorMessage = "_WBF-DATA_";
                            return false;
                        }

                        tableItem.Index = index;
                        if (byte.TryParse(numbers[0], out var action))
                        {
                            switch (action)
                            {
                                case 0:
                                    {
                                        // Stop motion; Wb value
                                        tableItem.BeltAction = BeltActionType.Wb;
                                        // Invariant culture fixes the decimal separator to a
                                        // point. The styles allow a sign and a point but no
                                        // surrounding whitespace, exponent or thousands separator,
                                        // so " 2.5" and "1e2" fail. A failed parse leaves
                                        // BeltWbValue unset and raises no error.
                                        if (double.TryParse(
                                                numbers[1],
                                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                NumberFormatInfo.InvariantInfo, out var value))
                                        {
                                            tableItem.BeltWbValue = value;
                                        }
                                    }
                                    break;
                                case 1:
                                    {
                                        // Relieve speed
                                        tableItem.BeltAction = BeltActionType.WbRelieve;
                                        // Here field 2 holds the relieve value and field 1 is
                                        // ignored; a failed parse leaves BeltRelieveValue unset.
                                        if (double.TryParse(
                                                numbers[2],
                                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                                NumberFormatInfo.InvariantInfo, out var value))
                                        {
                                            // The value is stored scaled by ten, and the cast
                                            // truncates toward zero: "2.5" becomes 25, and "2.57"
                                            // also becomes 25.
                                            tableItem.BeltRelieveValue = (byte)(value * 10);
                                        }
                                    }
                                    break;
                                // Action 2 reads no value field; fields 1 and 2 are counted but
                                // ignored.
                                case 2:
                                    {
                                        // no action
                                        tableItem.BeltAction = BeltActionType.WbOpen;
                                    }
                                    break;
                            }
                        }

                        if (!string.IsNullOrEmpty(commentAttribute?.Value))
                        {
                            tableItem.Description = commentAttribute.Value;
                        }

                        this.TableTakeDownBelt.AddItem(tableItem);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fills the two WM percentage settings from children named exactly WMP and WMKP; the match
        /// is case-sensitive on the local name, and other children are ignored. A missing Value
        /// keeps the current number but still replaces the comment, and if a name appears twice the
        /// later element wins.
        /// </summary>
        private bool LoadWM(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name.LocalName;
                switch (name)
                {
                    case "WMP":
                        {
                            var attributeValue = item.Attribute("Value");
                            if (attributeValue != null)
                            {
                                // short.TryParse limits the value to -32768 through 32767; "40000"
                                // or "12.5" fails and stops the load with the WM error code.
                                if (short.TryParse(attributeValue.Value, out var value))
                                {
                                    this.WmPercent.ValueWmP = value;
                                }
                                else
                                {
                                    this.ErrorMessage = "_WM-DATA_";
                                    return false;
                                }
                            }

                            var attributeComment = item.Attribute("Comment");
                            // The comment is overwritten with an empty string when the element has
                            // no Comment, so an earlier comment does not survive.
                            this.WmPercent.CommentWmP = attributeComment != null ? attributeComment.Value : "";
                        }

                        break;
                    case "WMKP":
                        {
                            var attributeValue = item.Attribute("Value");
                            if (attributeValue != null)
                            {
                                if (short.TryParse(attributeValue.Value, out var value))
                                {
                                    this.WmPercent.ValueWmKP = value;
                                }
                                else
                                {
                                    this.ErrorMessage = "_WM-DATA_";
                                    return false;
                                }
                            }

                            var attributeComment = item.Attribute("Comment");
                            this.WmPercent.CommentWmKP = attributeComment != null ? attributeComment.Value : "";
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads four Npr values from the first child element's Value, which must split into
        /// exactly four fields mapped in order to FrontToLeft, RearToLeft, FrontToRight and
        /// RearToRight. Unlike the table loaders, every field must parse, and any failure sets the
        /// Npr error code; properties assigned before the failing field keep their new values.
        /// Without a Value attribute the four properties are left as they are, while the comment is
        /// still read.
        /// </summary>
        private bool LoadNpr(XElement rootElement)
        {
            var element = rootElement.FirstElement();

            var attribute = element.Attribute("Value");
            if (attribute != null)
            {
                var numbers = attribute.Value.Split(",".ToCharArray());
                if (numbers.Length != 4)
                {
                    this.ErrorMessage = "_NPR-DATA_";
                    return false;
                }

                // Only a sign and a decimal point are allowed, so "-1.5" parses but "1e2" and "
                // 1.5" do not.
                if (double.TryParse(
                        numbers[0],
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out var value))
                {
                    this.Npr.FrontToLeft = value;
                }
                else
                {
                    this.ErrorMessage = "_NPR-DATA_";
                    return false;
                }

                // value is reused for the remaining fields, and each TryParse overwrites it before
                // use, so no earlier field leaks into a later property.
                if (double.TryParse(
                        numbers[1],
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out value))
                {
                    this.Npr.RearToLeft = value;
                }
                else
                {
                    this.ErrorMessage = "_NPR-DATA_";
                    return false;
                }

                if (double.TryParse(
                        numbers[2],
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out value))
                {
                    this.Npr.FrontToRight = value;
                }
                else
                {
                    this.ErrorMessage = "_NPR-DATA_";
                    return false;
                }

                if (double.TryParse(
                        numbers[3],
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out value))
                {
                    this.Npr.RearToRight = value;
                }
                else
                {
                    this.ErrorMessage = "_NPR-DATA_";
                    return false;
                }
            }

            // The comment is read whether or not a Value was present, and it becomes an empty
            // string when the attribute is missing.
            var attributeComment = element.Attribute("Comment");
            this.Npr.Comment = attributeComment != null ? attributeComment.Value : "";
            return true;
        }

        /// <summary>
        /// Reads one double for Npsk from the first child element. A Value that does not parse
        /// stops the load with the Npsk error code, and a missing Value leaves Npsk.Value
        /// unchanged. The comment is replaced in both cases where loading continues, and it is
        /// empty when absent.
        /// </summary>
        private bool LoadNpsk(XElement rootElement)
        {
            var element = rootElement.FirstElement();

            var attribute = element.Attribute("Value");
            if (attribute != null)
            {
                if (double.TryParse(
                        attribute.Value,
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out var value))
                {
                    this.Npsk.Value = value;
                }
                else
                {
                    this.ErrorMessage = "_NPSK-DATA_";
                    return false;
                }
            }

            var attributeComment = element.Attribute("Comment");
            this.Npsk.Comment = attributeComment != null ? attributeComment.Value : "";

            return true;
        }

        /// <summary>
        /// Has the same shape as LoadNpsk but writes to Npk and reports the Npk error code.
        /// </summary>
        private bool LoadNpk(XElement rootElement)
        {
            var element = rootElement.FirstElement();

            var attribute = element.Attribute("Value");
            if (attribute != null)
            {
                if (double.TryParse(
                        attribute.Value,
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out var value))
                {
                    this.Npk.Value = value;
                }
                else
                {
                    this.ErrorMessage = "_NPK-DATA_";
                    return false;
                }
            }

            var attributeComment = element.Attribute("Comment");
            this.Npk.Comment = attributeComment != null ? attributeComment.Value : "";

            return true;
        }

        /// <summary>
        /// Copies the first child's Comment into Configuration.Comment and also adds a TableOther
        /// row carrying the same text, so the comment appears both as a setting and as a table row.
        /// It always returns true, and calling it twice adds a second row.
        /// </summary>
        private bool LoadComment(XElement rootElement)
        {
            var element = rootElement.FirstElement();
            var attribute = element.Attribute("Comment");
            
            // A missing Comment becomes an empty string, and that empty text is still added as a
            // row.
            this.Configuration.Comment = attribute != null ? attribute.Value : "";

            var item = new SetupTableItemOther()
            {
                Comment = this.Configuration.Comment,
            };

            this.TableOther.AddItem(item);

            return true;
        }

        /// <summary>
        /// Reads numbered configuration entries: the local name after its first character must
        /// parse as an unsigned number, and only 137, 156 and 195 are interpreted, as gauge,
        /// coupling width and needle hook gauge. Each interpreted value must be an unsigned 16-bit
        /// integer, or the load stops with the MC1 error code. Every child with a Value attribute
        /// adds a TableOther row, including children with other numbers or a non-numeric suffix,
        /// whose rows are added with none of their fields set here.
        /// </summary>
        private bool LoadMC1(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var tableItem = new SetupTableItemOther();
                var name = item.Name;
                var attributeValue = item.Attribute("Value");
                if (attributeValue != null)
                {
                    var attributeComment = item.Attribute("Comment");
                    if (ushort.TryParse(name.LocalName.Substring(1), out var number))
                    {
                        switch (number)
                        {
                            case 137:
                                if (ushort.TryParse(attributeValue.Value, out var gauge))
                                {
                                    // Parsing and reformatting drops leading zeros, so "0125"
                                    // becomes "125" before the point is inserted.
                                    this.Configuration.Gauge = gauge.ToString();
                                    // Values with three or more digits get a point before the last
                                    // digit, so 125 becomes "12.5" and 50 stays "50"; the table
                                    // row keeps the undotted "125".
                                    if (this.Configuration.Gauge.Length > 2)
                                    {
                                        this.Configuration.Gauge = this.Configuration.Gauge
                                            .Insert(
                                                this.Configuration.Gauge.Length - 1, ".");
                                    }

                                    // Every "C" in the local name becomes "#" in the row name, and
                                    // Type is fixed to "Config" for the three handled entries.
                                    tableItem.Name = name.LocalName.Replace("C", "#");
                                    tableItem.Value = gauge.ToString();
                                    tableItem.Type = "Config";
                                    tableItem.Description = attributeComment?.Value;
                                }
                                else
                                {
                                    this.ErrorMessage = "_MC1-DATA_";
                                    return false;
                                }

                                break;
                            case 156:
                                if (ushort.TryParse(attributeValue.Value, out var couplingWidth))
                                {
                                    // Coupling width and needle hook gauge are stored as plain
                                    // digit strings with no point inserted.
                                    this.Configuration.CouplingWidth = couplingWidth.ToString();
                                    tableItem.Name = name.LocalName.Replace("C", "#");
                                    tableItem.Value = couplingWidth.ToString();
                                    tableItem.Type = "Config";
                                    tableItem.Description = attributeComment?.Value;
                                }
                                else
                                {
                                    this.ErrorMessage = "_MC1-DATA_";
                                    return false;
                                }

                                break;
                            case 195:
                                if (ushort.TryParse(attributeValue.Value, out var needleHookGauge))
                                {
                                    this.Configuration.NeedleHookGauge = needleHookGauge.ToString();
                                    tableItem.Name = name.LocalName.Replace("C", "#");
                                    tableItem.Value = needleHookGauge.ToString();
                                    tableItem.Type = "Config";
                                    tableItem.Description = attributeComment?.Value;
                                }
                                else
                                {
                                    this.ErrorMessage = "_MC1-DATA_";
                                    return false;
                                }

                                break;
                        }
                    }

                    this.TableOther.AddItem(tableItem);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds stitch-length groups from children with a Value and a numeric name suffix after
        /// four characters. Each group's NpValue comes from Value, and its member rows are the
        /// stitch-length rows already in TableStitchLength whose group key equals the group index.
        /// Because of that lookup, LoadStitchLength has to run first. A Value that does not parse
        /// stops the load with an error code carrying the index.
        /// </summary>
        private bool LoadStitchLengthGroup(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");

                if (valueAttribute != null)
                {
                    if (ushort.TryParse(name.LocalName.Substring(4), out var index))
                    {
                        var value = valueAttribute.Value;

                        // TCS: value can be like 0xx.yymm
                        if (valueAttribute.Value.Contains("mm"))
                        {
                            value = valueAttribute.Value.Substring(0, valueAttribute.Value.Length - 2);
                        }

                        if (!double.TryParse(
                                value,
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                NumberFormatInfo.InvariantInfo, out var npValue))
                        {
                            this.ErrorMessage = $"__NPGK-DATA_: {index}";
                            return false;
                        }

                        // check stitch length
                        var items = new ObservableCollection<SetupTableItemStitchLength>(
                            this.TableStitchLength.Items.Where(itm =>
                            {
                                return itm.TableItemStitchLengthGroupKey == index;
                            }).ToList());

                        // A missing Comment becomes an empty description here, not null.
                        this.TableStitchLengthGroup.AddItem(
                            new SetupTableItemStitchLengthGroup(items)
                            {
                                Index = index,
                                Description = commentAttribute?.Value ?? string.Empty,
                                NpValue = npValue,
                            });
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the second stitch-length table. Children whose name suffix after three characters
        /// does not parse are skipped, but every other child needs a Value: a missing or unparsable
        /// Value stops the load with an error code carrying the index.
        /// </summary>
        private bool LoadStitchLengthSecond(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");
                if (!ushort.TryParse(name.LocalName.Substring(3), out var index))
                {
                    continue;
                }

                var tableItem = new SetupTableItemStitchLengthSecond()
                {
                    Index = index,
                };

                // double.TryParse returns false for a null string, so a missing Value attribute
                // takes the same error path as a malformed one.
                if (!double.TryParse(
                        valueAttribute?.Value,
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo, out var value))
                {
                    this.ErrorMessage = $"_NPS-DATA_: {index}";
                    return false;
                }

                tableItem.Value = value;

                // no second comments available in older files
                if (!string.IsNullOrEmpty(commentAttribute?.Value))
                {
                    tableItem.Description = commentAttribute.Value;
                }

                this.TableStitchLengthSecond.AddItem(tableItem);
            }

            return true;
        }

        /// <summary>
        /// Builds stitch-length rows indexed by the name suffix after two characters. In such
        /// elements Value is mandatory and must parse as a double once any "mm" suffix is removed;
        /// the optional Value2 supplies the group key and protect flag. Elements with a non-numeric
        /// suffix are skipped, but any bad field in a numbered element stops the load with an error
        /// code carrying the index. LoadStitchLengthGroup relies on the group keys set here.
        /// </summary>
        private bool LoadStitchLength(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var value2Attribute = item.Attribute("Value2");    // e.g. 1,0 (NPgK, Flags15)
                var commentAttribute = item.Attribute("Comment");

                if (ushort.TryParse(name.LocalName.Substring(2), out var index))
                {
                    // Unlike most loaders here, a numbered element without Value is an error
                    // rather than being skipped.
                    if (valueAttribute == null)
                    {
                        this.ErrorMessage = $"_NP-DATA_: {index}";
                        return false;
                    }

                    var value = valueAttribute.Value;

                    // TCS: value can be like 0xx.yymm
                    if (valueAttribute.Value.Contains("mm"))
                    {
                        // The "mm" handling matches LoadStitchLengthGroup, so "012.50mm" parses as
                        // 12.5.
                        value = valueAttribute.Value.Substring(0, valueAttribute.Value.Length - 2);
                    }

                    // Flat, no mm value (NPs per course and flags15)
                    if (!double.TryParse(
                            value,
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                            NumberFormatInfo.InvariantInfo, out var npValue))
                    {
                        this.ErrorMessage = $"_NP-DATA_: {index}";
                        return false;
                    }

                    // Only for UCF: Stitch length: Value2: 0, or 0,1
                    ushort tableItemStitchLengthGroupKey = 0;
                    // Together with the zero group key above, these defaults place a row without
                    // Value2 in group 0, unprotected.
                    var isProtect = false;
                    if (value2Attribute != null)
                    {
                        // Value2 has one or two unsigned fields: the group key, then an optional
                        // protect flag. For example, "3,1" puts the row in group 3 and marks it
                        // protected, and "3,0" leaves it unprotected. A single "0" puts the row
                        // in group 0, unprotected.
                        var numbers = value2Attribute.Value.Split(",".ToCharArray());
                        // Three or more fields, such as "3,1,0", are rejected. An empty Value2
                        // splits into one empty field, which then fails the group-key parse below.
                        if (numbers.Length > 2)
                        {
                            this.ErrorMessage = $"_NP-DATA_: {index}";
                            return false;
                        }

                        if (ushort.TryParse(numbers[0], out var value2))
                        {
                            tableItemStitchLengthGroupKey = value2;
                        }
                        else
                        {
                            this.ErrorMessage = $"_NP-DATA_: {index}";
                            return false;
                        }

                        // A single field keeps the row unprotected; with two fields the flag must
                        // parse as an unsigned number, so "3,x" or "3,-1" stops the load.
                        if (numbers.Length == 1)
                        {
                            isProtect = false;
                        }
                        else if (ushort.TryParse(numbers[1], out var value3))
                        {
                            // GUI has only a check box. Non-zero means protected.
                            isProtect = value3 > 0;
                        }
                        else
                        {
                            this.ErrorMessage = $"_NP-DATA_: {index}";
                            return false;
                        }
                    }

                    // A missing Comment becomes an empty description.
                    this.TableStitchLength.AddItem(
                        new SetupTableItemStitchLength()
                        {
                            Index = index,
                            IsProtect = isProtect,
                            NpValue = npValue,
                            TableItemStitchLengthGroupKey = tableItemStitchLengthGroupKey,
                            Description = commentAttribute?.Value ?? string.Empty,
                        });
                }
            }

            return true;
        }

        /// <summary>
        /// Builds main take-down rows from children with a Value and a numeric name suffix after
        /// three characters; Value must split into exactly nine fields. The first field, the
        /// minimum, decides whether the row is kept: if it does not parse, the element is dropped
        /// without an error and loading continues. The maximum is left unset when it fails to
        /// parse, and the other seven fields become null one by one, so "10,20,,,5,,,," still
        /// loads.
        /// </summary>
        private bool LoadTakeDownMain(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");
                if ((valueAttribute != null) && ushort.TryParse(name.LocalName.Substring(3), out var index))
                {
                    var numbers = valueAttribute.Value.Split(",".ToCharArray());
                    // A wrong count stops the whole load with an error code carrying the index,
                    // before any field is looked at.
                    if (numbers.Length != 9)
                    {
                        this.ErrorMessage = $"_WMF-DATA_: {index}";
                        return false;
                    }

                    var tableItem = new SetupTableItemTakeDownMain()
                    {
                        Index = index,
                    };
                    
                    // All other fields are read only inside this branch, so the row is added only
                    // when the minimum parses.
                    if (double.TryParse(
                            numbers[0],
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                            NumberFormatInfo.InvariantInfo, out var minValue))
                    {
                        tableItem.MinValue = minValue;
                        if (double.TryParse(
                                numbers[1],
                                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                                NumberFormatInfo.InvariantInfo, out var maxValue))
                        {
                            tableItem.MaxValue = maxValue;
                        }
                        
                        // Needle counts and turn-back accept 0 to 65535, and impulse, stop-motion,
                        // blocking and comb accept 0 to 255; anything else, including an empty
                        // field, becomes null.
                        if (ushort.TryParse(numbers[2], out var minNeedles))
                        {
                            tableItem.MinNeedles = minNeedles;
                        }
                        else
                        {
                            tableItem.MinNeedles = null;
                        }

                        if (ushort.TryParse(numbers[3], out var maxNeedles))
                        {
                            tableItem.MaxNeedles = maxNeedles;
                        }
                        else
                        {
                            tableItem.MaxNeedles = null;
                        }

                        if (byte.TryParse(numbers[4], out var impulse))
                        {
                            tableItem.Impulse = impulse;
                        }
                        else
                        {
                            tableItem.Impulse = null;
                        }

                        if (ushort.TryParse(numbers[5], out var turnBack))
                        {
                            tableItem.TurnBack = turnBack;
                        }
                        else
                        {
                            tableItem.TurnBack = null;
                        }

                        if (byte.TryParse(numbers[6], out var stopMotion))
                        {
                            tableItem.StopMotionControl = stopMotion;
                        }
                        else
                        {
                            tableItem.StopMotionControl = null;
                        }

                        if (byte.TryParse(numbers[7], out var blockingControl))
                        {
                            tableItem.BlockingControl = blockingControl;
                        }
                        else
                        {
                            tableItem.BlockingControl = null;
                        }

                        if (byte.TryParse(numbers[8], out var combControl))
                        {
                            tableItem.CombControl = combControl;
                        }
                        else
                        {
                            tableItem.CombControl = null;
                        }

                        if (!string.IsNullOrEmpty(commentAttribute?.Value))
                        {
                            tableItem.Description = commentAttribute.Value;
                        }

                        this.TableTakeDownMain.AddItem(tableItem);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds racking-correction rows from children with a Value and a numeric name suffix
        /// after three characters; Value must split into exactly nineteen fields. Corrections and
        /// overracking values are signed bytes from -128 to 127, and speeds are bytes. Directions
        /// are integers cast to DirectionType without a check against its defined members. A field
        /// that fails to parse becomes null, or DirectionType.Undefined for most directions, so one
        /// bad field does not reject the row.
        /// </summary>
        private bool LoadRackingCorrection(XElement rootElement)
        {
            // VCI: <VCI0("Kennung,NZH,EBVofZ,EBZ,NZV,WMLE,WMRE,Richtung2,EBAV,NHL,NHM,NHR,NHV,NHH,WMLA,WMRA,Richtung3,EBAH,ET")>
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");
                if ((valueAttribute != null) && ushort.TryParse(name.LocalName.Substring(3), out var index))
                {
                    var numbers = valueAttribute.Value.Split(",".ToCharArray());
                    if (numbers.Length != 19)
                    {
                        this.ErrorMessage = $"_VCI-DATA_: {index}";
                        return false;
                    }

                    var tableItem = new SetupTableItemRackingCorrection()
                    {
                        Index = index,
                    };

                    // Fields 0 to 3 fill the needle-bed rear properties in the order correction,
                    // direction, speed, overracking.
                    if (sbyte.TryParse(numbers[0], out var correctionRear))
                    {
                        tableItem.CorrectionNeedleBedRear = correctionRear;
                    }
                    else
                    {
                        tableItem.CorrectionNeedleBedRear = null;
                    }

                    if (int.TryParse(numbers[1], out var directionRear))
                    {
                        tableItem.DirectionNeedleBedRear = (DirectionType)directionRear;
                    }
                    else
                    {
                        tableItem.DirectionNeedleBedRear = DirectionType.Undefined;
                    }

                    if (byte.TryParse(numbers[2], out var speedRear))
                    {
                        tableItem.SpeedNeedleBedRear = speedRear;
                    }
                    else
                    {
                        tableItem.SpeedNeedleBedRear = null;
                    }

                    if (sbyte.TryParse(numbers[3], out var overrackingRear))
                    {
                        tableItem.OverrackingNeedleBedRear = overrackingRear;
                    }
                    else
                    {
                        tableItem.OverrackingNeedleBedRear = null;
                    }

                    // Fields 4 to 6 fill the left additional bed, which has no speed of its own;
                    // fields 7 to 9 fill the right one, and field 10 is the divided speed.
                    if (sbyte.TryParse(numbers[4], out var correctionLeft))
                    {
                        tableItem.CorrectionAdditionalBedLeft = correctionLeft;
                    }
                    else
                    {
                        tableItem.CorrectionAdditionalBedLeft = null;
                    }

                    // This direction has no fallback: a value that does not parse leaves the
                    // property as the new item set it instead of Undefined.
                    if (int.TryParse(numbers[5], out var directionLeft))
                    {
                        tableItem.DirectionAdditionalBedLeft = (DirectionType)directionLeft;
                    }

                    if (sbyte.TryParse(numbers[6], out var overrackingLeft))
                    {
                        tableItem.OverrackingAdditionalBedLeft = overrackingLeft;
                    }
                    else
                    {
                        tableItem.OverrackingAdditionalBedLeft = null;
                    }

                    if (sbyte.TryParse(numbers[7], out var correctionRight))
                    {
                        tableItem.CorrectionAdditionalBedRight = correctionRight;
                    }
                    else
                    {
                        tableItem.CorrectionAdditionalBedRight = null;
                    }

                    if (int.TryParse(numbers[8], out var directionRight))
                    {
                        tableItem.DirectionAdditionalBedRight = (DirectionType)directionRight;
                    }
                    else
                    {
                        tableItem.DirectionAdditionalBedRight = DirectionType.Undefined;
                    }

                    if (sbyte.TryParse(numbers[9], out var overrackingRight))
                    {
                        tableItem.OverrackingAdditionalBedRight = overrackingRight;
                    }
                    else
                    {
                        tableItem.OverrackingAdditionalBedRight = null;
                    }

                    if (byte.TryParse(numbers[10], out var speedDivided))
                    {
                        tableItem.SpeedAdditionalBedDivided = speedDivided;
                    }
                    else
                    {
                        tableItem.SpeedAdditionalBedDivided = null;
                    }

                    // Fields 11 to 14 fill the front additional bed in the order correction,
                    // direction, overracking, speed.
                    if (sbyte.TryParse(numbers[11], out var correctionFront))
                    {
                        tableItem.CorrectionAdditionalBedFront = correctionFront;
                    }
                    else
                    {
                        tableItem.CorrectionAdditionalBedFront = null;
                    }

                    if (int.TryParse(numbers[12], out var directionFront))
                    {
                        tableItem.DirectionAdditionalBedFront = (DirectionType)directionFront;
                    }
                    else
                    {
                        tableItem.DirectionAdditionalBedFront = DirectionType.Undefined;
                    }

                    if (sbyte.TryParse(numbers[13], out var overrackingFront))
                    {
                        tableItem.OverrackingAdditionalBedFront = overrackingFront;
                    }
                    else
                    {
                        tableItem.OverrackingAdditionalBedFront = null;
                    }

                    if (byte.TryParse(numbers[14], out var speedFront))
                    {
                        tableItem.SpeedAdditionalBedFront = speedFront;
                    }
                    else
                    {
                        tableItem.SpeedAdditionalBedFront = null;
                    }

                    // Fields 15 to 18 fill the rear additional-bed properties in the order
                    // correction, direction, overracking, speed.
                    if (sbyte.TryParse(numbers[15], out var correctionDivided))
                    {
                        tableItem.CorrectionAdditionalBedRear = correctionDivided;
                    }
                    else
                    {
                        tableItem.CorrectionAdditionalBedRear = null;
                    }

                    if (int.TryParse(numbers[16], out var directionDivided))
                    {
                        tableItem.DirectionAdditionalBedRear = (DirectionType)directionDivided;
                    }
                    else
                    {
                        tableItem.DirectionAdditionalBedRear = DirectionType.Undefined;
                    }

                    if (sbyte.TryParse(numbers[17], out var overrackingDivided))
                    {
                        tableItem.OverrackingAdditionalBedRear = overrackingDivided;
                    }
                    else
                    {
                        tableItem.OverrackingAdditionalBedRear = null;
                    }

                    if (byte.TryParse(numbers[18], out var speedDivided2))
                    {
                        tableItem.SpeedAdditionalBedRear = speedDivided2;
                    }
                    else
                    {
                        tableItem.SpeedAdditionalBedRear = null;
                    }

                    if (!string.IsNullOrEmpty(commentAttribute?.Value))
                    {
                        tableItem.Description = commentAttribute.Value;
                    }

                    this.TableRackingCorrection.AddItem(tableItem);
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the unhandled tag name to the trace listeners and returns true, the same value
        /// the Load methods use for success.
        /// </summary>
        private bool NotHandledTag(string tag)
        {
            Trace.WriteLine("not handled tag: " + tag);
            return true;
        }

        /// <summary>
        /// Builds cycle rows through TableCycle.CreateNewItem, indexed by the name suffix after two
        /// characters. Elements without Value or with a non-numeric suffix are skipped. A Value
        /// that is not an unsigned 16-bit integer, such as "70000" or "-1", stops the load with an
        /// error code carrying the index.
        /// </summary>
        private bool LoadCycleTable(XElement rootElement)
        {
            foreach (var item in rootElement.Elements())
            {
                var name = item.Name;

                // Value is optional
                var valueAttribute = item.Attribute("Value");
                var commentAttribute = item.Attribute("Comment");
                if ((valueAttribute != null) && ushort.TryParse(name.LocalName.Substring(2), out var index))
                {
                    var tableItem = this.TableCycle.CreateNewItem();
                    tableItem.Index = index;
                    // The new item already has its index when a bad value ends the load, but it
                    // reaches AddItem only after the value parses.
                    if (!ushort.TryParse(valueAttribute.Value, out var value))
                    {
                        this.ErrorMessage = $"_RS-DATA_: {index}";
                        return false;
                    }

                    tableItem.Value = value;

                    // <RS58(V"316")PRISC1,N"NadelNahtSichern/Zurück(2)K58"(C"NadelNahtSichern/Zurück(2)K58")>
                    // German: <RS700(V"2108",N"NadelNahtZurckAuftischW/Q",P"1",U14,C"#700-a_NB_Stitch_prot_Return-AigB_W/Q_rev.")>
                    if (!string.IsNullOrEmpty(commentAttribute?.Value))
                    {
                        tableItem.Description = commentAttribute.Value;
                    }

                    this.TableCycle.AddItem(tableItem);
                }
            }

            return true;
        }
    }
}
