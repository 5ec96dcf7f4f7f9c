/*
 * Collects reclaiming table entries through Add and writes them into the project's reclaiming
 * table in one of two ways. The project overload appends each entry as a new setup item with a
 * fresh key. The collection overload looks for an existing Index-type item with the same PnpIndex
 * and writes the entry into per-single-pattern nodes. It keeps a node only while it differs from
 * the item's main node. When more than one single pattern already exists, each passed pattern gets
 * its own node; otherwise only the first pattern is handled, and without a node the main node
 * itself is overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;

/// <summary>
/// Custom node for containing Reclaiming import information.
/// </summary>
internal sealed class ReclaimingNode : NodeBase {
	/// <summary>
	/// Entries in the order Add received them; both WriteData overloads walk this list front to
	/// back.
	/// </summary>
	private readonly List<ITableItemRefReclaiming> items = [];

	/// <summary>
	/// Add item to the item list.
	/// </summary>
	/// <param name="item">Reclaiming entry.</param>
	public void Add(ITableItemRefReclaiming item) {
		items.Add(item);
	}

	/// <summary>
	/// Writes import data to single patterns.
	/// </summary>
	/// <param name="patternCollection">Current open pattern collection.</param>
	/// <param name="singlePatterns">Single patterns used for import.</param>
	/// <returns>True if import was successful, otherwise false.</returns>
	public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns) {
		var targetTable = patternCollection.PatternProject.TableReclaiming;
		// This count, not the length of singlePatterns, decides whether values go into per-pattern
		// nodes or may land in the shared main node.
		var numberOfExistingSinglePatterns = this.CountExistingSinglePatterns(patternCollection);

		foreach (var sourceItem in this.items) {
			if (numberOfExistingSinglePatterns > 1) {
				foreach (var singlePattern in singlePatterns) {
					// First match wins: the item must be Index-type with the same PnpIndex, and
					// either its key is used by this single pattern or it is marked as in setup.
					var targetItem =
						targetTable.FirstOrDefault(
							item => item.ItemType == TableItemReclaimingType.Index
									&& item.PnpIndex == sourceItem.PnpIndex
									&& (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key)
										|| item.IsInSetup));

					// With no matching item this pattern is skipped and nothing is created.
					if (targetItem != null) {
						var targetNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeReclaiming => tableItemRefNodeReclaiming.SinglePatternKey.Key == singlePattern.Key.Key);
						if (targetNode != null) {
							sourceItem.MainNode.CopyTo(targetNode);
							// A node whose values now equal the main node is dropped, so
							// per-pattern nodes only hold real deviations.
							if (targetNode.IsDifferentToMainNode(targetItem.MainNode) == false) {
								targetItem.RemoveNode(targetNode);
							}
						}
						else {
							// The new node is filled first and added only if it differs from the
							// main node; otherwise it is discarded.
							targetNode = targetItem.CreateNode(singlePattern.Key);
							sourceItem.MainNode.CopyTo(targetNode);
							if (targetNode.IsDifferentToMainNode(targetItem.MainNode)) {
								targetItem.AddNode(targetNode);
							}
						}
					}
				}
			}
			else {
				// Only the first pattern is used here; an empty array skips the entry.
				var singlePattern = singlePatterns.FirstOrDefault();
				if (singlePattern != null) {
					var targetItem =
						targetTable.FirstOrDefault(
							item => item.ItemType == TableItemReclaimingType.Index
									&& item.PnpIndex == sourceItem.PnpIndex
									&& (singlePattern.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key)
										|| item.IsInSetup));

					// Fallback: match by key usage anywhere in the project instead of in this
					// single pattern.
					if (targetItem == null) {
						targetItem =
							targetTable.FirstOrDefault(
								item => item.ItemType == TableItemReclaimingType.Index
										&& item.PnpIndex == sourceItem.PnpIndex
										&& (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key)
											|| item.IsInSetup));

						if (targetItem == null) {
							// Unlike the project overload, no item is created when nothing
							// matches.
							continue;
						}
					}


					var targetNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeReclaiming => tableItemRefNodeReclaiming.SinglePatternKey.Key == singlePattern.Key.Key);
					if (targetNode != null) {
						sourceItem.MainNode.CopyTo(targetNode);
						if (targetNode.IsDifferentToMainNode( targetItem.MainNode) == false) {
							targetItem.RemoveNode(targetNode);
						}
					}
					else {
						// Without a per-pattern node the import goes straight into the main node,
						// changing the value every pattern inherits.
						sourceItem.MainNode.CopyTo(targetItem.MainNode);
					}
				}
			}
		}

		// Returns true even when entries were skipped.
		return true;
	}

	/// <summary>
	/// Writes import data to pattern project.
	/// </summary>
	/// <param name="patternProjectData">Pattern project data.</param>
	/// <returns>Always true.</returns>
	public override bool WriteData(IPatternProjectData patternProjectData) {
		var targetTable = patternProjectData.TableReclaiming;

		foreach (var sourceItem in this.items) {
			var targetItem = targetTable.CreateItem();
			targetItem.Key = targetTable.GetNextFreeKey();
			sourceItem.CopyTo(targetItem, false);
			// Index type and IsInSetup make the item satisfy the collection overload's lookup even
			// when no pattern uses its key.
			targetItem.ItemType = TableItemReclaimingType.Index;
			targetItem.IsInSetup = true;
			targetTable.Add(targetItem);
		}

		return true;
	}
}
