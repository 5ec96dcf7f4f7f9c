/*
 * Holds one jacquard color entry (a color key, a user-added flag, front and rear stitch length
 * keys and two sort indexes) that belongs to a parent TableItemRefJacquard, or stands alone when
 * that parent is null. Every property setter acts only when the value really changes, and then
 * runs the same sequence: record an undo/redo task, tell the parent about a changed table
 * reference (key properties only), store the value, mark the parent modified and raise Changed.
 * Process replays a recorded task by assigning the old or new value back through those same
 * setters. Save and Load map the six fields to attributes t0 to t5 plus a version attribute,
 * writing only non-default values.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using System.Xml.Linq;
using System.Data;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class JacquardColorItemRef:IJacquardColorItemRef
	{		
		/// <summary>
		/// Null makes the item bare: the setters then skip every parent call, and
		/// AddTransactionTask records nothing.
		/// </summary>
		private TableItemRefJacquard tableItemJacquard;
		private readonly WeakEvent changedEvent = new WeakEvent();
		private Key16 colorKey;
		private bool isColorAddedByUser;
		private Key16 stitchLengthFrontKey;
		private Key16 stitchLengthRearKey;
		private Int32 sortIndexSequence1;
		private Int32 sortIndexSequence2;

		public JacquardColorItemRef([CanBeNull]TableItemRefJacquard tableItemJacquard)
		{
			this.tableItemJacquard = tableItemJacquard;            
		}

		/// <summary>
		/// Swaps the parent directly without going through any setter, so no transaction task,
		/// table usage update or Changed event is produced.
		/// </summary>
		internal void Relocate(TableItemRefJacquard newParent)
		{
			tableItemJacquard = newParent;
		}

		public bool IsBare {
			get { return (tableItemJacquard == null); }
		}
		
		public event EventHandler<EventArgs<JacquardColorItemRefProperties>> Changed {
			add { changedEvent.Add(value); }
			remove { changedEvent.Remove(value); }
		}
		
		/// <summary>
		/// Assigns through the target's public setters, so the target runs its own change checks;
		/// when the target is a JacquardColorItemRef, only values that differ produce tasks and
		/// events. The parent reference is not copied.
		/// </summary>
		public void CopyTo(IJacquardColorItemRef target)
		{
			target.ColorKey = colorKey;
			target.IsColorAddedByUser = isColorAddedByUser;
			target.StitchLengthFrontKey = stitchLengthFrontKey;
			target.StitchLengthRearKey = stitchLengthRearKey;
			target.SortIndexSequence1 = sortIndexSequence1;
			target.SortIndexSequence2 = sortIndexSequence2;
		}

		/// <summary>
		/// Returns false for null and for any other IJacquardColorItemRef implementation, because
		/// the "as" cast yields null for both. Key16 values are compared by their Key alone, and
		/// the parent is ignored.
		/// </summary>
		public bool IsEqual(IJacquardColorItemRef other)
		{
			JacquardColorItemRef checkJacquardColorItem = other as JacquardColorItemRef;
			if (checkJacquardColorItem == null) {
				return false;
			}

			return (
				(checkJacquardColorItem.colorKey.Key == colorKey.Key) &&
				(checkJacquardColorItem.isColorAddedByUser == isColorAddedByUser) &&
				(checkJacquardColorItem.sortIndexSequence1 == sortIndexSequence1) &&
				(checkJacquardColorItem.sortIndexSequence2 == sortIndexSequence2) &&
				(checkJacquardColorItem.stitchLengthFrontKey.Key == stitchLengthFrontKey.Key) &&
				(checkJacquardColorItem.stitchLengthRearKey.Key == stitchLengthRearKey.Key)
			);
		}

		public Key16 ColorKey {
			get { return colorKey; }
			set {
				// Only the Key is compared, so a value with an equal Key is treated as no change
				// and triggers nothing.
				if (colorKey.Key != value.Key) {
					// The task is recorded before the field changes, so it holds the true old
					// value for undo.
					AddTransactionTask(colorKey, value, JacquardColorItemRefProperties.ColorKey);
					// This must run before the assignment below, while colorKey still holds the
					// old key; changing key 3 to 5 passes (3, 5), so the parent can move the Color
					// table usage from 3 to 5.
					tableItemJacquard?.UpdateTableUsed(colorKey, value, TableKind.Color, tableItemJacquard);
					colorKey = value;
					tableItemJacquard?.SetModified();
					FireChangedEvent(JacquardColorItemRefProperties.ColorKey);
				}
			}
		}

		public bool IsColorAddedByUser {
			get { return isColorAddedByUser; }
			set {
				if (isColorAddedByUser != value) {
					AddTransactionTask(isColorAddedByUser, value, JacquardColorItemRefProperties.IsColorAddedByUser);
					isColorAddedByUser = value;
					tableItemJacquard?.SetModified();
					FireChangedEvent(JacquardColorItemRefProperties.IsColorAddedByUser);
				}
			}
		}

		public Key16 StitchLengthFrontKey {
			get { return stitchLengthFrontKey; }
			set {
				if (stitchLengthFrontKey.Key != value.Key) {
					AddTransactionTask(stitchLengthFrontKey, value, JacquardColorItemRefProperties.StitchLengthFrontKey);
					// Front and rear stitch lengths both report to the StitchLength table, each
					// passing its own old key before that field is overwritten.
					tableItemJacquard?.UpdateTableUsed(stitchLengthFrontKey, value, TableKind.StitchLength, tableItemJacquard);
					stitchLengthFrontKey = value;
					tableItemJacquard?.SetModified();
					FireChangedEvent(JacquardColorItemRefProperties.StitchLengthFrontKey);
				}
			}
		}

		public Key16 StitchLengthRearKey {
			get { return stitchLengthRearKey; }
			set {
				if (stitchLengthRearKey.Key != value.Key) {
					AddTransactionTask(stitchLengthRearKey, value, JacquardColorItemRefProperties.StitchLengthRearKey);
					tableItemJacquard?.UpdateTableUsed(stitchLengthRearKey, value, TableKind.StitchLength, tableItemJacquard);
					stitchLengthRearKey = value;
					tableItemJacquard?.SetModified();
					FireChangedEvent(JacquardColorItemRefProperties.StitchLengthRearKey);
				}
			}
		}

		public Int32 SortIndexSequence1 {
			get { return sortIndexSequence1; }
			set {
				if (sortIndexSequence1 != value) {
					AddTransactionTask(sortIndexSequence1, value, JacquardColorItemRefProperties.SortIndexSequence1);
					sortIndexSequence1 = value;
					tableItemJacquard?.SetModified();
					FireChangedEvent(JacquardColorItemRefProperties.SortIndexSequence1);
				}
			}
		}

		public Int32 SortIndexSequence2 {
			get { return sortIndexSequence2; }
			set {
				if (sortIndexSequence2 != value) {
					AddTransactionTask(sortIndexSequence2, value, JacquardColorItemRefProperties.SortIndexSequence2);
					sortIndexSequence2 = value;
					tableItemJacquard?.SetModified();
					FireChangedEvent(JacquardColorItemRefProperties.SortIndexSequence2);
				}
			}
		}
		
		#region Internal Helper

		/// <summary>
		/// Raises Changed with this item as sender and the name of the property that changed.
		/// </summary>
		void FireChangedEvent(JacquardColorItemRefProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<JacquardColorItemRefProperties>(property));
		}
		
		/// <summary>
		/// This function is used to record all changes of an entity in the transaction so that we have a chance to undo/redo (aka DataTask).
		/// With this method we can define the behavior based upon individual cases.
		/// </summary>
		void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			// Bare items record no undo/redo history.
			if (tableItemJacquard == null) {
				return;					
			}
         // Nothing is recorded when no manager instance exists; the call name limits recording to
         // an open transaction.
         TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}
		
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property belongs to another enum are ignored rather than treated as
            // errors.
            if (!(dataTaskRef.Property is JacquardColorItemRefProperties property)) {
	            return;
            }
            switch (property) {
	            case JacquardColorItemRefProperties.ColorKey:
		            // Undo takes OldValue, and every other ProcessType takes NewValue. The cast
		            // works because AddTransactionTask was called with the field's own type (Key16
		            // here), and the setter again updates the parent's table usage and raises
		            // Changed.
		            ColorKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
		            break;
	            case JacquardColorItemRefProperties.IsColorAddedByUser:
		            IsColorAddedByUser = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
		            break;
	            case JacquardColorItemRefProperties.StitchLengthFrontKey:
		            StitchLengthFrontKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
		            break;
	            case JacquardColorItemRefProperties.StitchLengthRearKey:
		            StitchLengthRearKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
		            break;
	            case JacquardColorItemRefProperties.SortIndexSequence1:
		            SortIndexSequence1 = processType == ProcessType.Undo ? ((IDataTaskRef<Int32>)dataTaskRef).OldValue : ((IDataTaskRef<Int32>)dataTaskRef).NewValue;
		            break;
	            case JacquardColorItemRefProperties.SortIndexSequence2:
		            SortIndexSequence2 = processType == ProcessType.Undo ? ((IDataTaskRef<Int32>)dataTaskRef).OldValue : ((IDataTaskRef<Int32>)dataTaskRef).NewValue;
		            break;
	            default:
		            // Reached only for a JacquardColorItemRefProperties value that this switch
		            // does not list.
		            throw new ArgumentOutOfRangeException();
            }
        }
        
        #endregion
         
        #region ISaveLoadBinary Implementation
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
	        // The schema supplies the storage version for this dataset; -1 means this data is not
	        // saved at all.
	        Int32 version = schema[StorageDataIdentifier.dataset238];
	        switch (version) {
		        case -1:
			        return null;
		        case 1: //Version 1 [check if upgrade is required]
			        // Zero keys, a false flag and zero sort indexes are left out; Load then leaves
			        // the matching field untouched, so a fresh item keeps its default.
			        if (colorKey.Key != 0) targetNode.SetAttributeValue("t0", (Int32)colorKey.Key);
			        if (isColorAddedByUser == true) targetNode.SetAttributeValue("t1", isColorAddedByUser);
			        if (stitchLengthFrontKey.Key != 0) targetNode.SetAttributeValue("t2", (Int32)stitchLengthFrontKey.Key);
			        if (stitchLengthRearKey.Key != 0) targetNode.SetAttributeValue("t3", (Int32)stitchLengthRearKey.Key);
			        if (sortIndexSequence1 != 0) targetNode.SetAttributeValue("t4", sortIndexSequence1);
			        if (sortIndexSequence2 != 0) targetNode.SetAttributeValue("t5", sortIndexSequence2);
			        // The version is written only when at least one value attribute exists, so an
			        // all-default item leaves the node empty and Save returns null at the end.
			        if (targetNode.HasAttributes) targetNode.SetAttributeValue("v", version);
			        break;
	        default:
		        throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
	        }
	        return targetNode.HasAttributes ? targetNode : null;
        }
		
        /// <summary>
        /// Assigns the fields directly through out parameters, bypassing the setters, so loading
        /// records no tasks, updates no table usage, marks nothing modified and raises no events.
        /// </summary>
        public bool Load(YElement node)
        {
	        //check the version and bust on wrong ones
	        Int32 version = node.VersionAttribute();
	        switch (version) {
		        case -1:
			        // A node with no readable version is reported as a wrong node, and this is the
			        // only case that returns false.
			        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
			        return false;
		        case 1: //Version 1
			        // Walks every attribute on the node; the version attribute is skipped, and
			        // unknown attributes produce a warning but do not stop the load.
			        for (XmlKind aType = node.AttribIteratorXmlKindFirst(); aType != XmlKind.NotFound; aType = node.AttribIteratorXmlKindNext()) {
				        switch (aType) {
					        case XmlKind.v:
						        break; //ignore
					        case XmlKind.t0:
						        // A value that cannot be parsed is reported as InvalidValue, and
						        // the loop continues with the next attribute.
						        if (node.AttribIteratorValue(out colorKey) != true) FileReportWriter.AddError(node.Name.LocalName, aType, FileReport.ErrorType.InvalidValue);
						        break;
					        case XmlKind.t1:
						        if (node.AttribIteratorValue(out isColorAddedByUser) != true) FileReportWriter.AddError(node.Name.LocalName, aType, FileReport.ErrorType.InvalidValue);
						        break;
					        case XmlKind.t2:
						        if (node.AttribIteratorValue(out stitchLengthFrontKey) != true) FileReportWriter.AddError(node.Name.LocalName, aType, FileReport.ErrorType.InvalidValue);
						        break;
					        case XmlKind.t3:
						        if (node.AttribIteratorValue(out stitchLengthRearKey) != true) FileReportWriter.AddError(node.Name.LocalName, aType, FileReport.ErrorType.InvalidValue);
						        break;
					        case XmlKind.t4:
						        if (node.AttribIteratorValue(out sortIndexSequence1) != true) FileReportWriter.AddError(node.Name.LocalName, aType, FileReport.ErrorType.InvalidValue);
						        break;
					        case XmlKind.t5:
						        if (node.AttribIteratorValue(out sortIndexSequence2) != true) FileReportWriter.AddError(node.Name.LocalName, aType, FileReport.ErrorType.InvalidValue);
						        break;
					        default:
						        FileReportWriter.AddWarning(node.Name.LocalName, aType, FileReport.WarningType.ValueIgnored);
						        break;
				        }
			        }
			        break;
		        default:
			        // An unsupported version is reported and no fields are read, yet the method
			        // still returns true.
			        FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
			        //error. version not supported
			        break;
	        }
	        return true;
        }
        #endregion
	}
}
