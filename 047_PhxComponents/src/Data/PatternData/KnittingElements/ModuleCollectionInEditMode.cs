/*
 * Keeps editable copies of a pattern project's modules, one per original module, keyed by the
 * original's unflagged key. CreateCopyOfModule clones the project's module, registers the clone's
 * used information under the project, stores it and raises CollectionChanged; RemoveModule undoes
 * the registration, removes the copy and raises the event again. CompareModuleInEditMode checks a
 * copy against the project's current module, comparing metadata and then each row's state. Save
 * writes only the copies that this comparison reports as changed, and Load rebuilds copies from
 * XML and registers them the same way CreateCopyOfModule does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.KnittingElements;

[DebuggerDisplay("ModuleCollectionInEditMode: {knittingElements.Count} Strickelemente")]
internal class ModuleCollectionInEditMode : IModuleCollectionInEditMode
{
	/// <summary>
	/// Handler list behind CollectionChanged; the event accessors forward to it, and
	/// FireCollectionChangedEvent raises through it.
	/// </summary>
	private readonly WeakEvent collectionChangedEvent = new();

	/// <summary>
	/// Copies keyed by the original module's unflagged key; creation, removal and comparison all
	/// look up by that key, so there is at most one copy per original.
	/// </summary>
	private readonly Dictionary<Key16, ModuleData> knittingElements = new();

	private readonly PatternProject.PatternProjectData patternProject;

	public ModuleCollectionInEditMode([NotNull] PatternProject.PatternProjectData patternProject)
	{
		this.patternProject = patternProject;
	}

	public event EventHandler<EventArgs<ModuleCollectionInEditModeChangeType, IModuleData>>? CollectionChanged
	{
		add { collectionChangedEvent.Add(value!); }
		remove { collectionChangedEvent.Remove(value!); }
	}

	PatternProject.IPatternProjectData? IModuleCollectionInEditMode.PatternProject => patternProject;

	[NotNull]
	internal PatternProject.PatternProjectData PatternProject => patternProject;


	public IModuleData? CreateCopyOfModule(IModuleData originalModule) => 
		CreateCopyOfModule(originalModule.Key.UnFlaggedKey);

	/// <summary>
	/// Returns null when the project has no region host for the key or the clone is not a
	/// ModuleData. When a copy already exists, Added is raised again with that copy instead of
	/// cloning, so repeated calls return the same instance.
	/// </summary>
	public IModuleData? CreateCopyOfModule(Key16 originalModuleKey)
	{
		var originalModuleRegionHost = patternProject.ModuleCollection.GetModuleRegionHost(originalModuleKey);
		if (originalModuleRegionHost == null)
			return null;

		// The lookup uses the host module's own unflagged key rather than the argument, matching
		// the key used when storing below.
		if (knittingElements.TryGetValue(originalModuleRegionHost.Module.Key.UnFlaggedKey, out var existingModule))
		{
			FireCollectionChangedEvent(ModuleCollectionInEditModeChangeType.Added, existingModule);
			return existingModule;
		}

		var copy = originalModuleRegionHost.Module.PhxClone() as ModuleData;
		if (copy == null)
			return null;
		// The used information is refreshed from the clone's state before being attached as a
		// child of the project's used information; RemoveModule detaches it again.
		copy.StateData.UpdateUsedInformation();
		patternProject.UsedInformation.AddChild(copy.UsedInformation);
		knittingElements.Add(originalModuleRegionHost.Module.Key.UnFlaggedKey, copy);
		// Handlers run before IsInEditMode is set to true on the copy.
		FireCollectionChangedEvent(ModuleCollectionInEditModeChangeType.Added, copy);
		copy.IsInEditMode = true;
		return copy;
	}

	/// <summary>
	/// Each access builds a new list, so callers can change the collection while iterating the
	/// result.
	/// </summary>
	public IReadOnlyList<Key16> ModuleKeys => knittingElements.Keys.ToList();

	IReadOnlyList<IModuleData> IModuleCollectionInEditMode.Modules => knittingElements.Values.ToList();

	[NotNull]
	internal IReadOnlyList<ModuleData> KnittingElements => knittingElements.Values.ToList();

	public void RemoveModule(Key16 key)
	{
		// Unknown keys are ignored and raise no event. Clearing the original's selection and
		// detaching used information happen only while the project still has a module for the key;
		// the copy is removed and Removed is raised either way.
		if (knittingElements.TryGetValue(key, out var element))
		{
			var existingModuleRegionHost = patternProject.ModuleCollection.GetModuleRegionHost(key);
			var existingModule = existingModuleRegionHost?.Module;
			if (existingModule != null)
			{
				existingModule.StateData.ClearSelection();
				patternProject.UsedInformation.RemoveChild(element.UsedInformation);
			}
			knittingElements.Remove(key);
			FireCollectionChangedEvent(ModuleCollectionInEditModeChangeType.Removed, element);
		}
	}

	public void RemoveModule(IModuleData module) =>
		RemoveModule(module.Key.UnFlaggedKey);

	/// <summary>
	/// Always throws, whatever the task or process type.
	/// </summary>
	public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType) => 
		throw new NotSupportedException("Not available for undo");

	private void FireCollectionChangedEvent(ModuleCollectionInEditModeChangeType changeType, ModuleData item) =>
		collectionChangedEvent.FireEvent(this, new EventArgs<ModuleCollectionInEditModeChangeType, IModuleData>(changeType, item));


	/// <summary>
	/// Returns a result with nothing flagged when there is no copy or no project module for the
	/// key. The metadata flag ORs ten property comparisons, so any single difference sets it.
	/// </summary>
	public IModuleCompareResult? CompareModuleInEditMode(Key16 key)
	{
		var result = new ModuleCompareResult();

		if (!knittingElements.TryGetValue(key, out var module))
			return result;

		var otherModuleRegionHost = patternProject.ModuleCollection.GetModuleRegionHost(key);
		if (otherModuleRegionHost == null)
			return result;

		result.StateCompareResult = CompareStateInEditMode(key);

		var otherModule = otherModuleRegionHost.Module;
		result.IsMetaDataChanged = module.ModuleSubType != otherModule.ModuleSubType;
		result.IsMetaDataChanged |= module.IsCastOffDelayedForBindOffModules != otherModule.IsCastOffDelayedForBindOffModules;
		result.IsMetaDataChanged |= module.CastOffDelayedPatternRows != otherModule.CastOffDelayedPatternRows;
		result.IsMetaDataChanged |= module.MetaData.IsConnectionPointsHandledTogether != otherModule.MetaData.IsConnectionPointsHandledTogether;
		result.IsMetaDataChanged |= module.MetaData.HasConnections != otherModule.MetaData.HasConnections;
		result.IsMetaDataChanged |= module.MetaData.IsAttribTransfer1x1 != otherModule.MetaData.IsAttribTransfer1x1;
		result.IsMetaDataChanged |= module.MetaData.IsAttribTransferSurrounding != otherModule.MetaData.IsAttribTransferSurrounding;
		result.IsMetaDataChanged |= module.MetaData.IsAttribCombineCastOffAndTransfer != otherModule.MetaData.IsAttribCombineCastOffAndTransfer;
		result.IsMetaDataChanged |= module.MetaData.IsAttribKwTransferLayerSeparation != otherModule.MetaData.IsAttribKwTransferLayerSeparation;
		result.IsMetaDataChanged |= module.MetaData.IsAttribKwNoMoveOverLayers != otherModule.MetaData.IsAttribKwNoMoveOverLayers;

		return result;
	}

	/// <summary>
	/// The local function reports whether both rows hold equal control data of one kind, using the
	/// first row's Equals.
	/// </summary>
	private IStateCompareResult CompareStateInEditMode(Key16 key)
	{
		bool CompareControlData(State.IRowData firstRow, State.IRowData secondRow, State.ControlDataKind kind)
		{
			if (!firstRow.GetOrDefault<State.IControlDataBase>(kind).Equals(secondRow.GetOrDefault<State.IControlDataBase>(kind)))
				return false;
			return true;
		}

		var result = new StateCompareResult();

		if (!knittingElements.TryGetValue(key, out var module))
			return result;

		var otherModuleRegionHost = patternProject.ModuleCollection.GetModuleRegionHost(key);
		// A missing project module is reported as a height change.
		if (otherModuleRegionHost == null)
		{
			result.IsHeightChanged = true;
			return result;
		}

		var otherStateData = otherModuleRegionHost.Module.StateData;
		var stateData = module.StateData;

		if (otherStateData.NrOfNeedles != stateData.NrOfNeedles)
			result.IsWidthChanged = true;
		if (otherStateData.NrOfRows != stateData.NrOfRows)
			result.IsHeightChanged = true;

		// When the size result reports a change, the row-by-row comparison is skipped, because the
		// loop below reads both states with the same row and needle indexes.
		if (result.IsSizeChanged)
			return result;

		if (!otherStateData.Comments.SequenceEqual(stateData.Comments))
			result.IsCommentChanged = true;

		// Iterates the project module's rows. Each flag is tested only while still false, so once
		// set, its comparisons are skipped for later rows.
		for (var rowIndex = 0; rowIndex < otherStateData.NrOfRows; rowIndex++)
		{
			var firstRow = otherStateData.GetRowByIndex(rowIndex);
			var secondRow = stateData.GetRowByIndex(rowIndex);
			if (!result.IsAnyColorIndexChanged)
			{
				if (false /* !CompareArrays<Key16>(firstRow, secondRow, State.NeedleDataKind.NeedleColorOverride1): other version */ ||
				 false /* !CompareArrays<Key16>(firstRow, secondRow, State.NeedleDataKind.NeedleColorOverride2): other version */)
					result.IsAnyColorIndexChanged = true;
			}

			if (!result.IsAnyNeedleActionInfoChanged)
			{
				if (!CompareArrays<State.SymbolId>(firstRow, secondRow, State.NeedleDataKind.SymbolId) ||
				    false /* !CompareArrays<State.NeedleActionId>(firstRow, secondRow, State.NeedleDataKind.NeedleActionIdEven): other version */ ||
				    false /* !CompareArrays<State.NeedleActionId>(firstRow, secondRow, State.NeedleDataKind.NeedleActionIdOdd): other version */)
					result.IsAnyNeedleActionInfoChanged = true;
			}

			if (!result.IsAnyShapeInfoChanged)
			{
				if (!CompareArrays<KeKey16>(firstRow, secondRow, State.NeedleDataKind.KeKey) ||
				    !CompareArrays<FormFlags>(firstRow, secondRow, State.NeedleDataKind.FormFlags))
					result.IsAnyShapeInfoChanged = true;
			}

			if (!result.IsAnyNPJChanged)
			{
				if (false /* !CompareArrays<Key16>(firstRow, secondRow, State.NeedleDataKind.NeedlePositionKey): other version */ ||
				    false /* !CompareArrays<Key16>(firstRow, secondRow, State.NeedleDataKind.NeedleJackKey): other version */)
					result.IsAnyNPJChanged = true;
			}

			if (!result.IsAnyWarpInfoChanged)
			{
				if (false /* !CompareArrays<State.WarpRotationKind>(firstRow, secondRow, State.NeedleDataKind.NeedleRowWarpInfo): other version */ ||
				    false /* !CompareArrays<Key16>(firstRow, secondRow, State.NeedleDataKind.NeedleRowNeedleLookupInfoKey): other version */)
					result.IsAnyWarpInfoChanged = true;
			}

			if (!result.IsAnyNeedleRangeChanged)
			{
				if (!CompareArrays<State.NeedleRangeMark>(firstRow, secondRow, State.NeedleDataKind.NeedleRangeMarks))
					result.IsAnyNeedleRangeChanged = true;
			}

			// Repeats the needle range comparison, but records it only for rows that the copy
			// marks as technical.
			if (!result.IsAnyNeedleRangeChangedInTechnicRow && secondRow.IsTechnicalRow)
			{
				if (!CompareArrays<State.NeedleRangeMark>(firstRow, secondRow, State.NeedleDataKind.NeedleRangeMarks))
					result.IsAnyNeedleRangeChangedInTechnicRow = true;
			}

			if (!result.IsAnySystemModificationChanged)
			{
				if (false /* !CompareArrays<State.SystemModificationKind>(firstRow, secondRow, State.NeedleDataKind.SystemModificationKindEven): other version */ ||
				    false /* !CompareArrays<State.SystemModificationKind>(firstRow, secondRow, State.NeedleDataKind.SystemModificationKindOdd): other version */)
					result.IsAnySystemModificationChanged = true;
			}

			if (!result.IsAnyControlDataChanged)
			{
				// Walks every ControlDataKind value and stops at the first one that differs.
				foreach (State.ControlDataKind controlDataKind in Enum.GetValues(typeof(State.ControlDataKind)))
				{
					if ((false /* controlDataKind == State.ControlDataKind.CappingType: other version, no such member here */) || CompareControlData(firstRow, secondRow, controlDataKind))
						continue;
					result.IsAnyControlDataChanged = true;
					break;
				}
			}

			// A differing visual row number or design-row flag also counts as a control data
			// change.
			if (firstRow.VisualRowNumber != secondRow.VisualRowNumber)
				result.IsAnyControlDataChanged = true;

			if (firstRow.IsDesignRow != secondRow.IsDesignRow)
				result.IsAnyControlDataChanged = true;
		}

		return result;
	}

	/// <summary>
	/// Gets each row's buffer for the kind and compares the two element by element over the first
	/// buffer's length. For example, [a, b, c] against [a, x, c] returns false at index 1, and
	/// equal buffers return true.
	/// </summary>
	internal static bool CompareArrays<T>(State.IRowData firstRow, State.IRowData secondRow, State.NeedleDataKind kind) where T : struct
	{
		firstRow.GetOrDefault<State.INeedleDataBase<T>>(kind)
			.TryGetInternalBuffer(out var firstArray);
		secondRow.GetOrDefault<State.INeedleDataBase<T>>(kind)
			.TryGetInternalBuffer(out var secondArray);
		for (var needleIndex = 0; needleIndex < firstArray.Length; needleIndex++)
		{
			if (!firstArray[needleIndex].Equals(secondArray[needleIndex]))
				return false;
		}
		return true;
	}

	public string WorkingDirectory => patternProject.WorkingDirectory;
	/// <summary>
	/// A schema version of -1 means the dataset is not stored, so null is returned. Version 1
	/// writes each changed copy as a "k0" child and adds the "v" attribute only when the node has
	/// content. Any other version throws.
	/// </summary>
	public YElement Save(IStorageSchema schema, YElement targetNode)
	{
		var version = schema[StorageDataIdentifier.dataset285];
		if (version == -1)
			return null;

		if (version == 1)
		{
			foreach (var module in knittingElements.Values)
			{
				if (CompareModuleInEditMode(module.Key.UnFlaggedKey).IsChanged)
				{
					targetNode.Add(module.Save(schema, new YElement("k0")));
				}
			}

			if (targetNode.HasAttributes || targetNode.HasElements)
				targetNode.SetAttributeValue("v", version);
		}
		else
			throw new VersionNotFoundException(GetType().FullName + ": " + version);

		// When changed copies were written, the "v" attribute makes the node non-null. When
		// nothing changed and the target node has no attributes, null is returned.
		return targetNode.HasAttributes ? targetNode : null;
	}

	public bool Load(YElement node)
	{
		// A missing version attribute is reported as a wrong-node error, and loading fails.
		var version = node.VersionAttribute();
		if (version == -1)
		{
			FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
			return false;
		}
		
		if (version == 1)
		{
			// Only element children with children of their own are loaded as modules; other
			// children are reported as ignored values. A module that fails to load ends the method
			// with false, and copies loaded before it stay in the dictionary.
			for (var iteratorResult = node.ElementIteratorXmlKindFirst(out var child);
				iteratorResult != XmlKind.None;
				iteratorResult = node.ElementIteratorXmlKindNext(child))
			{
				if (iteratorResult == XmlKind.ElementWithChildren)
				{
					var module = new ModuleData(patternProject);
					if (!module.Load(child))
						return false;
					// Registers used information the same way CreateCopyOfModule does.
					module.StateData.UpdateUsedInformation();
					patternProject.UsedInformation.AddChild(module.UsedInformation);
					// Assigning through the indexer means a later child with the same key replaces
					// the earlier entry.
					knittingElements[module.Key.UnFlaggedKey] = module;
				}
				else
				{
					FileReportWriter.AddWarning(node.Name.LocalName, child.Name.LocalName, FileReport.WarningType.ValueIgnored);
				}
			}
		}
		else
		{
			// An unsupported version is reported as an error, but the method still returns true.
			FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
		}

		return true;
	}
}
