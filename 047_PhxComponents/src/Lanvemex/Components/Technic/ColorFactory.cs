/*
 * Builds and tracks ColorEntry objects for one order while Technic or Recolor runs. The
 * constructor takes the recolor tables from RecolorSlimState when that state exists, or else the
 * order's own tables. It then copies the relevant color, multisystem and plating rows into arrays
 * indexed by the full key value. After that, GetColor creates entries on demand in a concurrent
 * dictionary and keeps atomic ones in a separate sorted list, while the Reserve methods hand out
 * unused keys for new plating and multisystem colors from key ranges built on first use. Read,
 * ReadLink and CreateArray restore factories from a typed stream.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.SequentialIO;

namespace Phx.Components.Technic
{
    internal class ColorFactory
    {        
        /// <summary>
        /// The plating yarn carrier table for output.
        /// This is an Clone of the table that was given at construction.
        /// </summary>
        internal readonly ITableRefPlatingYarnCarrier PlatingYcTableOut;
        
        /// <summary>
        /// The plating yarn carrier table for input.
        /// This may be the same as the OutTable or not.
        /// </summary>
        internal readonly ITableRefPlatingYarnCarrier PlatingYcTableIn;
        
        /// <summary>
        /// The plating table for input of the original plating colors.
        /// </summary>
        internal readonly ITableRefPlatingColor PlatingTableIn;

        /// <summary>
        /// The multisystem yarn carriers table for output.
        /// This is an Clone of the table that was given at construction.
        /// </summary>
        internal readonly ITableRefMultiSystemYarnCarrier MultiSystemTableOut;
        
        /// <summary>
        /// The YPI table.
        /// </summary>
        internal readonly ITableRefYpi YpiTable;
        
        /// How the Datatable-Colortables are being processed:
        /// 1. At the beginning of Technic or Recolor we clone the orderdata's color tables (because we change the color tables).\n
        ///    The references are usually stored in the botton properties.\n
        ///	   The clones are stored at the top properties. The color repository reads from the top and writes at the bottom.
        /// 2. If we know how the color tables will be used in Technic, we map these tables to individual properties.
        ///    We can bind the UIs to these tables.
        /// 3. if uncertain we will use TableData, which then accesses to the clones during Technic / Recolor or the orderdata tables in other situations.
        ///    That will make the UI adapt to the table cloning while Technic or Recolor are running.
        /// 4. At the end the Technic/Recolor adds new colors to the tables.
        ///	   If we read a table property in the following than we read (through TableData) the clone.
        ///    we copy the final tables from the clones to the tables in orderdata.
        ///    We delete the clones, and we reset "TableData" to work with "our" tables.
        ///    We delete all the junk colors from the table.
        internal readonly ITableItemRefMultiSystemYarnCarrier[] copyOfMultiSystemColors;
        /// <summary>
        /// Indexed by the full 16-bit key value of a color, so a key is its own slot; slots stay
        /// null for keys the constructor skipped or never saw.
        /// </summary>
        internal readonly ITableItemRefPlatingYarnCarrier[] copyOfPlatingColors;
        /// <summary>
        /// Holds a clone of each color table row the constructor kept, again at the index equal to
        /// the row's key value.
        /// </summary>
        internal readonly ITableItemRefColor[] copyOfAllColors;

        /// <summary>
        /// The remaining tables below are taken from the pattern project or the order at
        /// construction and stay null when the parameterless constructor is used.
        /// </summary>
        internal readonly ITableRefColor colorTable;
        internal readonly ITableRefYc ycTable;
        internal readonly ITableRefTechnicColor tcTable;
        internal readonly ITableRefColorParameter cpTable;
        internal readonly IOrderData order;

        /// <summary>
        /// Contains only entries that were atomic when GetColor created them, plus the entries
        /// restored by Read; entries added through CreatePlatingColor or CreateMultisystemColor are
        /// not put here.
        /// </summary>
        SorttestSequenceIndexedList<int, ColorEntry> atomicColors = new SorttestSequenceIndexedList<int, ColorEntry>();

        /// <summary>
        /// Keyed by the main number GetColor derives from an input index, or by the exact key that
        /// a Reserve method handed out; the parameterless constructor leaves this unassigned until
        /// Read sets it.
        /// </summary>
        ConcurrentDictionary<int, ColorEntry> colors;

        /// <summary>
        /// Cursors into the reservation arrays below; they only move forward, so a slot passed over
        /// is never handed out again.
        /// </summary>
        int nextPlatingColorIndex;
        int nextMultisystemColorIndex;
        /// <summary>
        /// The key arrays and their used flags stay null until the first reservation, which builds
        /// them; a null flag array therefore means the range has not been initialised yet.
        /// </summary>
        Key16[] multiSystemKeys;
        Key16[] platingKeys;
        bool[] multiSystemKeyUsed;
        bool[] platingKeyUsed;

        /// <summary>
        /// With copyInputTablesFromTableData set, multisystem and plating copies are rebuilt from
        /// the pattern project's color tables; otherwise they are cloned from the output tables,
        /// and plating rows missing there are rebuilt from the plating color table.
        /// </summary>
        internal ColorFactory(IOrderData order, bool copyInputTablesFromTableData = false) {
            colors = new ConcurrentDictionary<int, ColorEntry>();

            IPatternProjectData pp = order.PatternCollection.PatternProject;

            this.order = order;

            // RecolorSlimState decides which set of carrier and technic tables this factory reads
            // and writes; the plating input table always comes from the pattern project in both
            // branches.
            if (this.order.RecolorSlimState != null) {
                ycTable = this.order.RecolorSlimState.TableYcRecolor;
                tcTable = this.order.RecolorSlimState.TableTechnicColorRecolor;
                PlatingYcTableOut = this.order.RecolorSlimState.TablePlatingYarnCarrierRecolor;
                PlatingYcTableIn = this.order.RecolorSlimState.TablePlatingYarnCarrierRecolor;
                PlatingTableIn = pp.TablePlatingColor;
                MultiSystemTableOut = this.order.RecolorSlimState.TableMultiSystemYarnCarrierRecolor;
            }
            else {
                ycTable = this.order.TableYc;
                tcTable = this.order.TableTechnicColor;
                PlatingYcTableOut = this.order.TablePlatingYarnCarrier;
                PlatingYcTableIn = this.order.TablePlatingYarnCarrier;
                PlatingTableIn = pp.TablePlatingColor;
                MultiSystemTableOut = this.order.TableMultiSystemYarnCarrier;
            }

            this.platingKeys = null;
            this.multiSystemKeys = null;

            colorTable = pp.TableColor;
            cpTable = pp.TableColorParameter;
            YpiTable = pp.TableYpi;

            nextPlatingColorIndex = 0;
            nextMultisystemColorIndex = 0;
            multiSystemKeyUsed = null;
            platingKeyUsed = null;

            // The three arrays are allocated at full key size up front so that any key read from
            // the color table can index them directly.
            copyOfAllColors = new ITableItemRefColor[ushort.MaxValue];
            copyOfMultiSystemColors = new ITableItemRefMultiSystemYarnCarrier[ushort.MaxValue];
            copyOfPlatingColors = new ITableItemRefPlatingYarnCarrier[ushort.MaxValue];

            foreach (ITableItemRefColor cp in colorTable) {
                // Rows that are null or carry the empty key are skipped and leave their slots
                // null.
                if (cp != null && cp.Key.Key != Key16.Empty.Key) {
                    Key16 cpKey = cp.Key;
                    int cpIndex = cpKey.Key;
                    // The low byte of the key, for example 300 & 255 = 44, decides below whether
                    // multisystem or plating copies are attempted.
                    ushort colorSubnumber = (ushort)(cpIndex & 255);

                    TableColorTypes ct = cpKey.GetTableColorType();
                    bool isMultisystemColor = false;
                    bool isPlatingColor = false;

                    switch (ct) {
                        case TableColorTypes.MultiSystemColor:
                            isMultisystemColor = true;
                            break;
                        case TableColorTypes.MultiSystemYcColor:
                            isMultisystemColor = true;
                            break;
                        case TableColorTypes.PlatingColor:
                            isPlatingColor = true;
                            break;
                        case TableColorTypes.PlatingYcColor:
                            isPlatingColor = true;
                            break;
                    }

                    // A row is kept if it is a multisystem or plating type or if the order's usage
                    // information marks its key as used; any other row is dropped here.
                    bool isColorUsed = order.UsedInformation.IsTableKeyUsed(TableKind.Color,cp.Key);

                    if (isMultisystemColor || isPlatingColor || isColorUsed) {
                        // Only keys whose low byte falls outside 1 to 64 get a multisystem or
                        // plating copy; a key such as 300, with low byte 44, goes straight to the
                        // copyOfAllColors step.
                        if (colorSubnumber < 1 || colorSubnumber > 64) {
                            if (isMultisystemColor) {
                                if (copyInputTablesFromTableData) {
                                    ITableRefMultiSystemColor multiSystemColorTableIn = pp.TableMultiSystemColor;
                                    if (!multiSystemColorTableIn.ContainsKey(cpKey)) {
                                        // Skipping with continue also leaves copyOfAllColors empty
                                        // for this key, so a multisystem color without a source
                                        // row is dropped entirely.
                                        continue;
                                    }
                                    ITableItemRefMultiSystemColor multiSystemItemOrig = multiSystemColorTableIn[cpKey];
                                    copyOfMultiSystemColors[cpIndex] = MultiSystemTableOut.CreateItem();
                                    copyOfMultiSystemColors[cpIndex].Key = cpKey;
                                    // Each color key of the source row is written to the new item
                                    // at the same position, and the item's own multisystem key is
                                    // set to the row key afterwards.
                                    Key16[] colorKeys = multiSystemItemOrig.ColorKeys.ToArray();
                                    for (int i = 0; i < colorKeys.Length; i++) {
                                        copyOfMultiSystemColors[cpIndex].SetYcOrPlatingColorKey(i, colorKeys[i]);
                                    }
                                    copyOfMultiSystemColors[cpIndex].MultiSystemColorKey = cpKey;
                                }
                                else {
                                    if (!MultiSystemTableOut.ContainsKey(cpKey)) {
                                        continue;
                                    }
                                    copyOfMultiSystemColors[cpIndex] = MultiSystemTableOut[cpKey].PhxClone();
                                }
                            }
                            else if (isPlatingColor) {
                                if (copyInputTablesFromTableData) {
                                    ITableRefPlatingColor platingColorTableIn = pp.TablePlatingColor;
                                    if (!platingColorTableIn.ContainsKey(cpKey)) {
                                        continue;
                                    }
                                    ITableItemRefPlatingColor platingItemOrig = platingColorTableIn[cpKey];
                                    copyOfPlatingColors[cpIndex] = PlatingYcTableOut.CreateItem();
                                    // The item key is rebuilt from the integer index, which holds
                                    // the same numeric value as cpKey.
                                    copyOfPlatingColors[cpIndex].Key = (Key16)(ushort)cpIndex;

                                    // Exactly eight color key positions are copied from the
                                    // plating row into the yarn carrier item.
                                    for (int i = 0; i < 8; i++) {
                                        Key16 ck = platingItemOrig.GetColorKey(i);
                                        copyOfPlatingColors[cpIndex].SetYcColorKey(i, ck);
                                    }

                                    copyOfPlatingColors[cpIndex].PlatingColorKey = cpKey;
                                }
                                else {
                                    // When the output table lacks this plating key, the item is
                                    // rebuilt from the plating color table. The continue at the
                                    // end of this branch means such keys get a plating copy but no
                                    // entry in copyOfAllColors.
                                    if (!PlatingYcTableOut.ContainsKey(cpKey)) {
                                        ITableRefPlatingColor platingColorTableIn = pp.TablePlatingColor;
                                        if (!platingColorTableIn.ContainsKey(cpKey)) {
                                            continue;
                                        }
                                        ITableItemRefPlatingColor platingItemOrig = platingColorTableIn[cpKey];
                                        copyOfPlatingColors[cpIndex] = PlatingYcTableOut.CreateItem();
                                        copyOfPlatingColors[cpIndex].Key = (Key16)(ushort)cpIndex;
                                        for (int i = 0; i < 8; i++) {
                                            Key16 ck = platingItemOrig.GetColorKey(i);
                                            copyOfPlatingColors[cpIndex].SetYcColorKey(i, ck);
                                        }
                                        copyOfPlatingColors[cpIndex].PlatingColorKey = cpKey;
                                        continue;
                                    }
                                    else {
                                        copyOfPlatingColors[cpIndex] = PlatingYcTableOut[cpKey].PhxClone();
                                    }
                                }
                            }
                        }
                        // Reached by every kept row whose copy step did not continue, including
                        // rows with low byte 1 to 64 and rows of any other type.
                        copyOfAllColors[cpIndex] = cp.PhxClone();
                    }
                }
            }
        }

        /// <summary>
        /// only internal for the Phx.Components.Technic.ColorRepository Test. 
        /// </summary>
        internal ColorFactory() {
        }

        /// <summary>
        /// Only version 1 is read; for any other version the stream is left after the header and
        /// this factory's dictionary and atomic list stay as they were.
        /// </summary>
        internal void Read(TypedReader r, ImportArrays a) {
            int version; int subversion;
            r.ReadVersionHeader(1348213882, out version, out subversion);
            if (version == 1) {
                long numElements = r.ReadCount();
                // Both collections are replaced, not merged, so anything built before Read is
                // discarded.
                this.colors = new ConcurrentDictionary<int, ColorEntry>();
                for (long i = 0; i < numElements; i++) {
                    int key = r.ReadInt();
                    ColorEntry cte = new ColorEntry();
                    // cte.Read(r, a); (declared nowhere; no code shows the stream layout of a colour entry)
                    colors[key] = cte;
                }

                // The atomic list is read as links resolved through ColorEntry.ReadLink,
                // separately from the dictionary entries above.
                numElements = r.ReadLinkCount();
                atomicColors = new SorttestSequenceIndexedList<int, ColorEntry>();
                for (long i = 0; i < numElements; i++) {
                    int key = r.ReadInt();
                    ColorEntry value = ColorEntry.ReadLink(r, a);
                    atomicColors.Add(key, value);
                }
            }
        }

        /// <summary>
        /// A negative index stands for a null factory; any other value selects a factory created
        /// earlier in the import arrays.
        /// </summary>
        internal static ColorFactory ReadLink(TypedReader r, ImportArrays a)
        {
            long index = r.ReadInt();
            if (index < 0)
                return null;
            return a.colorFactorys[index];
        }

        /// <summary>
        /// Each element is built with the parameterless constructor, so its tables and dictionary
        /// are unset until Read fills them.
        /// </summary>
        internal static ColorFactory[] CreateArray(int nrOfElements) {
            ColorFactory[] elementList = new ColorFactory[nrOfElements];
            for (int i = 0; i < elementList.Length; i++) {
                elementList[i] = new ColorFactory();
            }
            return elementList;
        }


        /// <summary>
        /// Walks every atomic entry without stopping early and returns true if at least one of them
        /// is marked IsSchussFaden.
        /// </summary>
        internal bool ContainsSchussOrAbdeckfaden() {
            bool containsSpecialColors = false;

            foreach (ColorEntry ce in AtomicNonSubstituteColors) {
                if (ce.IsSchussFaden /* || ce.IsAbdeckFaden: no table of this version marks a cover yarn */) {
                    containsSpecialColors = true;
                }
            }
            return containsSpecialColors;
        }


        /// <summary>
        /// For each yarn carrier entry that has an assigned technic color index, stores the carrier
        /// entry on the technic color entry, creating that technic entry through GetColor if
        /// needed.
        /// </summary>
        internal void StoreAssignedYarnCarriersAtTechnicColors() {
            // The values are copied to an array first because GetColor inside the loop may add new
            // entries to the dictionary being walked.
            foreach (ColorEntry color in this.colors.Values.ToArray()) {
                if (color.IsYarnCarrier && color.AssginedTechnicColorIndex != -1) {
                    this.GetColor(color.AssginedTechnicColorIndex).AssignedYarnCarrierColor
                        = color;
                }
            }
        }

        /// <summary>
        /// Same lookup as GetColor, but also marks the entry as used in the pattern, which
        /// NumPatternColors counts.
        /// </summary>
        internal ColorEntry GetPatternColor(int index) {
            ColorEntry ce = this.GetColor(index);
            ce.IsColorInPattern = true;
            return ce;
        }

        /// <summary>
        /// Different input indices that share the same main number return the same entry. The input
        /// is cast to ushort first, so only its low 16 bits count.
        /// </summary>
        internal ColorEntry GetColor(int inputIndex) {
            Key16 inputKey = (Key16)(ushort)inputIndex;
            int colorIndex = inputKey.GetColorKeyMainNumber();

            // Lock-free fast path: an existing entry is returned without taking the lock.
            if (this.colors.ContainsKey(colorIndex))
                return this.colors[colorIndex];

            // Creation is serialized on this factory, and the key is checked again inside the
            // lock. Two threads asking for the same new color therefore get one shared entry
            // instead of two competing ones.
            lock (this) {
                //the result of an opportunistic call.
                if (this.colors.ContainsKey(colorIndex))
                    return this.colors[colorIndex];

                ColorEntry ce = new ColorEntry(this, colorIndex);
                this.colors.AddOrUpdate(colorIndex, ce, (oldkey, oldValue) => ce);
                // The atomic list is only updated inside the same lock, so GetColor calls never
                // add to it concurrently.
                if (ce.IsAtomic)
                    this.atomicColors.Add(ce.ColorIndex, ce);
                return ce;
            }
        }

        /// <summary>
        /// This Function finds an unused plating color index in the range of platings ( 169 ..212 since we take from the lowest to the highest free color we want both in the new area).
        /// </summary>
        /// <returns></returns>
        internal int ReserveFreePlatingColorIndex() {
            // The first call builds 20 × 256 = 5120 candidate keys. They take low bytes 169 to
            // 188, and each low byte is paired with every high byte.
            if (platingKeyUsed == null) {
                int maxLength = 20 * 256;
                this.platingKeyUsed = new bool[maxLength];
                this.platingKeys = new Key16[maxLength];
                int arrayCounter = 0;
                for (ushort ci = 169; ci <= 188; ci++) {
                    for (ushort coo = 0; coo < 256; coo++) {
                        // A key is low byte plus high byte times 256. For example ci = 169 and coo
                        // = 2 give 169 + 512 = 681 at slot 2, so all 256 high bytes of 169 come
                        // before any key with low byte 170.
                        ushort colorkey = (ushort)(ci + (coo * 256));
                        this.platingKeys[arrayCounter].Key = colorkey;
                        this.platingKeyUsed[arrayCounter] = false;
                        arrayCounter++;
                    }
                }

                this.nextPlatingColorIndex = 0;

                // Slots whose key already belongs to a plating entry in the dictionary are marked
                // used. This happens only once, so entries added later by other paths are not seen
                // here.
                foreach (KeyValuePair<int, ColorEntry> p in colors) {
                    if (p.Value.IsPlating) {
                        for (int i = 0; i < platingKeys.Length; i++) {
                            if (p.Key == platingKeys[i].Key) {
                                platingKeyUsed[i] = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Advances past used slots from the current cursor, then marks the found slot so the
            // next call moves on to a later key.
            while (this.platingKeyUsed[this.nextPlatingColorIndex]) {
                this.nextPlatingColorIndex++;
            }
            this.platingKeyUsed[nextPlatingColorIndex] = true;
            return this.platingKeys[nextPlatingColorIndex].Key;
        }

        /// <summary>
        /// Builds the 9 × 256 = 2304 multisystem candidate keys, with low bytes 246 to 254, and
        /// marks those already held by multisystem entries. Later calls do nothing, because the
        /// flag array is no longer null.
        /// </summary>
        internal void FindUsedMultisystemYCColors() {
            if (multiSystemKeyUsed == null) {
                int maxLength = 9 * 256;
                this.multiSystemKeyUsed = new bool[maxLength];
                this.multiSystemKeys = new Key16[maxLength];
                int arrayCounter = 0;
                for (ushort ci = 246; ci <= 254; ci++) {
                    for (ushort coo = 0; coo < 256; coo++) {
                        ushort colorkey = (ushort)(ci + (coo * 256));
                        this.multiSystemKeys[arrayCounter].Key = colorkey;
                        this.multiSystemKeyUsed[arrayCounter] = false;
                        arrayCounter++;
                    }
                }

                this.nextMultisystemColorIndex = 0;

                foreach (KeyValuePair<int, ColorEntry> p in colors) {
                    if (p.Value.IsMultiSystem) {
                        for (int i = 0; i < multiSystemKeys.Length; i++) {
                            if (p.Key == multiSystemKeys[i].Key) {
                                multiSystemKeyUsed[i] = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes from the multisystem output table every key in the candidate range that is not
        /// marked used. Keys handed out by ReserveFreeMultisystemColorIndex count as used and
        /// survive.
        /// </summary>
        internal void ClearUnusedMultisystemYCColors() {
            if (this.multiSystemKeyUsed == null)
                this.FindUsedMultisystemYCColors();

            for (int i = 0; i < this.multiSystemKeys.Length; i++) {
                if (!this.multiSystemKeyUsed[i]) {
                    Key16 k16 = this.multiSystemKeys[i];
                    if (this.MultiSystemTableOut.ContainsKey(k16)) {
                        this.MultiSystemTableOut.Remove(k16);
                    }
                }
            }
        }

        /// <summary>
        /// Removes every row of the plating output table. The keys are copied to an array first so
        /// that removal does not change the collection being walked.
        /// </summary>
        internal void ClearAllPlatingYcColors() {
            foreach (var platingYc in this.PlatingYcTableOut.Keys.ToArray()) {
                this.PlatingYcTableOut.Remove(platingYc);
            }
        }

        /// <summary>
        /// Works like ReserveFreePlatingColorIndex over the multisystem range: the first key is
        /// 246, the next 502 (246 + 256), and so on, skipping any already in use.
        /// </summary>
        internal int ReserveFreeMultisystemColorIndex() {

            if (this.multiSystemKeyUsed == null) {
                FindUsedMultisystemYCColors();
            }

            while (this.multiSystemKeyUsed[this.nextMultisystemColorIndex]) {
                this.nextMultisystemColorIndex++;
            }
            this.multiSystemKeyUsed[nextMultisystemColorIndex] = true;
            return this.multiSystemKeys[this.nextMultisystemColorIndex].Key;
        }

        /// <summary>
        /// Reserves a fresh plating key and stores the new entry under that exact key. Because it
        /// bypasses GetColor, the entry is not added to the atomic list.
        /// </summary>
        internal ColorEntry CreatePlatingColor(ColorEntry template, IList<ColorEntry.ActiveColorInfo> actColors) {
            int cIndex = this.ReserveFreePlatingColorIndex();
            ColorEntry result = ColorEntry.CreatePlatingColor(template, cIndex, actColors);

            this.colors.AddOrUpdate(cIndex, result, (key, oldValue) => result);
            return result;
        }
        /// <summary>
        /// Reserves a fresh multisystem key and stores the new entry under that exact key, again
        /// without adding it to the atomic list.
        /// </summary>
        internal ColorEntry CreateMultisystemColor(ColorEntry template, IList<ColorEntry.ActiveColorInfo> actColors) {
            int cIndex = this.ReserveFreeMultisystemColorIndex();
            ColorEntry result = ColorEntry.CreateMultisystemColor(template, cIndex, actColors);

            this.colors.AddOrUpdate(cIndex, result, (Key, oldValue) => result);
            return result;
        }

        /// <summary>
        /// Calls WriteBackVariants on every multisystem and plating entry currently in the
        /// dictionary; it can only see entries created before this call.
        /// </summary>
        internal void WriteBackPlatingAndMultisystemVariants() {
            foreach (KeyValuePair<int, ColorEntry> e in this.colors) {
                if (e.Value.IsMultiSystem || e.Value.IsPlating) {
                    e.Value.WriteBackVariants();
                }
            }
        }

        /// <summary>
        /// Uses the index exactly as given, without GetColor's main-number reduction, and returns
        /// null instead of creating a missing entry.
        /// </summary>
        internal ColorEntry GetExistingColor(int index) {
            if (this.colors.ContainsKey(index))
                return this.colors[index];
            return null;
        }

        /// <summary>
        /// Equal values always match. Otherwise the low bytes must agree, for example 300 and 44
        /// both have low byte 44. Both keys must also have the same table color type, and that type
        /// must be one of the six listed with true; plating and multisystem keys never match unless
        /// identical.
        /// </summary>
        internal bool ColorsAreEqual(int color1, int color2) {
            if (color1 == color2)
                return true;
            if ((color1 & 255) != (color2 & 255))
                return false;

            TableColorTypes ct1 = ((Key16)color1).GetTableColorType();
            TableColorTypes ct2 = ((Key16)color2).GetTableColorType();
            
            if (ct1 != ct2) 
                return false;

            switch (ct1) {
                case TableColorTypes.None:
                    return true;
                case TableColorTypes.YarnColor:
                    return true;
                case TableColorTypes.TechnicColor:
                    return true;
                case TableColorTypes.YarnCarrierColor:
                    return true;
                case TableColorTypes.MagazinColor:
                    return true;
                case TableColorTypes.SpecialColor:
                    return true;
                case TableColorTypes.PlatingColor:
                    return false;
                case TableColorTypes.MultiSystemColor:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Zero is the only value treated as invalid; every other key, however large, passes.
        /// </summary>
        internal bool ColorIsValid(int color) {
            return color != 0;
        }

        /// <summary>
        /// Counts atomic entries in the dictionary, not in the atomic list; the condition reduces
        /// to IsAtomic.
        /// </summary>
        internal int NumAtomicNonSubstitutedColors {
            get {
                int count = 0;
                foreach (KeyValuePair<int, ColorEntry> p in this.colors) {
                    if (p.Value.IsAtomic && true /* p.Value.SubstituteColor == null: declared nowhere, no substitute is set */) {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Counts dictionary entries with IsColorInPattern set, which GetPatternColor does.
        /// </summary>
        internal int NumPatternColors {
            get {
                int count = 0;
                foreach (KeyValuePair<int, ColorEntry> p in this.colors) {
                    if (p.Value.IsColorInPattern) {
                        count++;
                    }
                }
                return count;
            }
        }


        /// <summary>
        /// Yields the atomic list lazily, in the list's own order, each time it is enumerated.
        /// </summary>
        public IEnumerable<ColorEntry> AtomicColors {
            get {
                foreach (ColorEntry cp in atomicColors)
                    yield return cp;
            }
        }

        /// <summary>
        /// Enumerates the concurrent dictionary directly, which does not fail if entries are added
        /// meanwhile; the sequence is not a fixed snapshot.
        /// </summary>
        public IEnumerable<ColorEntry> AllColors {
            get {
                foreach (KeyValuePair<int, ColorEntry> p in colors)
                    yield return p.Value;
            }
        }

        /// <summary>
        /// The filter condition is constant true, so this yields the same entries as AtomicColors.
        /// </summary>
        public IEnumerable<ColorEntry> AtomicNonSubstituteColors {
            get {
                foreach (ColorEntry cp in atomicColors) {
                    if (true /* cp.SubstituteColor == null: declared nowhere, no substitute is set */)
                        yield return cp;
                }
            }
        }

        /// <summary>
        /// Forwards the reset to every entry in the dictionary; entries only in the atomic list are
        /// not reached.
        /// </summary>
        internal void ClearKnitCounters() {
            foreach (KeyValuePair<int, ColorEntry> p in colors)
                p.Value.ClearKnitCounters();
        }

        /// <summary>
        /// Forwards to every dictionary entry, like ClearKnitCounters.
        /// </summary>
        internal void StartNewRow() {
            foreach (KeyValuePair<int, ColorEntry> p in colors)
                p.Value.StartNewRow();
        }

        /// <summary>
        /// Looks up the exact key; if it is missing, returns the entry stored at key
        /// ushort.MaxValue instead.
        /// </summary>
        internal static ITableItemRefColorParameter GetCPEntry(int colorIndex, ITableRefColorParameter cpTable) {
            ITableItemRefColorParameter cpTE = null;
            Key16 lookupKey = (Key16)(ushort)colorIndex;
            if (cpTable.ContainsKey(lookupKey)) {
                cpTE = cpTable[lookupKey];
            }
            else {
                Key16 diffKey = (Key16)ushort.MaxValue;
                cpTE = cpTable[diffKey];
            }
            return cpTE;
        }

        /// <summary>
        /// Builds a display name from the key's low byte (sn) and high byte (ext); most types
        /// append "/ext" when the high byte is not zero.
        /// </summary>
        public static string GetNameForColorIndex(int colorIndex,ITableRefYc ycTable) {
            string colorName = string.Empty;
            Key16 key = (Key16)(ushort)colorIndex;
            int sn = colorIndex & 255;
            int ext = (colorIndex >> 8);
            TableColorTypes ct = key.GetTableColorType();
            switch (ct) {
                case TableColorTypes.YarnCarrierColor: {
                        // With a yarn carrier table entry, the name is Track followed by
                        // BasePosition, written as text.
                        if (ycTable != null && ycTable.ContainsKey(key)) {
                            var yce = ycTable[key];
                            colorName = yce.Track.ToString();
                            colorName = colorName + yce.BasePosition.ToString();
                        }
                        else {
                            // Without a table entry, the name is computed from key.Key. For
                            // example, 70 gives side 1 + 5 / 4 = 2 and position 5 % 4 = 1, so the
                            // name is "2L".
                            int sideNumber = 1 + (key.Key - 65) / 4;
                            int subsideOfNumber = (key.Key - 65) % 4;
                            string sideName = sideNumber.ToString();
                            string subsideOf = string.Empty;
                            switch (subsideOfNumber) {
                                case 0:
                                    subsideOf = "LL";
                                    break;
                                case 1:
                                    subsideOf = "L";
                                    break;
                                case 2:
                                    subsideOf = "R";
                                    break;
                                case 3:
                                    subsideOf = "RR";
                                    break;
                            }
                            colorName = sideName + subsideOf;
                        }
                        if (ext != 0) {
                            colorName = colorName + "/" + ext;
                        }
                        break;
                    }
                case TableColorTypes.MagazinColor: {
                        // For example 0x0203 has sn 3 and ext 2, giving "Mag3/2".
                        colorName = "Mag" + sn;
                        if (ext != 0) {
                            colorName = colorName + "/" + ext;
                        }
                        break;
                    }
                case TableColorTypes.TechnicColor: {
                        colorName = "T" + sn;
                        if (ext != 0) {
                            colorName = colorName + "/" + ext;
                        }
                        break;
                    }
                case TableColorTypes.PlatingColor: {
                        // The high byte is folded into the number, so no "/ext" suffix is added.
                        // For example sn 218 and ext 5 give 1 + 256 + 5 = 262, so the name is
                        // "P262".
                        int platingNum = 1 + (sn - 217) * 256 + ext;
                        colorName = "P" + platingNum;
                        break;
                    }
                case TableColorTypes.PlatingYcColor: {
                        // Same scheme with base 169: sn 169 and ext 0 give "PY1".
                        int platingNum = 1 + (sn - 169) * 256 + ext;
                        colorName = "PY" + platingNum;
                        break;
                    }
                case TableColorTypes.MultiSystemColor: {
                        // Same scheme with base 237, so sn 238 and ext 0 give "MS257".
                        int multiNum = 1 + (sn - 237) * 256 + ext;
                        colorName = "MS" + multiNum;
                        break;
                    }
                case TableColorTypes.MultiSystemYcColor: {
                        // Same scheme with base 246, the first low byte that
                        // ReserveFreeMultisystemColorIndex hands out; its first key, 246, is named
                        // "MSY1".
                        int multiNum = 1 + (sn - 246) * 256 + ext;
                        colorName = "MSY" + multiNum;
                        break;
                    }
                default: {
                        // Any other type, including types not listed, uses the plain low byte,
                        // such as "44" or "44/1".
                        colorName = sn.ToString();
                        if (ext != 0) {
                            colorName = colorName + "/" + ext;
                        }
                        break;
                    }
            }

            return colorName;
        }
    }
}
