using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// The base class for all needledata, can have default value also (not series, intarsia, fairisle)
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Type={GetType().Name}")]
    internal abstract class NeedleDataBase : INeedleDataBase, INeedleDataBaseRw
    {
        #region Fields

        public bool IsUndoAbility = true;

        public bool IsModifiedNeedleData;

        public bool IsDefaultBuffer;

        public bool IsNeedleBedRear;

        /// <summary>
        /// The value that is set for this NeedleDataBase. Set to 0 as default indicating no racking is applied; used for calculating the <see cref="NominalNeedleProperties"/> based on the racking offset
        /// </summary>
        public sbyte RackingValue;
        #endregion

        public abstract INeedleDataBaseRw PhxClone();

        public abstract Type NeedleDataType { get; }

        public abstract bool IsEqual(INeedleDataBase other);

        #region ICopyFrom Members
        public abstract bool CopyFrom(int index, INeedleDataBase sourceData);

        public abstract bool CopyFrom(int index, INeedleDataBase sourceData, int fromIndex, int length);
        #endregion

        public abstract void Reverse();

        public abstract void Reverse(int index, int length);

        public abstract void Remove(int pos, int count);

        public abstract void Remove(IReadOnlyList<PhxSpan<int>> spansDelete, int rackingValue = 0);

        public abstract void Remove(int[] copyInstruction);

        public abstract void Delete(int pos, int count);

        public abstract int Length { get; }

        public abstract bool IsEmptyAt(int position);

        public abstract void SetEmptyAt(int position);

        public abstract bool IsDefault { get; }

        public abstract void CopyTo(Array array, int index);

        public abstract void CopyTo(Array array, int index, int length);

        public abstract byte[] ToStream(CompressionKind compressKind);

        public abstract void Set(Array newData);

        internal abstract void SetDefaultToNewValue(object value);

        internal abstract void Resize(int nrOfNeedles);

        internal abstract NeedleDataKind Kind { get; }

        #region Compression

        /// <summary>
        /// Uses GZip at the fastest level, trading output size for speed; the result can only be
        /// read back by Uncompress1, not by Uncompress2.
        /// </summary>
        public static byte[] Compress1(byte[] source)
        {
            using (MemoryStream ms = new MemoryStream())
            using (GZipStream zip = new GZipStream(ms, CompressionLevel.Fastest))
            {
                zip.Write(source, 0, source.Length);
                // Closing the GZip stream flushes its last compressed block into ms, so
                // ms.ToArray() below returns the complete data; reading ms before this would give
                // a truncated stream.
                zip.Close();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The booster the needle data compress and unflag with, the same one the states share
        /// (StateDataBase.NeedleDataBooster): resolved from the dependency injection factory on
        /// first use.
        /// </summary>
        protected static Native.NativeExtensions.INeedleDataBooster NeedleDataBooster =>
            needleDataBooster ??= DependencyInjectionFactory.GetInstance<Native.NativeExtensions.INeedleDataBooster>();

        private static Native.NativeExtensions.INeedleDataBooster needleDataBooster;

        /// <summary>
        /// Delegates to the shared NeedleDataBooster; data compressed here must be read back with
        /// Uncompress2.
        /// </summary>
        public static byte[] Compress2(byte[] source)
        {
            return NeedleDataBooster.Compress(source);
        }


        public static byte[] Uncompress2(byte[] source)
        {
            return NeedleDataBooster.Uncompress(source);
        }


        /// <summary>
        /// An empty or zero-length decompressed stream yields an empty array, not null.
        /// </summary>
        public static byte[] Uncompress1(byte[] source)
        {
            // Decompressed size is not known up front, so output is pulled in 8192-byte chunks
            // until Read returns 0, which marks the end of the stream.
            byte[] buffer = new byte[8192];
            using (MemoryStream ms = new MemoryStream(source))
            using (GZipStream zip = new GZipStream(ms, CompressionMode.Decompress))
            using (MemoryStream msDest = new MemoryStream())
            {
                int read;
                do
                {
                    read = zip.Read(buffer, 0, 8192);
                    if (read > 0)
                    {
                        msDest.Write(buffer, 0, read);
                    }
                }
                while (read > 0);
                return msDest.ToArray();
            }
        }
        #endregion

        /// <summary>
        /// for codesmell: upcasting
        /// </summary>
        public INeedleDataBaseRw GetWriteable()
        {
            // IsUndoAbility = true means that this needledata is in a StateData.
            // If IsDefaultBuffer is true, this needledata is also kept as a default bufferdata somewhere so any modification should be done to a new instance

            if (IsUndoAbility)
            {
                // Data held in a StateData is shared with undo history, so edits go to a clone to
                // keep earlier states unchanged.
                return PhxClone();
            }
            if (IsDefaultBuffer)
            {
                // A default buffer may be referenced elsewhere, so it is cloned as well; only data
                // that is neither in undo nor a default buffer is edited in place.
                return PhxClone();
            }

            return this;
        }

        public bool IsRear
        {
            get
            {
                // Rear-bed data is recognised only by these four interfaces; a new rear needle
                // data type must implement one of them or it reads as front.
                if (this is INeedleDataColorIndexRear ||
                    this is INeedleDataNeedleActionRear ||
                    this is INeedleDataStitchLengthIndexRear ||
                    this is INeedleDataStitchLengthSecondRear)
                    return true;
                return false;
            }
        }

        public bool IsModified
        {
            // Backed by the public IsModifiedNeedleData field, so setting either one changes the
            // same flag.
            get => IsModifiedNeedleData;
            set => IsModifiedNeedleData = value;
        }
    }
}
