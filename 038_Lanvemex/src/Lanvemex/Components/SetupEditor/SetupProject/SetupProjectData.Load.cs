/*
 * Fills SetupProjectData from the XML of a machine setup. Load keeps the setup element's child
 * sections, reads the machine attributes, reads every _SFYGA-DATA_ section first and then passes
 * the other sections, in file order, through LoadSection to a reader chosen by the section's name.
 * The first reader that returns false ends the load, and ErrorMessage names the section or entry
 * at fault. Numbers are parsed with the invariant culture. Readers that share a table look up the
 * row by index, or by index and side, so that YCI and YCI2, or the wheels and their corrections,
 * complete the same rows whatever order the sections come in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;

namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    /// The setup of a machine as the setup editor holds it: its tables and settings, read from the
    /// sections of a setup element and written back by SaveAll. Sections the editor does not change
    /// are kept as loaded and written back unchanged.
    /// </summary>
    public partial class SetupProjectData
    {
        /// <summary>
        /// Numbers are written with a decimal point whatever the user's culture.
        /// </summary>
        private static readonly CultureInfo CultureInfoForSave = CultureInfo.InvariantCulture;

        /// <summary>
        /// The sections of the loaded setup, kept for those that are written back as they were.
        /// </summary>
        private readonly List<XElement> loadedElements = new();

        /// <summary>
        /// Backing field, written only through the IsModified setter, so every change raises the
        /// notification.
        /// </summary>
        private bool isModified;

        /// <summary>
        /// Each part is created here once, with this instance; the properties are get-only, so a
        /// load fills these objects and never replaces them.
        /// </summary>
        public SetupProjectData()
        {
            Visibility = new SetupVisibility(this);
            Configuration = new SetupConfiguration(this);
            Msec = new SetupDataMsec(this);
            Npk = new SetupDataNpk(this);
            Npr = new SetupDataNpr(this);
            Npsk = new SetupDataNpsk(this);
            WmPercent = new SetupDataWmPercent(this);
            Ascon = new SetupDataAscon(this);

            TableCarriageSpeed = new SetupTable<SetupTableItemCarriageSpeed>(this, SetupTableKind.CarriageSpeed);
            TableCycle = new SetupTable<SetupTableItemCycle>(this, SetupTableKind.Cycle);
            TableOther = new SetupTable<SetupTableItemOther>(this, SetupTableKind.Other);
            TablePresserFootCorrection = new SetupTable<SetupTableItemPresserFootCorrection>(this, SetupTableKind.PresserFootCorrection);
            TableRackingCorrection = new SetupTable<SetupTableItemRackingCorrection>(this, SetupTableKind.RackingCorrection);
            TableReclaiming = new SetupTable<SetupTableItemReclaiming>(this, SetupTableKind.Reclaiming);
            TableSfo = new SetupTable<SetupTableItemSfo>(this, SetupTableKind.Sfo);
            TableSfoInit = new SetupTable<SetupTableItemSfoInit>(this, SetupTableKind.SfoInit);
            TableSFYGA = new SetupTable<SetupTableSFYGAItem>(this, SetupTableKind.SFYGA);
            TableStitchLength = new SetupTable<SetupTableItemStitchLength>(this, SetupTableKind.StitchLength);
            TableStitchLengthGroup = new SetupTable<SetupTableItemStitchLengthGroup>(this, SetupTableKind.StitchLengthGroup);
            TableStitchLengthSecond = new SetupTable<SetupTableItemStitchLengthSecond>(this, SetupTableKind.StitchLengthSecond);
            TableTakeDownAuxiliary = new SetupTable<SetupTableItemTakeDownAuxiliary>(this, SetupTableKind.TakeDownAuxiliary);
            TableTakeDownBelt = new SetupTable<SetupTableItemTakeDownBelt>(this, SetupTableKind.TakeDownBelt);
            TableTakeDownMain = new SetupTable<SetupTableItemTakeDownMain>(this, SetupTableKind.TakeDownMain);
            TableYarn = new SetupTable<SetupTableItemYarn>(this, SetupTableKind.Yarn);
            TableYarnCarrier = new SetupTable<SetupTableItemYarnCarrier>(this, SetupTableKind.YarnCarrier);
            TableYarnCarrierLeftWidth = new SetupTable<SetupTableItemYarnCarrierLeftWidth>(this, SetupTableKind.YarnCarrierLeftWidth);
            TableYarnCarrierWidth = new SetupTable<SetupTableItemYarnCarrierWidth>(this, SetupTableKind.YarnCarrierWidth);
            TableYarnMeasureWheel = new SetupTable<SetupTableItemYarnMeasureWheel>(this, SetupTableKind.YarnMeasureWheel);
            TableYci = new SetupTable<SetupTableItemYci>(this, SetupTableKind.Yci);
            TableYcli = new SetupTable<SetupTableItemYcli>(this, SetupTableKind.Ycli);
            TableYdi = new SetupTable<SetupTableItemYdi>(this, SetupTableKind.Ydi);
            TableYpi = new SetupTable<SetupTableItemYpi>(this, SetupTableKind.Ypi);
        }

        public SetupVisibility Visibility { get; }

        public SetupConfiguration Configuration { get; }

        public SetupDataMsec Msec { get; }

        public SetupDataNpk Npk { get; }

        public SetupDataNpr Npr { get; }

        public SetupDataNpsk Npsk { get; }

        public SetupDataWmPercent WmPercent { get; }

        public SetupDataAscon Ascon { get; }

        public SetupTable<SetupTableItemCarriageSpeed> TableCarriageSpeed { get; }

        public SetupTable<SetupTableItemCycle> TableCycle { get; }

        public SetupTable<SetupTableItemOther> TableOther { get; }

        public SetupTable<SetupTableItemRackingCorrection> TableRackingCorrection { get; }

        public SetupTable<SetupTableItemReclaiming> TableReclaiming { get; }

        public SetupTable<SetupTableItemStitchLength> TableStitchLength { get; }

        public SetupTable<SetupTableItemStitchLengthGroup> TableStitchLengthGroup { get; }

        public SetupTable<SetupTableItemStitchLengthSecond> TableStitchLengthSecond { get; }

        public SetupTable<SetupTableItemTakeDownAuxiliary> TableTakeDownAuxiliary { get; }

        public SetupTable<SetupTableItemTakeDownBelt> TableTakeDownBelt { get; }

        public SetupTable<SetupTableItemTakeDownMain> TableTakeDownMain { get; }

        public SetupTable<SetupTableItemYarn> TableYarn { get; }

        public SetupTable<SetupTableItemYarnCarrier> TableYarnCarrier { get; }

        public SetupTable<SetupTableItemYarnCarrierLeftWidth> TableYarnCarrierLeftWidth { get; }

        public SetupTable<SetupTableItemYarnCarrierWidth> TableYarnCarrierWidth { get; }

        public SetupTable<SetupTableItemYarnMeasureWheel> TableYarnMeasureWheel { get; }

        public SetupTable<SetupTableItemYdi> TableYdi { get; }

        /// <summary>
        /// The section (and entry) that made the last load fail.
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Set by every change of the setup's data after it was loaded.
        /// </summary>
        public bool IsModified
        {
            get => isModified;
            // The notification is raised only when the value really changes, so repeated
            // SetModified calls raise it once after a load or save.
            private set
            {
                if (isModified != value)
                {
                    isModified = value;
                    OnAutoPropertyChanged(nameof(IsModified));
                }
            }
        }

        internal void SetModified() => IsModified = true;

        /// <summary>
        /// The setup file view model's save: the written setup counts as unchanged.
        /// </summary>
        internal void SetSaved() => IsModified = false;

        /// <summary>
        /// Reads the machine attributes and every section of a setup element. A section that does
        /// not hold valid data stops the load; ErrorMessage then names it.
        /// </summary>
        public bool Load(XElement setupElement)
        {
            // ErrorMessage is reset so a successful load does not keep an earlier failure's
            // message; loadedElements then holds only this setup's direct child sections, in
            // document order.
            ErrorMessage = null;
            loadedElements.Clear();
            loadedElements.AddRange(setupElement.Elements());

            LoadAttributes(setupElement);

            // The SFOI sections look up the fournisseur models of the groups, so the group
            // assignments are read first, wherever the file has them.
            foreach (var section in loadedElements.Where(section => section.Name.LocalName == "_SFYGA-DATA_"))
            {
                if (!LoadSFYGA(section))
                    return false;
            }

            // Second pass over every other section in file order; on the first failure the load
            // returns false with the sections read so far already applied and IsModified left as
            // it was.
            foreach (var section in loadedElements.Where(section => section.Name.LocalName != "_SFYGA-DATA_"))
            {
                if (!LoadSection(section))
                    return false;
            }

            // Reached only when every section was read, so a setup that loaded completely counts
            // as unchanged.
            IsModified = false;
            return true;
        }

        private bool LoadSection(XElement section)
        {
            // Only the local name is matched, so an XML namespace on a section does not change
            // which reader runs.
            var name = section.Name.LocalName;

            // Names are matched exactly and case-sensitively ("_WpF-DATA_" has a lower-case p).
            // _MSEC-DATA_ and _MSECK-DATA_ go to the same reader, and for any other name the
            // result of NotHandledTag decides whether the load goes on.
            return name switch
            {
                "_RS-DATA_" => LoadCycleTable(section),
                "_MSEC-DATA_" => LoadCarriageSpeedConfiguration(section),
                "_MSECK-DATA_" => LoadCarriageSpeedConfiguration(section),
                "_MSECIND-DATA_" => LoadCarriageSpeedTable(section),
                "_PNP-DATA_" => LoadReclaiming(section),
                "_VCI-DATA_" => LoadRackingCorrection(section),
                "_WMF-DATA_" => LoadTakeDownMain(section),
                "_WBF-DATA_" => LoadTakeDownBelt(section),
                "_WpF-DATA_" => LoadTakeDownAuxiliary(section),
                "_NP-DATA_" => LoadStitchLength(section),
                "_NPS-DATA_" => LoadStitchLengthSecond(section),
                "_NPGK-DATA_" => LoadStitchLengthGroup(section),
                "_MC1-DATA_" => LoadMC1(section),
                "_COMMENT-DATA_" => LoadComment(section),
                "_NPK-DATA_" => LoadNpk(section),
                "_NPSK-DATA_" => LoadNpsk(section),
                "_NPR-DATA_" => LoadNpr(section),
                "_WM-DATA_" => LoadWM(section),
                "_ESCI-DATA_" => LoadPresserFootCorrection(section),
                "_SFOINIT-DATA_" => LoadSFOIIndex(section),
                "_SFOI-DATA_" => LoadSFOI(section),
                "_YPI-DATA_" => LoadYpi(section),
                "_YCI-DATA_" => LoadYci(section),
                "_YCI2-DATA_" => LoadYci2(section),
                "_YCLI-DATA_" => LoadYcli(section),
                "_YDI-DATA_" => LoadYdi(section),
                "_YW-DATA_" => LoadYw(section),
                "_YLCOPMODE-DATA_" => LoadAsconMode(section),
                "_YLCLEFTYC-DATA_" => LoadAsconWheels(section, true),
                "_YLCRIGHTYC-DATA_" => LoadAsconWheels(section, false),
                "_YLCCOMMON-DATA_" => LoadAsconCorrectionConfig(section),
                "_YLCLEFTCOR-DATA_" => LoadAsconCorrections(section, true),
                "_YLCRIGHTCOR-DATA_" => LoadAsconCorrections(section, false),
                "_YLC5COR-DATA_" => LoadAsconCorrectionOriginal(section),
                "_YLC5REGWIDTH-DATA_" => LoadAsconMinWidthOriginal(section),
                "_YLCLEFTYARN-DATA_" => LoadYlcYarn(section, true),
                "_YLCRIGHTYARN-DATA_" => LoadYlcYarn(section, false),
                "_YU-DATA_" => LoadYarnCarrierEngagingWidth(section),
                "_YO-DATA_" => LoadYarnCarrierLeftEngagingWidth(section),
                _ => NotHandledTag(name),
            };
        }

        /// <summary>
        /// The number of a carrier from its name: four carriers per number, "Y3B" is (3 - 1) * 4 + 2 =
        /// 10. A name that is no carrier gives 0.
        /// </summary>
        private static int GetYarnCarrierNumber(string yarnCarrierName)
        {
            // Leading dashes are dropped before and after an optional leading Y, so "-Y-3B"
            // becomes "3B": number 3, letter B, (3 - 1) * 4 + 1 + 1 = 10.
            var name = yarnCarrierName.TrimStart('-');
            if (name.StartsWith('Y'))
                name = name[1..].TrimStart('-');

            // Needs at least one digit and the letter; "3" or "YB" give 0. The number may carry a
            // sign, and "0A" gives (0 - 1) * 4 + 1 = -3, which the callers' range checks reject.
            if (name.Length < 2 || !int.TryParse(name[..^1], out var number))
                return 0;

            var letter = name[^1];
            // Only the upper-case letters A to D are accepted; "Y3b" or "Y3E" give 0.
            if (letter is < 'A' or > 'D')
                return 0;

            // Example: "Y20D" gives 19 * 4 + 3 + 1 = 80, the highest number LoadYci2 accepts.
            return (number - 1) * 4 + (letter - 'A') + 1;
        }

        /// <summary>
        /// Only a leading sign and a decimal point are allowed: "-2.5" parses, while "1,5", "1e3",
        /// " 2" and an empty text fail.
        /// </summary>
        private static bool TryParseDouble(string text, out double value) =>
            double.TryParse(text, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out value);

        /// <summary>
        /// Empty or unparsable text gives null instead of a failure, so an empty field leaves the
        /// value unset.
        /// </summary>
        private static double? ParseOptionalDouble(string text) => TryParseDouble(text, out var value) ? value : null;

        /// <summary>
        /// Reads YCI2, the carrier corrections with engaging width, height offset, the corrections
        /// when raised and lowered and the autarkic speed. Names are "YC_2-Y5" for the YC row and
        /// "YCI4_2-Y5" for index 4. The values of a carrier already read from YCI are completed,
        /// not added twice.
        /// </summary>
        private bool LoadYci2(XElement rootElement)
        {
            foreach (var element in rootElement.Elements())
            {
                // An entry without a Value attribute is skipped without failing the load, unlike
                // every other fault in this section.
                var valueAttr = element.Attribute("Value");
                if (valueAttr is null)
                    continue;

                var name = element.Name.LocalName;
                // The name splits at "_2-": for "YCI4_2-Y3B" the separator is at 4, the prefix is
                // "YCI4" and the carrier "Y3B".
                var separator = name.IndexOf("_2-", StringComparison.Ordinal);
                if (separator < 0)
                {
                    ErrorMessage = "_YCI2-DATA_";
                    return false;
                }

                var carrierName = name[(separator + 3)..];
                var prefix = name[..separator];
                var isYc = prefix == "YC";
                ushort index = 0;
                // The YC row keeps index 0; any other prefix must be "YCI" followed by a number
                // that fits in a ushort, so a bare "YCI" fails.
                if (!isYc && (!prefix.StartsWith("YCI", StringComparison.Ordinal) || !ushort.TryParse(prefix[3..], out index)))
                {
                    ErrorMessage = "_YCI2-DATA_";
                    return false;
                }

                var yarnCarrierNumber = GetYarnCarrierNumber(carrierName);
                var fields = valueAttr.Value.Split(',');
                // The carrier must map to 1 to 80 and the value must have exactly eight
                // comma-separated fields, even empty ones.
                if (yarnCarrierNumber is < 1 or > 80 || fields.Length != 8)
                {
                    ErrorMessage = "_YCI2-DATA_";
                    return false;
                }

                // The row is found by index alone, so a row already created by YCI is reused; IsYc
                // and Description are set only when the row is created here.
                var item = TableYci.Items.FirstOrDefault(row => row.Index == index);
                if (item is null)
                {
                    item = new SetupTableItemYci { IsYc = isYc, Index = index, Description = element.Attribute("Comment")?.Value ?? string.Empty };
                    TableYci.AddItem(item);
                }

                // A carrier's value is matched by exact name; Relocate is called only for a value
                // created here, not for one that already exists.
                var value = item.YarnCarrierCorrectionTableViewModel.CorrectionValues.FirstOrDefault(v => v.Name == carrierName);
                if (value is null)
                {
                    value = new SetupTableItemYciCorrectionValue { Name = carrierName, YarnCarrierNumber = yarnCarrierNumber };
                    item.YarnCarrierCorrectionTableViewModel.CorrectionValues.Add(value);
                    value.Relocate(item);
                }

                // Every one of these fields is assigned, so an empty field sets null and replaces
                // any value read earlier for that carrier.
                value.CorrectionValueLeft = ParseOptionalDouble(fields[0]);
                value.CorrectionValueRight = ParseOptionalDouble(fields[1]);
                value.IntarsiaCorrectionValueLeft = ParseOptionalDouble(fields[2]);
                value.IntarsiaCorrectionValueRight = ParseOptionalDouble(fields[3]);
                value.EngagingWidth = ParseOptionalDouble(fields[4]);
                value.HeightOffset = ParseOptionalDouble(fields[5]);
                value.CarriageSpeed = ParseOptionalDouble(fields[6]);
                // The reduction must fit in a byte (0 to 255); anything else, or an empty field,
                // gives null.
                value.CarriageSpeedReduction = byte.TryParse(fields[7], out var reduction) ? reduction : null;
                // CorrTop and CorrBottom fall back to 0 when missing or unparsable, while A-MSEC
                // falls back to null.
                value.CorrectionValueRaised = ParseOptionalDouble(element.Attribute("CorrTop")?.Value ?? string.Empty) ?? 0;
                value.CorrectionValueLowered = ParseOptionalDouble(element.Attribute("CorrBottom")?.Value ?? string.Empty) ?? 0;
                value.CarriageSpeedAutarkic = ParseOptionalDouble(element.Attribute("A-MSEC")?.Value ?? string.Empty);

                // With F present, a positive integer sets true and 0, a negative number or a
                // non-number sets false; without F the earlier value stays.
                var fAttr = element.Attribute("F");
                if (fAttr is not null)
                    value.IsAutomaticAdjust = int.TryParse(fAttr.Value, out var f) && f > 0;
            }

            return true;
        }

        /// <summary>
        /// Reads YDI, the left and right position of each track: "YD-YD2" is track 2 of the YD row,
        /// "YDI3-YD2" track 2 of index 3. The value is "left,right".
        /// </summary>
        private bool LoadYdi(XElement rootElement)
        {
            foreach (var element in rootElement.Elements())
            {
                var name = element.Name.LocalName;
                // For "YDI3-YD2" the separator is at 4, the track is "2" and the prefix "YDI3";
                // "YD-YD2" gives the YD row with index 0.
                var separator = name.IndexOf("-YD", StringComparison.Ordinal);
                var fields = element.Attribute("Value")?.Value.Split(',') ?? Array.Empty<string>();
                // A missing Value gives no fields and fails the count check, so in this section
                // every entry must be complete and valid.
                if (separator < 0 || fields.Length != 2
                    || !int.TryParse(name[(separator + 3)..], out var track)
                    || !TryParseDouble(fields[0], out var left) || !TryParseDouble(fields[1], out var right))
                {
                    ErrorMessage = "_YDI-DATA_";
                    return false;
                }

                var prefix = name[..separator];
                var isYd = prefix == "YD";
                ushort index = 0;
                if (!isYd && (!prefix.StartsWith("YDI", StringComparison.Ordinal) || !ushort.TryParse(prefix[3..], out index)))
                {
                    ErrorMessage = "_YDI-DATA_";
                    return false;
                }

                // The row is found by index alone; IsYD and Description are set only when the row
                // is created here.
                var item = TableYdi.Items.FirstOrDefault(row => row.Index == index);
                if (item is null)
                {
                    item = new SetupTableItemYdi { IsYD = isYd, Index = index, Description = element.Attribute("Comment")?.Value ?? string.Empty };
                    TableYdi.AddItem(item);
                }

                // Track values are appended, not merged, so a track named twice gives two entries
                // on the row.
                item.TrackPositioningValues.Add(new SetupTableItemYdiTrackPositioningValue
                {
                    ModifyParent = item,
                    Track = track,
                    PositionLeft = left,
                    PositionRight = right
                });
            }

            return true;
        }

        /// <summary>
        /// Reads YW, the cabinet width of each carrier ("YW..." entries).
        /// </summary>
        private bool LoadYw(XElement rootElement)
        {
            foreach (var element in rootElement.Elements())
            {
                // int.TryParse also fails on a missing Value, so an entry without one stops the
                // load with its name in ErrorMessage.
                if (!int.TryParse(element.Attribute("Value")?.Value, out var cabinetWidth))
                {
                    ErrorMessage = "_YW-DATA_: " + element.Name.LocalName;
                    return false;
                }

                // The item comes from the table's CreateNewItem and then goes to AddItem; the
                // entry's element name becomes the carrier name as written.
                var item = TableYarnCarrierWidth.CreateNewItem();
                item.Name = element.Name.LocalName;
                item.CabinetWidth = cabinetWidth;
                item.Description = element.Attribute("Comment")?.Value ?? string.Empty;
                TableYarnCarrierWidth.AddItem(item);
            }

            return true;
        }

        /// <summary>
        /// Reads YU, the engaging widths of each carrier: "left,right,NCC".
        /// </summary>
        private bool LoadYarnCarrierEngagingWidth(XElement rootElement)
        {
            foreach (var element in rootElement.Elements())
            {
                var fields = element.Attribute("Value")?.Value.Split(',') ?? Array.Empty<string>();
                // Exactly three fields: two invariant decimals, then NCC, which must fit in a
                // short (-32768 to 32767).
                if (fields.Length != 3 || !TryParseDouble(fields[0], out var left) || !TryParseDouble(fields[1], out var right)
                    || !short.TryParse(fields[2], out var ncc))
                {
                    ErrorMessage = "_YU-DATA_: " + element.Name.LocalName;
                    return false;
                }

                var item = TableYarnCarrier.CreateNewItem();
                item.Name = element.Name.LocalName;
                item.EngagingWidthLeft = left;
                item.EngagingWidthRight = right;
                item.NCCValue = ncc;
                item.Description = element.Attribute("Comment")?.Value ?? string.Empty;
                TableYarnCarrier.AddItem(item);
            }

            return true;
        }

        /// <summary>
        /// Reads YO, the engaging widths of the carriers on the left: "left,right".
        /// </summary>
        private bool LoadYarnCarrierLeftEngagingWidth(XElement rootElement)
        {
            foreach (var element in rootElement.Elements())
            {
                var fields = element.Attribute("Value")?.Value.Split(',') ?? Array.Empty<string>();
                if (fields.Length != 2 || !TryParseDouble(fields[0], out var left) || !TryParseDouble(fields[1], out var right))
                {
                    ErrorMessage = "_YO-DATA_: " + element.Name.LocalName;
                    return false;
                }

                var item = TableYarnCarrierLeftWidth.CreateNewItem();
                item.Name = element.Name.LocalName;
                item.EngagingWidthLeft = left;
                item.EngagingWidthRight = right;
                item.Description = element.Attribute("Comment")?.Value ?? string.Empty;
                TableYarnCarrierLeftWidth.AddItem(item);
            }

            return true;
        }

        /// <summary>
        /// Reads the working mode of the yarn length control (its number in OpMode).
        /// </summary>
        private bool LoadAsconMode(XElement rootElement)
        {
            // Only OpMode is read; without it the section succeeds and the working mode keeps its
            // current value.
            var element = rootElement.Element("OpMode");
            if (element is null)
                return true;

            if (!int.TryParse(element.Attribute("Value")?.Value, out var mode))
            {
                ErrorMessage = "_YLCOPMODE-DATA_";
                return false;
            }

            // The number is cast without checking that it names a defined mode, so any integer is
            // kept.
            Ascon.YlcWorkingMode = (YarnLengthControlWorkingMode)mode;
            Ascon.YlcWorkingModeDescription = element.Attribute("Comment")?.Value ?? string.Empty;
            return true;
        }

        private SetupTableItemYarnMeasureWheel GetOrAddYarnMeasureWheel(ushort index, bool isLeft)
        {
            // Wheels are keyed by index and side, so the wheels and corrections sections of one
            // side fill the same row in either order.
            var wheel = TableYarnMeasureWheel.Items.FirstOrDefault(itm => itm.Index == index && itm.IsLeft == isLeft);
            if (wheel is null)
            {
                wheel = TableYarnMeasureWheel.CreateNewItem();
                wheel.Index = index;
                wheel.IsLeft = isLeft;
                TableYarnMeasureWheel.AddItem(wheel);
            }

            return wheel;
        }

        /// <summary>
        /// Reads the measuring wheels of one side: "Wheel2" with the carrier in Value and the control
        /// unit in Ycd.
        /// </summary>
        private bool LoadAsconWheels(XElement rootElement, bool isLeft)
        {
            foreach (var element in rootElement.Elements())
            {
                var name = element.Name.LocalName;
                // "Wheel2" gives index 2 from name[5..]; Ycd must fit in a byte, while a missing
                // Value only leaves the carrier key empty.
                if (!name.StartsWith("Wheel", StringComparison.Ordinal) || !ushort.TryParse(name[5..], out var index)
                    || !byte.TryParse(element.Attribute("Ycd")?.Value, out var ycu))
                {
                    ErrorMessage = rootElement.Name.LocalName + ": " + name;
                    return false;
                }

                var wheel = GetOrAddYarnMeasureWheel(index, isLeft);
                wheel.YYarnCarrierKey = element.Attribute("Value")?.Value ?? string.Empty;
                wheel.YCUNumber = ycu;
                wheel.Description = element.Attribute("Comment")?.Value ?? string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Reads the corrections of the measuring wheels of one side: "Wheel2Cor".
        /// </summary>
        private bool LoadAsconCorrections(XElement rootElement, bool isLeft)
        {
            foreach (var element in rootElement.Elements())
            {
                var name = element.Name.LocalName;
                // "Wheel12Cor" gives "12" from name[5..^3]; "WheelCor" leaves an empty text and
                // fails.
                if (!name.StartsWith("Wheel", StringComparison.Ordinal) || !name.EndsWith("Cor", StringComparison.Ordinal)
                    || !ushort.TryParse(name[5..^3], out var index) || !TryParseDouble(element.Attribute("Value")?.Value ?? string.Empty, out var correction))
                {
                    ErrorMessage = rootElement.Name.LocalName + ": " + name;
                    return false;
                }

                GetOrAddYarnMeasureWheel(index, isLeft).Correction = correction;
            }

            return true;
        }

        /// <summary>
        /// Reads the correction of all wheels (Cor) and the largest deviation per row (MaxError).
        /// </summary>
        private bool LoadAsconCorrectionConfig(XElement rootElement)
        {
            // Cor and MaxError are each optional; an invalid Cor stops the section before MaxError
            // is read.
            var correction = rootElement.Element("Cor");
            if (correction is not null)
            {
                if (!TryParseDouble(correction.Attribute("Value")?.Value ?? string.Empty, out var value))
                {
                    ErrorMessage = "_YLCCOMMON-DATA_: Cor";
                    return false;
                }

                Ascon.YlcCorrectionAllWheels = value;
                Ascon.YlcCorrectionAllWheelsDescription = correction.Attribute("Comment")?.Value ?? string.Empty;
            }

            var maxError = rootElement.Element("MaxError");
            if (maxError is not null)
            {
                if (!TryParseDouble(maxError.Attribute("Value")?.Value ?? string.Empty, out var value))
                {
                    ErrorMessage = "_YLCCOMMON-DATA_: MaxError";
                    return false;
                }

                Ascon.YlcMaxDeviationPerRow = value;
                Ascon.YlcMaxDeviationPerRowDescription = maxError.Attribute("Comment")?.Value ?? string.Empty;
            }

            return true;
        }

        private bool LoadAsconCorrectionOriginal(XElement rootElement)
        {
            // Without YarnCor the section succeeds and the current correction stays.
            var element = rootElement.Element("YarnCor");
            if (element is null)
                return true;

            if (!TryParseDouble(element.Attribute("Value")?.Value ?? string.Empty, out var value))
            {
                ErrorMessage = "_YLC5COR-DATA_";
                return false;
            }

            Ascon.YlcCorrectionOriginal = value;
            Ascon.YlcCorrectionOriginalDescription = element.Attribute("Comment")?.Value ?? string.Empty;
            return true;
        }

        /// <summary>
        /// Reads the smallest distance of the original, "distance,changed needles"; an empty field
        /// stays empty.
        /// </summary>
        private bool LoadAsconMinWidthOriginal(XElement rootElement)
        {
            var element = rootElement.Element("YarnRegWidth");
            if (element is null)
                return true;

            var fields = element.Attribute("Value")?.Value.Split(',') ?? Array.Empty<string>();
            // Both fields must be present, but each may be empty: "12," sets distance 12 and
            // leaves the changed needles null.
            if (fields.Length != 2)
            {
                ErrorMessage = "_YLC5REGWIDTH-DATA_";
                return false;
            }

            // A field that does not fit in a short becomes null instead of failing the load.
            Ascon.YlcMinDistanceOriginal = short.TryParse(fields[0], out var distance) ? distance : null;
            Ascon.YlcMinDistanceOriginalChangedNeedles = short.TryParse(fields[1], out var needles) ? needles : null;
            Ascon.YlcMinDistanceOriginalDescription = element.Attribute("Comment")?.Value ?? string.Empty;
            return true;
        }

        /// <summary>
        /// Reads the yarns of the measuring wheels of one side: "Wheel2Yarn-1" with "quality,threads
        /// in the yarn,thread count,quality unit".
        /// </summary>
        private bool LoadYlcYarn(XElement rootElement, bool isLeft)
        {
            foreach (var element in rootElement.Elements())
            {
                var name = element.Name.LocalName;
                // For "Wheel2Yarn-1" the word Yarn starts at 6, so the wheel is name[5..6] = "2";
                // the text after Yarn is not read, and a name without a wheel number fails the
                // byte parse.
                var yarnIndex = name.IndexOf("Yarn", StringComparison.Ordinal);
                var fields = element.Attribute("Value")?.Value.Split(',') ?? Array.Empty<string>();
                if (!name.StartsWith("Wheel", StringComparison.Ordinal) || yarnIndex < 5 || fields.Length != 4
                    || !byte.TryParse(name[5..yarnIndex], out var wheel)
                    || !TryParseDouble(fields[0], out var quality) || !int.TryParse(fields[1], out var threadsInYarn)
                    || !byte.TryParse(fields[2], out var threadCount) || !int.TryParse(fields[3], out var qualityUnit))
                {
                    ErrorMessage = rootElement.Name.LocalName + ": " + name;
                    return false;
                }

                var item = TableYarn.CreateNewItem();
                // Indexes follow the order rows are read in, across both sides: with three rows
                // already in the table, the next one gets 4.
                item.Index = (ushort)(TableYarn.Items.Count + 1);
                item.IsLeft = isLeft;
                item.YarnMeasureWheel = wheel;
                item.Quality = quality;
                item.ThreadsInYarn = threadsInYarn;
                item.ThreadCount = threadCount;
                // The unit number is cast without checking that it names a defined unit.
                item.QualityUnit = (YarnQualityUnit)qualityUnit;
                item.Description = element.Attribute("Comment")?.Value ?? string.Empty;
                TableYarn.AddItem(item);
            }

            return true;
        }
    }
}
