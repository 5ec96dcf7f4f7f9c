/*
 * Stores an int per needle that records a design visual row and tests whether all positions hold
 * the default. Create decodes the bytes with FromStream first. IsDefault builds the occurrence set
 * lazily and reads it under a lock on the data array. GetWriteable clones while undo is enabled or
 * the default buffer is in use.
 */
using System;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataDesignVisualRow : NeedleDataBase<int>, INeedleDataDesignVisualRowRw, INeedleDataDesignVisualRow {
        public NeedleDataDesignVisualRow(int count, int value, int defaultValue) : base(count, value, defaultValue) {
        }
        public NeedleDataDesignVisualRow(int[] data, int defaultValue) : base(data, defaultValue) {
        }
        
        public static NeedleDataDesignVisualRow Create(byte[] dataBuffer, CompressionKind compress, int defaultValue) {
            return new NeedleDataDesignVisualRow(FromStream(dataBuffer, compress),defaultValue);
        }
        internal override NeedleDataKind Kind => NeedleDataKind.DesignVisualRow;

        public override bool IsDefault {
            get {
                if(occurrences is null) UpdateOccurances();
                // Uses int equality. Example: {-1,-1} with default -1 gives one entry equal to the
                // default, so the result is true.
                lock (data) return occurrences!.Count == 1 && occurrences!.First() == defaultValue;
            }        }

        public override bool IsEmptyAt(int position) {
            // A position is empty when its int equals the default.
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(int);

        /// <summary>
        /// Callers that intend to write should use the returned object, which is a clone in the
        /// undo and default-buffer cases.
        /// </summary>
        public INeedleDataDesignVisualRowRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataDesignVisualRowRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataDesignVisualRowRw) this.PhxClone()!;
            return this;
        }
    }
}
