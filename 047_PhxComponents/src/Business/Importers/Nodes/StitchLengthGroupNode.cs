/*
 * Collects stitch length group values (index, value, description) through Add and writes them into
 * the stitch length group table. The project overload creates one new setup item per entry and
 * puts the raw value into both correction fields. The collection overload matches items by
 * NpgkIndex. Depending on the inherited IsMMValuesInSetup flag, it writes the value into the MM or
 * the NP correction field of a per-pattern node or of the main node. If that unit differs from the
 * collection's configured stitch length unit, a warning box is shown, and
 * IsDifferentUnitMessageDone keeps it from repeating. As in the other importers, more than one
 * existing single pattern means per-pattern nodes; otherwise only the first pattern is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.Nodes;

/// <summary>
/// Custom node for containing stitch length group information.
/// </summary>
internal sealed class StitchLengthGroupNode : NodeBase {
	#region Types.

	/// <summary>
	/// Stitch length group item.
	/// </summary>
	private struct StitchLengthGroupItem {
		/// <summary>
		/// Matched against the table item's NpgkIndex.
		/// </summary>
		public ushort Index;
		/// <summary>
		/// Written unchanged into a correction field; no unit conversion is applied anywhere in
		/// this node.
		/// </summary>
		public short Value;
		/// <summary>
		/// In the collection overload a null or empty description leaves the target's description
		/// untouched.
		/// </summary>
		public string Description;
	}

	#endregion // Types.


	#region Fields.

	/// <summary>
	/// Entries in Add order; duplicate indices are kept, so the later one overwrites the earlier
	/// one's target.
	/// </summary>
	private readonly List<StitchLengthGroupItem> items = [];

	#endregion // Fields.

	#region NodeBase overrides.

	/// <summary>
    /// Writes import data to single patterns.
    /// </summary>
    /// <param name="patternCollection">Current open pattern collection.</param>
    /// <param name="singlePatterns">Single patterns used for import.</param>
    /// <returns>True if import was successful, otherwise false.</returns>
    public override bool WriteData(IPatternCollection patternCollection, ISinglePatternData[] singlePatterns) {
        var targetTable = patternCollection.PatternProject.TableStitchLengthGroup;
        var numberOfExistingSinglePatterns = this.CountExistingSinglePatterns(patternCollection);
		// Compared against IsMMValuesInSetup to decide whether the unit warning is needed.
		var isMMUnit = patternCollection.PatternConfiguration.IsStitchLengthInMM;

		foreach (var sourceItem in this.items) {
            if (numberOfExistingSinglePatterns > 1) {
                foreach (var singlePattern in singlePatterns) {
					// Unlike the single-pattern branch, this lookup ignores key usage and setup
					// state and takes the first item with the same index.
					var targetItem = targetTable.FirstOrDefault(item => item.NpgkIndex == sourceItem.Index);

                    if (targetItem != null) {
						var targetNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeStitchLengthGroup => tableItemRefNodeStitchLengthGroup.SinglePatternKey.Key == singlePattern.Key.Key);
                        if (targetNode != null) {
                            // The warning does not stop the import; the value is still written
                            // into the field matching the setup's unit.
                            if (isMMUnit != IsMMValuesInSetup && !IsDifferentUnitMessageDone) {
								Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(Phx.Translation.TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString(),
												 Phx.Translation.TranslationManager.Translation["Warning"].ToString(),
												 System.Windows.MessageBoxButton.OK,
												 System.Windows.MessageBoxImage.Warning);

								IsDifferentUnitMessageDone = true;
							}

							// Only one of the two correction fields is written; the other keeps
							// its previous value.
							if (IsMMValuesInSetup) {
								targetNode.MmCorrectionValue = sourceItem.Value;
							}
							else {
								targetNode.NpCorrectionValue = sourceItem.Value;
							}

							if (!string.IsNullOrEmpty(sourceItem.Description)) {
								targetNode.Description = sourceItem.Description;
							}

							// A node equal to the main node after the update is removed, so only
							// deviating per-pattern nodes remain.
							if (targetNode.IsDifferentToMainNode( targetItem.MainNode) == false) {
                                targetItem.RemoveNode(targetNode);
                            }
                        }
                        else {
                            // The new node is attached only at the end, and only if it differs
                            // from the main node.
                            targetNode = targetItem.CreateNode(singlePattern);

							if (isMMUnit != IsMMValuesInSetup && !IsDifferentUnitMessageDone) {
								Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(Phx.Translation.TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString(),
												 Phx.Translation.TranslationManager.Translation["Warning"].ToString(),
												 System.Windows.MessageBoxButton.OK,
												 System.Windows.MessageBoxImage.Warning);

								IsDifferentUnitMessageDone = true;
							}

							if (IsMMValuesInSetup)
							{
								targetNode.MmCorrectionValue = sourceItem.Value;
							}
							else
							{
								targetNode.NpCorrectionValue = sourceItem.Value;
							}

							if (!string.IsNullOrEmpty(sourceItem.Description))
							{
								targetNode.Description = sourceItem.Description;
							}

							if (targetNode.IsDifferentToMainNode(targetItem.MainNode))
                            {
                                targetItem.AddNode(targetNode);
                            }
                        }
                    }
                }
            }
            else {
                // An empty array skips the entry.
                var singlePattern = singlePatterns.FirstOrDefault();
                if (singlePattern != null) {
					// Prefers an item whose key is used in the project or that is in setup; the
					// next line falls back to any item with the same index.
					var targetItem = targetTable.FirstOrDefault(item => item.NpgkIndex == sourceItem.Index
                                                    && (patternCollection.PatternProject.UsedInformation.IsTableKeyUsed(targetTable.Kind, item.Key)
                                                        || item.IsInSetup));

					targetItem ??= targetTable.FirstOrDefault(item => item.NpgkIndex == sourceItem.Index);

                    // With no item for this index the entry is skipped and nothing is created.
                    if (targetItem != null)
					{
						
						var targetNode = targetItem.Nodes.FirstOrDefault(tableItemRefNodeStitchLengthGroup => tableItemRefNodeStitchLengthGroup.SinglePatternKey.Key == singlePattern.Key.Key);

						if (targetNode != null) {
							if (isMMUnit != IsMMValuesInSetup && !IsDifferentUnitMessageDone) {
								Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(Phx.Translation.TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString(),
												 Phx.Translation.TranslationManager.Translation["Warning"].ToString(),
												 System.Windows.MessageBoxButton.OK,
												 System.Windows.MessageBoxImage.Warning);

								IsDifferentUnitMessageDone = true;
							}

							if (IsMMValuesInSetup)
							{
								targetNode.MmCorrectionValue = sourceItem.Value;
							}
							else
							{
								targetNode.NpCorrectionValue = sourceItem.Value;
							}

							if (!string.IsNullOrEmpty(sourceItem.Description))
							{
								targetNode.Description = sourceItem.Description;
							}

							if (targetNode.IsDifferentToMainNode(targetItem.MainNode) == false)
							{
								targetItem.RemoveNode(targetNode);
							}
						}
						else {
							// Without a per-pattern node the shared main node receives the value,
							// so every pattern without its own node inherits it.
							targetNode = targetItem.MainNode;

							if (isMMUnit != IsMMValuesInSetup && !IsDifferentUnitMessageDone) {
								Phx.Components.UI.Dialogs.Common.PhxMessageBox.Show(Phx.Translation.TranslationManager.Translation["ImportSetup_MsgBox_WrongNpMm"].ToString(),
												 Phx.Translation.TranslationManager.Translation["Warning"].ToString(),
												 System.Windows.MessageBoxButton.OK,
												 System.Windows.MessageBoxImage.Warning);

								IsDifferentUnitMessageDone = true;
							}

							if (IsMMValuesInSetup)
							{
								targetNode.MmCorrectionValue = sourceItem.Value;
							}
							else
							{
								targetNode.NpCorrectionValue = sourceItem.Value;
							}

							if (!string.IsNullOrEmpty(sourceItem.Description))
							{
								targetNode.Description = sourceItem.Description;
							}
						}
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
        var targetTable = patternProjectData.TableStitchLengthGroup;

        foreach (var sourceItem in this.items) {
			// One new item per entry, even if an item with the same NpgkIndex already exists.
			var targetItem = targetTable.CreateItem();
            targetItem.Key = targetTable.GetNextFreeKey();
			targetItem.NpgkIndex = sourceItem.Index;
			// The same raw value goes into both fields; for example, 25 becomes both NP 25 and MM
			// 25.
			targetItem.MainNode.NpCorrectionValue = sourceItem.Value;
			targetItem.MainNode.MmCorrectionValue = sourceItem.Value;
			// Copied even when null or empty, unlike the collection overload.
			targetItem.MainNode.Description = sourceItem.Description;
            // Marked as in setup so the single-pattern lookup of the collection overload can match
            // it without any key usage.
            targetItem.IsInSetup = true;
            targetTable.Add(targetItem);
        }

        return true;
    }

	/// <summary>
	/// Add stitch length group item to item list.
	/// </summary>
	/// <param name="index">Stitch length group index.</param>
	/// <param name="value">Stitch length group value.</param>
	/// <param name="description">Description</param>
	public void Add(ushort index, short value, string description) {
		// Appends without checking for an existing index; the struct copies the three values.
		items.Add(new StitchLengthGroupItem { Index = index, Value = value, Description = description});
	}

	#endregion // NodeBase overrides.
}
