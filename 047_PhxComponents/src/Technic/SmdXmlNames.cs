/*
 * Holds the string constants for a nested tag-and-attribute data format, grouped in nested static
 * classes so that a caller writes a path such as SmdXmlNames.DataSection.McDb.AttribCPU. Within
 * each group, Tag holds an element name, fields prefixed Attrib hold attribute names, and fields
 * prefixed Value hold fixed attribute values. No class here has methods or mutable state, so there
 * is no call order to respect and nothing is shared at run time. Every field is a const string,
 * which the compiler copies into each place that uses it, so a changed string reaches another
 * assembly only after that assembly is rebuilt. A constant's name and its string often differ, so
 * when tracing a name found in data, search by the string rather than by the constant name.
 */
namespace Phx.Components.Technic
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly. It declares no fields of its own
    /// and acts only as the outer name for four nested groups: Root, MessageTextSection,
    /// DataSection and StrokeSection.
    /// </summary>
    class SmdXmlNames
    {
        /// <summary>
        /// Names for the outermost element and its version attribute. XML names are case-sensitive,
        /// so only an exact, case-matching comparison with these strings identifies the element.
        /// </summary>
        public static class Root
        {
            public const string Tag = "DalranixMachineData";
            public const string AttribVersion = "Version";
        }

        /// <summary>
        /// Group for a section of message texts. The nested MessageText class names the per-entry
        /// element and its two attributes, Id and Text.
        /// </summary>
        public static class MessageTextSection
        {
            public const string Tag = "TextSection";
            /// <summary>
            /// The string Text is both this element's tag and its AttribText attribute name. Code
            /// must know whether it is looking up an element or an attribute to tell the two apart,
            /// because the string alone does not.
            /// </summary>
            public static class MessageText
            {
                public const string Tag = "Text";
                public const string AttribId = "Id";
                public const string AttribText = "Text";
            }
        }

        /// <summary>
        /// Largest group in the file. Each nested class gives the tag for one kind of entry and the
        /// attribute names used on it. Many come as a List class, whose Tag names the container,
        /// plus a singular nested class that names the items inside it.
        /// </summary>
        public static class DataSection
        {
            public const string Tag = "DataSection";

            /// <summary>
            /// Besides five attribute names, this class holds five executable file names as Value
            /// constants. Nothing in this class ties any of those file names to a particular
            /// attribute.
            /// </summary>
            public static class ConfigData
            {
                public const string Tag = "ConfigData";
                public const string AttribAppDir = "AppDir";
                public const string AttribTmpDir = "TmpDir";
                public const string AttribSinCheckExe = "SinCheckExe";
                public const string AttribUseAdfYcSyntax = "UseAdfYcSyntax";
                public const string AttribUseSwivelAxisWarp = "UseSwivelAxisWarp";
                /// <summary>
                /// The first four file names share one pattern and differ by a single letter before
                /// kc, while si.exe has no suffix. Editing one character therefore selects a
                /// different file name.
                /// </summary>
                public const string ValueSiOkcExe = "si_okc.exe";
                public const string ValueSiEkcExe = "si_ekc.exe";
                public const string ValueSiCkcExe = "si_ckc.exe";
                public const string ValueSiKkcExe = "si_kkc.exe";
                public const string ValueSiExe = "si.exe";
            }

            /// <summary>
            /// Attribute names for the McDb element, the largest attribute set in the file. Several
            /// constant names differ from their strings, so search by string when a name from the
            /// data has to be traced back to its constant.
            /// </summary>
            public static class McDb
            {
                public const string Tag = "McDb";
                public const string AttribDalranixMcId = "DalranixMcId";
                public const string AttribHasClamp = "HasClamp";
                public const string AttribComponentType = "ComponentType";
                public const string AttribClassId = "ClassId";
                public const string AttribCPU = "CPU";
                public const string AttribDkNr = "DkNr";
                public const string AttribMcName = "McName";
                public const string AttribMcNameSintral = "McNameSintral";
                public const string AttribJacLineCount = "JacLineCount";
                public const string AttribSintralLineCount = "SintralLineCount";
                public const string AttribNeedleBedCount = "NeedleBedCount";
                public const string AttribPABufferWidth = "PABufferWidth";
                public const string AttribPANPBufferWidth = "PANPBufferWidth";
                /// <summary>
                /// The constant is AttribSysCount, but the attribute string is NumSystems. Renaming
                /// the constant leaves the data format unchanged; editing the string changes the
                /// attribute name that is written or matched.
                /// </summary>
                public const string AttribSysCount = "NumSystems";
                public const string AttribSysDistance = "SysDistance";
                /// <summary>
                /// Tandem and AsyncTandem also appear in MachineData with the same strings. The two
                /// classes keep separate constants, so changing one leaves the other as it was.
                /// </summary>
                public const string AttribTandem = "Tandem";
                public const string AttribAsyncTandem = "AsyncTandem";
                public const string AttribYcTrackCount = "YcTrackCount";
                public const string AttribSecondStitchLength = "SecondStitchLength";
                public const string AttribReclaiming = "Reclaiming";
                public const string AttribNPResolution = "NPResolution";
                public const string AttribYCHighPositioningResolution = "YCHighPositioningResolution";
                public const string AttribSinkerAvailable = "SinkerAvailable";
                public const string AttribSinkerControllable = "SinkerControllable";
                public const string AttribSinkerType = "SinkerType";
                public const string AttribSintralProgramLinesWidth = "SintralProgramLinesWidth";
                public const string AttribTakeDownPressureOption = "TakeDownPressureOption";
                public const string AttribBandTakeDown = "BandTakeDown";
                public const string AttribMemorySize = "MemorySize";
                /// <summary>
                /// The letter groups TCR, TCT and TC4 also end several VciDef attribute strings,
                /// such as FrontTC4 and LeftTCR. Those are separate literal constants and are not
                /// built from these.
                /// </summary>
                public const string AttribTCR = "TCR";
                public const string AttribTCT = "TCT";
                public const string AttribTC4 = "TC4";
                /// <summary>
                /// These three strings differ from their MachineData counterparts, which carry a
                /// Use prefix: CamModPlush here against UseCamModPlush there. The filigree string
                /// keeps the word For, while the plush and devore strings drop it.
                /// </summary>
                public const string AttribCamModForPlush = "CamModPlush";
                public const string AttribCamModForDevore = "CamModDevore";
                public const string AttribCamModForFiligree = "CamModForFiligree";
                public const string AttribPresserFootType = "PresserFootType";
                public const string AttribCombType = "CombType";
                /// <summary>
                /// The string CollectionClamp is also the Tag of the stroke-level CollectionClamp
                /// element. The same word is used as an attribute here and as an element name
                /// there.
                /// </summary>
                public const string AttribCollectionClamp = "CollectionClamp";
                public const string AttribCPUVersion = "CPUVersion";
                public const string AttribRIFF = "RIFF";
                public const string AttribNoComb = "NoComb";
                public const string AttribPseudoBandTakeDown = "PseudoBandTakeDown";
                public const string AttribTCS = "TCS";
                public const string AttribReducedHook = "ReducedHook";
                public const string AttribTop = "Top";
                public const string AttribCompact = "Compact";
                public const string AttribBasic = "Basic";
                public const string AttribIsBms = "IsBms";
            }

            /// <summary>
            /// Attribute names for the MachineData element. Most strings equal the constant name
            /// without its Attrib prefix; the exceptions are the take-down attribute and the three
            /// cam-mode attributes.
            /// </summary>
            public static class MachineData
            {
                public const string Tag = "MachineData";
                public const string AttribUseComb = "UseComb";
                /// <summary>
                /// The constant is named HasAuxTakeDown, but the string is UseAuxTakeDown, so a
                /// search for Has in the data finds nothing.
                /// </summary>
                public const string AttribHasAuxTakeDown = "UseAuxTakeDown";
                public const string AttribGauge = "Gauge";
                public const string AttribMcOSVersion = "McOSVersion";
                public const string AttribNeedleCount = "NeedleCount";
                public const string AttribAvailSystems = "AvailSystems";
                public const string AttribAsyncTandem = "AsyncTandem";
                public const string AttribTandem = "Tandem";
                public const string AttribTandemCouplingWidth = "TandemCouplingWidth";
                /// <summary>
                /// The three clamp attributes are separate strings with no shared prefix constant.
                /// Adding another clamp option therefore means adding another literal.
                /// </summary>
                public const string AttribClampConfigID = "ClampConfigID";
                public const string AttribClampUseOf8From16 = "ClampUseOf8From16";
                public const string AttribClamp16LR = "Clamp16LR";
                public const string AttribCamModForPlush = "UseCamModPlush";
                public const string AttribCamModForDevore = "UseCamModDevore";
                public const string AttribCamModForFiligree = "UseCamModForFiligree";
                public const string AttribNeedlebedGaugeValue = "NeedlebedGaugeValue";
            }

            /// <summary>
            /// Five attribute names for the PatternInfo element. DateTime and LastMod are only
            /// names here; this class sets no format for the values stored under them.
            /// </summary>
            public static class PatternInfo
            {
                public const string Tag = "PatternInfo";
                public const string AttribName = "Name";
                public const string AttribWorkstation = "Workstation";
                public const string AttribUser = "User";
                public const string AttribDateTime = "DateTime";
                public const string AttribLastMod = "LastMod";
            }

            /// <summary>
            /// Attribute names for the PatternInit element. Every string here equals its constant
            /// name with the Attrib prefix removed, so a name in the data can be found by adding
            /// that prefix.
            /// </summary>
            public static class PatternInit
            {
                public const string Tag = "PatternInit";
                public const string AttribPatternWidth = "PatternWidth";
                public const string AttribPatternHeight = "PatternHeight";
                public const string AttribStrokeCount = "StrokeCount";
                public const string AttribPatternRowCount = "PatternRowCount";
                public const string AttribKnitRowCount = "KnitRowCount";
                public const string AttribClampUsed = "ClampUsed";
                public const string AttribSetupType = "SetupType";
                /// <summary>
                /// The two cycle-switch attributes end in 1 and 2 and are separate constants.
                /// Nothing here builds a name from a number, so a third setup would need its own
                /// new constant.
                /// </summary>
                public const string AttribCycleSwitchInSintralSetup1 = "CycleSwitchInSintralSetup1";
                public const string AttribCycleSwitchInSintralSetup2 = "CycleSwitchInSintralSetup2";
                public const string AttribWriteSetupToSintral = "WriteSetupToSintral";
                public const string AttribGroupTransferRows = "GroupTransferRows";
                public const string AttribMinimizeSintralByFunction = "MinimizeSintralByFunction";
                public const string AttribSizeTableSwitch = "SizeTableSwitch";
                public const string AttribSizeCorrection = "SizeCorrection";
                public const string AttribSizeCorrectionSwitchLeft = "SizeCorrectionSwitchLeft";
                public const string AttribSizeCorrectionSwitchRight = "SizeCorrectionSwitchRight";
                /// <summary>
                /// Aux counter names cover two parts with three counters each, six constants in
                /// all. Each one is spelled out rather than composed from a part index and a
                /// counter index.
                /// </summary>
                public const string AttribPart1AuxCounter1 = "Part1AuxCounter1";
                public const string AttribPart1AuxCounter2 = "Part1AuxCounter2";
                public const string AttribPart1AuxCounter3 = "Part1AuxCounter3";
                public const string AttribPart2AuxCounter1 = "Part2AuxCounter1";
                public const string AttribPart2AuxCounter2 = "Part2AuxCounter2";
                public const string AttribPart2AuxCounter3 = "Part2AuxCounter3";
                public const string AttribDifferentStichLength = "DifferentStichLength";
                public const string AttribYDOptimized = "YDOptimized";
                /// <summary>
                /// The letters KaW also end two NPJ attribute strings, with a capital K, lowercase
                /// a and capital W. That exact case must be kept for a match.
                /// </summary>
                public const string AttribKaW = "KaW";
                public const string AttribFullyFashion = "FullyFashion";
                public const string AttribIYcType2 = "IYcType2";
                public const string AttribYcOptStopPos = "YcOptStopPos";
                public const string AttribKnitInBeforeStart = "KnitInBeforeStart";
                public const string AttribNeedleBedCenter = "NeedleBedCenter";
                public const string AttribPEP = "PEP";
                public const string AttribUseTransFF = "UseTransFF";
                public const string AttribPosTransFF = "PosTransFF";
                public const string AttribMLinMM = "MLinMM";
                public const string AttribFeedWheel = "FeedWheel";
                public const string AttribNoneLoopSunkenTuck = "NoneLoopSunkenTuck";
                public const string AttribShowNpValuesInSintral = "ShowNpValuesInSintral";
                public const string AttribNeedPAI = "NeedPAI";
                public const string AttribSintralNasInstruction = "SintralNasInstruction";
                public const string AttribClampAfterKnitIn = "ClampAfterKnitIn";
                public const string AttribClampAndPark = "ClampAndPark";
                public const string AttribSinkDepthClampNeedle = "SinkDepthClampNeedle";
            }

            /// <summary>
            /// A container tag plus a nested item class. The item tag string FeedWheel is declared
            /// a second time, as a separate constant, in the stroke-level FeedWheeel class, and the
            /// two attribute sets differ.
            /// </summary>
            public static class FeedWheelList
            {
                public const string Tag = "FeedWheelList";

                public static class FeedWheelItem
                {
                    public const string Tag = "FeedWheel";
                    public const string AttribYcId = "YcId";
                    public const string AttribYcName = "YcName";
                    public const string AttribUsed = "Used";
                    public const string AttribGroup = "Group";
                    /// <summary>
                    /// AttribModel is the attribute string Type, not Model. The ValueModel
                    /// constants that follow are named to pair with it.
                    /// </summary>
                    public const string AttribModel = "Type";
                    public const string AttribProtocol = "Protocol";
                    /// <summary>
                    /// Six model strings and then four protocol strings follow. They are plain
                    /// literals, so spelling and case, including the all-capital forms, must match
                    /// the data exactly.
                    /// </summary>
                    public const string ValueModelEFS820 = "EFS820";
                    public const string ValueModelEFS920 = "EFS920";
                    public const string ValueModelMSFATC = "MSFATC";
                    public const string ValueModelULTRAFEED = "ULTRAFEED";
                    public const string ValueModelUNIFEED = "UNIFEED";
                    public const string ValueModelSPIN2 = "SPIN2";
                    /// <summary>
                    /// For ValueProtocolCAN and ValueProtocolSerial, the constant name leaves out
                    /// the word that begins the string. For the other two protocols, the name
                    /// leaves out the prefix before CAN.
                    /// </summary>
                    public const string ValueProtocolCAN = "MemmingerCAN";
                    public const string ValueProtocolBtsrCAN = "BtsrCAN";
                    public const string ValueProtocolLglCAN = "LglCAN";
                    public const string ValueProtocolSerial = "MemmingerSerial";
                }
            }

            /// <summary>
            /// Column repeat entries with VarNum, Min, Max, Def, RS, From, To, Type and Comment
            /// attributes. AttribSizeModification is stored under the shorter string SizeMod.
            /// </summary>
            public static class ColumnRapportList
            {
                public const string Tag = "ColumnRapportList";

                public static class ColumnRapport
                {
                    public const string Tag = "ColumnRapport";
                    public const string AttribVarNum = "VarNum";
                    public const string AttribMin = "Min";
                    public const string AttribMax = "Max";
                    public const string AttribDef = "Def";
                    public const string AttribRS = "RS";
                    public const string AttribFrom = "From";
                    public const string AttribTo = "To";
                    public const string AttribType = "Type";
                    public const string AttribComment = "Comment";
                    public const string AttribSizeModification = "SizeMod";
                }
            }

            /// <summary>
            /// Unlike the column entry, the row entry splits its From and To attributes into a
            /// knit-row pair and a stroke pair, four attributes instead of two. It also names three
            /// values of its own.
            /// </summary>
            public static class RowRapportList
            {
                public const string Tag = "RowRapportList";

                public static class RowRapport
                {
                    public const string Tag = "RowRapport";
                    public const string AttribVarNum = "VarNum";
                    public const string AttribMin = "Min";
                    public const string AttribMax = "Max";
                    public const string AttribDef = "Def";
                    public const string AttribRS = "RS";
                    public const string AttribFromKnitRow = "FromKnitRow";
                    public const string AttribToKnitRow = "ToKnitRow";
                    public const string AttribFromStroke = "FromStroke";
                    public const string AttribToStroke = "ToStroke";
                    public const string AttribType = "Type";
                    public const string AttribComment = "Comment";
                    /// <summary>
                    /// Cycle, Switch and Endless are the values this class names. ValueSwitch has
                    /// the same string as SwitchRapport.ValueSwitch, but the two constants are
                    /// independent.
                    /// </summary>
                    public const string ValueCycle = "Cycle";
                    public const string ValueSwitch = "Switch";
                    public const string ValueEndless = "Endless";
                }
            }

            /// <summary>
            /// Adds FromSystem and ToSystem to the row entry's four range attributes, giving six.
            /// It names two values, Switch and Inverse.
            /// </summary>
            public static class SwitchRapportList
            {
                public const string Tag = "SwitchRapportList";

                public static class SwitchRapport
                {
                    public const string Tag = "SwitchRapport";
                    public const string AttribVarNum = "VarNum";
                    public const string AttribMin = "Min";
                    public const string AttribMax = "Max";
                    public const string AttribDef = "Def";
                    public const string AttribRS = "RS";
                    public const string AttribFromKnitRow = "FromKnitRow";
                    public const string AttribToKnitRow = "ToKnitRow";
                    public const string AttribFromStroke = "FromStroke";
                    public const string AttribToStroke = "ToStroke";
                    public const string AttribFromSystem = "FromSystem";
                    public const string AttribToSystem = "ToSystem";
                    public const string AttribType = "Type";
                    public const string AttribComment = "Comment";
                    public const string ValueSwitch = "Switch";
                    public const string ValueInverse = "Inverse";
                }
            }

            /// <summary>
            /// The smallest of the repeat entry kinds: only VarNum, Def, RS and Comment, with no
            /// Min, Max or range attributes.
            /// </summary>
            public static class SintralRapportList
            {
                public const string Tag = "SintralRapportList";

                public static class SintralRapport
                {
                    public const string Tag = "SintralRapport";
                    public const string AttribVarNum = "VarNum";
                    public const string AttribDef = "Def";
                    public const string AttribRS = "RS";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// Band entries with Index, WBF, Value and Comment. The Index string recurs across many
            /// entry classes in this file, and each class has its own constant for it.
            /// </summary>
            public static class BandWazList
            {
                public const string Tag = "BandWazList";

                public static class BandWaz
                {
                    public const string Tag = "BandWaz";
                    public const string AttribIndex = "Index";
                    public const string AttribWBF = "WBF";
                    public const string AttribValue = "Value";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// Twelve value attributes plus Index and Comment. Several strings differ only in a
            /// suffix, such as WMC, WMplusC and WMKplusC, or only in case, as in WMmin. Swapping
            /// two of these constants still gives a valid name, but the wrong one.
            /// </summary>
            public static class MainWazList
            {
                public const string Tag = "MainWazList";

                public static class MainWaz
                {
                    public const string Tag = "MainWaz";
                    public const string AttribIndex = "Index";
                    public const string AttribWMN = "WMN";
                    public const string AttribWM = "WM";
                    public const string AttribWMmin = "WMmin";
                    public const string AttribWMmax = "WMmax";
                    public const string AttribNmin = "Nmin";
                    public const string AttribNmax = "Nmax";
                    public const string AttribWMI = "WMI";
                    public const string AttribWMTurnBack = "WMTurnBack";
                    public const string AttribWMC = "WMC";
                    public const string AttribWMplusC = "WMplusC";
                    public const string AttribWMKplusC = "WMKplusC";
                    public const string AttribWMF = "WMF";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// Shares the WMF string with MainWaz and adds Open, Pressure, Speed and Control. The
            /// two WMF constants are separate fields with equal values.
            /// </summary>
            public static class AuxWazList
            {
                public const string Tag = "AuxWazList";

                public static class AuxWaz
                {
                    public const string Tag = "AuxWaz";
                    public const string AttribIndex = "Index";
                    public const string AttribWMF = "WMF";
                    public const string AttribOpen = "Open";
                    public const string AttribPressure = "Pressure";
                    public const string AttribSpeed = "Speed";
                    public const string AttribControl = "Control";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// Per-system cam entries. AttribSysNum is written as the short string Sys. The eight
            /// transfer attributes use a Trans prefix in their strings, while their constant names
            /// spell out Transfer.
            /// </summary>
            public static class CamFunctionList
            {
                public const string Tag = "CamFunctionList";

                public static class CamFunction
                {
                    public const string Tag = "CamFunction";
                    public const string AttribSysNum = "Sys";
                    public const string AttribNeedleBed = "NeedleBed";
                    public const string AttribSide = "Side";
                    public const string AttribTuck = "Tuck";
                    public const string AttribStitch = "Stitch";
                    public const string AttribShortTuck = "ShortTuck";
                    public const string AttribShortStitch = "ShortStitch";
                    public const string AttribLoopSinking = "LoopSinking";
                    public const string AttribSplitStitch = "SplitStitch";
                    public const string AttribNonLoopSunkenTuck = "NonLoopSunkenTuck";
                    public const string AttribNonLoopSunkenStitch = "NonLoopSunkenStitch";
                    public const string AttribPresserFeet = "PresserFeet";
                    public const string AttribDivStitchCam = "DivStitchCam";
                    public const string AttribTransferToFront = "TransToFront";
                    public const string AttribTransferToRear = "TransToRear";
                    public const string AttribTransferToAddFront = "TransToAddFront";
                    public const string AttribTransferToAddRear = "TransToAddRear";
                    public const string AttribTransferFromFront = "TransFromFront";
                    public const string AttribTransferFromRear = "TransFromRear";
                    public const string AttribTransferFromAddFront = "TransFromAddFront";
                    public const string AttribTransferFromAddRear = "TransFromAddRear";
                }
            }

            /// <summary>
            /// The class names say PlatingColor, but the strings are PlatingList and Plating. The
            /// stroke-level PlatingColor class uses the string PlatingColor, so the two element
            /// names differ even though the class names match.
            /// </summary>
            public static class PlatingColorList
            {
                public const string Tag = "PlatingList";

                public static class PlatingColor
                {
                    public const string Tag = "Plating";
                    public const string AttribIndex = "Index";
                    public const string AttribYarnId = "YarnId";
                    /// <summary>
                    /// The string YPI is also the tag of the stroke-level YPI element. It is used
                    /// as an attribute here and as an element name there.
                    /// </summary>
                    public const string AttribYPI = "YPI";
                    /// <summary>
                    /// AttribWeftType is written in the data as QType.
                    /// </summary>
                    public const string AttribWeftType = "QType";
                }
            }

            /// <summary>
            /// Per-system presser foot entries with Sys, Side and Type. The side strings Front and
            /// Rear equal the stroke-level PresserFoot values ValueFront and ValueRear, though each
            /// class keeps its own constants.
            /// </summary>
            public static class PresserFootList
            {
                public const string Tag = "PresserFootList";

                public static class PresserFoot
                {
                    public const string Tag = "PresserFoot";
                    public const string AttribSys = "Sys";
                    public const string AttribSide = "Side";
                    public const string AttribType = "Type";
                    public const string ValueSideFront = "Front";
                    public const string ValueSideRear = "Rear";
                }
            }

            /// <summary>
            /// YciDef and YcliDef have the same eight attribute slots. They differ in two strings:
            /// Ka and Kb here against Kla and Klb there, while KIa and KIb, with a capital I,
            /// appear in both.
            /// </summary>
            public static class YciDefList
            {
                public const string Tag = "YciDefList";

                public static class YciDef
                {
                    public const string Tag = "YciDef";
                    public const string AttribIndex = "Index";
                    public const string AttribYc = "Yc";
                    public const string AttribKa = "Ka";
                    public const string AttribKb = "Kb";
                    public const string AttribKIa = "KIa";
                    public const string AttribKIb = "KIb";
                    public const string AttribMsec = "Msec";
                    public const string AttribV = "V";
                }
            }

            public static class YcliDefList
            {
                public const string Tag = "YcliDefList";

                public static class YcliDef
                {
                    public const string Tag = "YcliDef";
                    public const string AttribIndex = "Index";
                    public const string AttribYc = "Yc";
                    /// <summary>
                    /// Kla and Klb use a lowercase l, while KIa and KIb use a capital I, and the
                    /// two look alike in many fonts. Copy these strings rather than retyping them,
                    /// because a swapped letter gives a different attribute name.
                    /// </summary>
                    public const string AttribKla = "Kla";
                    public const string AttribKlb = "Klb";
                    public const string AttribKIa = "KIa";
                    public const string AttribKIb = "KIb";
                    public const string AttribMsec = "Msec";
                    public const string AttribV = "V";
                }
            }

            /// <summary>
            /// Track entries with Track, InUse, LeftPos and RightPos, plus Index and Comment.
            /// </summary>
            public static class YdiDefList
            {
                public const string Tag = "YdiDefList";

                public static class YdiDef
                {
                    public const string Tag = "YdiDef";
                    public const string AttribIndex = "Index";
                    public const string AttribTrack = "Track";
                    public const string AttribInUse = "InUse";
                    public const string AttribLeftPos = "LeftPos";
                    public const string AttribRightPos = "RightPos";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// The container string is YLRList in capitals, unlike the class name YlrList. XML
            /// matching is case-sensitive, so the string's case is what counts.
            /// </summary>
            public static class YlrList
            {
                public const string Tag = "YLRList";

                public static class YLR
                {
                    public const string Tag = "YLR";
                    public const string AttribLeft = "Left";
                    public const string AttribRight = "Right";
                }
            }

            /// <summary>
            /// The list and item strings are VKList and VK and are not derived from the class
            /// names. VciDef also holds three more tag constants, Corr, Speed and Add, besides its
            /// own Tag.
            /// </summary>
            public static class VciDefList
            {
                public const string Tag = "VKList";

                public static class VciDef
                {
                    public const string Tag = "VK";
                    /// <summary>
                    /// These three name elements rather than attributes, which is why they end in
                    /// Tag instead of starting with Attrib. This class does not say where those
                    /// elements are placed.
                    /// </summary>
                    public const string CorrTag = "Corr";
                    public const string SpeedTag = "Speed";
                    public const string AddTag = "Add";
                    public const string AttribIndex = "Index";
                    /// <summary>
                    /// AttribYci is written as VFIndex. The stroke-level VCI class uses VF and VK
                    /// as its attribute strings, the same letters used here.
                    /// </summary>
                    public const string AttribYci = "VFIndex";
                    public const string AttribDirect = "Direct";
                    public const string AttribComment = "Comment";
                    public const string AttribRear = "Rear";
                    /// <summary>
                    /// Front and Rear are not symmetric: AttribRear is plain Rear, but AttribFront
                    /// is FrontTC4, and the four Add attributes carry TCT or TCR suffixes. The
                    /// constant names do not show these suffixes, so check the string.
                    /// </summary>
                    public const string AttribFront = "FrontTC4";
                    public const string AttribAddRear = "RearTCT";
                    public const string AttribAddFront = "FrontTCT";
                    public const string AttribAddLeft = "LeftTCR";
                    public const string AttribAddRight = "RightTCR";
                }
            }

            /// <summary>
            /// A single element with no list wrapper. It has four attributes that pair Front or
            /// Rear with ToLeft or ToRight, plus Comment.
            /// </summary>
            public static class NPR
            {
                public const string Tag = "NPR";
                public const string AttribFrontToLeft = "FrontToLeft";
                public const string AttribFrontToRight = "FrontToRight";
                public const string AttribRearToLeft = "RearToLeft";
                public const string AttribRearToRight = "RearToRight";
                public const string AttribComment = "Comment";
            }

            /// <summary>
            /// A single element with one Key attribute and a Comment.
            /// </summary>
            public static class NPK
            {
                public const string Tag = "NPK";
                public const string AttribKey = "Key";
                public const string AttribComment = "Comment";
            }

            /// <summary>
            /// Unlike most classes here, none of the four attribute strings follows its constant
            /// name. Each Dot or Not constant has a Kaw partner whose string ends in KaW with a
            /// capital W, although the constant name ends in a lowercase w.
            /// </summary>
            public static class NPJ
            {
                public const string Tag = "NPJ";

                public const string AttribValueDot = "Punkt";
                public const string AttribValueDotKaw = "PunktKaW";
                public const string AttribValueNot = "Nicht";
                public const string AttribValueNotKaw = "NichtKaW";
            }

            /// <summary>
            /// NPList and NPSList have identical attribute strings, Index, Value and Comment, and
            /// differ only in their two tag strings.
            /// </summary>
            public static class NPList
            {
                public const string Tag = "NPList";

                public static class NP
                {
                    public const string Tag = "NP";
                    public const string AttribIndex = "Index";
                    public const string AttribValue = "Value";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// The stroke-level NPS class is a separate type with a different tag,
            /// SecondStitchTension. Its item tag does not match the NPS tag used here.
            /// </summary>
            public static class NPSList
            {
                public const string Tag = "NPSList";

                public static class NPS
                {
                    public const string Tag = "NPS";
                    public const string AttribIndex = "Index";
                    public const string AttribValue = "Value";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// MSECI, MSECK, MSECC and MSECNPJ are single elements, each with Value and Comment.
            /// Only MSECK adds a third attribute, Rows.
            /// </summary>
            public static class MSECI
            {
                public const string Tag = "MSECI";
                public const string AttribValue = "Value";
                public const string AttribComment = "Comment";
            }

            public static class MSECK
            {
                public const string Tag = "MSECK";
                public const string AttribValue = "Value";
                public const string AttribRows = "Rows";
                public const string AttribComment = "Comment";
            }

            public static class MSECC
            {
                public const string Tag = "MSECC";
                public const string AttribValue = "Value";
                public const string AttribComment = "Comment";
            }

            public static class MSECNPJ
            {
                public const string Tag = "MSECNPJ";
                public const string AttribValue = "Value";
                public const string AttribComment = "Comment";
            }

            /// <summary>
            /// A list of Msec entries with Speed and Direct. The string Msec is also an attribute
            /// name in YciDef and YcliDef, a separate use of the same word.
            /// </summary>
            public static class MsecList
            {
                public const string Tag = "MsecList";

                public static class Msec
                {
                    public const string Tag = "Msec";
                    public const string AttribIndex = "Index";
                    public const string AttribSpeed = "Speed";
                    public const string AttribDirect = "Direct";
                    public const string AttribComment = "Comment";
                }
            }

            /// <summary>
            /// The attribute string StopAfterS0Y contains the tag string as literal text. Changing
            /// the tag here would not change that attribute string.
            /// </summary>
            public static class S0Y
            {
                public const string Tag = "S0Y";
                public const string AttribOnMcStart = "OnMcStart";
                public const string AttribStopAfterS0Y = "StopAfterS0Y";
                public const string AttribMessage = "Message";
                public const string AttribSintral = "Sintral";
            }

            /// <summary>
            /// Five attribute names and four values. The string Pos is both AttribPos and ValuePos,
            /// so the same word serves as an attribute name and as a value, beside the values Left,
            /// Right and Center.
            /// </summary>
            public static class SEN
            {
                public const string Tag = "SEN";
                public const string AttribTwoPart = "TwoPart";
                public const string AttribNumber = "Number";
                public const string AttribDistance = "Distance";
                public const string AttribStart = "Start";
                public const string AttribPos = "Pos";
                public const string ValueLeft = "Left";
                public const string ValueRight = "Right";
                public const string ValueCenter = "Center";
                public const string ValuePos = "Pos";
            }

            /// <summary>
            /// Entries for the YcHomePosition element carry 24 attribute names, and the class names
            /// 21 type values.
            /// </summary>
            public static class YcHomePositionList
            {
                public const string Tag = "YcHomePositionList";

                public static class YcHomePosition
                {
                    public const string Tag = "YcHomePosition";
                    public const string AttribId = "Id";
                    public const string AttribName = "Name";
                    public const string AttribType = "Type";
                    public const string AttribYarnType = "YarnType";
                    /// <summary>
                    /// The attribute string SEN equals the Tag of the SEN element above. The same
                    /// word names an attribute here and an element there.
                    /// </summary>
                    public const string AttribSEN = "SEN";
                    public const string AttribStart = "Start";
                    public const string AttribHL = "HL";
                    public const string AttribHR = "HR";
                    public const string AttribYGF = "YGF";
                    public const string AttribYDF = "YDF";
                    public const string AttribYarn = "Yarn";
                    public const string AttribField = "Field";
                    public const string AttribCorrIntLeft = "CorrIntLeft";
                    public const string AttribCorrIntRight = "CorrIntRight";
                    public const string AttribCorrIntSwLeft = "CorrIntSwLeft";
                    public const string AttribCorrIntSwRight = "CorrIntSwRight";
                    /// <summary>
                    /// The engage attributes use shorter strings, EngageLeft and EngageRight, than
                    /// their constant names suggest.
                    /// </summary>
                    public const string AttribEngagingWidthLeft = "EngageLeft";
                    public const string AttribEngagingWidthRight = "EngageRight";
                    public const string AttribNCC = "NCC";
                    public const string AttribYNK = "YNK";
                    public const string AttribNoYRALL = "NoYRALL";
                    public const string AttribExcludingYcForClamping = "ExcludingYcForClamping";
                    public const string AttribComment = "Comment";
                    public const string AttribClampPark = "ClampPark";
                    /// <summary>
                    /// The ValueYcType constants hold type strings. Note that the three constants
                    /// spelled Autarc produce strings that begin with Autarkic, the same stem as
                    /// the Autarkic, AutarkicT and AutarkicL values.
                    /// </summary>
                    public const string ValueYcTypeNormal = "Normal";
                    public const string ValueYcTypeNormal2 = "Normal2";
                    public const string ValueYcTypeNormal3 = "Normal3";
                    public const string ValueYcTypeIntarsia1 = "Intarsia1";
                    public const string ValueYcTypeIntarsia2 = "Intarsia2";
                    public const string ValueYcTypeIntarsia3 = "Intarsia3";
                    public const string ValueYcTypePlatingDoubleEylet = "PlatingDoubleEylet";
                    public const string ValueYcTypePlatingDoubleArms = "PlatingDoubleArms";
                    public const string ValueYcTypeUPlusMinus = "UPlusMinus";
                    public const string ValueYcTypeAutarkic = "Autarkic";
                    public const string ValueYcTypeAutarkicT = "AutarkicT";
                    public const string ValueYcTypeAutarkicL = "AutarkicL";
                    public const string ValueYcTypeInlayThread = "InlayThread";
                    public const string ValueYcTypeInlayThreadQw = "InlayThreadQw";
                    public const string ValueYcTypeInlayThreadQt1 = "InlayThreadQt1";
                    public const string ValueYcTypeInlayThreadQt2 = "InlayThreadQt2";
                    public const string ValueYcTypeInlayThreadQt3 = "InlayThreadQt3";
                    public const string ValueYcTypeAutarcWarpHole = "AutarkicWarpHole";
                    public const string ValueYcTypeAutarcWarp1Inch = "AutarkicWarp1Inch";
                    public const string ValueYcTypeAutarcWarp2Inch = "AutarkicWarp2Inch";
                    /// <summary>
                    /// Unknown is a named string like the others, not the absence of a value. No
                    /// constant here stands for a missing Type attribute.
                    /// </summary>
                    public const string ValueYcTypeUnknown = "Unknown";
                }
            }

            /// <summary>
            /// Tag YLC with a Mode attribute and three values: None, InMM and WithOriginal. The
            /// stroke-level YarnLengthControl class reuses the tag YLC and the Mode attribute but
            /// names only the value Off.
            /// </summary>
            public static class YarnLengthControlMode
            {
                public const string Tag = "YLC";
                public const string AttribMode = "Mode";
                public const string ValueNone = "None";
                public const string ValueWorkingInMm = "InMM";
                public const string ValueWorkingWithOriginal = "WithOriginal";
            }

            /// <summary>
            /// Track entries with Num, Left and Right.
            /// </summary>
            public static class TrackList
            {
                public const string Tag = "TrackList";

                public static class Track
                {
                    public const string Tag = "Track";
                    public const string AttribNum = "Num";
                    public const string AttribLeft = "Left";
                    public const string AttribRight = "Right";
                }
            }

            /// <summary>
            /// The SinFunc entry here uses the attributes Id, Type, Name and Source. A separate
            /// SinFunc class under StrokeSection shares the tag string SinFunc and the Id attribute
            /// but adds Pos, Repeat and Add.
            /// </summary>
            public static class SinFuncList
            {
                public const string Tag = "SinFuncList";
                public static class SinFunc
                {
                    public const string Tag = "SinFunc";
                    public const string AttribId = "Id";
                    public const string AttribType = "Type";
                    public const string AttribName = "Name";
                    public const string AttribSource = "Source";
                    // value types
                    public const string ValueTypTecRow = "TecRow";
                    /// <summary>
                    /// Ten type values in all. Comb, YLC and Band each come with a 2Parts variant,
                    /// while TecRow, Header, Start and TransFF do not.
                    /// </summary>
                    public const string ValueTypHeader = "Header";
                    public const string ValueTypStart = "Start";
                    public const string ValueTypTransFF = "TransFF";
                    public const string ValueTypComb = "Comb";
                    public const string ValueTypComb2Parts = "Comb2Parts";
                    public const string ValueTypYLC = "YLC";
                    public const string ValueTypYLC2Parts = "YLC2Parts";
                    public const string ValueTypBand = "Band";
                    public const string ValueTypBand2Parts = "Band2Parts";
                    // subfuncs
                    public class YarnCarrier
                    {
                        /// <summary>
                        /// This nested YarnCarrier uses the tag FDF, while the stroke-level
                        /// YarnCarrier uses the string YarnCarrier. Both classes have the same
                        /// simple name, so refer to each through its enclosing path. The attribute
                        /// string YarnTyp keeps the short form shown.
                        /// </summary>
                        public const string Tag = "FDF";
                        public const string AttribYarnId = "YarnId";
                        public const string AttribYarnTyp = "YarnTyp";
                        public const string AttribLeft = "Left";
                    }
                }
            }
        }

        /// <summary>
        /// The second main section. It holds the Stroke element with its direction values and the
        /// elements nested in it, such as Speed, ML, System, FeedWheeel and TakeDown; System in
        /// turn holds many further element groups.
        /// </summary>
        public static class StrokeSection
        {
            public const string Tag = "StrokeSection";

            public static class Stroke
            {
                public const string Tag = "Stroke";
                /// <summary>
                /// The constant is AttribHubNum, but the string is StrokeNum.
                /// </summary>
                public const string AttribHubNum = "StrokeNum";
                public const string AttribKnitRow = "KnitRow";
                /// <summary>
                /// Left and Right are the two direction strings named here. They match the Left and
                /// Right strings of several other classes, each of which keeps its own constant.
                /// </summary>
                public const string AttribDirection = "Direction";
                public const string AttribSinFuncPos = "SinFuncPos";
                public const string AttribSinFunc = "SinFunc";
                public const string AttribPrintText = "PrintText";
                public const string ValueDirectionLeft = "Left";
                public const string ValueDirectionRight = "Right";

                /// <summary>
                /// Speed element with Index, Value and Stop attributes.
                /// </summary>
                public static class Speed
                {
                    public const string Tag = "Speed";
                    public const string AttribIndex = "Index";
                    public const string AttribValue = "Value";
                    public const string AttribStop = "Stop";
                }

                /// <summary>
                /// ML element with a single attribute, Slow.
                /// </summary>
                public static class ML
                {
                    public const string Tag = "ML";
                    public const string AttribSlow = "Slow";
                }

                /// <summary>
                /// Inside Stroke and its nested classes, the simple name System refers to this
                /// class, so any reference there to the System namespace needs the global::
                /// qualifier. The current members use the string keyword, which this does not
                /// affect.
                /// </summary>
                public static class System
                {
                    public const string Tag = "System";
                    public const string AttribKnitRow = "KnitRow";
                    public const string AttribSysNum = "SysNum";
                    public const string AttribCombined = "Combined";

                    /// <summary>
                    /// AttribESCI is written as CorrIndex. The three side values Auto, Front and
                    /// Rear sit beside seven action values, and most action strings start with
                    /// OnWhen. OnWhenWeave and OnWhenWeaveAndKnitIn share their start, so only a
                    /// whole-string comparison keeps them apart.
                    /// </summary>
                    public static class PresserFoot
                    {
                        public const string Tag = "PresserFoot";
                        public const string AttribAction = "Action";
                        public const string AttribESCI = "CorrIndex";
                        public const string AttribSideKnitIn = "SideKnitIn";
                        public const string AttribSideWeave = "SideWeave";
                        public const string ValueAuto = "Auto";
                        public const string ValueFront = "Front";
                        public const string ValueRear = "Rear";
                        public const string ValueActionOn = "On";
                        public const string ValueActionOff = "Off";
                        public const string ValueActionKnitting = "OnWhenKnitting";
                        public const string ValueActionTransfer = "OnWhenTransfer";
                        public const string ValueActionWeave = "OnWhenWeave";
                        public const string ValueActionKnitIn = "OnWhenKnitIn";
                        public const string ValueActionWeaveKnitIn = "OnWhenWeaveAndKnitIn";
                    }

                    /// <summary>
                    /// Counter element with Type and Value.
                    /// </summary>
                    public static class Counter
                    {
                        public const string Tag = "Counter";
                        public const string AttribType = "Type";
                        public const string AttribValue = "Value";
                    }

                    /// <summary>
                    /// Rack element with Bed, Type, Relativ, Amount and DontCare attributes. The
                    /// strings are spelled as shown and are matched that way.
                    /// </summary>
                    public static class Rack
                    {
                        public const string Tag = "Rack";
                        public const string AttribBed = "Bed";
                        public const string AttribType = "Type";
                        public const string AttribRelativ = "Relativ";
                        public const string AttribAmount = "Amount";
                        public const string AttribDontCare = "DontCare";
                    }

                    /// <summary>
                    /// The tag string is Function. Unlike most strings in this file, the fifteen
                    /// values start with a lowercase letter. They come as five groups, each with a
                    /// Front, a Rear and a FrontRear variant.
                    /// </summary>
                    public static class SysFunction
                    {
                        public const string Tag = "Function";
                        public const string AttribType = "Type";
                        public const string ValueSplitFront = "splitFront";
                        public const string ValueSplitRear = "splitRear";
                        public const string ValueSplitFrontRear = "splitFrontRear";
                        public const string ValueHoldDeepWithTuckFront = "holdDeepWithTuckFront";
                        public const string ValueHoldDeepWithTuckRear = "holdDeepWithTuckRear";
                        public const string ValueHoldDeepWithTuckFrontRear = "holdDeepWithTuckFrontRear";
                        /// <summary>
                        /// These constant names use Nkf, and ValueNkfFrontAndRear says And, but the
                        /// strings spell out nonLoopSunkenTuck and end in FrontRear without And.
                        /// </summary>
                        public const string ValueNkfFront = "nonLoopSunkenTuckFront";
                        public const string ValueNkfRear = "nonLoopSunkenTuckRear";
                        public const string ValueNkfFrontAndRear = "nonLoopSunkenTuckFrontRear";
                        /// <summary>
                        /// The constant names say One, while the strings use the digit 1, as in
                        /// devore1SysFront.
                        /// </summary>
                        public const string ValueDevoreOneSysFront = "devore1SysFront";
                        public const string ValueDevoreOneSysRear = "devore1SysRear";
                        public const string ValueDevoreOneSysFrontRear = "devore1SysFrontRear";
                        public const string ValueFlexPlyFront = "flexPlyFront";
                        public const string ValueFlexPlyRear = "flexPlyRear";
                        public const string ValueFlexPlyFrontRear = "flexPlyFrontRear";
                    }

                    /// <summary>
                    /// SinFunc reference inside a system, with Id, Pos, Repeat and Add. It shares
                    /// its tag string with the data-section SinFunc entry.
                    /// </summary>
                    public static class SinFunc
                    {
                        public const string Tag = "SinFunc";
                        public const string AttribId = "Id";
                        public const string AttribPos = "Pos";
                        public const string AttribRepeat = "Repeat";
                        public const string AttribAdd = "Add";
                    }

                    /// <summary>
                    /// SinCmd element with Pos, Cmd and Print.
                    /// </summary>
                    public static class SinCmd
                    {
                        public const string Tag = "SinCmd";
                        public const string AttribPos = "Pos";
                        public const string AttribCmd = "Cmd";
                        public const string AttribPrint = "Print";
                    }

                    /// <summary>
                    /// HoldDown element with Bed and Value.
                    /// </summary>
                    public static class HoldDown
                    {
                        public const string Tag = "HoldDown";
                        public const string AttribBed = "Bed";
                        public const string AttribValue = "Value";
                    }

                    /// <summary>
                    /// Warp holds two sets of names. The first covers the front and rear
                    /// instructions, Start, Num, Move and the color attribute, whose string is
                    /// YcColor, with the values On and Off and four move directions. The second set
                    /// follows after those values.
                    /// </summary>
                    public static class Warp
                    {
                        public const string Tag = "Warp";
                        public const string AttribInstructionFront = "InstructionFront";
                        public const string AttribInstructionRear = "InstructionRear";
                        public const string AttribStart = "Start";
                        public const string AttribNum = "Num";
                        public const string AttribMove = "Move";
                        public const string AttribColor = "YcColor";
                        public const string ValueInstructionOn = "On";
                        public const string ValueInstructionOff = "Off";
                        public const string ValueMoveRearRight = "RearRight";
                        public const string ValueMoveRearLeft = "RearLeft";
                        public const string ValueMoveFrontRight = "FrontRight";
                        public const string ValueMoveFrontLeft = "FrontLeft";
                        /// <summary>
                        /// A second group of warp attributes, placed after the values: action,
                        /// color and yarn-carrier names. StartAction and NumAction, and likewise
                        /// StartYc and NumYc, follow the same Start and Num pattern as the first
                        /// group.
                        /// </summary>
                        public const string AttribStartAction = "StartAction";
                        public const string AttribNumAction = "NumAction";
                        public const string AttribActionId = "ActionId";
                        public const string AttribColorId = "ColorId";
                        public const string AttribStartYc = "StartYc";
                        public const string AttribNumYc = "NumYc";
                        public const string AttribYc = "Yc";
                        public const string AttribAction = "Action";
                    }

                    /// <summary>
                    /// The tag string is SecondStitchTension, not NPS. The attributes Start and Num
                    /// are written StartNeedle and NumNeedles. The class names three Type values
                    /// and two Bed values.
                    /// </summary>
                    public static class NPS
                    {
                        public const string Tag = "SecondStitchTension";
                        public const string AttribBed = "Bed";
                        public const string AttribStart = "StartNeedle";
                        public const string AttribNum = "NumNeedles";
                        public const string AttribType = "Type";
                        public const string AttribValue = "Value";
                        public const string AttribArray = "Array";
                        public const string ValueTypeIndex = "Index";
                        public const string ValueTypeDirect = "Direct";
                        public const string ValueTypeShortTuck = "ShortTuck";
                        /// <summary>
                        /// ValueBedFront and ValueBedRear equal the plain strings Front and Rear
                        /// that several other classes also define. Each class keeps its own
                        /// constants, so use the ones from the class being read or written.
                        /// </summary>
                        public const string ValueBedFront = "Front";
                        public const string ValueBedRear = "Rear";
                    }

                    /// <summary>
                    /// NeedleBed element with two Start and Num pairs, one plain and one for
                    /// knitting, plus ML, NP, PTS and NotSunken.
                    /// </summary>
                    public static class NeedleBed
                    {
                        public const string Tag = "NeedleBed";
                        public const string AttribAction = "Action";
                        public const string AttribBed = "Bed";
                        public const string AttribStart = "Start";
                        public const string AttribNum = "Num";
                        public const string AttribStartKnit = "StartKnit";
                        public const string AttribNumKnit = "NumKnit";
                        public const string AttribML = "ML";
                        public const string AttribNP = "NP";
                        public const string AttribPTS = "PTS";
                        public const string AttribNotSunken = "NotSunken";
                    }

                    /// <summary>
                    /// AttribValue is written as Index, not Value. The attributes Front, Rear and
                    /// Complete complete the element.
                    /// </summary>
                    public static class NeedleBedDistance
                    {
                        public const string Tag = "NeedleBedDistance";
                        public const string AttribValue = "Index";
                        public const string AttribFront = "Front";
                        public const string AttribRear = "Rear";
                        public const string AttribComplete = "Complete";
                    }

                    /// <summary>
                    /// PlatingColor element with Start, Num and Colors.
                    /// </summary>
                    public static class PlatingColor
                    {
                        public const string Tag = "PlatingColor";
                        public const string AttribStart = "Start";
                        public const string AttribNum = "Num";
                        public const string AttribColors = "Colors";
                    }

                    /// <summary>
                    /// Comb element. AttribPosition is the short string Pos.
                    /// </summary>
                    public static class Comb
                    {
                        public const string Tag = "Comb";
                        public const string AttribAction = "Action";
                        public const string AttribPosition = "Pos";
                    }

                    /// <summary>
                    /// CollectionChamber element with a single Action attribute.
                    /// </summary>
                    public static class CollectionChamber
                    {
                        public const string Tag = "CollectionChamber";
                        public const string AttribAction = "Action";
                    }

                    /// <summary>
                    /// CollectionClamp element with Clamp, Open, Cut and Offset. Its tag string
                    /// equals McDb's CollectionClamp attribute string.
                    /// </summary>
                    public static class CollectionClamp
                    {
                        public const string Tag = "CollectionClamp";
                        public const string AttribClamp = "Clamp";
                        public const string AttribOpen = "Open";
                        public const string AttribCut = "Cut";
                        public const string AttribOffset = "Offset";
                    }

                    /// <summary>
                    /// Reclaiming element with Bed, Type and Value. Its tag string equals McDb's
                    /// Reclaiming attribute string.
                    /// </summary>
                    public static class Reclaiming
                    {
                        public const string Tag = "Reclaiming";
                        public const string AttribBed = "Bed";
                        public const string AttribType = "Type";
                        public const string AttribValue = "Value";
                    }

                    /// <summary>
                    /// The tag string is RackCorr. The attributes VF and VK use the same letters as
                    /// VciDef's VFIndex attribute and VK tag.
                    /// </summary>
                    public static class VCI
                    {
                        public const string Tag = "RackCorr";
                        public const string AttribValue = "VF";
                        public const string AttribValueVK = "VK";
                    }

                    /// <summary>
                    /// YCI, YCLI, YDI and YPI each have one attribute whose string is Index, even
                    /// though the constant is named AttribValue. Their tag strings are the class
                    /// names in capitals.
                    /// </summary>
                    public static class YCI
                    {
                        public const string Tag = "YCI";
                        public const string AttribValue = "Index";
                    }
                    public static class YCLI
                    {
                        public const string Tag = "YCLI";
                        public const string AttribValue = "Index";
                    }

                    public static class YDI
                    {
                        public const string Tag = "YDI";
                        public const string AttribValue = "Index";
                    }

                    public static class YPI
                    {
                        public const string Tag = "YPI";
                        public const string AttribValue = "Index";
                    }

                    /// <summary>
                    /// Per-carrier attributes within a stroke system, including FromNeedle,
                    /// ToNeedle, CorrLeft, ParkPosLeft, Clamp and several Adf names. Value sets for
                    /// the Adf direction, the Adf vertical position and the clamp follow.
                    /// </summary>
                    public static class YarnCarrier
                    {
                        public const string Tag = "YarnCarrier";
                        public const string AttribNum = "Num";
                        public const string AttribName = "Name";
                        public const string AttribFromNeedle = "FromNeedle";
                        public const string AttribToNeedle = "ToNeedle";
                        public const string AttribCorrLeft = "CorrLeft";
                        public const string AttribCorrRight = "CorrRight";
                        public const string AttribParkPosLeft = "ParkPosLeft";
                        public const string AttribParkPosRight = "ParkPosRight";
                        public const string AttribClamp = "Clamp";
                        public const string AttribOpenOffset = "OpenOffset";
                        public const string AttribSwing = "Swing";
                        public const string AttribNoQ = "NoQ";
                        public const string AttribWaitPosOffset = "WaitPosOffset";
                        public const string AttribSenPos = "SenPos";
                        public const string AttribYdOptLeft = "YdOptLeft";
                        public const string AttribYdOptRight = "YdOptRight";
                        public const string AttribAdfDir = "AdfDir";
                        public const string AttribAdfCorr = "AdfCorr";
                        /// <summary>
                        /// This constant's letters differ from its string, which is AdfPlating, in
                        /// line with the other Adf attribute strings.
                        /// </summary>
                        public const string AttribAfdfPlating = "AdfPlating";
                        public const string AttribAdfVerticalPos = "AdfVPos";
                        /// <summary>
                        /// Three value groups follow: the Adf directions Right, Left and Reverse;
                        /// the Adf vertical positions LowPos, UpPos and KnitPos; and five clamp
                        /// values.
                        /// </summary>
                        public const string ValueAdfDirRight = "Right";
                        public const string ValueAdfDirLeft = "Left";
                        public const string ValueAdfDirReverse = "Reverse";
                        public const string ValueAdfVerticalLowerPos = "LowPos";
                        public const string ValueAdfVerticalUpperPos = "UpPos";
                        public const string ValueAdfVerticalKnittingPos = "KnitPos";
                        /// <summary>
                        /// Among the clamp values, NotOpen and ImmediatelyOpen both end in Open, so
                        /// only a whole-string comparison keeps the three apart.
                        /// </summary>
                        public const string ValueClampClose = "Close";
                        public const string ValueClampOpen = "Open";
                        public const string ValueClampImmediatelyOpen = "ImmediatelyOpen";
                        public const string ValueClampPark = "Park";
                        public const string ValueClampNotOpen = "NotOpen";
                    }

                    /// <summary>
                    /// Shares the tag YLC and the Mode attribute with the data-section
                    /// YarnLengthControlMode class. This class names only the value Off, where that
                    /// one names None.
                    /// </summary>
                    public static class YarnLengthControl
                    {
                        public const string Tag = "YLC";
                        public const string AttribMode = "Mode";
                        public const string ValueOff = "Off";
                    }
                }

                /// <summary>
                /// Stroke-level feed wheel element with Index, Type and Group. Its tag string
                /// FeedWheel equals FeedWheelList.FeedWheelItem.Tag, although the two attribute
                /// sets differ.
                /// </summary>
                public static class FeedWheeel
                {
                    public const string Tag = "FeedWheel";
                    public const string AttribIndex = "Index";
                    public const string AttribType = "Type";
                    public const string AttribGroup = "Group";
                }

                /// <summary>
                /// TakeDown element with index and action attributes for the main, aux and band
                /// parts, plus FabricSensor, W0, W0Impulse and OpenCloseTime.
                /// </summary>
                public static class TakeDown
                {
                    public const string Tag = "TakeDown";
                    public const string AttribMainIndex = "MainIndex";
                    public const string AttribAuxIndex = "AuxIndex";
                    /// <summary>
                    /// The constant is AttribBeltIndex, but the string is BandIndex, in line with
                    /// the BandAction attribute of the same element.
                    /// </summary>
                    public const string AttribBeltIndex = "BandIndex";
                    public const string AttribMainAction = "MainAction";
                    public const string AttribAuxAction = "AuxAction";
                    public const string AttribBandAction = "BandAction";
                    public const string AttribFabricSensor = "FabricSensor";
                    public const string AttribW0 = "W0";
                    public const string AttribW0Impulse = "W0Impulse";
                    public const string AttribOpenCloseTime = "OpenCloseTime";
                }
            }
        }
    }
}
