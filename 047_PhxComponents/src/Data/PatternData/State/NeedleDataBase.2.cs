using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Base class for all <see cref="NeedleDataBase{T}"/> structures.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Array({NameOfData}) = {DataAsString}")]
    internal abstract class NeedleDataBase<T> : NeedleDataBase, INeedleDataBase<T>, IEnumerable<T>, IDangerousTryGetInternalNeedleDataBuffer<T>, INeedleDataBaseRw<T>
        where T : struct
    {
        protected T[] data;
        protected int dataLength;
        protected T defaultValue;
        protected T outOfRangeValue;
        protected HashSet<T> occurrences;

        public abstract override bool IsEmptyAt(int position);

        public abstract override bool IsDefault { get; }

        /// <summary>
        /// Generates a needle data base for the given parameters.
        /// </summary>
        /// <param name="kind">The kind of the needle data to generate.</param>
        /// <param name="data">The initial data to add.</param>
        /// <param name="defaultValue">The default value of the needle data stucture.</param>
        /// <returns><see langword="null"/> if the type T doesn't match with the needle data kind.</returns>
        public static NeedleDataBase<T> Create(NeedleDataKind kind, T[] data, T defaultValue)
        {
            // Casting defaultValue through object throws InvalidCastException when T does not
            // match the kind. A wrong array type just becomes null through as.
            switch (kind)
            {
                case NeedleDataKind.ExpandFlags: return new NeedleDataExpandFlag(data as ExpandFlags[], (ExpandFlags)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.FormPieceSeparation: return new NeedleDataFormPieceSeparation(data as FormPieceSeparationFlags[], (FormPieceSeparationFlags)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.ColorIndexFront: return new NeedleDataColorIndexFront(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.ColorIndexRear: return new NeedleDataColorIndexRear(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.FormBorderColorKey: return new NeedleDataFormFormBorderColorKey(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.FormMarkKey: return new NeedleDataFormMarkKey(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.KeKey: return new NeedleDataKeKey(data as KeKey16[], (KeKey16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.KeOffsetX: return new NeedleDataKeOffsetX(data as ushort[], (ushort)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.KeOffsetY: return new NeedleDataKeOffsetY(data as ushort[], (ushort)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.CaOffsetX: return new NeedleDataCaOffsetX(data as ushort[], (ushort)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.CaOffsetY: return new NeedleDataCaOffsetY(data as ushort[], (ushort)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleActionFront: return new NeedleDataNeedleActionFront(data as NeedleActionId[], (NeedleActionId)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleActionRear: return new NeedleDataNeedleActionRear(data as NeedleActionId[], (NeedleActionId)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleAllocationFront: return new NeedleDataNeedleAllocationFront(data as NeedleAllocationId[], (NeedleAllocationId)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleAllocationRear: return new NeedleDataNeedleAllocationRear(data as NeedleAllocationId[], (NeedleAllocationId)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleAllocationAuxFront: return new NeedleDataNeedleAllocationAuxFront(data as NeedleAllocationId[], (NeedleAllocationId)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleAllocationAuxRear: return new NeedleDataNeedleAllocationAuxRear(data as NeedleAllocationId[], (NeedleAllocationId)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.Selection: return new NeedleDataSelection(data as SelectionKind[], (SelectionKind)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.SelectionSearchHit: return new NeedleDataSelectionSearchHit(data as SelectionKind[], (SelectionKind)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.SelectionSearchResult: return new NeedleDataSelectionSearchResult(data as SelectionKind[], (SelectionKind)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.FormModuleKey: return new NeedleDataFormModuleKey(data as KeKey16[], (KeKey16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.FormModuleKeyL1: return new NeedleDataFormModuleKeyL1(data as KeKey16[], (KeKey16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.FormFlags: return new NeedleDataFormFlags(data as FormFlags[], (FormFlags)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.FormFlagsL1: return new NeedleDataFormFlagsL1(data as FormFlags[], (FormFlags)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.StitchLengthIndexFront: return new NeedleDataStitchLengthIndexFront(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.StitchLengthIndexRear: return new NeedleDataStitchLengthIndexRear(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.StitchLengthSecondFront: return new NeedleDataStitchLengthSecondFront(data as StitchLengthSecondKind[], (StitchLengthSecondKind)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.StitchLengthSecondRear: return new NeedleDataStitchLengthSecondRear(data as StitchLengthSecondKind[], (StitchLengthSecondKind)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.SymbolId: return new NeedleDataSymbolId(data as SymbolId[], (SymbolId)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.VisualSymbol: return new NeedleDataVisualSymbol(data as SymbolId[]) as NeedleDataBase<T>;
                case NeedleDataKind.TechnicInsertion: return new NeedleDataTechnicInsertion(data as byte[], (byte)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.TransferBlocking: return new NeedleDataTransferBlocking(data as byte[], (byte)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.SourceRow: return new NeedleDataSourceRow(data as uint[], (uint)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.SourceNeedle: return new NeedleDataSourceNeedle(data as ushort[], (ushort)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.Transparency: return new NeedleDataTransparency(data as NeedleTransparency[], (NeedleTransparency)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.ShapeLineKeyLeft: return new NeedleDataShapeLineKeyLeft(data as Key16[], (Key16)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.ShapeLineKeyRight: return new NeedleDataShapeLineKeyRight(data as Key16[], (Key16)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.ShapeLineKeyTop: return new NeedleDataShapeLineKeyTop(data as Key16[], (Key16)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.ShapeLineKeyBottom: return new NeedleDataShapeLineKeyBottom(data as Key16[], (Key16)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.YarnArea: return new NeedleDataYarnArea(data as UInt32[], (UInt32)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.DesignVisualRow: return new NeedleDataDesignVisualRow(data as Int32[], (Int32)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.NeedleRangeMarks: return new NeedleDataRangeMarks(data as NeedleRangeMark[], (NeedleRangeMark)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.FormFadeoutKey: return new NeedleDataFormFadeoutKey(data as Key16[], (Key16)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.ProtectionFlag: return new NeedleDataProtectionFlag(data as byte[], (byte)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.ChangedFlag: return new NeedleDataChangedFlag(data as byte[], (byte)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.JacquardKey: return new NeedleDataJacquardKey(data as JKey16[], (JKey16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.YcDefinitionColorKeyFront: return new NeedleDataYcDefinitionColorKeyFront(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.YcDefinitionColorKeyRear: return new NeedleDataYcDefinitionColorKeyRear(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.FormReferenceKey: return new NeedleDataFormReferenceReferenceKey(data as FKey32[], (FKey32)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.WarpYcColorKey: return new NeedleDataWarpYcColorKey(data as Key16[], (Key16)(object)defaultValue, null) as NeedleDataBase<T>;
                case NeedleDataKind.WarpRotation: return new NeedleDataWarpRotation(data as WarpRotationKind[], (WarpRotationKind)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.DeleteFlags: return new NeedleDataDeleteFlags(data as DeleteFlags[], (DeleteFlags)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.SystemModificationFront: return new NeedleDataSystemModificationFront(data as SystemModificationKind[], (SystemModificationKind)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.SystemModificationRear: return new NeedleDataSystemModificationRear(data as SystemModificationKind[], (SystemModificationKind)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.RowLayer: return new NeedleDataRowLayer(data as KwLayer[], (KwLayer)(object)defaultValue) as NeedleDataBase<T>;
                case NeedleDataKind.Distortions: return new NeedleDataDistortions(data as UInt32[], (UInt32)(object)defaultValue) as NeedleDataBase<T>;
            }
            // Kinds not listed here give null.
            return null;
        }

        #region Construtor
        protected NeedleDataBase(int count, T value, T defaultvalue)
        {
            data = new T[count];
            dataLength = count;
            defaultValue = defaultvalue;
            // A new array already holds default(T), so filling is only needed for other values.
            if (!EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                for (int i = 0; i < count; i++)
                {
                    data[i] = value;
                }
            }
            // The set is seeded with the fill value even when count is 0.
            occurrences = new HashSet<T>() { value };
        }

        protected NeedleDataBase(T[] data, T defaultvalue, HashSet<T> newOccurances = null)
        {
            this.data = data;
            dataLength = data.Length;
            defaultValue = defaultvalue;
            // A null set is rebuilt lazily on the first read of Occurrences.
            this.occurrences = newOccurances;
        }
        #endregion

        /// <summary>
        /// Gets the occurrences of the values in the <see cref="NeedleDataBase{T}"/>.
        /// </summary>
        internal HashSet<T> Occurrences
        {
            get
            {
                // Locks on the current array. Insert, Remove and Resize swap that array, so
                // callers that hold the old array lock a different object.
                lock (data)
                {
                    if (occurrences == null)
                    { UpdateOccurances(); }
                    return occurrences;
                }
            }
        }
        IReadOnlyCollection<T> INeedleDataBaseRw<T>.Occurrences => Occurrences;
        IReadOnlyCollection<T> INeedleDataBase<T>.Occurrences => Occurrences;

        public override INeedleDataBaseRw PhxClone()
        {
            // MemberwiseClone shares the occurrences set with the source, and the array is then
            // copied. Both objects set occurrences to null when written, not cleared in place, so
            // the shared set is not changed through either of them.
            var newBase = (NeedleDataBase<T>)this.MemberwiseClone();
            newBase.data = (T[])data.Clone();
            // A clone never counts as the default buffer, so writing to it does not touch the
            // shared instance.
            newBase.IsDefaultBuffer = false;
            return newBase;
        }

        public bool Contains(T value)
        {
            return Occurrences.Contains(value);
        }

        public T[] CopyToArray()
        {
            return (T[])data.Clone();
        }

        /// <summary>
        /// Gets the range of the next value, starting from the given start index.
        /// </summary>
        /// <param name="value">The value to search a range for.</param>
        /// <param name="startPos">The index where to start searching.</param>
        /// <returns>The range of data for the given <paramref name="value"/>, starting from <paramref name="startPos"/>.
        /// The range starts at -1 if <paramref name="value"/> is not in data.</returns>
        public virtual PhxSpan<int> GetNextRange(T value, int startPos = 0)
        {
            int foundRangeStart = -1;
            // The length starts at 1, so a value that is not found gives start -1 and count 1.
            int foundRangeLength = 1;
            for (int i = startPos; i < this.dataLength; i++)
            {
                if (data[i].Equals(value))
                {
                    if (foundRangeStart == -1)
                    {
                        foundRangeStart = i;
                    }
                    else
                    {
                        ++foundRangeLength;
                    }
                }
                else if (foundRangeStart >= 0)
                {
                    break;
                }
            }
            return new PhxSpan<int>(foundRangeStart, foundRangeLength);
        }

        /// <summary>
        /// Gets the range of the next value, starting from the given start index.
        /// </summary>
        /// <param name="value">The value to search a range for.</param>
        /// <param name="startPos">The index where to start searching.</param>
        /// <returns>The range of data for the given <paramref name="value"/>, starting from <paramref name="startPos"/>.
        /// The range starts at -1 if <paramref name="value"/> is not in data.</returns>
        public virtual PhxSpan<int> GetNextRange(IEnumerable<T> value, int startPos = 0)
        {
            int foundRangeStart = -1;
            int foundRangeLength = 1;
            var valueHashset = new HashSet<T>(value);
            for (int i = startPos; i < this.dataLength; i++)
            {
                if (valueHashset.Contains(data[i]))
                {
                    if (foundRangeStart == -1)
                    {
                        foundRangeStart = i;
                    }
                    else
                    {
                        ++foundRangeLength;
                    }
                }
                else if (foundRangeStart >= 0)
                {
                    break;
                }
            }
            return new PhxSpan<int>(foundRangeStart, foundRangeLength);
        }

        /// <summary>
        /// Copies the content of the base into the provided array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="index">The start index in the applied array.</param>
        public override void CopyTo(Array array, int index)
        {
            data.CopyTo(array, index);
        }

        /// <summary>
        /// Copies a specific <paramref name="length"/> from the start of the base into the provided array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="index">The start index in the target array.</param>
        /// <param name="length">The length of data to copy from the start of the source array.</param>
        public override void CopyTo(Array array, int index, int length)
        {
            Array.Copy(data, 0, array, index, length);
        }

        /// <summary>
        /// Clones the <seealso cref="NeedleDataBase"/> and returns itself.
        /// This is usually used if writing occurs (<seealso cref="INeedleData.GetWriteable"/>).
        /// If you don't care if your data is a copy or a reference, use the <seealso cref="INeedleDataBaseRw.PhxClone"/> method.
        /// </summary>
        /// <returns>A clone of the current data base.</returns>
        INeedleDataBaseRw<T> INeedleDataBaseRw<T>.PhxClone()
        {
            return (INeedleDataBaseRw<T>)PhxClone();
        }

        /// <inheritdoc />
        public override bool CopyFrom(int index, INeedleDataBase sourceData)
        {
            var source = sourceData as NeedleDataBase<T>;
            if (source == null ||
                source.data.Length + index > data.Length)
            {
                return false;
            }
            source.data.CopyTo(this.data, index);
            occurrences = null;
            IsModifiedNeedleData = true;
            return true;
        }

        /// <inheritdoc />
        public override bool CopyFrom(int index, INeedleDataBase sourceData, int fromIndex, int length)
        {
            var source = sourceData as NeedleDataBase<T>;
            if (source == null ||
                (length + index) > data.Length)
            {
                return false;
            }

            Array.Copy(source.data, fromIndex, this.data, index, length);
            occurrences = null;
            IsModifiedNeedleData = true;
            return true;
        }

        /// <summary>
        /// Clones the <seealso cref="NeedleDataBase"/> and returns itself.
        /// This is usually used if writing occurs (<seealso cref="INeedleData.GetWriteable"/>).
        /// If you don't care if your data is a copy or a reference, use the <seealso cref="INeedleDataBase.PhxClone"/> method.
        /// </summary>
        /// <returns>A clone of the current data base.</returns>
        INeedleDataBaseRw<T> INeedleDataBase<T>.PhxClone()
        {
            return (INeedleDataBaseRw<T>)PhxClone();
        }

        /// <summary>
        /// Gets an array value at the given index.
        /// </summary>
        /// <param name="pos">The index to get the data from.</param>
        /// <returns>The out of range value if <paramref name="pos"/> is not a valid index.</returns>
        public virtual T GetAt(int pos)
        {
            // Out-of-range reads return outOfRangeValue, while the indexer returns defaultValue.
            // The two can differ.
            if (pos < 0 || pos >= this.dataLength)
            {
                return this.outOfRangeValue;
            }
            return data[pos];
        }

        /// <summary>
        /// Gets an array of values at the given index.
        /// An <see cref="ArgumentException"/> is thrown if the requested range is not inside the array or <paramref name="length"/> is negative.
        /// </summary>
        /// <param name="pos">The index to get the data from.</param>
        /// <param name="length">The amount of data to get from this base.</param>
        /// <returns>An array of <paramref name="length"/> data.</returns>
        public virtual T[] GetAt(int pos, int length)
        {
            var data = new T[length];
            // A length of 0 returns an empty array without checking pos.
            if (length > 0)
            {
                if (pos < 0 ||
                    pos + length > this.dataLength)
                {
                    throw new ArgumentException("pos");
                }

                Array.Copy(this.data, pos, data, 0, length);
            }
            else if (length < 0)
            {
                throw new ArgumentException("length < 0");
            }

            return data;
        }

        /// <summary>
        /// Indexer to read or write data to this >>>EINZIGEN<<< data base.
        /// </summary>
        public virtual T this[int index]
        {
            get
            {
                if (index < 0 || index >= this.dataLength)
                {
                    return defaultValue;
                }
                return data[index];
            }
            set
            {
                // Out-of-range writes and writes of an unchanged value are ignored, so the cached
                // occurrences stay valid.
                if (index < 0 || index >= this.dataLength ||
                    EqualityComparer<T>.Default.Equals(data[index], value))
                {
                    return;
                }
                data[index] = value;
                occurrences = null;
                IsModifiedNeedleData = true;
            }
        }

        /// <inheritdoc />
        public virtual T GetAtIndex(int index)
        {
            //Call the indexer
            return this[index];
        }

        /// <summary>
        /// Opens the direct access to the internal data structure.
        /// </summary>
        /// <returns>The reference to the internal data structure.</returns>
        public T[] OpenDirectData()
        {
            // Callers that write through this array must call CloseDirectData(true), or
            // Occurrences and the modified flag go stale.
            return this.data;
        }

        /// <summary>
        /// Closes a direct access to the internal data structure.
        /// </summary>
        /// <param name="wasModified">Decide if the direct acess caused changes to the data or not.</param>
        public void CloseDirectData(bool wasModified)
        {
            if (wasModified)
            {
                occurrences = null;
                IsModifiedNeedleData = true;
            }
        }

        public override void SetEmptyAt(int position)
        {
            // The indexer already invalidates on a real change. The lines after it also mark the
            // row modified when the needle was already empty or out of range.
            this[position] = defaultValue;
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        public override void Reverse()
        {
            Array.Reverse(this.data);
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        public override void Reverse(int index, int length)
        {
            Array.Reverse(this.data, index, length);
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Searches the specified value and returns the index of the first occurrence within the data base.
        /// </summary>
        /// <param name="value">The value to search for.</param>
        /// <returns>The index of the occurrence of <paramref name="value"/>, or -1 if not found.</returns>
        public int IndexOf(T value)
        {
            for (int i = 0; i < this.dataLength; i++)
            {
                if (this.data[i].Equals(value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <inheritdoc />
        public int IndexOf(Func<T, bool> predicate)
        {
            for (int i = 0; i < this.dataLength; i++)
            {
                if (predicate.Invoke(data[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches the list for any of the specified value and returns the index of the first occurrence found.
        /// </summary>
        /// <param name="value">List of values to search for.</param>
        /// <returns>The index of the first occurrence of any of the values in <paramref name="value"/>; otherwise, -1.</returns>
        public int IndexOf(IEnumerable<T> value)
        {
            var valueHashset = new HashSet<T>(value);
            for (int i = 0; i < this.dataLength; i++)
            {
                if (valueHashset.Contains(this.data[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <inheritdoc />
        public void Insert(int pos, int count, T value)
        {
            // Builds a new array; the old one is not resized. pos may equal Length, which appends.
            // The tail copy is skipped in that case.
            var newData = new T[this.dataLength + count];
            Array.Copy(this.data, 0, newData, 0, pos);
            for (int i = pos; i < pos + count; i++)
            {
                newData[i] = value;
            }
            if (pos < this.dataLength)
            {
                Array.Copy(this.data, pos, newData, pos + count, this.dataLength - pos);
            }
            data = newData;
            dataLength = newData.Length;
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        /// <inheritdoc />
        public void Insert(IReadOnlyList<PhxSpan<int>> spansInsert, T value)
        {
            // Spans are given in target coordinates and must be ascending and non-overlapping.
            // Example: data length 5 with spans (1,2) and (4,1) makes a length-8 array laid out as
            // old[0], v, v, old[1], v, old[2..4].
            int insertLenght = spansInsert.Sum(span => span.Count);
            var newData = new T[this.dataLength + insertLenght];
            int sourceStart = 0;
            int destinationStart = 0;
            for (int i = 0; i < spansInsert.Count; i++)
            {
                //copy old data befor first insert position
                int count;
                if (i == 0)
                {
                    count = spansInsert[i].Start;
                    Array.Copy(this.data, sourceStart, newData, destinationStart, count);
                    sourceStart += count;
                }
                else //copy old data between insert positions
                {
                    // destinationStart is the end of the previous hole. The gap up to the next
                    // hole is filled from the old data in order.
                    destinationStart = (spansInsert[i - 1].Start + spansInsert[i - 1].Count);
                    count = (spansInsert[i].Start - destinationStart);
                    Array.Copy(this.data, sourceStart, newData, destinationStart, count);
                    sourceStart += count;
                }

                //copy old data after last insert position
                if (i == spansInsert.Count - 1)
                {
                    // The rest of the old data goes after the last hole. Its length is taken from
                    // the new array's size, so the spans must lie inside it.
                    destinationStart = (spansInsert[i].Start + spansInsert[i].Count);
                    count = newData.Length - destinationStart;
                    Array.Copy(this.data, sourceStart, newData, destinationStart, count);
                }

                //set inserted value in the needle data holes
                for (int j = spansInsert[i].Start; j < (spansInsert[i].Start + spansInsert[i].Count); j++)
                {
                    newData[j] = value;
                }
            }

            data = newData;
            dataLength = newData.Length;
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Searches backwards for the index of the specified value and returns the index of the last occurrence within the data base.
        /// </summary>
        /// <param name="value">The value to search for.</param>
        /// <returns>The index of the last occurrence of <paramref name="value"/>, or -1 if not found.</returns>
        public int LastIndexOf(T value)
        {
            for (int i = this.dataLength - 1; i >= 0; i--)
            {
                if (this.data[i].Equals(value))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <inheritdoc />
        public int LastIndexOf(Func<T, bool> predicate)
        {
            for (int i = this.dataLength - 1; i >= 0; i--)
            {
                if (predicate.Invoke(data[i]))
                {
                    return i;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Searches backwards for any of the specified value and returns the index of the last occurrence within the data base.
        /// </summary>
        /// <param name="value">List of values to search for.</param>
        /// <returns>The index of the last occurrence of <paramref name="value"/>, or -1 if not found.</returns>
        public int LastIndexOf(IEnumerable<T> value)
        {
            // Uses a linear Contains per needle, unlike IndexOf, which builds a HashSet.
            var values = value as T[] ?? value.ToArray();
            for (int i = this.dataLength - 1; i >= 0; i--)
            {
                if (values.Contains(this.data[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public override int Length => this.dataLength;

        public T Max()
        {
            // Runs over the distinct values only, and uses the default comparer for T.
            return this.Occurrences.Max();
        }

        public T Min()
        {
            return this.Occurrences.Min();
        }

        public override void Remove(int pos, int count)
        {
            // The tail copy after the removed block always runs, so pos+count must be at most
            // Length.
            T[] newData = new T[this.dataLength - count];
            if (pos > 0)
            {
                Array.Copy(this.data, 0, newData, 0, pos);
            }
            Array.Copy(this.data, pos + count, newData, pos, this.dataLength - (pos + count));
            data = newData;
            dataLength = newData.Length;
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        public override void Remove(IReadOnlyList<PhxSpan<int>> spansDelete, int rackingValue = 0)
        {
            // Spans are in coordinates offset by rackingValue: each span's Start minus
            // rackingValue gives the old index. Spans must be ascending and non-overlapping.
            // Example: length 10, racking 0, spans (2,3) and (7,1) keep old[0..1], old[5..6] and
            // old[8..9].
            int deleteLenght = spansDelete.Sum(span => span.Count);
            var newData = new T[dataLength - deleteLenght];
            int sourceStart = 0;
            int destinationStart = 0;
            for (int i = 0; i < spansDelete.Count; i++)
            {
                if (i == 0) //copy old data befor first delete position
                {
                    // The first span's start, corrected for racking, is also the number of needles
                    // kept in front of it.
                    int count = spansDelete[i].Start - rackingValue;
                    Array.Copy(this.data, sourceStart, newData, destinationStart, count);
                    destinationStart += count;
                }
                if (i > 0) //copy old data between delete positions
                {
                    sourceStart = spansDelete[i - 1].Start + spansDelete[i - 1].Count - rackingValue;
                    int count = spansDelete[i].Start - rackingValue - sourceStart;
                    Array.Copy(this.data, sourceStart, newData, destinationStart, count);
                    destinationStart += count;
                }

                if (i == spansDelete.Count - 1) //copy old data after last delete position
                {
                    sourceStart = spansDelete[i].Start + spansDelete[i].Count - rackingValue;
                    int count = this.dataLength - sourceStart;
                    Array.Copy(this.data, sourceStart, newData, destinationStart, count);
                }
            }

            data = newData;
            dataLength = newData.Length;
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        public override void Remove(int[] copyInstruction)
        {
            // copyInstruction lists, for each new position, the old index to take. Indices may
            // repeat or skip, so this can reorder as well as drop needles.
            var newData = new T[copyInstruction.Length];
            for (int newPos = 0; newPos < copyInstruction.Length; newPos++)
                newData[newPos] = this.data[copyInstruction[newPos]];
            data = newData;
            dataLength = newData.Length;
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        public override void Delete(int pos, int count)
        {
            Fill(pos, count, this.defaultValue);
        }

        public void Move(int srcPos, int destPos, int count)
        {
            if (count <= 0)
            {
                return;
            }

            // The scratch buffer covers the moved block plus the gap it crosses, and it is written
            // back over that whole region. Example: src 2, dest 5, count 2 copies data[2..3] to
            // the end of a length-5 buffer and then writes all 5 back from index 2. The crossed
            // gap is copied into the rest of the buffer first, so its needles shift by count.
            var newRange = new T[count + Math.Abs(srcPos - destPos)];
            if (srcPos < destPos)
            {
                Array.Copy(this.data, srcPos + count, newRange, 0, Math.Abs(srcPos - destPos));
                Array.Copy(this.data, srcPos, newRange, Math.Abs(srcPos - destPos), count);
                Array.Copy(newRange, 0, this.data, srcPos, count + Math.Abs(srcPos - destPos));
            }
            else
            {
                Array.Copy(this.data, srcPos, newRange, 0, count);
                Array.Copy(this.data, destPos, newRange, count, Math.Abs(srcPos - destPos));
                Array.Copy(newRange, 0, this.data, destPos, count + Math.Abs(srcPos - destPos));
            }
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Replace the occurance of <paramref name="value"/> with the <paramref name="changeValue"/>
        /// </summary>
        /// <param name="value">Value to search and replace.</param>
        /// <param name="changeValue">Value to replace.</param>
        public void Replace(T value, T changeValue)
        {
            bool isModified = false;
            for (int i = 0; i < this.dataLength; i++)
            {
                if (this.data[i].Equals(value))
                {
                    this.data[i] = changeValue;
                    isModified = true;
                }
            }
            // Leaves the cache and modified flag alone when nothing matched.
            if (isModified)
            {
                occurrences = null;
                IsModifiedNeedleData = true;
            }
        }

        /// <inheritdoc />
        public override void Set(Array newData)
        {
            if (this.dataLength != newData.Length)
            {
                throw new System.ArgumentException("Wrong buffer size!");
            }

            Array.Copy(newData, this.data, newData.Length);
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Reads back what ToStream wrote: the bytes are uncompressed the way the kind says (Gzip
        /// with Uncompress1, every other kind but None with Uncompress2) and taken element by
        /// element, in the element sizes ToStream wrote them.
        /// </summary>
        protected static T[] FromStream(byte[] dataBuffer, CompressionKind compressKind)
        {
            return FromStream<T>(dataBuffer, compressKind);
        }

        /// <summary>
        /// The same for an element type named by the caller.
        /// </summary>
        protected static TElement[] FromStream<TElement>(byte[] dataBuffer, CompressionKind compressKind) where TElement : struct
        {
            byte[] bytes = compressKind switch
            {
                CompressionKind.None => dataBuffer,
                CompressionKind.Gzip => NeedleDataBase.Uncompress1(dataBuffer),
                _ => NeedleDataBase.Uncompress2(dataBuffer),
            };
            return MemoryMarshal.Cast<byte, TElement>(bytes).ToArray();
        }

        /// <inheritdoc />
        public override unsafe byte[] ToStream(CompressionKind compressKind)
        {
            byte[] byteArray;

            // Each element type is copied byte for byte from pinned memory. The byte count per
            // element is fixed for each case: Key16, KeKey16 and JKey16 all use sizeof(Key16). Any
            // type not listed throws NotImplementedException unless the row is empty.
            switch (data)
            {
                case Array emptyData when emptyData.Length == 0:
                    byteArray = new byte[0];
                    break;
                case ushort[] ushortData:
                    // Taking the address of element 0 throws on an empty array, so empty rows are
                    // handled by the case above.
                    fixed (ushort* pointer = &ushortData[0])
                    {
                        byteArray = new byte[2 * ushortData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case Key16[] key16Data:
                    fixed (Key16* pointer = &key16Data[0])
                    {
                        byteArray = new byte[(sizeof(Key16)) * key16Data.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case KeKey16[] keKey16Data:
                    fixed (KeKey16* pointer = &keKey16Data[0])
                    {
                        byteArray = new byte[(sizeof(Key16)) * keKey16Data.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case JKey16[] jkey16Data:
                    fixed (JKey16* pointer = &jkey16Data[0])
                    {
                        byteArray = new byte[(sizeof(Key16)) * jkey16Data.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case FKey32[] fkeyData:
                    fixed (FKey32* pointer = &fkeyData[0])
                    {
                        byteArray = new byte[(sizeof(FKey32)) * fkeyData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case OldFormFlags[] oldFormFlagData:
                    fixed (OldFormFlags* pointer = &oldFormFlagData[0])
                    {
                        byteArray = new byte[2 * oldFormFlagData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case FormFlags[] formFlagsData:
                    fixed (FormFlags* pointer = &formFlagsData[0])
                    {
                        byteArray = new byte[4 * formFlagsData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case UInt32[] uInt32Data:
                    fixed (UInt32* pointer = &uInt32Data[0])
                    {
                        byteArray = new byte[4 * uInt32Data.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case NeedleActionId[] needleActionIdData:
                    fixed (NeedleActionId* pointer = &needleActionIdData[0])
                    {
                        byteArray = new byte[needleActionIdData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case SelectionKind[] selectionKindData:
                    fixed (SelectionKind* pointer = &selectionKindData[0])
                    {
                        byteArray = new byte[4 * selectionKindData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case WarpRotationKind[] warpRotationKindData:
                    fixed (WarpRotationKind* pointer = &warpRotationKindData[0])
                    {
                        byteArray = new byte[2 * warpRotationKindData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case KwLayer[] kwLayerKindData:
                    fixed (KwLayer* pointer = &kwLayerKindData[0])
                    {
                        byteArray = new byte[1 * kwLayerKindData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case SystemModificationKind[] systemModificationKindData:
                    fixed (SystemModificationKind* pointer = &systemModificationKindData[0])
                    {
                        byteArray = new byte[1 * systemModificationKindData.Length];
                        Marshal.Copy((IntPtr)pointer, byteArray, 0, byteArray.Length);
                    }
                    break;
                case byte[] byteData:
                    // byte[] data is returned as the internal buffer itself, not a copy, when
                    // compressKind is None.
                    byteArray = byteData;
                    break;
                default:
                    throw new NotImplementedException();
            }

            switch (compressKind)
            {
                case CompressionKind.None:
                    break;
                // Only Gzip selects Compress1; every other kind except None falls through to
                // Compress2.
                case CompressionKind.Gzip:
                    byteArray = NeedleDataBase.Compress1(byteArray); break;
                default:
                    byteArray = NeedleDataBase.Compress2(byteArray); break;
            }
            return byteArray;
        }

        /// <inheritdoc />
        public INeedleDataBaseRw<T> GetWriteable()
        {
            return (INeedleDataBaseRw<T>)base.GetWriteable();
        }
        #region Enumerator

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            return data.AsEnumerable().GetEnumerator();
        }

        public void TryGetInternalBuffer(out T[] buffer)
        {
            buffer = this.data;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return data.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Returning an array description of this data base.
        /// </summary>
        /// <returns>An array description of this data base.</returns>
        public IReadOnlyList<RowRange<T>> GetRanges()
        {
            // Builds the list of runs of equal non-empty values. Example: with empty value 0 and
            // data [0,2,2,0,5], the result is (start 1, count 2, value 2) and (start 4, count 1,
            // value 5). It reads data[0], so an empty row throws here.
            var ranges = new List<RowRange<T>>();
            PhxSpan<int> actSpan = new PhxSpan<int>();
            RowRange<T> row;

            T actValue = data[0];
            int actPosition = 0;
            int lastPosition = dataLength - 1;
            actSpan.Start = 0;
            T defaultValueExtern = defaultValue;

            // Needle action data always uses NeedleActionId.Undefined as the empty value.
            if (defaultValueExtern is NeedleActionId)
            {
                defaultValueExtern = (T)(object)NeedleActionId.Undefined;
            }

            // Skips leading empty needles. If every needle is empty the loop never breaks,
            // actPosition stays 0 and actValue stays data[0], which is empty, so no range is
            // produced.
            for (int i = 0; i < dataLength; i++)
            {
                if (!data[i].Equals(defaultValueExtern))
                {
                    actValue = data[i];
                    actSpan.Start = i;
                    actPosition = i;
                    break;
                }
            }

            // Finds the last non-empty needle so trailing empty needles do not produce a range.
            for (int i = dataLength - 1; i >= 0; i--)
            {
                if (!data[i].Equals(defaultValueExtern))
                {
                    lastPosition = i;
                    break;
                }
            }

            for (int i = actPosition; i <= lastPosition; i++)
            {
                // A change of value closes the current run. Runs of the empty value are measured
                // but not added, so gaps between ranges are left out.
                if (!data[i].Equals(actValue))
                {
                    actSpan.Count = i - actSpan.Start;
                    if (!actValue.Equals(defaultValueExtern))
                    {
                        row = new RowRange<T>()
                        {
                            Span = actSpan,
                            Value = actValue
                        };

                        ranges.Add(row);
                    }
                    
                    actSpan.Start = i;
                    actValue = data[i];
                }
            }
            // Closes the final run at lastPosition. The +1 is there because lastPosition is
            // inclusive.
            actSpan.Count = lastPosition - actSpan.Start + 1;
            if (!actValue.Equals(defaultValueExtern))
            {
                row = new RowRange<T>()
                {
                    Span = actSpan,
                    Value = actValue
                };

                ranges.Add(row);
            }
            return ranges;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "Array (" + NameOfData + ") = " + DataAsString;
        }
        #region Private/Protected

        /// <summary>
        /// Fills the <seealso cref="NeedleDataBase"/> with <paramref name="count"/> data of <paramref name="value"/> starting from <paramref name="pos"/>.
        /// </summary>
        /// <param name="pos">The index to  start writing from.</param>
        /// <param name="count">The amount of data with <paramref name="value"/>s to write.</param>
        /// <param name="value">The value to write.</param>
        public void Fill(int pos, int count, T value)
        {
            for (int i = pos; i < pos + count; i++)
            {
                this.data[i] = value;
            }
            occurrences = null;
            IsModifiedNeedleData = true;
        }

        public void Fill(T value)
        {
            for (int i = 0; i < dataLength; i++)
            {
                this.data[i] = value;
            }
            // Every needle now equals value, so the set can be built directly without a rescan. An
            // empty row still gets value in its set.
            occurrences = new HashSet<T>() { value };
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Returns a copy of the internal data structure as array (start index can be greater 0).
        /// </summary>
        /// <param name="start">The start index.</param>
        /// <param name="count">The number of data units in the result array.</param>
        /// <returns>An array of data resized to <paramref name="count"/> units.</returns>
        internal T[] CopyAreaHelper(int start, int count)
        {
            var range = new T[count];
            Array.Copy(this.data, start, range, 0, count);
            return range;
        }

        /// <inheritdoc />
        internal override void SetDefaultToNewValue(object value)
        {
            defaultValue = (T)value;
        }

        /// <inheritdoc />
        public override bool IsEqual(INeedleDataBase other)
        {
            if (!(other is NeedleDataBase<T> otherNeedleData))
            {
                return false;
            }

            if (this.dataLength != otherNeedleData.dataLength)
            {
                return false;
            }

            for (int counter = 0; counter < this.dataLength; counter++)
            {
                // Compares needles only; defaultValue and the out-of-range value are not part of
                // equality.
                if (!this.data[counter].Equals(otherNeedleData.data[counter]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the distinct-value set with one full pass; it only calls Add when a value
        /// differs from its predecessor, so a run of equal needles costs one comparison each. An
        /// empty row gives an empty set.
        /// </summary>
        protected void UpdateOccurances()
        {
            this.occurrences = new HashSet<T>();
            if (this.data.Length == 0)
            { return; }
            // Seeding with the first element means a row such as [3,3,5,3] adds 3, then 5, then 3
            // again, which the HashSet ignores.
            var last = this.data[0];
            this.occurrences.Add(last);
            foreach (var item in this.data)
            {
                if (!EqualityComparer<T>.Default.Equals(item, last))
                {
                    this.occurrences.Add(item);
                    last = item;
                }
            }
        }

        /// <summary>
        /// This allows an quick data readout for the gui
        /// </summary>
        private string DataAsString
        {
            get
            {
                var sb = new StringBuilder();
                int count = 0;
                foreach (var item in this.data)
                {
                    sb.Append(item);
                    sb.Append(",");
                    // Stops after 101 values so the debugger and ToString stay short for wide
                    // rows.
                    if (++count > 100)
                    {
                        sb.Append("....");
                        break;
                    }
                }
                // Drops the trailing comma. If the row is empty the builder is empty and this call
                // throws, so the debugger display relies on a non-empty row.
                sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gives a name for this data base
        /// </summary>
        private static string NameOfData
        {
            get
            {
                return typeof(T).Name;
            }
        }

        /// <inheritdoc />
        internal override void Resize(int nrOfNeedles)
        {
            // Extra needles are default(T), not defaultValue. Occurrences are rebuilt on the next
            // read and the modified flag is left as it was.
            var newData = new T[nrOfNeedles];

            Array.Copy(this.data, 0, newData, 0, Math.Min(nrOfNeedles, this.data.Length));

            this.data = newData;
            this.dataLength = newData.Length;
            occurrences = null;
        }

        #endregion
    }
}
