/*
 * Builds typed settings objects from a JSON settings document by pulling tokens from a
 * YElementJsonTextReader that all readers share and that only moves forward. Each class's Read
 * loops over tokens until it meets the closing token of its own object or array, and it finds that
 * token by a depth number fixed in the code, so each class parses correctly only at its one
 * position in the document. A parent hands the reader to a new child when it sees an opening
 * brace, the child consumes everything through the matching closing brace, and the parent resumes
 * with the next token. Inside each loop, the most recent property name is kept in a local and
 * chooses the target of the next value. An unknown name for a token type the class handles raises
 * ArgumentException, while tokens of types it does not handle pass without effect.
 */
using System;
using System.Collections.Generic;
using MachineDbCryptTool;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// Reads one object of the "Coupling" array. JsonTandem calls it while the reader sits on the
    /// object's opening brace at depth 3, so the object's fields arrive at depth 4.
    /// </summary>
    internal class JsonTandemItem
    {
        /// <summary>
        /// Set only from a "Width" Float token, and it stays 0 when the key is absent.
        /// </summary>
        public double Width { get; protected set; }

        public double NBArea { get; protected set; }

        /// <summary>
        /// Read stops at the object's EndObject at depth 3 and consumes that token, so the caller's
        /// next Read moves past this object. It returns true on every path that does not throw,
        /// including when input ends early.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            string nodeType = null;
            while (reader.Read())
            {
                // Property names are tested before depth, so a name at any depth replaces
                // nodeType, and each following value is matched against the last name seen.
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 3)
                {
                    // Depth 3 is the object's own level, and only its closing brace matters here.
                    // Other tokens at this level are ignored.
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 4)
                {
                    // Only Float tokens are assigned. A value arriving as any other token type,
                    // such as Integer or String, is skipped without error and leaves the property
                    // at its default.
                    if (reader.TokenType == JsonToken.Float)
                    {
                        switch (nodeType)
                        {
                            case "Width":
                                Width = Convert.ToDouble(reader.Value);
                                break;
                            case "NBArea":
                                NBArea = Convert.ToDouble(reader.Value);
                                break;
                            default:
                                // Example: "Height": 1.5 throws ArgumentException with the text
                                // "JsonTag Height not valid: Line n", where n is the reader's
                                // current line.
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the tandem object, whose properties sit at depth 2 and whose closing brace is at depth
    /// 1. It collects one JsonTandemItem for each object in its "Coupling" array.
    /// </summary>
    internal class JsonTandem
    {
        public bool Enable { get; protected set; }

        public bool Asynchron { get; protected set; }

        public double CouplingWidth { get; protected set; }

        /// <summary>
        /// Holds one entry for each object in the "Coupling" array, in document order. It is empty
        /// if that array is absent or empty.
        /// </summary>
        public List<JsonTandemItem> TandemItems { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            // A fresh list on each call means a second Read on the same instance does not append
            // to the earlier results.
            TandemItems = new();

            string nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // The only booleans accepted at this level are "Enable" and "Asynchron". A
                    // boolean under any other key throws.
                    if (reader.TokenType == JsonToken.Boolean)
                    {
                        switch (nodeType)
                        {
                            case "Enable":
                                Enable = Convert.ToBoolean(reader.Value);
                                break;
                            case "Asynchron":
                                Asynchron = Convert.ToBoolean(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.Float)
                    {
                        // "CouplingWidth" is the only Float key accepted. Integer or String tokens
                        // at depth 2 fall through every branch and are ignored.
                        if (nodeType == "CouplingWidth")
                        {
                            CouplingWidth = Convert.ToDouble(reader.Value);
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if ((reader.TokenType == JsonToken.StartArray) &&
                             (nodeType != "Coupling"))
                    {
                        throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                    }
                }
                else if (reader.Depth == 3)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // nodeType still holds "Coupling" for every element, because each child
                        // writes its property names into its own local variable, not this one. For
                        // example, [{...},{...}] under "Coupling" yields two items.
                        if (nodeType == "Coupling")
                        {
                            JsonTandemItem tandemItem = new();
                            // The child reads through its own EndObject, so this loop never sees
                            // the item's depth-4 tokens. It next sees either the following element
                            // or the array's closing bracket, which is ignored.
                            tandemItem.Read(reader);
                            TandemItems.Add(tandemItem);
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads a flat array of strings. The reader is inside the array, its elements are at depth 2
    /// and its closing bracket is at depth 1.
    /// </summary>
    internal class JsonYcTypes
    {
        public List<string> YcTypes { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            // The list is reset on each call, so an empty array gives an empty list, not null.
            YcTypes = new();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    // The EndArray at depth 1 ends the loop. Example: ["A","B"] gives YcTypes =
                    // {"A","B"}.
                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Non-string elements, such as numbers or nested objects, are skipped without
                    // error.
                    if (reader.TokenType == JsonToken.String)
                    {
                        YcTypes.Add(Convert.ToString(reader.Value));
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one object from a "Normal", "Clamp" or "KaW" array of JsonYcSettings. Its fields are
    /// at depth 4 and its closing brace is at depth 3.
    /// </summary>
    internal class JsonYcSettingsItem
    {
        public string Name { get; protected set; }

        public int YarnID { get; protected set; }

        /// <summary>
        /// Filled from the JSON key "YcPos".
        /// </summary>
        public string Position { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            string nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 3)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 4)
                {
                    // "YarnID" is the only integer key accepted. Convert.ToInt32 throws
                    // OverflowException if the reader supplies a number outside the Int32 range.
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        if (nodeType == "YarnID")
                        {
                            YarnID = Convert.ToInt32(reader.Value);
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.String)
                    {
                        // String values are accepted only for "Name" and "YcPos". A string under
                        // any other key throws.
                        switch (nodeType)
                        {
                            case "Name":
                                Name = Convert.ToString(reader.Value);
                                break;
                            case "YcPos":
                                Position = Convert.ToString(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads an object whose keys at depth 2 each hold an array of settings items, and sorts the
    /// items into three lists by key.
    /// </summary>
    internal class JsonYcSettings
    {
        public List<JsonYcSettingsItem> Normal { get; protected set; }

        public List<JsonYcSettingsItem> Clamp { get; protected set; }

        public List<JsonYcSettingsItem> KnitAndWear { get; protected set; }

        /// <summary>
        /// The three lists are created up front, so a key missing from the document leaves an empty
        /// list rather than null.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            Normal = new();
            Clamp = new();
            KnitAndWear = new();
            string nodeType = null;

            while (reader.Read())
            {
                // At depth 1 only the closing brace counts. Every other depth-1 token is skipped
                // by the continue.
                if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                    continue;
                }
                // Unlike the other readers, property names are tracked only at depth 2, which
                // keeps nodeType on the array's key while its elements are read.
                if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        nodeType = Convert.ToString(reader.Value);
                    }
                    continue;
                }
                if (reader.Depth == 3)
                {
                    // The item is read before the switch, so the reader always moves past the
                    // whole element object, even under an unknown key.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        JsonYcSettingsItem tandemItem = new JsonYcSettingsItem();
                        tandemItem.Read(reader);
                        // Items under keys other than "Normal", "Clamp" or "KaW" are parsed and
                        // dropped without an exception. For example, "Foo": [{...}] adds nothing
                        // to any list.
                        switch (nodeType)
                        {
                            case "Normal":
                                Normal.Add(tandemItem);
                                break;
                            case "Clamp":
                                Clamp.Add(tandemItem);
                                break;
                            case "KaW":
                                KnitAndWear.Add(tandemItem);
                                break;
                            default:
                                break;
                        }
                    }
                    continue;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one stagger object held under a key of JsonYcStagger. Its properties are at depth 3,
    /// its integer array elements at depth 4, and its closing brace at depth 2.
    /// </summary>
    internal class JsonYcStaggerItem
    {
        /// <summary>
        /// Stays null unless a "Left" array appears. A second "Left" array replaces the list rather
        /// than extending it. The same holds for Right.
        /// </summary>
        public List<int> Left { get; protected set; }

        public List<int> Right { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            string nodeType = null;
            while (reader.Read())
            {
                if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                    continue;
                }
                if (reader.Depth == 3)
                {
                    // Names are tracked only at depth 3, so nodeType keeps naming the open array
                    // while its depth-4 elements are read.
                    if (reader.TokenType == JsonToken.PropertyName)
                    {
                        nodeType = Convert.ToString(reader.Value);
                        continue;
                    }
                    // Scalar values directly under a key at depth 3 are skipped. Only array
                    // openings are checked against the allowed names.
                    if (reader.TokenType != JsonToken.StartArray)
                    {
                        continue;
                    }
                    // An array under any name other than "Left" or "Right" throws.
                    switch (nodeType)
                    {
                        case "Left":
                            Left = new List<int>();
                            break;
                        case "Right":
                            Right = new List<int>();
                            break;
                        default:
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                    }
                    continue;
                }
                if (reader.Depth == 4)
                {
                    // Integers are appended to the list created when the array opened. Example:
                    // "Left": [1, 2] gives Left = {1, 2}. Non-integer elements are skipped.
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        switch (nodeType)
                        {
                            case "Left":
                                Left.Add(Convert.ToInt32(reader.Value));
                                break;
                            case "Right":
                                Right.Add(Convert.ToInt32(reader.Value));
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    continue;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the stagger object: two integer settings at depth 2, plus up to three nested stagger
    /// objects under "Normal", "Clamp" and "KaW". Its closing brace is at depth 1.
    /// </summary>
    internal class JsonYcStagger
    {
        public int DistanceFF { get; protected set; }

        public int YcTrackCount { get; protected set; }

        /// <summary>
        /// Null unless a "Normal" object is present. The same holds for Clamp and KnitAndWear.
        /// </summary>
        public JsonYcStaggerItem Normal { get; protected set; }

        public JsonYcStaggerItem Clamp { get; protected set; }

        public JsonYcStaggerItem KnitAndWear { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            string nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Each nested object gets a fresh instance that reads through its own closing
                    // brace at depth 2. Because the child consumes that EndObject, the depth-1
                    // test here only ever sees this object's own end.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        switch (nodeType)
                        {
                            case "Normal":
                                Normal = new();
                                Normal.Read(reader);
                                break;
                            case "Clamp":
                                Clamp = new();
                                Clamp.Read(reader);
                                break;
                            case "KaW":
                                KnitAndWear = new();
                                KnitAndWear.Read(reader);
                                break;
                            default:
                                // Any object-valued key other than the three listed throws.
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.Integer)
                    {
                        // Only "DistanceFF" and "YcTrackCount" are accepted as integers. Tokens of
                        // other types at depth 2 are ignored.
                        switch (nodeType)
                        {
                            case "DistanceFF":
                                DistanceFF = Convert.ToInt32(reader.Value);
                                break;
                            case "YcTrackCount":
                                YcTrackCount = Convert.ToInt32(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one object from a "Config1" or "Config2" array. Its integer fields are at depth 4, the
    /// elements of its string arrays at depth 5, and its closing brace at depth 3.
    /// </summary>
    internal class JsonYcTypesTrackItem
    {
        public int Track { get; protected set; }

        public int YcCount { get; protected set; }

        /// <summary>
        /// Always non-null after Read. The list is empty when its key is absent, which holds
        /// equally for R, LL and RR.
        /// </summary>
        public List<string> L { get; protected set; }

        public List<string> R { get; protected set; }

        public List<string> LL { get; protected set; }

        public List<string> RR { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            // The lists are created before reading, so keys absent from the document yield empty
            // lists rather than null.
            L = new List<string>();
            R = new List<string>();
            LL = new List<string>();
            RR = new List<string>();

            string nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 3)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 4)
                {
                    // Only "Track" and "YcCount" are accepted as integers. Array openings at depth
                    // 4 are not checked here, and their contents are validated by name at depth 5.
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        switch (nodeType)
                        {
                            case "Track":
                                Track = Convert.ToInt32(reader.Value);
                                break;
                            case "YcCount":
                                YcCount = Convert.ToInt32(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 5)
                {
                    // Each string goes to the list named by the last key. Example: "L": ["a","b"],
                    // "RR": ["c"] gives L = {a,b} and RR = {c}, with R and LL empty. A string
                    // under any other key throws.
                    if (reader.TokenType == JsonToken.String)
                    {
                        switch (nodeType)
                        {
                            case "L":
                                L.Add(Convert.ToString(reader.Value));
                                break;
                            case "R":
                                R.Add(Convert.ToString(reader.Value));
                                break;
                            case "LL":
                                LL.Add(Convert.ToString(reader.Value));
                                break;
                            case "RR":
                                RR.Add(Convert.ToString(reader.Value));
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads the track-type object: five integer limits at depth 2 and two arrays of track items,
    /// each read by JsonYcTypesTrackItem. Its closing brace is at depth 1.
    /// </summary>
    internal class JsonYcTypesTrack
    {
        public int TrackCount { get; protected set; }

        public int MaxCountPerSystem { get; protected set; }

        public int MaxCountPerTrack { get; protected set; }

        public int MaxCountPerTrackKaW { get; protected set; }

        public int MaxCountPerTrackClamp { get; protected set; }

        /// <summary>
        /// Null until a "Config1" array begins. The same holds for Config2.
        /// </summary>
        public List<JsonYcTypesTrackItem> Config1 { get; protected set; }

        public List<JsonYcTypesTrackItem> Config2 { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            string nodeType = null;
            // config records the name of the array last opened at depth 2, and it chooses the list
            // that receives each element object.
            string config = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Only the five listed keys are accepted as integers at this level. Any other
                    // integer key throws.
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        switch (nodeType)
                        {
                            case "TrackCount":
                                TrackCount = Convert.ToInt32(reader.Value);
                                break;
                            case "MaxCountPerSystem":
                                MaxCountPerSystem = Convert.ToInt32(reader.Value);
                                break;
                            case "MaxCountPerTrack":
                                MaxCountPerTrack = Convert.ToInt32(reader.Value);
                                break;
                            case "MaxCountPerTrackKaW":
                                MaxCountPerTrackKaW = Convert.ToInt32(reader.Value);
                                break;
                            case "MaxCountPerTrackClamp":
                                MaxCountPerTrackClamp = Convert.ToInt32(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.StartArray)
                    {
                        // Opening either array creates its list, so a repeated key replaces any
                        // items read earlier. An array under any other key throws.
                        switch (nodeType)
                        {
                            case "Config1":
                                Config1 = new();
                                config = nodeType;
                                break;
                            case "Config2":
                                Config2 = new();
                                config = nodeType;
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 3)
                {
                    // Each element object is parsed by a fresh item, which consumes through its
                    // own closing brace at depth 3.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        switch (config)
                        {
                            case "Config1":
                                JsonYcTypesTrackItem tandemItem1 = new();
                                tandemItem1.Read(reader);
                                Config1.Add(tandemItem1);
                                break;
                            case "Config2":
                                JsonYcTypesTrackItem tandemItem2 = new();
                                tandemItem2.Read(reader);
                                Config2.Add(tandemItem2);
                                break;
                            // An object at depth 3 before either Config array has opened leaves
                            // config null and lands here. The message then names the last property
                            // seen, not the array.
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads a flat object of two boolean flags at depth 2, closed at depth 1. Non-boolean tokens
    /// at depth 2 are ignored, and unknown boolean keys throw.
    /// </summary>
    internal class JsonSetup
    {
        public bool Setup1 { get; protected set; }

        public bool Setup2 { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            string nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.Boolean)
                    {
                        switch (nodeType)
                        {
                            case "Setup1":
                                Setup1 = Convert.ToBoolean(reader.Value);
                                break;
                            case "Setup2":
                                Setup2 = Convert.ToBoolean(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one element of the cam-modification array. Its properties are at depth 3 and its
    /// closing brace at depth 2, while each entry of its "Systems" array is an object at depth 4
    /// with string fields at depth 5.
    /// </summary>
    internal class JsonCamModificationItem
    {
        public CamModification CamModificationType { get; protected set; }
        /// <summary>
        /// Null unless a "Systems" array appears. Each tuple is built from one system object, and a
        /// field missing from that object stays an empty string.
        /// </summary>
        public List<(string System, string NeedleBed, string Direction)> CamSystems { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            String nodeType = null;

            // These three locals collect the fields of the system object currently open, and each
            // new object resets them.
            String system = "";
            String needlebed = "";
            String direction = "";

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 3)
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        if (nodeType == "CamModType")
                        {
                            // Maps the JSON text onto the enum. "HoldOnDeepWithTuck" becomes
                            // HoldDeepWithTuck, and any unlisted text, such as "Other", becomes
                            // Standard without an error.
                            CamModificationType = Convert.ToString(reader.Value) switch
                            {
                                "Standard" => CamModification.Standard,
                                "HoldOnDeepWithTuck" => CamModification.HoldDeepWithTuck,
                                "DevoreOneSystem" => CamModification.DevoreOneSystem,
                                "FlexPly" => CamModification.FlexPly,
                                _ => CamModification.Standard,
                            };
                        }
                        else
                        {
                            // A string at depth 3 under any key but "CamModType" throws.
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.StartArray)
                    {
                        // "Systems" is the only array allowed at depth 3, and opening it creates
                        // the list that the depth-4 objects are added to.
                        if (nodeType == "Systems")
                        {
                            CamSystems = new();
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 4)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // At each system object's opening brace the fields are cleared, so values
                        // from the previous entry never carry over.
                        system = "";
                        needlebed = "";
                        direction = "";
                    }
                    else if (reader.TokenType == JsonToken.EndObject)
                    {
                        // One tuple is added at each system object's closing brace. Example:
                        // {"System":"1","NeedleBed":"Front"} gives ("1","Front",""). The list must
                        // already exist, which the "Systems" array opening provides.
                        CamSystems.Add((system, needlebed, direction));
                    }
                    
                }
                else if (reader.Depth == 5)
                {
                    // Fields are read only as String tokens. A numeric value such as "System": 1
                    // is skipped and leaves the field empty.
                    if (reader.TokenType == JsonToken.String)
                    {
                        switch (nodeType)
                        {
                            case "System":
                                system = Convert.ToString(reader.Value);
                                break;
                            case "NeedleBed":
                                needlebed = Convert.ToString(reader.Value);
                                break;
                            case "Direction":
                                direction = Convert.ToString(reader.Value);
                                break;
                            default:
                                // A string under a key other than "System", "NeedleBed" or
                                // "Direction" throws.
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads an array of cam-modification objects. The reader is inside the array, the elements are
    /// at depth 2 and the closing bracket is at depth 1.
    /// </summary>
    internal class JsonCamModifications
    {
        public List<JsonCamModificationItem> CamModifications { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            // The list is reset per call, so an empty array yields an empty list.
            CamModifications = new();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Each element object is parsed by a fresh item and appended in document
                    // order. Non-object elements are skipped.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        JsonCamModificationItem tandemItem = new();
                        tandemItem.Read(reader);
                        CamModifications.Add(tandemItem);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one cam-function object: an integer "System", the "NeedleBed" and "Side" strings, and
    /// one array of needle-action names. Its properties are at depth 3, its array elements at depth
    /// 4 and its closing brace at depth 2.
    /// </summary>
    internal class JsonCamFunctionItem
    {
        public int System { get; protected set; }

        public string NeedleBed { get; protected set; }

        public string Side { get; protected set; }

        /// <summary>
        /// Null until an array opens at depth 3, and it holds the validated action names in
        /// document order.
        /// </summary>
        public List<string> Function { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            String nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 3)
                {
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        // "System" is the only integer key accepted. Any other integer key throws.
                        if (nodeType == "System")
                        {
                            System = Convert.ToInt32(reader.Value);
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.String)
                    {
                        switch (nodeType)
                        {
                            case "NeedleBed":
                                NeedleBed = Convert.ToString(reader.Value);
                                break;
                            case "Side":
                                Side = Convert.ToString(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.StartArray)
                    {
                        // Every array at depth 3 creates Function, whatever its key, so a second
                        // array replaces the list read from the first.
                        Function = new();
                    }
                }
                else if (reader.Depth == 4)
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        // Each element is checked against the fixed set of action names by exact,
                        // case-sensitive string comparison.
                        String func = Convert.ToString(reader.Value);
                        switch (func)
                        {
                            case "Tuck":
                            case "GiveToFront":
                            case "LoopSinking":
                            case "GiveToRear":
                            case "ShortStich":
                            case "DividedCam":
                            case "GiveToAdditionalFront":
                            case "GiveToAdditionalRear":
                            case "Stitch":
                            case "ReceiveFromFront":
                            case "ReceiveFromRear":
                            case "GiveFromAdditionalFront":
                            case "GiveFromAdditionalBack":
                            case "TakeSplit_OnlyInGuiValid":
                            case "GiveSplit":
                            case "ShortTuck":
                            case "NonLoopSunkenTuck":
                            case "InlayThreadSlaving":
                            case "NonLoopSunkenStitch":
                                break;
                            default:
                                // This message names the action and the key but carries no line
                                // number. Example: ["Tuck","Knit"] adds "Tuck" and then throws on
                                // "Knit".
                                throw new ArgumentException($"Needleaction {func} in JsonTag {nodeType} not valid!");
                        }
                        // Reached only for accepted names. The array must have opened first so
                        // that Function exists.
                        Function.Add(func);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads an array of cam-function objects, with elements at depth 2 and the closing bracket at
    /// depth 1, and parses each with JsonCamFunctionItem.
    /// </summary>
    internal class JsonCamFunctions
    {
        public List<JsonCamFunctionItem> CamFunctions { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            // The list is reset per call, so an empty array gives an empty list.
            CamFunctions = new();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Non-object elements at depth 2 are skipped.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        JsonCamFunctionItem camFunction = new();
                        camFunction.Read(reader);
                        CamFunctions.Add(camFunction);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads one presser-foot object: an integer "System", the "DefaultFront" and "DefaultRear"
    /// strings, and the "Front" and "Rear" string arrays. Its properties are at depth 3, its array
    /// elements at depth 4 and its closing brace at depth 2.
    /// </summary>
    internal class JsonPresserFootItem
    {
        public int System { get; protected set; }

        public string DefaultFront { get; protected set; }

        public string DefaultRear { get; protected set; }

        /// <summary>
        /// Null unless a "Front" array appears. The same holds for Rear.
        /// </summary>
        public List<string> Front { get; protected set; }

        public List<string> Rear { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            String nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 3)
                {
                    if (reader.TokenType == JsonToken.Integer)
                    {
                        // "System" is the only integer key accepted. Any other integer key throws.
                        if (nodeType == "System")
                        {
                            System = Convert.ToInt32(reader.Value);
                        }
                        else
                        {
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.String)
                    {
                        switch (nodeType)
                        {
                            case "DefaultFront":
                                DefaultFront = Convert.ToString(reader.Value);
                                break;
                            case "DefaultRear":
                                DefaultRear = Convert.ToString(reader.Value);
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.StartArray)
                    {
                        // An array under any other key throws. A repeated "Front" or "Rear" key
                        // replaces the earlier list.
                        switch (nodeType)
                        {
                            case "Front":
                                Front = new();
                                break;
                            case "Rear":
                                Rear = new();
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 4)
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        // Each string joins the list named by the last key. Example: "Front":
                        // ["A","B"] gives Front = {"A","B"}.
                        switch (nodeType)
                        {
                            case "Front":
                                Front.Add(Convert.ToString(reader.Value));
                                break;
                            case "Rear":
                                Rear.Add(Convert.ToString(reader.Value));
                                break;
                            default:
                                throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads an array of presser-foot objects, with elements at depth 2 and the closing bracket at
    /// depth 1, and parses each with JsonPresserFootItem.
    /// </summary>
    internal class JsonPresserFoot
    {
        public List<JsonPresserFootItem> PresserFoots { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            // The list is reset per call, so an empty array gives an empty list.
            PresserFoots = new();

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    // Non-object elements at depth 2 are skipped.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        JsonPresserFootItem camFunction = new();
                        camFunction.Read(reader);
                        PresserFoots.Add(camFunction);
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads an array of string arrays. The outer closing bracket is at depth 1, the inner arrays
    /// are at depth 2, and their strings are at depth 3.
    /// </summary>
    internal class JsonSystemFunctions
    {
        public List<List<string>> SystemFunctions { get; protected set; }

        public bool Read(YElementJsonTextReader reader)
        {
            SystemFunctions = new();

            // newList holds the inner array being filled. It is created at that array's opening
            // bracket and added at its closing bracket, so a list appears in the result only once
            // it is closed.
            List<string> newList = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndArray)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.StartArray)
                    {
                        // Example: [["Tuck","Stitch"],[]] adds two lists, {"Tuck","Stitch"} and an
                        // empty one.
                        newList = new();
                    }
                    else if (reader.TokenType == JsonToken.EndArray)
                    {
                        SystemFunctions.Add(newList);
                    }
                }
                else if (reader.Depth == 3)
                {
                    // Non-string elements of an inner array are skipped without error.
                    if (reader.TokenType == JsonToken.String)
                    {
                        newList.Add(Convert.ToString(reader.Value));
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reads an object holding two numeric position limits at depth 2, closed at depth 1.
    /// </summary>
    internal class JsonValueRanges
    {
        public double AutarcLowestPosition { get; protected set; }

        public double AutarcHighestPosition { get; protected set; }


        public bool Read(YElementJsonTextReader reader)
        {
            String nodeType = null;
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    nodeType = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.EndObject)
                    {
                        break;
                    }
                }
                else if (reader.Depth == 2)
                {
                    switch (nodeType)
                    {
                        case "AutarcLowestPosition":
                            AutarcLowestPosition = Convert.ToDouble(reader.Value);
                            break;
                        case "AutarcHighestPosition":
                            AutarcHighestPosition = Convert.ToDouble(reader.Value);
                            break;
                        default:
                            throw new ArgumentException($"JsonTag {nodeType} not valid: Line {reader.LineNumber}");
                    }
                }
            }
            return true;
        }
    }

}
