/*
 * Reads the machine database from .mdat files loaded through YElement and walked token by token by
 * MachineDbCryptTool.YElementJsonTextReader. The database has three parts: the machine list, the
 * description of one machine, and a set of shared tables. Each token reader here keeps the name of
 * the last PropertyName token. On the next value or container token at its own depth, it either
 * stores the value or hands the same reader to a sub-reader, which advances it. An unknown tag on
 * a handled token type throws ArgumentException with the reader's line number. JsonMcDbReader is
 * the entry point. Its tables are held in static caches, filled on first use and reused
 * afterwards. The last machine read is cached by file path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using JetBrains.Annotations;
using Phx.Framework;

namespace Phx.Components.Data.PatternData.Machine
{
    #region JSON

    /// <summary>
    /// One machine entry of mc_list.mdat, filled by Read from the properties of a single JSON
    /// object. Properties missing from the object keep their defaults (0, false, null).
    /// SupportedYcTypes stays null unless a YcTypes array is present.
    /// </summary>
    class JsonDalranixMcListItem
    {
        public int DalranixMachineID { get; protected set; }
        public int DKNo { get; protected set; }
        public string TypeName { get; protected set; }
        public string Annotations { get; protected set; }
        public string CPU { get; protected set; }
        public int CPUVersion { get; protected set; }
        public int ComponentType { get; protected set; }
        public int NBCount { get; protected set; }
        public int SysCount { get; protected set; }
        public double SysDistance { get; protected set; }
        public double NBWidth { get; protected set; }
        public bool NotSupported { get; protected set; }
        public bool Tandem { get; protected set; }
        public bool Setup1 { get; protected set; }
        public bool Setup2 { get; protected set; }
        public int YcTrackCount { get; protected set; }
        public bool PhxAvailable { get; protected set; }
        public List<string> SupportedYcTypes { get; protected set; }

        /// <summary>
        /// Called by JsonDalranixMcList right after the item's StartObject token. Values sit at
        /// depth 3 and the strings of the YcTypes array at depth 4. Reading stops at the next
        /// non-property token at depth 2, which is where the item's closing token sits, so the list
        /// reader resumes after the item. Token types that are not tested, such as EndArray or a
        /// null value, are skipped without error.
        /// </summary>
        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        { string currentTag = null;
            while (reader.Read())
            {
            // Only the tag is remembered here. The value arrives as the next token and is matched
            // against this tag in the branches below.
            if (reader.TokenType == MachineDbCryptTool.JsonToken.PropertyName)
                {
            currentTag = Convert.ToString(reader.Value);
            }     else  // List
                if (reader.Depth == 2)
                {
                    break;
                }
                else
                    if (reader.Depth == 3)
                {
                    // The token type is tested first and the tag second. A known tag whose value
                    // has the wrong type is therefore reported as invalid, the same as an unknown
                    // tag.
                    if (reader.TokenType == MachineDbCryptTool.JsonToken.Integer)
                    {
                        if (reader.Value != null)
                        {
                            // Convert.ToInt32 throws OverflowException for an integer outside the
                            // int range, for example 3000000000.
                            var valueI = Convert.ToInt32(reader.Value);
                            switch (currentTag)
                            {
                                case "McID":
                                    this.DalranixMachineID = valueI;
                                    break;
                                case "DKNo":
                                    this.DKNo = valueI;
                                    break;
                                case "ComponentType":
                                    this.ComponentType = valueI;
                                    break;
                                case "NBCount":
                                    this.NBCount = valueI;
                                    break;
                                case "SysCount":
                                    this.SysCount = valueI;
                                    break;
                                case "CPUVersion":
                                    this.CPUVersion = valueI;
                                    break;
                                case "YcTrackCount":
                                    this.YcTrackCount = valueI;
                                    break;
                                // Unknown tags are not ignored: any integer property missing from
                                // this list stops the whole read with this exception.
                                default: // JSON Error
                                    throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                    else
                        if (reader.TokenType == MachineDbCryptTool.JsonToken.String)
                    {
                        if (reader.Value != null)
                        {
                            string valueS = Convert.ToString(reader.Value);
                            switch (currentTag)
                            {
                                case "TypeName":
                                    this.TypeName = valueS;
                                    break;
                                case "CPU":
                                    this.CPU = valueS;
                                    break;
                                case "Annotations":
                                    this.Annotations = valueS;
                                    break;
                                default: // JSON Error
                                    throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                    else
                        if (reader.TokenType == MachineDbCryptTool.JsonToken.Float)
                    {
                        if (reader.Value != null)
                        {
                            // Only Float tokens reach here. A whole number written without a
                            // decimal point, such as NBWidth 5, arrives as an Integer token, falls
                            // to the default case of the integer switch and throws.
                            var valueF = Convert.ToDouble(reader.Value);
                            switch (currentTag)
                            {
                                case "NBWidth": this.NBWidth = valueF; break;
                                case "SysDistance": this.SysDistance = valueF; break;
                                default: // JSON Error
                                    throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                    else if (reader.TokenType == MachineDbCryptTool.JsonToken.Boolean)
                    {
                        if (reader.Value != null)
                        {
                            var value = Convert.ToBoolean(reader.Value);
                            switch (currentTag)
                            {
                                case "Tandem":
                                    this.Tandem = value;
                                    break;
                                case "Setup1":
                                    this.Setup1 = value;
                                    break;
                                case "Setup2":
                                    this.Setup2 = value;
                                    break;
                                case "NotSupported":
                                    this.NotSupported = value;
                                    break;
                                case "PhxAvailable":
                                    this.PhxAvailable = value;
                                    break;
                                default: // JSON Error
                                    throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                            }
                        }
                    } else   if (reader.TokenType == MachineDbCryptTool.JsonToken.StartArray)
                    {
                        switch (currentTag)
                        {
                            case "YcTypes":
                                this.SupportedYcTypes = new List<string>();
                                break;
                            default: // JSON Error
                                throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                        }
                    }
            } else
                if (reader.Depth == 4)
                {
                    if (reader.TokenType == MachineDbCryptTool.JsonToken.String)
                    {
                        if (reader.Value != null)
                        {
                            switch (currentTag)
                            {
                                case "YcTypes":
                                    // Depends on the StartArray branch above having already
                                    // created SupportedYcTypes for this item.
                                    SupportedYcTypes.Add(Convert.ToString(reader.Value));
                                    break;
                                default: // JSON Error
                                    throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                }
          }
            // Always returns true; a failure is reported only by an exception.
            return true;
        }
    }

    /// <summary>
    /// Root of mc_list.mdat: an object whose McList array holds one JSON object per machine.
    /// </summary>
    class JsonDalranixMcList
    {
        public List<JsonDalranixMcListItem> McList { get; protected set; }

        /// <summary>
        /// Creates McList anew, so a second call discards the first result. An array at depth 1
        /// must belong to McList, and each object at depth 2 is handed to a new
        /// JsonDalranixMcListItem.
        /// </summary>
        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            string currentTag = null;
            McList = new List<JsonDalranixMcListItem>();
            while (reader.Read())
            {
                if (reader.TokenType == MachineDbCryptTool.JsonToken.PropertyName)
                {
                    currentTag = Convert.ToString(reader.Value);
                }
                else // List
                    if (reader.Depth == 1)
                {
                    // An EndObject token at depth 1 ends the read. Otherwise the loop runs until
                    // the reader has no more tokens.
                    if (reader.TokenType == MachineDbCryptTool.JsonToken.EndObject)
                        break;
                    if (reader.TokenType == MachineDbCryptTool.JsonToken.StartArray)
                    {
                        // The is pattern is also false for a null tag, so an array that appears
                        // before any property name throws too.
                        if (!(currentTag is "McList"))
                        {
                            throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Tokens at depth 2 other than StartObject, such as the array's end token, are
                    // skipped.
                    if (reader.TokenType == MachineDbCryptTool.JsonToken.StartObject)
                    {
                        if (currentTag is "McList")
                        {
                            var mc = new JsonDalranixMcListItem();
                            // The item reader advances this same reader to the item's end, so the
                            // loop continues with the next item. Its result is always true and is
                            // not used.
                            mc.Read(reader);
                            this.McList.Add(mc);
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    #endregion

    #region Known JSON Dalranix Machine Description

    /// <summary>
    /// Full description of one machine, read from a dalranix_&lt;id&gt;_*.mdat file. Sections
    /// missing from the file stay null, and only Read sets the properties.
    /// </summary>
    class JsonDalranixMachine
    {
        public System.Version JsonVersion { get; protected set; }
        public System.Version DatabaseVersion { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }
        public JsonBaseData Base { get; protected set; }
        public JsonTakeDown TakeDown { get; protected set; }
        public JsonComb Comb { get; protected set; }
        public JsonStixx Stixx { get; protected set; }
        public JsonFeedWheel FeedWheel { get; protected set; }
        public JsonClamp Clamps { get; protected set; }
        public JsonGauges Gauges { get; protected set; }
        public JsonSintral Sintral { get; protected set; }
        public JsonMemoryUpgrades MemoryUpgrades { get; protected set; }
        public JsonServo Servo { get; protected set; }
        public JsonNeedleBed NeedleBed { get; protected set; }
        public JsonSystem System { get; protected set; }
        public JsonPlush Plush { get; protected set; }
        public JsonTandem Tandem { get; protected set; }
        public JsonYcTypes YcTypes { get; protected set; }
        public JsonYcSettings YcSettings { get; protected set; }
        public JsonYcStagger YcStagger { get; protected set; }
        public JsonYcTypesTrack YcTypesOnTrack { get; protected set; }
        public JsonSetup Setup { get; protected set; }
        public JsonCamModifications CamModifications { get; protected set; }
        public JsonCamFunctions CamFunctions { get; protected set; }
        public JsonPresserFoot PresserFoot { get; protected set; }
        public JsonSystemFunctions SystemFunctions { get; protected set; }
        public JsonValueRanges ValueRanges { get; protected set; }

        /// <summary>
        /// Only depth-1 tokens are examined. Objects and arrays go to the sub-reader chosen by
        /// their tag, and string values fill the header fields. Integer, boolean or float values at
        /// depth 1 are ignored without error, unlike unknown tags on objects, arrays and strings.
        /// </summary>
        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            string currentTag = null;
            while (reader.Read())
            {
                if (reader.TokenType == MachineDbCryptTool.JsonToken.PropertyName)
                {
                    currentTag = reader.Value as string;
                }

                // There is no else before this check, so a PropertyName token at depth 1 also
                // enters this block. None of the branches matches that token type, so it has no
                // effect.
                if (reader.Depth == 1)
                {
                    // Each case creates a new section object and lets it read its own content from
                    // the shared reader. The loop then continues from wherever the sub-reader left
                    // the reader.
                    if (reader.TokenType == MachineDbCryptTool.JsonToken.StartObject)
                    {
                        switch (currentTag)
                        {
                            case "Base":
                                this.Base = new JsonBaseData();
                                this.Base.Read(reader);
                                break;
                            case "TakeDown":
                                this.TakeDown = new JsonTakeDown();
                                this.TakeDown.Read(reader);
                                break;
                            case "Comb":
                                this.Comb = new JsonComb();
                                this.Comb.Read(reader);
                                break;
                            // The tag "Clamp" fills Clamps. Likewise "YcTrackConfig" fills
                            // YcTypesOnTrack and "CamModification" fills CamModifications, so
                            // trace a file by tag, not by property name.
                            case "Clamp":
                                this.Clamps = new JsonClamp();
                                this.Clamps.Read(reader);
                                break;
                            case "Stixx":
                                this.Stixx = new JsonStixx();
                                this.Stixx.Read(reader);
                                break;
                            case "FeedWheel":
                                this.FeedWheel = new JsonFeedWheel();
                                this.FeedWheel.Read(reader);
                                break;
                            case "Sintral":
                                this.Sintral = new JsonSintral();
                                this.Sintral.Read(reader);
                                break;
                            case "Servo":
                                this.Servo = new JsonServo();
                                this.Servo.Read(reader);
                                break;

                            case "NeedleBed":
                                this.NeedleBed = new JsonNeedleBed();
                                this.NeedleBed.Read(reader);
                                break;
                            case "System":
                                // JsonSystem receives JsonVersion as it stands at this point.
                                // Version must therefore come before System in the file; otherwise
                                // JsonSystem receives null.
                                this.System = new JsonSystem(JsonVersion);
                                this.System.Read(reader);
                                break;
                            case "Plush":
                                this.Plush = new JsonPlush();
                                this.Plush.Read(reader);
                                break;
                            case "Tandem":
                                this.Tandem = new JsonTandem();
                                this.Tandem.Read(reader);
                                break;
                            case "YcSettings":
                                this.YcSettings = new JsonYcSettings();
                                this.YcSettings.Read(reader);
                                break;
                            case "YcStagger":
                                this.YcStagger = new JsonYcStagger();
                                YcStagger.Read(reader);
                                break;
                            case "YcTrackConfig":
                                this.YcTypesOnTrack = new JsonYcTypesTrack();
                                this.YcTypesOnTrack.Read(reader);
                                break;
                            case "Setup":
                                this.Setup = new JsonSetup();
                                this.Setup.Read(reader);
                                break;
                            case "ValueRanges":
                                ValueRanges = new JsonValueRanges();
                                this.ValueRanges.Read(reader);
                                break;
                            default: // JSON Error
                                throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == MachineDbCryptTool.JsonToken.StartArray)
                    {
                        switch (currentTag)
                        {
                            case "Gauges":
                                this.Gauges = new JsonGauges();
                                this.Gauges.Read(reader);
                                break;
                            case "MemoryUpgrades":
                                this.MemoryUpgrades = new JsonMemoryUpgrades();
                                this.MemoryUpgrades.Read(reader);
                                break;
                            case "YcTypes":
                                this.YcTypes = new JsonYcTypes();
                                this.YcTypes.Read(reader);
                                break;
                            case "CamModification":
                                CamModifications = new JsonCamModifications();
                                CamModifications.Read(reader);
                                break;
                            case "CamFunctions":
                                CamFunctions = new JsonCamFunctions();
                                CamFunctions.Read(reader);
                                break;
                            case "PresserFoot":
                                this.PresserFoot = new JsonPresserFoot();
                                this.PresserFoot.Read(reader);
                                break;
                            case "SystemFunctions":
                                this.SystemFunctions = new JsonSystemFunctions();
                                this.SystemFunctions.Read(reader);
                                break;
                            default: // JSON Error
                                throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == MachineDbCryptTool.JsonToken.String)
                    {
                        // A null string value is skipped, which leaves the field unset.
                        if (reader.Value != null)
                        {
                            string stringValue = Convert.ToString(reader.Value);
                            switch (currentTag)
                            {
                                case "Version":
                                    // System.Version needs two to four dot-separated numeric
                                    // parts. For example, "1.4" gives major 1 and minor 4, while
                                    // "1" or a non-numeric part throws and ends the read.
                                    this.JsonVersion = new System.Version(stringValue);
                                    break;
                                case "Created":
                                    this.Created = stringValue;
                                    break;
                                case "FromDatabase":
                                    this.FromDatabase = stringValue;
                                    break;
                                case "DbVersion":
                                    // Parsed the same way as Version, with the same failure rules.
                                    this.DatabaseVersion = new System.Version(stringValue);
                                    break;
                                default: // JSON Error
                                    throw new ArgumentException($"JsonTag {currentTag} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Shared lookup tables of the machine database, each read from a fixed file name inside the
    /// database directory. The instance properties point at objects held in the static caches
    /// below.
    /// </summary>
    class JsonDalranixTables
    {
        public JsonTableClampConfig TableClampConfig { get; protected set; }
        public JsonTableMemoryUpgrade TableMemoryUpgrade { get; protected set; }
        public JsonTablePresserFoot TablePresserFoot { get; protected set; }
        public JsonTableStichLength TableStichLength { get; protected set; }
        public JsonTableYcCompatible TableYcCompatible { get; protected set; }
        public JsonTableYcType TableYcType { get; protected set; }
        public JsonTableGaugeDensity TableGaugeDensity { get; protected set; }
        
        public JsonTableNeedleBedGaps TableNeedleBedGaps { get; protected set; }

        /// <summary>
        /// These fields are static, so every instance and every directory share one copy of each
        /// table. The first load fills a cache, and every later read hands out that same object.
        /// </summary>
        static JsonTableClampConfig cache4TableClampConfig;
        static JsonTableMemoryUpgrade cache4TableMemoryUpgrade;
        static JsonTablePresserFoot cache4TablePresserFoot;
        static JsonTableStichLength cache4TableStichLength;
        static JsonTableYcCompatible cache4TableYcCompatible;
        static JsonTableYcType cache4TableYcType;
        static JsonTableGaugeDensity cache4TableGaugeDensity;
        static JsonTableNeedleBedGaps cache4TableNeedleBedGaps;

        /// <summary>
        /// The gauge table of the directory from the same process-wide cache as Read, for the
        /// gauge lookup (GaugeDefinition) that needs no other table.
        /// </summary>
        internal static JsonTableGaugeDensity ReadGaugeDensity(string directory)
        {
            // Fills the gauge cache on first use without reading any other table or checking that
            // the directory exists. Once the cache is filled, by this method or by Read, the
            // directory argument is not used.
            if (cache4TableGaugeDensity == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_gaugedensity.mdat")))
                {
                    var table = new JsonTableGaugeDensity();
                    table.Read(new MachineDbCryptTool.YElementJsonTextReader(root));
                    cache4TableGaugeDensity = table;
                }
            }

            return cache4TableGaugeDensity;
        }

        /// <summary>
        /// Returns false only when the directory does not exist; no file is checked beforehand. For
        /// each of the eight tables it either loads the file into the property and cache, or copies
        /// the cached object when the cache is already filled.
        /// </summary>
        public bool Read(string directory)
        {
            if (!Directory.Exists(directory))
                return false;

            // Every block below follows this pattern: load, read and cache the table when its
            // cache is empty, otherwise copy the cached reference. The using block disposes the
            // loaded YElement once the table has been read.
            if (cache4TableClampConfig == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_clamp.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TableClampConfig = new JsonTableClampConfig();
                    TableClampConfig.Read(reader);
                    cache4TableClampConfig = this.TableClampConfig;
                }
            }
            else
            {
                this.TableClampConfig = cache4TableClampConfig;
            }

            if (cache4TableMemoryUpgrade == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_memoryupgrade.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TableMemoryUpgrade = new JsonTableMemoryUpgrade();
                    this.TableMemoryUpgrade.Read(reader);
                    cache4TableMemoryUpgrade = TableMemoryUpgrade;
                }
            }
            else
            {
                this.TableMemoryUpgrade = cache4TableMemoryUpgrade;
            }

            if (cache4TablePresserFoot == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_presserfoot.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TablePresserFoot = new JsonTablePresserFoot();
                    this.TablePresserFoot.Read(reader);
                    cache4TablePresserFoot = this.TablePresserFoot;
                }
            }
            else
            {
                TablePresserFoot = cache4TablePresserFoot;
            }

            if (cache4TableStichLength == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_stichtlength.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    this.TableStichLength = new JsonTableStichLength();
                    this.TableStichLength.Read(reader);
                    cache4TableStichLength = this.TableStichLength;
                }
            }
            else
            {
                this.TableStichLength = cache4TableStichLength;
            }

            if (cache4TableYcCompatible == null)
            {
                using (var root = YElement.Load(Path.Combine(directory,"table_yccompatibility.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TableYcCompatible = new JsonTableYcCompatible();
                    TableYcCompatible.Read(reader);
                    cache4TableYcCompatible = TableYcCompatible;
                }
            }
            else
            {
                TableYcCompatible = cache4TableYcCompatible;
            }

            if (cache4TableYcType == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_yctype.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TableYcType = new JsonTableYcType();
                    TableYcType.Read(reader);
                    cache4TableYcType = TableYcType;
                }
            }
            else
            {
                TableYcType = cache4TableYcType;
            }

            // The gauge cache is shared with ReadGaugeDensity, so after that method has run this
            // block only copies the reference.
            if (cache4TableGaugeDensity == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_gaugedensity.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TableGaugeDensity = new JsonTableGaugeDensity();
                    TableGaugeDensity.Read(reader);
                    cache4TableGaugeDensity = TableGaugeDensity;
                }
            }
            else
            {
                TableGaugeDensity = cache4TableGaugeDensity;
            }

            if (cache4TableNeedleBedGaps == null)
            {
                using (var root = YElement.Load(Path.Combine(directory, "table_NeedleBedGaps.mdat")))
                {
                    var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                    TableNeedleBedGaps = new JsonTableNeedleBedGaps();
                    this.TableNeedleBedGaps.Read(reader);
                    cache4TableNeedleBedGaps = TableNeedleBedGaps;
                }
            }
            else
            {
                TableNeedleBedGaps = cache4TableNeedleBedGaps;
            }

            return true;
        }
    }

    #endregion

    #region JSON DB Reader

    /// <summary>
    /// Entry point to the database directory. ReadTables loads the shared tables and
    /// ReadDalranixMachine loads one machine description. Both results stay null until the matching
    /// method has succeeded.
    /// </summary>
    class JsonMcDbReader
    {
        public string DbDirectory { get; protected set; }
        public JsonDalranixTables DalranixTables { get; protected set; }
        public JsonDalranixMachine Stollmachine { get; protected set; }

        /// <summary>
        /// The directory is only stored here; each read method checks that it exists.
        /// </summary>
        public JsonMcDbReader(string dir)
        {
            this.DbDirectory = dir;
        }

        /// <summary>
        /// Returns false only when the directory is missing. The result of JsonDalranixTables.Read
        /// is not checked.
        /// </summary>
        public bool ReadTables()
        {
            if (!Directory.Exists(this.DbDirectory))
                return false;
            // A new JsonDalranixTables is built on each call, but it takes its tables from the
            // static caches, so after the first successful call no table file is read again.
            DalranixTables = new JsonDalranixTables();
            DalranixTables.Read(this.DbDirectory);
            return true;
        }

        /// <summary>
        /// One machine description is cached for the whole process, keyed by its file path in
        /// currentCachedMachine. Reading another machine replaces it, so switching back reads the
        /// file again.
        /// </summary>
        static JsonDalranixMachine cache4Stollmachine = null;
        static string currentCachedMachine = "";

        /// <summary>
        /// Finds the file by the pattern dalranix_&lt;id&gt;_*.mdat. For example, mcID 12 matches
        /// dalranix_12_a.mdat. When several files match, the first one returned is used. Returns
        /// false when the directory is missing or nothing matches.
        /// </summary>
        public bool ReadDalranixMachine(int mcID)
        {
            if (!Directory.Exists(this.DbDirectory))
                return false;
            // The underscore after the ID keeps IDs apart: mcID 1 gives dalranix_1_*.mdat, which
            // matches dalranix_1_b.mdat but not dalranix_12_a.mdat.
            var files = Directory.GetFiles(this.DbDirectory, "dalranix_" + mcID + "_*" + ".mdat");
            if (files.Length == 0)
                return false;
            // The comparison uses the full path returned by GetFiles, so the same machine file in
            // another directory counts as a different file and is read again.
            if (currentCachedMachine != files[0])
            {
                var root = YElement.Load(files[0]);
                var reader = new MachineDbCryptTool.YElementJsonTextReader(root);
                Stollmachine = new JsonDalranixMachine();
                Stollmachine.Read(reader);
                // The YElement is disposed only after Read, because the token reader walks it
                // while reading.
                root.Dispose();
                // The path and the cache are updated only after Read returns, so an exception
                // during Read leaves the previous cache entry in place.
                currentCachedMachine = files[0];
                cache4Stollmachine = this.Stollmachine;
            }
            else
            {
                // A cache hit hands out the same JsonDalranixMachine object that earlier readers
                // received.
                Stollmachine = cache4Stollmachine;
            }

            return true;
        }
    }

    #endregion
}
