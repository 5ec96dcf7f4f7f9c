using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>Data node that represents one item of a <see cref="TableItemRefStitchLengthSecond"/>.</summary>
[SuppressMessage("ReSharper", "PossibleUnintendedReferenceComparison")]
internal class TableItemRefNodeStitchLengthSecond : TableItemRefNodeBase, ITableItemRefNodeStitchLengthSecond
{
	private TableItemRefStitchLengthSecond tableItemStitchLengthSecond;
	private string description;
	private short? value;

	/// <summary>
	/// Listeners are held through a WeakEvent, so subscribing does not keep them alive.
	/// </summary>
	[JetBrains.Annotations.NotNull] private readonly WeakEvent changedEvent = new();

	/// <summary>Constructor</summary>
	/// <param name="tableItemStitchLengthSecond">Table of the data</param>
	/// <param name="singlePatternKey">Key of the data</param>
	public TableItemRefNodeStitchLengthSecond(TableItemRefStitchLengthSecond tableItemStitchLengthSecond, Key16 singlePatternKey)
	{
		this.tableItemStitchLengthSecond = tableItemStitchLengthSecond;
		this.singlePatternKey = singlePatternKey;
	}

	/// <summary>Node was changed event</summary>
	public event EventHandler<EventArgs<TableItemRefNodeStitchLengthSecondProperties>> NodeChanged
	{
		add => changedEvent.Add(value);
		remove => changedEvent.Remove(value);
	}

	/// <summary>Returns the table elements</summary>
	[JetBrains.Annotations.CanBeNull]
	internal TableItemRefStitchLengthSecond TableItemStitchLengthSecond => tableItemStitchLengthSecond;

	/// <summary>Fill node with default values</summary>
	internal void InitDefaults()
	{
		description = string.Empty;
		value = 0;
	}

	/// <summary>The the description of the <see cref="TableItemRefNodeStitchLengthSecond"/>.</summary>
	public string Description
	{
		get => description;
		set
		{
			// The order matters: the undo task captures the old value before the field is
			// overwritten, then the table is marked modified and listeners are notified.
			if (description != value)
			{
				AddTransactionTask(description, value, TableItemRefNodeStitchLengthSecondProperties.Description);
				description = value;
				// The table reference may be null, so a detached node can still be edited without
				// marking any table.
				tableItemStitchLengthSecond?.SetModified();
				FireChangedEvent(TableItemRefNodeStitchLengthSecondProperties.Description);
				EventAggregator.MultiPublish(new TableItemModifyMessage(this));
			}
		}
	}

	/// <summary>The second stitch length value of the <see cref="TableItemRefNodeStitchLengthSecond"/>.</summary>
	public short? Value
	{
		get => value;
		set
		{
			// Equal values return early, so no undo task, event or message is produced for a no-op
			// assignment.
			if (this.value != value)
			{
				AddTransactionTask(this.value, value, TableItemRefNodeStitchLengthSecondProperties.Value);
				this.value = value;
				tableItemStitchLengthSecond?.SetModified();
				FireChangedEvent(TableItemRefNodeStitchLengthSecondProperties.Value);
				EventAggregator.MultiPublish(new TableItemModifyMessage(this));
			}
		}
	}

