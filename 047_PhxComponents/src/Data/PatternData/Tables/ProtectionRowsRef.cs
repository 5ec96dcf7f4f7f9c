using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables{
	/// <summary>
	/// 	This dataset defines the rows in the fabric in which the protection rows are to be knit.
	///	</summary>
	/// <remarks>
	/// This dataset describes the rows in the fabric in which the protection rows are to be knit.
	/// The rows are defined separately for combs and for normal knitting.
	/// This dataset has to be added if protection rows are to be produced.
	/// It only applies to the fabric on the front bed of the machine.
	/// It is ignored when calculating a production to the back bed.
	/// </remarks>
	///<customcode file="DatasetCustomCode.cs">ProtectionRows</customcode>
	internal class ProtectionRowsRef: IProtectionRowsRef
	{
		private readonly WeakEvent _changedEvent = new WeakEvent();
		private readonly TableItemRefFabricPiece fabricPieceItem;
		private UnionKeKeyOrId withCombKnittingElementOrNeedleAction;
		private UnionKeKeyOrId withoutCombKnittingElementOrNeedleAction;

		public ProtectionRowsRef([NotNull] TableItemRefFabricPiece fabricPieceItem)
		{
			this.fabricPieceItem = fabricPieceItem;
		}

		ITableItemRefFabricPiece IProtectionRowsRef.TableItemFabricPiece => fabricPieceItem;

			[NotNull]
			internal TableItemRefFabricPiece TableItemFabricPiece => fabricPieceItem;

		public event EventHandler<EventArgs<ProtectionRowsRefProperties>> Changed
		{
			add => _changedEvent.Add(value);
			remove => _changedEvent.Remove(value);
		}

		/// <summary>property of data set: ProtectionRows <br/>
		///<br/>
		/// Defines the needle on which the protection rows are to be knit if there are combs in the fabric. Default: Use needle 1.<br/>
		/// If no comb is in the fabric the needle specified here will be used if the given row of the comb is reached while  knitting the fabric normally. This row of the fabric is then knit on the needle which is usually      used to knit the background.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public UnionKeKeyOrId WithCombKnittingElementOrNeedleAction
		{
			get => withCombKnittingElementOrNeedleAction;
			set
			{
				if (withCombKnittingElementOrNeedleAction != value)
				{
							// The undo task and the module-usage update both need the old value,
							// so they must run before the field is assigned.
							AddTransactionTask(withCombKnittingElementOrNeedleAction, value, ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction);
							fabricPieceItem.UpdateModuleUsed(withCombKnittingElementOrNeedleAction, value, fabricPieceItem);
					
					withCombKnittingElementOrNeedleAction = value;
					// The null check here comes too late to help, because a null fabricPieceItem
					// would already have failed on UpdateModuleUsed above.
					fabricPieceItem?.SetModified();
					FireChangedEvent(ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction);
				}
			}
		}
		/// <summary>property of data set: ProtectionRows <br/>
		///<br/>
		/// Defines the needle on which the protection rows are to be knit if there are no combs in the fabric. Default: Use needle 1.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException"></exception>
		public UnionKeKeyOrId WithoutCombKnittingElementOrNeedleAction
		{
			get => withoutCombKnittingElementOrNeedleAction;
			set
			{
				if (withoutCombKnittingElementOrNeedleAction != value)
				{
							AddTransactionTask(withoutCombKnittingElementOrNeedleAction, value, ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction);
							fabricPieceItem.UpdateModuleUsed(withoutCombKnittingElementOrNeedleAction, value, fabricPieceItem);
					
					withoutCombKnittingElementOrNeedleAction = value;
					fabricPieceItem?.SetModified();
					FireChangedEvent(ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction);
				}
			}
		}
		///<summary>copies all properties</summary>
		public void CopyTo(IProtectionRowsRef target)	{
			// The target must be a ProtectionRowsRef, or the cast throws InvalidCastException.
			// Copying goes through the setters, so the target records undo tasks, updates module
			// usage and raises Changed only for values that differ.
			var targetRef = (ProtectionRowsRef)target; 
			targetRef.WithCombKnittingElementOrNeedleAction = withCombKnittingElementOrNeedleAction;
			targetRef.WithoutCombKnittingElementOrNeedleAction = withoutCombKnittingElementOrNeedleAction;
		}
		
		private void FireChangedEvent(ProtectionRowsRefProperties property)	{
			_changedEvent.FireEvent(this, new EventArgs<ProtectionRowsRefProperties>(property));
		}
		
		/// <summary>process a single task</summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)	{
			switch (dataTaskRef.Property) {
				case ProtectionRowsRefProperties property:
					switch (property) {
						case ProtectionRowsRefProperties.WithCombKnittingElementOrNeedleAction:
							// Undo restores the old value and redo applies the new one. Assigning
							// through the property records a new task only if a transaction is
							// open.
							WithCombKnittingElementOrNeedleAction = processType ==
								ProcessType.Undo
									? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef)
									.OldValue
									: ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef)
									.NewValue;
								break;
						case ProtectionRowsRefProperties.WithoutCombKnittingElementOrNeedleAction:
							WithoutCombKnittingElementOrNeedleAction = processType ==
								ProcessType.Undo
									? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef)
									.OldValue
									: ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef)
									.NewValue;
								break;
						default:
							// A property from this enum that has no case here throws. Properties
							// of other types fall through and are ignored.
							throw new ArgumentOutOfRangeException();
					}
							break;
			}			
		}

		/// <summary>
		/// Tasks are recorded only while a transaction is open. Without a transaction manager
		/// instance the change is applied and cannot be undone.
		/// </summary>
		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => 
			TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

		#region store/load
		
		public YElement Save(IStorageSchema schema, YElement targetNode)	{			
			
			var savingVersion = schema[StorageDataIdentifier.dataset179];
			// A version of -1 means this dataset is not stored for the schema, so nothing is
			// written and the caller gets null.
			if (savingVersion == -1)			return null;

			switch (savingVersion)	{
				case 2:
					if (!withCombKnittingElementOrNeedleAction.IsEmpty)		targetNode.SetAttributeValue(XmlKind.withcombknittingelementorneedleaction, withCombKnittingElementOrNeedleAction);
					if (!withoutCombKnittingElementOrNeedleAction.IsEmpty)	targetNode.SetAttributeValue(XmlKind.withoutcombknittingelementorneedleaction, withoutCombKnittingElementOrNeedleAction);

					// The version attribute is written only when at least one needle setting was
					// stored. A dataset with both settings empty therefore leaves the node bare
					// and returns null.
					if (targetNode.HasAttributes||targetNode.HasElements)
					{
						targetNode.SetAttributeValue(XmlKind.VersionAttribute, savingVersion);
					}
					break;
				default:
					// Only version 2 can be written. Any other requested version throws instead of
					// writing a format this class cannot produce.
					throw new VersionNotFoundException(GetType().FullName + ": " + savingVersion.ToString());
			}
			// A null result tells the caller that there was nothing to save for this dataset.
			return targetNode.HasAttributes ? targetNode : null;
		}
		
		public bool Load(YElement node)	{
			switch (node.VersionAttribute())
			{
				// A node without a version attribute is reported as the wrong node and is the only
				// case where loading reports failure.
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				case 1:
				{
					for (var kindOfAttrib = node.AttribIteratorXmlKindFirst(); kindOfAttrib != XmlKind.Undefined; kindOfAttrib = node.AttribIteratorXmlKindNext())
					{
						switch (kindOfAttrib)	{
							case XmlKind.VersionAttribute:
								break;
							case XmlKind.withcombknittingelementorneedleaction:
								// TryParse writes straight into the field, so loading bypasses the
								// setters: no undo task is recorded, module usage is not updated,
								// the piece is not marked modified and no Changed event is raised.
								// A value that fails to parse is reported and the field holds
								// whatever TryParse left in it.
								if (!node.AttribIteratorValue(out string withcombknittingelementorneedleactionAsString) || !UnionKeKeyOrId.TryParse(withcombknittingelementorneedleactionAsString, out withCombKnittingElementOrNeedleAction))				
									FileReportWriter.AddError(node.Name.LocalName, kindOfAttrib, FileReport.ErrorType.InvalidValue);
								break;
							case XmlKind.withoutcombknittingelementorneedleaction:
								if (!node.AttribIteratorValue(out string withoutcombknittingelementorneedleactionAsString) || !UnionKeKeyOrId.TryParse(withoutcombknittingelementorneedleactionAsString, out withoutCombKnittingElementOrNeedleAction))				
									FileReportWriter.AddError(node.Name.LocalName, kindOfAttrib, FileReport.ErrorType.InvalidValue);
								break;
							// Kept only to read older files. This attribute is no longer written.
							case XmlKind.doBackingOff:	//removed attribute
								if (!node.AttribIteratorValue(out bool removedValue))				
									FileReportWriter.AddError(node.Name.LocalName, kindOfAttrib, FileReport.ErrorType.InvalidValue);
								else if (removedValue == false)
								{
									// A false doBackingOff in a version-1 file clears both needle
									// settings, so a version-1 file that turned backing off loads
									// with no protection-row needle. A true value leaves whatever
									// the other attributes set, and because attributes are read in
									// file order, an attribute after this one can still overwrite
									// the cleared fields.
									withCombKnittingElementOrNeedleAction = (UnionKeKeyOrId)KeKey16.Empty;
									withoutCombKnittingElementOrNeedleAction = (UnionKeKeyOrId)KeKey16.Empty;
								}
								break;
							default:
								// Unknown attributes are tolerated with a warning, so that newer
								// or foreign attributes do not abort the load.
								FileReportWriter.AddWarning(node.Name.LocalName, kindOfAttrib, FileReport.WarningType.ValueIgnored);
									break;
							}
					}
					break;
				}
				case 2:
				{
					for (var kindOfAttrib = node.AttribIteratorXmlKindFirst(); kindOfAttrib != XmlKind.Undefined; kindOfAttrib = node.AttribIteratorXmlKindNext())
					{
						switch (kindOfAttrib)	{
							case XmlKind.VersionAttribute:
								break;
							case XmlKind.withcombknittingelementorneedleaction:
								if (!node.AttribIteratorValue(out string withcombknittingelementorneedleactionAsString) || !UnionKeKeyOrId.TryParse(withcombknittingelementorneedleactionAsString, out withCombKnittingElementOrNeedleAction))				
									FileReportWriter.AddError(node.Name.LocalName, kindOfAttrib, FileReport.ErrorType.InvalidValue);
								break;
							case XmlKind.withoutcombknittingelementorneedleaction:
								if (!node.AttribIteratorValue(out string withoutcombknittingelementorneedleactionAsString) || !UnionKeKeyOrId.TryParse(withoutcombknittingelementorneedleactionAsString, out withoutCombKnittingElementOrNeedleAction))				
									FileReportWriter.AddError(node.Name.LocalName, kindOfAttrib, FileReport.ErrorType.InvalidValue);
								break;
							default:
								FileReportWriter.AddWarning(node.Name.LocalName, kindOfAttrib, FileReport.WarningType.ValueIgnored);
									break;
							}
					}
					break;
				}
				default:
					// An unsupported version is reported, but the method still returns true, with
					// the fields left unchanged.
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}
			return true;
		}
		#endregion
	}
}
