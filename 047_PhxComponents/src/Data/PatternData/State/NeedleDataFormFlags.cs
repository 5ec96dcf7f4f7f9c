/*
 * Stores FormFlags per needle and lets callers set or clear individual form features at one index.
 * Each edit goes through FormFlagsEncoder by reference, so the array element is changed in place.
 * Afterwards the method either adds the new value to the occurrence set or discards the set. Every
 * edit marks the data as modified. IsDefault reads the occurrence set, so after any removal it
 * rebuilds the set from the array.
 */
using System;
using System.Linq;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.State {
    internal sealed class NeedleDataFormFlags : NeedleDataBase<FormFlags>, INeedleDataFormFlagsRw, INeedleDataFormFlags {
        public NeedleDataFormFlags(int count, FormFlags value, FormFlags defaultValue) :
            base(count, value, defaultValue) {
        }

        public NeedleDataFormFlags(FormFlags[] data, FormFlags defaultValue) :
            base(data, defaultValue) {
        }
        public static NeedleDataFormFlags Create(byte[] dataBuffer, CompressionKind compress, FormFlags defaultValue) {
            return new NeedleDataFormFlags(FromStream(dataBuffer, compress),defaultValue);
        }
        
        internal override NeedleDataKind Kind => NeedleDataKind.FormFlags;

        /// <summary>
        /// Rebuilds the occurrence set if a Remove method or anything else left it null. The result
        /// is true only for a single value equal to the default.
        /// </summary>
        public override bool IsDefault {
            get {
                if(occurrences is null) UpdateOccurances();
                if (occurrences!.Count == 1) 
                    return occurrences!.First().Equals(defaultValue);
                return false;
            }
        }

        /// <summary>
        /// A position is empty when its flags equal the default flags.
        /// </summary>
        public override bool IsEmptyAt(int position) {
            return this[position] == this.defaultValue;
        }

        public override Type NeedleDataType => typeof(FormFlags);

        /// <summary>
        /// Edits made by the Add and Remove methods change this array in place. Call them on the
        /// object this method returns, which is a clone under undo or while IsDefaultBuffer is set.
        /// </summary>
        public INeedleDataFormFlagsRw GetWriteable() {
            if (IsUndoAbility)
                return (INeedleDataFormFlagsRw) this.PhxClone()!;
            if(IsDefaultBuffer) return (INeedleDataFormFlagsRw) this.PhxClone()!;
            return this;
        }

        /// <summary>
        /// The index is used directly on the array, so an index outside the data throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void AddGore(int index) {
            // The encoder receives a reference to the element, so the change lands in the array
            // without a separate store.
            FormFlagsEncoder.AddGore(ref data[index]);
            // The resulting value is added to the set only if one exists. A null set stays null
            // and is rebuilt later from the array.
            occurrences?.Add(data[index]);
            // Every Add and Remove method ends by setting this flag, so any single edit marks the
            // data as modified.
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clearing a feature can make a value vanish from the array, and this method does not
        /// track that in the occurrence set.
        /// </summary>
        public void RemoveGore(int index) {
            FormFlagsEncoder.RemoveGore(ref data[index]);
            // Discards the set so that the next IsDefault read recounts the values from the array.
            occurrences=null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Follows the same pattern as AddGore: edit the element in place, add the new value to any
        /// existing set, and mark the data as modified.
        /// </summary>
        public void AddDockingLeft(int index) {
            FormFlagsEncoder.AddDockingLeft(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clears the left docking feature and drops the occurrence set for a later rebuild.
        /// </summary>
        public void RemoveDockingLeft(int index) {
            FormFlagsEncoder.RemoveDockingLeft(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Sets the right docking feature at one index. The set grows only if it already exists.
        /// </summary>
        public void AddDockingRight(int index) {
            FormFlagsEncoder.AddDockingRight(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Clears the right docking feature at one index and invalidates the occurrence set.
        /// </summary>
        public void RemoveDockingRight(int index) {
            FormFlagsEncoder.RemoveDockingRight(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clears both dockings in one encoder call and then invalidates the occurrence set.
        /// </summary>
        public void RemoveDockings(int index) {
            FormFlagsEncoder.RemoveDockings(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Sets the upward suspend feature in place and keeps any existing set up to date with the
        /// new value.
        /// </summary>
        public void AddSuspendUp(int index) {
            FormFlagsEncoder.AddSuspendUp(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clears the upward suspend feature and forces the occurrence set to be rebuilt.
        /// </summary>
        public void RemoveSuspendUp(int index) {
            FormFlagsEncoder.RemoveSuspendUp(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Sets the downward suspend feature and adds the result to any existing occurrence set.
        /// </summary>
        public void AddSuspendDown(int index) {
            FormFlagsEncoder.AddSuspendDown(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Clears the downward suspend feature, and the occurrence set is rebuilt on the next read.
        /// </summary>
        public void RemoveSuspendDown(int index) {
            FormFlagsEncoder.RemoveSuspendDown(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Clears all suspend features at the index in one call and discards the occurrence set.
        /// </summary>
        public void RemoveSuspends(int index) {
            FormFlagsEncoder.RemoveSuspends(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Sets the separation feature and records the new value in any existing set.
        /// </summary>
        public void AddSeparation(int index) {
            FormFlagsEncoder.AddSeparation(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clears the separation feature and drops the occurrence set.
        /// </summary>
        public void RemoveSeparation(int index) {
            FormFlagsEncoder.RemoveSeparation(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Sets the left knit-through-neck feature in place and adds the value to any existing set.
        /// </summary>
        public void AddKnitThroughNeckLeft(int index) {
            FormFlagsEncoder.AddKnitThroughNeckLeft(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clears the left knit-through-neck feature and nulls the occurrence set.
        /// </summary>
        public void RemoveKnitThroughNeckLeft(int index) {
            FormFlagsEncoder.RemoveKnitThroughNeckLeft(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Sets the right knit-through-neck feature and keeps any existing set in step.
        /// </summary>
        public void AddKnitThroughNeckRight(int index) {
            FormFlagsEncoder.AddKnitThroughNeckRight(ref data[index]);
            occurrences?.Add(data[index]);
            IsModifiedNeedleData = true;
        }
        
        /// <summary>
        /// Clears the right knit-through-neck feature and invalidates the occurrence set.
        /// </summary>
        public void RemoveKnitThroughNeckRight(int index) {
            FormFlagsEncoder.RemoveKnitThroughNeckRight(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }

        /// <summary>
        /// Clears both knit-through-neck features at once, then drops the set so IsDefault
        /// recounts.
        /// </summary>
        public void RemoveKnitThroughNecks(int index) {
            FormFlagsEncoder.RemoveKnitThroughNecks(ref data[index]);
            occurrences=null;
            IsModifiedNeedleData = true;
        }
    }
}
