/*
 * Holds one pattern-specific entry of a table item: a key naming a single pattern plus a
 * description and optional left and right home positions. Each property setter does the same steps
 * in a fixed order: it records a transaction task, stores the value, marks the owning item
 * modified, raises NodeChanged and, depending on IoStatus, publishes a modify message. Process
 * replays recorded tasks for undo or redo through those same setters. Save and Load persist the
 * node as attributes t0 to t3 plus a version attribute v, while InitDefaults and Load write fields
 * directly and skip the setter side effects.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
	internal class TableItemRefNodeYc : ITableItemRefNodeYc
	{
		/// <summary>
		/// Backs NodeChanged; FireChangedEvent is the only place it is raised.
		/// </summary>
		[NotNull]
		private readonly WeakEvent changedEvent = new WeakEvent();

		#region Fields

		/// <summary>
		/// Set by the constructor and by Load's t0 attribute; FindSinglePattern matches its Key
		/// against the patterns of the owning order.
		/// </summary>
		private Key16 singlePatternKey;
		/// <summary>
		/// May be null, so every use goes through a null-conditional; Relocate replaces it.
		/// </summary>
		private TableItemRefYc tableItemYc;

		private string description;
		private byte? leftHomePosition;
		private byte? rightHomePosition;

		#endregion

		#region Constructor

		public TableItemRefNodeYc(TableItemRefYc tableItemYc, Key16 singlePatternKey)
		{
			this.tableItemYc = tableItemYc;
			this.singlePatternKey = singlePatternKey;
		}

		#endregion

		#region Event

		/// <inheritdoc />
		public event EventHandler<EventArgs<TableItemRefNodeYcProperties>> NodeChanged
		{
			add => changedEvent.Add(value);
			remove => changedEvent.Remove(value);
		}

		#endregion

		#region Properties

		[CanBeNull]
		internal TableItemRefYc TableItemYc => tableItemYc;

		#endregion

		#region Methods

		/// <summary>
		/// Assigns the fields directly, so no transaction task, event or modified flag results.
		/// Without this call the constructor leaves the description and positions null, and Save
		/// omits them; after it, Save writes t2 and t3 as 0.
		/// </summary>
		internal void InitDefaults()
		{
			description = string.Empty;
			leftHomePosition = 0;
			rightHomePosition = 0;
		}

		#region ITableItemRefNodeYc

		public string Description
		{
			get => description;
			set
			{
				if (description != value)
				{
					// The task is recorded before the field changes so that it captures the
					// previous value for undo.
					AddTransactionTask(description, value, TableItemRefNodeYcProperties.Description);

					description = value;

					tableItemYc?.SetModified();

					FireChangedEvent(TableItemRefNodeYcProperties.Description);

					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(this));
					}
				}
			}
		}

		public byte? LeftHomePosition
		{
			get => leftHomePosition;
			set
			{
				if (leftHomePosition != value)
				{
					AddTransactionTask(leftHomePosition, value, TableItemRefNodeYcProperties.LeftHomePosition);

					leftHomePosition = value;

					tableItemYc?.SetModified();

					FireChangedEvent(TableItemRefNodeYcProperties.LeftHomePosition);

					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(this));
					}
				}
			}
		}

		public byte? RightHomePosition
		{
			get => rightHomePosition;
			set
			{
				// Compares through the property getter, which returns the same field as the other
				// setters compare.
				if (RightHomePosition != value)
				{
					AddTransactionTask(rightHomePosition, value, TableItemRefNodeYcProperties.RightHomePosition);

					rightHomePosition = value;

					tableItemYc?.SetModified();

					FireChangedEvent(TableItemRefNodeYcProperties.RightHomePosition);

					if (IoStatus.IsSendModificationToOutOfDate)
					{
						EventAggregator.MultiPublish(new TableItemModifyMessage(this));
					}
				}
			}
		}

		public Key16 SinglePatternKey => singlePatternKey;

		public ISinglePatternData FindSinglePattern()
		{
			// A missing item, table or order anywhere in the chain yields null rather than an
			// exception.
			var order = tableItemYc?.Table?.Order;
			if (order is null) return null;

			// Returns the first pattern whose key value matches, or null when none does.
			return order.SinglePatterns.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
		}

		/// <summary>
		/// Assigns through the target's public properties, so whatever the target's setters do
		/// happens for each assignment.
		/// </summary>
		public void CopyTo(ITableItemRefNodeYc target)
		{
			target.Description = description;
			target.LeftHomePosition = leftHomePosition;
			target.RightHomePosition = rightHomePosition;
		}

		public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
		{
			// Throws InvalidCastException if mainNodeBase is another node type.
			var mainNode = (TableItemRefNodeYc)mainNodeBase;

			// Only values set on this node are compared; a null here counts as no difference.
			// Descriptions are compared by the text GetTextByGID returns for each, using an
			// ordinal comparison.
			if (description is object && string.CompareOrdinal(Translation.TranslationManager.GetTextByGID(description), Translation.TranslationManager.GetTextByGID(mainNode.description)) != 0) return true;

			if (leftHomePosition != null)
			{
				// Lifted comparison: if this node has 5 and the main node has null, they differ.
				int? lhs = this.leftHomePosition;
				int? rhs = mainNode.leftHomePosition;

				if (lhs != rhs) return true;
			}
			if (rightHomePosition != null)
			{
				int? lhs = this.rightHomePosition;
				int? rhs = mainNode.rightHomePosition;

				if (lhs != rhs) return true;
			}
			return false;
		}

		#endregion

		#region ITableItemRefNodeBase

		/// <inheritdoc />
		public bool IsEqual(ITableItemRefNodeBase other)
		{
			return IsEqualInternal(other, true);
		}

		/// <inheritdoc />
		public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
		{
			return IsEqualInternal(other, false);
		}

		#endregion

		internal void Relocate(TableItemRefYc modifyEnqueue)
		{
			tableItemYc = modifyEnqueue;
		}

		private void FireChangedEvent(TableItemRefNodeYcProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeYcProperties>(property));
		}

		private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
		{
			TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
		}

		private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
		{
			// A node of any other type is never equal.
			if (!(other is TableItemRefNodeYc otherNode)) return false;

			// Unlike IsDifferentToMainNode, a null position must also be null on the other node.
			if ((int?)otherNode.leftHomePosition != (int?)leftHomePosition) return false;
			if ((int?)otherNode.rightHomePosition != (int?)rightHomePosition) return false;

			if (withDescription && !Description.CompareDescriptions(otherNode.Description)) return false;

			return true;
		}

		///<inheritdoc/>
		public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
		{
			// Tasks recorded for a property of another enum are ignored.
			if (!(dataTaskRef.Property is TableItemRefNodeYcProperties property)) return;

			switch (property)
			{
				case TableItemRefNodeYcProperties.Description:
					// Going through the setter raises events and sets the modified flag on undo
					// and redo as well; the setter skips everything when the value already
					// matches.
					Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
					break;
				case TableItemRefNodeYcProperties.LeftHomePosition:
					LeftHomePosition = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
					break;
				case TableItemRefNodeYcProperties.RightHomePosition:
					RightHomePosition = processType == ProcessType.Undo ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
					break;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		#region Save

		/// <inheritdoc cref="ISaveRestore.Save"/>
		public YElement Save(IStorageSchema schema, YElement targetNode)
		{
			// Version -1 means the node is not saved, 1 writes attributes, and any other version
			// throws.
			switch (schema[StorageDataIdentifier.dataset227])
			{
				case -1:
					return null;
				case 1:
					// Default values are left out: a zero key, a null or empty description and
					// null positions.
					if (singlePatternKey.Key != 0) targetNode.SetAttributeValue((object)"t0", (int)singlePatternKey.Key);
					if (!string.IsNullOrEmpty(description)) targetNode.SetAttributeValue("t1", description);
					if (leftHomePosition != null) targetNode.SetAttributeValue((object)"t2", (object)leftHomePosition);
					if (rightHomePosition != null) targetNode.SetAttributeValue((object)"t3", (object)rightHomePosition);
					// v is added only when the node already has attributes, so a node with all
					// default values stays empty and Save returns null.
					if (targetNode.HasAttributes) targetNode.SetAttributeValue((object)"v", schema[StorageDataIdentifier.dataset227]);
					break;
				default: throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset227]);
			}

			return targetNode.HasAttributes ? targetNode : null;
		}

		#endregion

		#region Load

		/// <inheritdoc cref="ISaveRestore.Load"/>
		public bool Load(YElement node)
		{
			// -1 reports a wrong node and fails, 1 reads the attributes, and any other version
			// reports an unsupported version and fails.
			switch (node.VersionAttribute())
			{
				case -1:
					FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
					return false;
				case 1:
					// Values go straight into the fields, bypassing the setters, so loading
					// records no transactions and raises no events.
					for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
					{
						switch (kind)
						{
							case XmlKind.v:
								break;

							case XmlKind.t0:
								// Because the field is passed as an out argument, it is
								// overwritten even when the call reports failure.
								if (!node.AttribIteratorValue(out singlePatternKey))
									FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
								break;

							case XmlKind.t1:
								if (!node.AttribIteratorValue(out description))
									FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
								break;

							case XmlKind.t2:
								// Reading into a local first leaves the field unchanged when the
								// value is invalid.
								if (node.AttribIteratorValue(out byte leftHomePositionValue))
									leftHomePosition = leftHomePositionValue;
								else
									FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
								break;

							case XmlKind.t3:
								if (node.AttribIteratorValue(out byte rightHomePositionValue))
									rightHomePosition = rightHomePositionValue;
								else
									FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue);
								break;

							// Unknown attributes are reported as a warning and skipped, and
							// loading still succeeds.
							default: FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored); break;
						}
					}
					break;
				default:
					FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
					return false;
			}
			// Errors reported for individual values do not make Load return false.
			return true;
		}

		#endregion

		#endregion
	}
}
