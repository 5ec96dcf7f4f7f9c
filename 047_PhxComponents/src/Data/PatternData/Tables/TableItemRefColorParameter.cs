/*
 * Implements a color-parameter table item, keyed by a color key that splits into a main number and
 * a sub number, which groups seven parameter objects and a description. A description edit records
 * an undo task, marks the parent table modified and raises TableItemChanged; Process replays such
 * tasks for undo and redo. A sub item, one with a sub number above zero, finds its main item, the
 * entry with the same main number and sub number zero, in the same parent table;
 * YarnCarrierParameterRef.GetSwing uses it to inherit an unset swing. CopyTo and PhxClone copy
 * base data, every parameter group and the description, and Save and Load map the same parts to
 * fixed XML attribute and element names under version 2.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Xml.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal partial class TableItemRefColorParameter : ITableItemRefColorParameter
	{
		//#**********************************************************************
		//# Constructors
		//#**********************************************************************

		public TableItemRefColorParameter(TableRefColorParameter modifyParent)
			: base(modifyParent)
		{
			// Each parameter object gets a back-reference to this item so it can mark the item
			// modified and reach its table and main item; modifyParent may be null, as in
			// PhxCloneIntern.
			this.additionalParameter = new AdditionalParameterRef(this);
			this.borderProcessingParameter = new BorderProcessingParameterRef(this);
			this.knitInParameter = new KnitInParameterRef(this);
			this.knitOutParameter = new KnitOutParameterRef(this);
			this.yarnCarrierParameter = new YarnCarrierParameterRef(this);
			this.intarsiaBindingParameter = new IntarsiaBindingParameterRef(this);
			this.clampParameter = new ClampParameterRef(this);
		}

		//#**********************************************************************
		//# Overrides/implements of
		//# - IPhxCloneable<ITableItemRefBase>
		//#**********************************************************************

		#region Clone method
		public override ITableItemRefBase PhxCloneIntern()
		{
			// The clone is built with a null parent and then filled by CopyTo with withKey true,
			// so it also receives this item's key.
			TableItemRefColorParameter clone = new TableItemRefColorParameter(null);
			this.CopyTo(clone, true);
			return clone;
		}

		#endregion

		#region PhxClone

		public ITableItemRefColorParameter PhxClone()
		{
			#pragma warning disable CS0618 // Vordefiniert für Interne verwenden.
			// The cast relies on PhxCloneIntern returning a TableItemRefColorParameter, which the
			// version in this class does.
			return (ITableItemRefColorParameter)this.PhxCloneIntern();
			#pragma warning restore CS0618 // Vordefiniert für Interne verwenden.
		}

		#endregion

		//#**********************************************************************
		//# Events
		//#**********************************************************************

		#region TableItemChanged event
		public event EventHandler<EventArgs<TableItemRefColorParameterProperties>> TableItemChanged
		{
			// Handlers are kept in tableItemChangedEvent and are called only through the private
			// FireTableItemChangedEvent.
			add
			{
				this.tableItemChangedEvent.Add(value);
			}
			remove
			{
				this.tableItemChangedEvent.Remove(value);
			}
		}
		#endregion

		//#**********************************************************************
		//# Publics
		//#**********************************************************************

		#region TableKind
		public override TableKind Kind
		{
			get
			{
				return TableKind.ColorParameter;
			}
		}
		#endregion

		#region Table

		ITableRefColorParameter ITableItemRefColorParameter.Table
		{
			get
			{
				// Both Table views cast the same parent, so on an item created with a null parent
				// both return null.
				return (TableRefColorParameter)this.modifyParent;
			}
		}

		internal TableRefColorParameter Table
		{
			get
			{
				return (TableRefColorParameter)this.modifyParent;
			}
		}

		#endregion

		#region Index

		public ushort MainIndex
		{
			get
			{
				// The key encodes both numbers; for key (3, 2), MainIndex is 3 and SubIndex is 2.
				return this.Key.GetColorKeyMainNumber();
			}
		}

		public ushort SubIndex
		{
			get
			{
				ushort sub;
				// Only the sub number is needed, so the main number output is discarded.
				this.Key.GetColorKeyMainAndSubNumber(out _, out sub);
				return sub;
			}
		}

		#endregion

		#region IsSubItem

		public bool IsSubItem
		{
			get
			{
				// Key (3, 2) gives SubIndex 2, so the item is a sub item whose main item would be
				// (3, 0); key (3, 0) is a main item.
				return this.SubIndex > 0;
			}
		}

		#endregion

		#region Description

		public string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				// Assigning the same string records no task and raises no event. The old value is
				// recorded before assignment so undo can restore it, then the parent, if any, is
				// marked modified, and listeners are notified last, when the new value is already
				// readable.
				if (this.description != value)
				{
					this.AddTransactionTask(this.description, value, TableItemRefColorParameterProperties.Description);
					this.description = value;
					this.modifyParent?.SetModified();
					this.FireTableItemChangedEvent(TableItemRefColorParameterProperties.Description);
				}
			}
		}

		#endregion

		#region IsEmpty
		public bool IsEmpty
		{
			get
			{
				// True only when all seven parameter groups are empty and the description is null
				// or empty; the key and base data are not checked.
				return this.additionalParameter.IsEmpty &&
							 this.borderProcessingParameter.IsEmpty &&
							 this.clampParameter.IsEmpty &&
							 this.intarsiaBindingParameter.IsEmpty &&
							 this.knitInParameter.IsEmpty &&
							 this.knitOutParameter.IsEmpty &&
							 this.yarnCarrierParameter.IsEmpty &&
							 string.IsNullOrEmpty(this.description);
			}
		}
		#endregion

		#region Additional
		public IAdditionalParameterRef Additional
		{
			get
			{
				return this.additionalParameter;
			}
		}
		#endregion

		#region BorderProcessing
		public IBorderProcessingParameterRef BorderProcessing
		{
			get
			{
				return this.borderProcessingParameter;
			}
		}
		#endregion

		#region KnitIn
		/// <summary>
		/// KnitIn, KnitOut and Clamp are exposed twice, through the interface as interface types
		/// and internally as concrete types, and both views return the same object.
		/// </summary>
		IKnitInParameterRef ITableItemRefColorParameter.KnitIn
		{
			get
			{
				return this.knitInParameter;
			}
		}

		[NotNull]
		internal KnitInParameterRef KnitIn
		{
			get
			{
				return this.knitInParameter;
			}
		}
		#endregion

		#region KnitOut
		IKnitOutParameterRef ITableItemRefColorParameter.KnitOut
		{
			get
			{
				return this.knitOutParameter;
			}
		}

		[NotNull]
		internal KnitOutParameterRef KnitOut
		{
			get
			{
				return this.knitOutParameter;
			}
		}
		#endregion

		#region YarnCarrier
		public IYarnCarrierParameterRef YarnCarrier
		{
			get
			{
				return this.yarnCarrierParameter;
			}
		}
		#endregion

		#region IntarsiaBinding
		public IIntarsiaBindingParameterRef IntarsiaBinding
		{
			get
			{
				return this.intarsiaBindingParameter;
			}
		}
		#endregion

		#region Clamp
		IClampParameterRef ITableItemRefColorParameter.Clamp
		{
			get
			{
				return this.clampParameter;
			}
		}

		[NotNull]
		internal ClampParameterRef Clamp
		{
			get
			{
				return this.clampParameter;
			}
		}
		#endregion

		#region MainItem

		internal TableItemRefColorParameter MainItem
		{
			get
			{
				// A bare item returns null without a lookup. Otherwise the main key keeps the main
				// number and sets the sub number to 0, so key (3, 2) looks up (3, 0); a missing
				// key also gives null.
				if (!this.IsBare)
				{
					Key16 mainKey = this.Key.CreateColorKey(this.MainIndex, 0);
					if (this.modifyParent.ContainsKey(mainKey))
					{
						// The cast assumes the parent table holds only color-parameter items.
						return (TableItemRefColorParameter)this.modifyParent[mainKey];
					}
				}

				return null;
			}
		}

		#endregion

		//#**********************************************************************
		//# PhxDatasetAccess
		//#**********************************************************************

		#region CopyTo
		public override void CopyTo(ITableItemRefBase item, bool withKey)
		{
			#pragma warning disable CS0618 // Vordefiniert für Interne verwenden.
			// Forwards to the typed overload; an item of another type throws InvalidCastException
			// at the cast.
			this.CopyTo((TableItemRefColorParameter)item, withKey);
			#pragma warning restore CS0618 // Vordefiniert für Interne verwenden.
		}

		/// <summary>
		/// Copies all properties and values from the current element to another element (target element).
		/// </summary>
		/// <param name="targetItem">Item to copy this item to.</param>
		/// <param name="withKey">If true, also copies the key, otherwise only other properties and values are copied.</param>
		/// <exception cref="InconsistentDataException">Thrown if the keys are different.</exception>
		internal void CopyTo(TableItemRefColorParameter targetItem, bool withKey = false)
		{
			// Base data comes first, including the key when withKey is true.
			base.CopyTo(targetItem, withKey);

			// Each group copies into the target's own group object, so the two items never share
			// parameter objects.
			this.additionalParameter.CopyTo(targetItem.additionalParameter);
			this.borderProcessingParameter.CopyTo(targetItem.borderProcessingParameter);
			this.knitInParameter.CopyTo(targetItem.knitInParameter);
			this.knitOutParameter.CopyTo(targetItem.knitOutParameter);
			this.yarnCarrierParameter.CopyTo(targetItem.yarnCarrierParameter);
			this.intarsiaBindingParameter.CopyTo(targetItem.intarsiaBindingParameter);
			this.clampParameter.CopyTo(targetItem.clampParameter);

			// Goes through the target's setter, so an actual change is recorded, marks the
			// target's parent modified and raises the target's event.
			targetItem.Description = this.description;
		}
		#endregion

		//#**********************************************************************
		//# Overrides/implements of
		//# - TableItemBase
		//#**********************************************************************

		#region FireTableItemChangedEvent

		protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
		{
			// Maps a base property to the member of TableItemRefColorParameterProperties with the
			// same name; Enum.Parse throws ArgumentException if that enum lacks the name.
			this.FireTableItemChangedEvent((TableItemRefColorParameterProperties)Enum.Parse(typeof(TableItemRefColorParameterProperties), property.ToString()));
		}

		#endregion

		//#**********************************************************************
		//# Internals
		//#**********************************************************************

		#region FireTableItemChangedEvent

		private void FireTableItemChangedEvent(TableItemRefColorParameterProperties property)
		{
			// This item is the sender, and the property tells listeners which value changed.
			this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefColorParameterProperties>(property));
		}

		#endregion

		//#**********************************************************************
		//#Overrides of DataTaskProcess
		//#**********************************************************************

		#region Process

		/// <inheritdoc />
		public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// The base handles its own properties first; tasks whose property is of another enum
			// type pass through here unchanged.
			base.Process(dataTaskRef, processType);

			if (dataTaskRef.Property is TableItemRefColorParameterProperties property)
			{
				switch (property)
				{

					case TableItemRefColorParameterProperties.Description:
						// Undo restores OldValue, any other process type applies NewValue; the
						// setter runs again, so the parent is marked modified and the event fires.
						this.Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
						break;

					default:
						// Every member of this enum other than Description reaches this throw.
						throw new ArgumentOutOfRangeException();
				}
			}
		}
		#endregion

		//#**********************************************************************
		//# Overrides of DataContract
		//#**********************************************************************

		#region Save

		public override YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// The schema decides the format version for this dataset.
			int version = schema[StorageDataIdentifier.dataset029];

			switch (version)
			{
				case -1:
					// Version -1 means this dataset is not stored, so nothing is written.
					return null;

				case 2:
					// An empty description is left out, and Load then keeps the field's initial
					// empty string.
					if (!string.IsNullOrEmpty(this.Description))
					{
						targetNode.SetAttributeValue("t0", this.Description);
					}
					// Element names n0 to n6 are not in field order (n2 KnitIn, n3 YarnCarrier, n5
					// KnitOut); Load uses the same pairing, so both must change together.
					targetNode.Add(this.additionalParameter.Save(schema, new YElement("n0")));
					targetNode.Add(this.borderProcessingParameter.Save(schema, new YElement("n1")));
					targetNode.Add(this.knitInParameter.Save(schema, new YElement("n2")));
					targetNode.Add(this.yarnCarrierParameter.Save(schema, new YElement("n3")));
					targetNode.Add(this.intarsiaBindingParameter.Save(schema, new YElement("n4")));
					targetNode.Add(this.knitOutParameter.Save(schema, new YElement("n5")));
					targetNode.Add(this.clampParameter.Save(schema, new YElement("n6")));
					// Base-class data is nested under "pb" and read back by base.Load.
					targetNode.Add(base.Save(schema, new YElement("pb")));

					// "v" is written only when something else was written, so an item with nothing
					// to store stays without attributes.
					if (targetNode.HasAttributes || targetNode.HasElements)
					{
						targetNode.SetAttributeValue("v", version);
					}

					break;

				default:
					// Any version other than -1 and 2 throws, naming the type and the version.
					throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
			}

			// Because "v" is set whenever the node got an attribute or a child, the node is
			// returned exactly when something was written, otherwise null.
			return targetNode.HasAttributes ? targetNode : null;
		}
		#endregion

		#region Load

		public override bool Load(YElement node)
		{
			// The version is read from the node itself, not from a schema.
			int version = node.VersionAttribute();

			switch (version)
			{
				case 2:
					// Both iterators signal the end by returning -1 cast to XmlKind.
					for (XmlKind ia = node.AttribIteratorXmlKindFirst(); (int)ia != -1; ia = node.AttribIteratorXmlKindNext())
					{
						switch (ia)
						{
							case XmlKind.v:
								// "v" was already read into version.
								break;

							case XmlKind.t0:
								// Writes straight into the field, bypassing the setter: no undo
								// task, no modified mark and no event. A failed read is reported
								// and loading continues.
								if (!node.AttribIteratorValue(out this.description))
								{
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								}
								break;

							default:
								// Unknown attributes are reported as ignored and do not stop
								// loading.
								FileReportWriter.AddWarning(node.Name.LocalName, ia, FileReport.WarningType.ValueIgnored);
								break;
						}
					}

					YElement element;
					for (XmlKind ie = node.ElementIteratorXmlKindFirst(out element); (int)ie != -1; ie = node.ElementIteratorXmlKindNext(element))
					{
						switch (ie)
						{
							case XmlKind.n0:
								// A child that fails to load aborts the whole load with false;
								// parts read earlier keep their loaded values.
								if (!this.additionalParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.n1:
								if (!this.borderProcessingParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.n2:
								if (!this.knitInParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.n3:
								if (!this.yarnCarrierParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.n4:
								if (!this.intarsiaBindingParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.n5:
								if (!this.knitOutParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.n6:
								if (!this.clampParameter.Load(element))
								{
									return false;
								}
								break;

							case XmlKind.pb:
								if (!base.Load(element))
								{
									return false;
								}
								break;

							default:
								// Unknown child elements are reported as ignored and skipped.
								FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
								break;
						}
					}
					break;

				case -1:
					// -1 marks a node without a usable version, reported as the wrong node and
					// rejected.
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;

				default:
					// Any other version is reported as unsupported, nothing is read, and the
					// method falls through to return true.
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					break;
			}
			return true;
		}
		#endregion
	}
}