	/// <summary>Returns the single pattern of the <see cref="TableItemRefStitchLengthSecond"/>.</summary>
	/// <returns>A single pattern data reference</returns>
	[JetBrains.Annotations.CanBeNull]
	public ISinglePatternData FindSinglePattern()
	{
		PatternProjectData patternProject = tableItemStitchLengthSecond?.Table?.PatternProject;
		if (patternProject == null)
		{
			return null;
		}

		PatternCollection collection = patternProject.PatternCollection;
		// The key is matched against patterns of all orders; null is returned when no project, no
		// collection or no match exists.
		return collection?.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == singlePatternKey.Key);
	}

	/// <summary>PatternProject of this item</summary>
	public override PatternProjectData PatternProject => tableItemStitchLengthSecond?.Table?.PatternProject;

	/// <summary>Copies the table item node</summary>
	/// <param name="target">The target</param>
	/// <param name="withEmptyDescription">Copies the description too, even if it is empty</param>
	public void CopyTo(ITableItemRefNodeStitchLengthSecond target, bool withEmptyDescription)
	{
		// An empty or null description is copied only on request, so by default the target keeps
		// its own text.
		if (!string.IsNullOrEmpty(description) || withEmptyDescription)
		{
			target.Description = description;
		}

		target.Value = value;
	}

	/// <summary>Checks if the node is different to the main node</summary>
	/// <param name="mainNodeBase">Main node</param>
	/// <returns>The result as <see cref="bool"/></returns>
	public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
	{
		// The cast throws when the main node is of another node type.
		TableItemRefNodeStitchLengthSecond mainNode = (TableItemRefNodeStitchLengthSecond)mainNodeBase;

		// Descriptions are compared by their translated text, so two IDs with the same translation
		// count as equal. A null description on this node is never reported as different.
		if (description != null && string.Compare(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainNode.description), StringComparison.Ordinal) != 0)
		{
			return true;
		}

		// ReSharper disable once ArrangeRedundantParentheses
		if (value.HasValue && value != mainNode.value)
		{
			return true;
		}

		return false;
	}

	/// <summary>Checks if the node is equal to another node</summary>
	/// <param name="other">Other node</param>
	/// <returns>The result as <see cref="bool"/></returns>
	public bool IsEqual(ITableItemRefNodeBase other) => IsEqualInternal(other, true);

	/// <summary>Checks if the node other node is equal (without description)</summary>
	/// <param name="other">The other node.</param>
	/// <returns>The result as <see cref="bool"/></returns>
	public bool IsEqualWithoutDescription(ITableItemRefNodeBase other) => IsEqualInternal(other, false);

	/// <summary>Relocate the modification queues to a new reference</summary>
	/// <param name="modifyEnqueue">The new modification queue</param>
	internal void Relocate(TableItemRefStitchLengthSecond modifyEnqueue) => tableItemStitchLengthSecond = modifyEnqueue;

	private void FireChangedEvent(TableItemRefNodeStitchLengthSecondProperties property) => changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeStitchLengthSecondProperties>(property));
	/// <summary>
	/// The task is recorded only when a transaction is open and the transaction manager instance
	/// exists.
	/// </summary>
	private void AddTransactionTask<T>(T oldValue, T newValue, Enum property) => TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);

	private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
	{
		if (other is not TableItemRefNodeStitchLengthSecond otherItem)
		{
			return false;
		}

		// Unlike IsDifferentToMainNode, null and a set value count as unequal here.
		if (otherItem.value != value)
		{
			return false;
		}

		if (withDescription && !Description.CompareDescriptions(otherItem.Description))
		{
			return false;
		}

		return true;
	}

	#region Transaction data
	/// <summary>Process the data for undo and redo</summary>
	/// <param name="dataTaskRef">The data task reference.</param>
	/// <param name="processType">The process type (undo / redo).</param>
	public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
	{
		// Tasks for other property enums are silently ignored; only an unknown member of this enum
		// throws.
		if (dataTaskRef.Property is TableItemRefNodeStitchLengthSecondProperties enumValue)
		{
			switch (enumValue)
			{
				case TableItemRefNodeStitchLengthSecondProperties.Description:
					// Going through the property setter records a new transaction task if one is
					// open, and raises the events as a normal edit does.
					Description = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
					break;
				case TableItemRefNodeStitchLengthSecondProperties.Value:
					Value = processType == ProcessType.Undo ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
	#endregion

	#region Save/Load
	/// <summary>Save class to the xml nodes</summary>
	/// <param name="schema">Storage schema</param>
	/// <param name="targetNode">Target xml node</param>
	/// <returns>The result element as <see cref="YElement"/></returns>
	public YElement Save(IStorageSchema schema, YElement targetNode)
	{
		// Returns null when the schema excludes this dataset (version -1); any version other than
		// 1 throws.
		int schemaVersion = schema[StorageDataIdentifier.dataset232];

		if (schemaVersion == -1)
		{
			return null;
		}

		if (schemaVersion == 1)
		{
			// A key of 0 is not written; on load a missing t0 leaves the key from the constructor
			// unchanged.
			if (singlePatternKey.Key != 0)
			{
				targetNode.SetAttributeValue("t0", (int)singlePatternKey.Key);
			}

			if (value.HasValue)
			{
				targetNode.SetAttributeValue("t1", value);
			}

			if (!string.IsNullOrEmpty(description))
			{
				targetNode.SetAttributeValue("t2", description);
			}

			// The version attribute is written only when some data attribute exists, so an
			// all-default node (key 0, no value, empty description) gets no attributes and Save
			// returns null for it.
			if (targetNode.HasAttributes || targetNode.HasElements)
			{
				targetNode.SetAttributeValue("v", schemaVersion);
			}
		}
		else
		{
			// Invalid version. This should never happen!
			throw new VersionNotFoundException(GetType().FullName + ": " + schemaVersion);
		}

		return targetNode.HasAttributes ? targetNode : null;
	}

	/// <summary>Loads the data</summary>
	/// <param name="node">Load xml node</param>
	/// <returns>The result as <see cref="bool"/></returns>
	public bool Load(YElement node)
	{
		// Only version 1 is read; any other version, including a missing attribute, is reported
		// and Load returns false without changing the node.
		if (node.VersionAttribute() == 1)
		{
			// Attributes are read in file order; unknown kinds only raise a warning, so newer
			// files still load.
			for (XmlKind nodeKind = node.AttribIteratorXmlKindFirst(); nodeKind != XmlKind.None; nodeKind = node.AttribIteratorXmlKindNext())
			{
				switch (nodeKind)
				{
					case XmlKind.v:
						break; // Ignore it in this method

					case XmlKind.t0:
						// On a parse failure the key may already be overwritten through the out
						// parameter, and only an error is reported.
						if (node.AttribIteratorValue(out singlePatternKey) == false)
						{
							FileReportWriter.AddError(node.Name.LocalName, nodeKind, FileReport.ErrorType.InvalidValue);
						}

						break;

					case XmlKind.t1:
						// A bad t1 keeps the previous value, so a node filled by InitDefaults
						// stays at 0.
						if (node.AttribIteratorValue(out short stitchLength))
						{
							value = stitchLength;
						}
						else
						{
							FileReportWriter.AddError(node.Name.LocalName, nodeKind, FileReport.ErrorType.InvalidValue);
						}

						break;

					case XmlKind.t2:
						// Loading writes the fields directly, so no undo entry, change event or
						// modify message is produced.
						if (node.AttribIteratorValue(out description) == false)
						{
							FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
						}

						break;

					default:
						FileReportWriter.AddWarning(node.Name.LocalName, nodeKind, FileReport.WarningType.ValueIgnored);
						break;
				}
			}
		}
		else
		{
			FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
			return false;
		}

		return true;
	}
	#endregion
}
