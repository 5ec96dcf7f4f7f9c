/*
 * Carries table keys from a source pattern project into a target one, for stitch-length-second
 * entries and color entries, choosing for each key whether to reuse an existing target entry,
 * overwrite one, or add a new one under a possibly different key. The chosen target key is stored
 * per source key in the Localizer's mapping dictionaries (_mappingStitchLengthSecondKey,
 * _mappingColorKey), and later calls that reach the lookup return it. Color localizing also
 * carries the plating-color or multi-system-color entry across, passing the plating color's eight
 * Ypi keys through LocalizeYpiTableItem so they point into the target Ypi table.
 */
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Localizing
{
	internal partial class Localizer : ILocalizer
	{
		#region Private Methods
		/// <summary>
		/// Returns the target key that stands for source key `key`, adding or updating target items
		/// as needed; when a single pattern key is given, that pattern's node is copied under
		/// targetSinglePatternKey.
		/// </summary>
		private Key16 LocalizeStitchLengthSecondTableItem([NotNull] ITableRefStitchLengthSecond sourceTableStitchLengthSecond,
															[NotNull] ITableRefStitchLengthSecond targetTableStitchLengthSecond,
															Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
		{
			// Key 0 is passed through untouched and never recorded in the mapping.
			if (key.Key == 0)
			{
				return key;
			}

			// A key missing from the source still yields an item via CreateItem(key), so the steps
			// below always have something to compare and copy.
			var tableItemStitchLengthSecond = sourceTableStitchLengthSecond.ContainsKey(key)
																? sourceTableStitchLengthSecond[key]
																: sourceTableStitchLengthSecond.CreateItem(key);

			// An empty or null MatchingName skips name matching and goes straight to the key-based
			// rules.
			if (!string.IsNullOrEmpty(tableItemStitchLengthSecond.MatchingName))
			{
				// Reuse existing items with the same matching name
				ITableItemRefStitchLengthSecond matching =
								targetTableStitchLengthSecond.FirstOrDefault(item => string.CompareOrdinal(item.MatchingName,
									tableItemStitchLengthSecond.MatchingName) == 0);

				// A name match wins over everything below, including any mapping already recorded
				// for this key.
				if (matching != null)
				{
					// Recorded even when the match is not overwritable, so the source key is
					// redirected to the existing item without changing it.
					_mappingStitchLengthSecondKey[key] = matching.Key;
					// Item data is copied without nodes (flag false); the node of the source
					// single pattern alone is then re-keyed to the target single pattern and
					// added.
					if (matching.IsOverwritable)
					{
						tableItemStitchLengthSecond.CopyToWithoutSinglePatternNodes(matching, false);

						// Key 0 for the source single pattern means no node is carried across.
						if (sourceSinglePatternKey.Key != 0)
						{
							ITableItemRefNodeStitchLengthSecond sourceNode = tableItemStitchLengthSecond.Nodes.FirstOrDefault(
								item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
							if (sourceNode != null)
							{
								ITableItemRefNodeStitchLengthSecond newNode = matching.CreateNode(targetSinglePatternKey);
								sourceNode.CopyTo(newNode, true);
								matching.AddNode(newNode);
							}
						}
					}
					// Example: source key 7 named like target item 3 makes the mapping 7→3 and
					// returns 3.
					return matching.Key;
				}
			}

			// Prepared here but only added to the target when no earlier branch returns; the copy
			// with flag true differs from the overwrite copies below, which pass false.
			ITableItemRefStitchLengthSecond newTableItemStitchLengthSecond = sourceTableStitchLengthSecond.CreateItem();
			tableItemStitchLengthSecond.CopyToWithoutSinglePatternNodes(
				newTableItemStitchLengthSecond,
				true);

			// A key clash with the target is resolved by the rules below; without a clash the
			// source key is kept.
			if (targetTableStitchLengthSecond.ContainsKey(key))
			{
				// A key already handled in this run returns its earlier result, so repeated calls
				// do not add duplicates.
				if (_mappingStitchLengthSecondKey.TryGetValue(key, out Key16 old_key))
				{
					return old_key;
				}

				// Template items are kept as they are and the source key maps onto them unchanged.
				if (targetTableStitchLengthSecond[key].IsFromTemplate)
				{
					_mappingStitchLengthSecondKey[key] = key;
					return key;
				}

				// Both NpsIndex values set and different: neither branch below runs, so execution
				// drops to the new-key allocation.
				if (targetTableStitchLengthSecond[key].NpsIndex != null &&
					tableItemStitchLengthSecond.NpsIndex != null &&
					targetTableStitchLengthSecond[key].NpsIndex != tableItemStitchLengthSecond.NpsIndex)
				{
					// Create a new stitchlengthsecond
					;
				}
				else if ((targetTableStitchLengthSecond[key]).IsEqual(tableItemStitchLengthSecond))
				{
					// Check if they are equal

					// Update singlepattern node 
					if (sourceSinglePatternKey.Key != 0)
					{
						// Get the source node
						ITableItemRefNodeStitchLengthSecond sourceNode = tableItemStitchLengthSecond.Nodes.FirstOrDefault(
							item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);

						if (sourceNode != null)
						{
							ITableItemRefNodeStitchLengthSecond newNode = targetTableStitchLengthSecond[key].CreateNode(targetSinglePatternKey);
							sourceNode.CopyTo(newNode, true);
							targetTableStitchLengthSecond[key].AddNode(newNode);
						}
					}

					// Equal items share the key, so the mapping is the identity and only the
					// single-pattern node is added.
					_mappingStitchLengthSecondKey[key] = key;
					return tableItemStitchLengthSecond.Key;
				}
				else
				{
					// A differing target item is overwritten in place only if it is overwritable
					// and of the same ItemType; otherwise a new key is allocated.
					var targetItem = targetTableStitchLengthSecond[key];

					// item is not technically equal but maybe overwriteable

					if (targetItem.IsOverwritable && targetItem.ItemType == tableItemStitchLengthSecond.ItemType)
					{
						tableItemStitchLengthSecond.CopyToWithoutSinglePatternNodes(targetItem, false);

						if (sourceSinglePatternKey.Key != 0)
						{
							ITableItemRefNodeStitchLengthSecond sourceNode = tableItemStitchLengthSecond.Nodes.FirstOrDefault(
								item => item.SinglePatternKey.Key == sourceSinglePatternKey.Key);
							if (sourceNode != null)
							{
								ITableItemRefNodeStitchLengthSecond newNode = targetItem.CreateNode(targetSinglePatternKey);
								sourceNode.CopyTo(newNode, true);
								targetItem.AddNode(newNode);
							}
						}

						_mappingStitchLengthSecondKey[key] = key;
						return targetItem.Key;
					}
				}

				// Example: target already holds a different, non-overwritable item at 5 and
				// GetNextFreeKey gives 12, so the mapping becomes 5→12 and 12 is returned.
				newTableItemStitchLengthSecond.Key = targetTableStitchLengthSecond.GetNextFreeKey();
				_mappingStitchLengthSecondKey[key] = newTableItemStitchLengthSecond.Key;
			}
			else
			{
				// No clash: the item keeps the source key and the mapping is the identity.
				newTableItemStitchLengthSecond.Key = key;
				_mappingStitchLengthSecondKey[key] = newTableItemStitchLengthSecond.Key;
			}

			// Only the key-clash fall-through and the no-clash path reach this add.
			targetTableStitchLengthSecond.Add(newTableItemStitchLengthSecond);
			return newTableItemStitchLengthSecond.Key;
		}

		/// <summary>
		/// Returns the target key for source color key `key`; the result can differ from `key` when
		/// the target slot is referenced and holds a different plating or multi-system color.
		/// </summary>
		private Key16 LocalizeColorTableItem([NotNull] ITableRefColor sourceTableColor,
												[NotNull] ITableRefColor targetTableColor,
												Key16 sourceSinglePatternKey, Key16 targetSinglePatternKey, Key16 key)
		{
			// Key 0 and keys missing from the source are returned unchanged without touching the
			// mapping.
			if ((key.Key == 0) ||
				(!(sourceTableColor.ContainsKey(key))))
			{
				return key;
			}

			// Works on a clone so that setting its Key below does not alter the source table's
			// item.
			var tableItemColor = (sourceTableColor.ContainsKey(key)
														? sourceTableColor[key]
														: sourceTableColor.CreateItem(key)).PhxClone();

			// The plating, multi-system and Ypi tables are reached through each table's
			// PatternProject, so the source and target sides come from their own projects.
			var sourceTablePlatingColor = sourceTableColor.PatternProject.TablePlatingColor;
			var targetTablePlatingColor = targetTableColor.PatternProject.TablePlatingColor;

			var sourceTableMultiSystemColor = sourceTableColor.PatternProject.TableMultiSystemColor;
			var targetTableMultiSystemColor = targetTableColor.PatternProject.TableMultiSystemColor;

			var sourceTableYpi = sourceTableColor.PatternProject.TableYpi;
			var targetTableYpi = targetTableColor.PatternProject.TableYpi;

			// A key clash is resolved per color type; without a clash the clone is added under the
			// same key at the end.
			if (targetTableColor.ContainsKey(key))
			{
				// A key already handled in this run returns its earlier result.
				if (_mappingColorKey.TryGetValue(key, out Key16 old_key))
				{
					return old_key;
				}

				// Template colors in the target are kept and the key is mapped to the clone's key.
				if (targetTableColor[key].IsFromTemplate)
				{
					_mappingColorKey[key] = tableItemColor.Key;
					return tableItemColor.Key;
				}

				// create new color

				switch (tableItemColor.Key.GetTableColorType())
				{
					// When no target reference uses this color key, the target slot is overwritten
					// with the source data, since nothing in the target relies on its current
					// value.
					case TableColorTypes.PlatingColor:
						if (!targetTablePlatingColor.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Color, key).Any())
						{
							// With no source plating entry nothing is copied, and the key is still
							// mapped to itself below.
							if (sourceTablePlatingColor.ContainsKey(key))
							{
								// The plating item is created first so that the copy and the Ypi
								// updates below have a target.
								if (!targetTablePlatingColor.ContainsKey(key))
								{
									targetTablePlatingColor.Add(targetTablePlatingColor.CreateItem(key));
								}

								var targetTableItemPlatingColor = targetTablePlatingColor[key];
								sourceTablePlatingColor[key].CopyTo(targetTableItemPlatingColor, false);

								// Each of the eight Ypi keys goes through LocalizeYpiTableItem, so
								// it names the Ypi entry that ends up in the target table, not the
								// source's key.
								targetTableItemPlatingColor.Ypi1Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi1Key);

								targetTableItemPlatingColor.Ypi2Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi2Key);

								targetTableItemPlatingColor.Ypi3Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi3Key);

								targetTableItemPlatingColor.Ypi4Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi4Key);

								targetTableItemPlatingColor.Ypi5Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi5Key);

								targetTableItemPlatingColor.Ypi6Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi6Key);

								targetTableItemPlatingColor.Ypi7Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi7Key);

								targetTableItemPlatingColor.Ypi8Key = LocalizeYpiTableItem(
									sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
									sourceTablePlatingColor[key].Ypi8Key);

								// The color entry is overwritten too, so the target color and
								// plating tables agree at this key.
								sourceTableColor[key].CopyTo(targetTableColor[key], false);
							}
						}
						else
						{
							// The key is referenced in the target: the key is reused only if the
							// plating data already matches; otherwise another slot is sought.
							if (targetTablePlatingColor[key].IsEqual(sourceTablePlatingColor[key]))
							{
								tableItemColor.Key = key;
							}
							else
							{

								// First choice: any target plating entry equal to the source one,
								// whose key is reused with no copying.
								var sourceKey = targetTablePlatingColor.FirstOrDefault(tableItemRefPlatingColor =>
																						tableItemRefPlatingColor.IsEqual(sourceTablePlatingColor[key]));

								if (sourceKey != null)
								{
									tableItemColor.Key = sourceKey.Key;
								}
								else
								{
									// Second choice: the first target plating key that is
									// unreferenced and not yet the result of another mapping, so
									// two source colors never land on the same reused slot in one
									// run.
									Key16 targetKey = targetTablePlatingColor.Keys.FirstOrDefault(_key =>
										!targetTablePlatingColor.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Color, _key)
										.Any() &&
										!_mappingColorKey.ContainsValue(_key));

									// The Key16.Empty comparison tells whether FirstOrDefault
									// found a free slot.
									if (targetKey.Key != Key16.Empty.Key)
									{
										tableItemColor.Key = targetKey;
										ITableItemRefPlatingColor targetPlatingColor = targetTablePlatingColor[tableItemColor.Key];
										sourceTablePlatingColor[key].CopyTo(targetPlatingColor, false);

										targetPlatingColor.Ypi1Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi1Key);

										targetPlatingColor.Ypi2Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi2Key);

										targetPlatingColor.Ypi3Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi3Key);

										targetPlatingColor.Ypi4Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi4Key);

										targetPlatingColor.Ypi5Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi5Key);

										targetPlatingColor.Ypi6Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi6Key);

										targetPlatingColor.Ypi7Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi7Key);

										targetPlatingColor.Ypi8Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi8Key);


									}
									else
									{
										// Last choice: a fresh plating color key, with both the
										// plating item and the color item created for it.
										Key16 newPlatingColorKey = targetTableColor.GetNextFreePlatingColorKey();

										ITableItemRefPlatingColor targetPlatingColor = targetTablePlatingColor.CreateItem(newPlatingColorKey);
										targetTableColor.CreateItem(newPlatingColorKey);
										sourceTablePlatingColor[key].CopyTo(targetPlatingColor, false);

										targetPlatingColor.Ypi1Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi1Key);

										targetPlatingColor.Ypi2Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi2Key);

										targetPlatingColor.Ypi3Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi3Key);

										targetPlatingColor.Ypi4Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi4Key);

										targetPlatingColor.Ypi5Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi5Key);

										targetPlatingColor.Ypi6Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi6Key);

										targetPlatingColor.Ypi7Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi7Key);

										targetPlatingColor.Ypi8Key = LocalizeYpiTableItem(
											sourceTableYpi, targetTableYpi, sourceSinglePatternKey, targetSinglePatternKey,
											sourceTablePlatingColor[key].Ypi8Key);

										// The clone's key now holds the chosen target key, which
										// is recorded and returned after the switch.
										tableItemColor.Key = newPlatingColorKey;
									}
								}
							}
						}
						break;

					// Same steps as for plating colors, without Ypi keys; the unreferenced case
					// copies only when both multi-system tables hold the key.
					case TableColorTypes.MultiSystemColor:
						if (!targetTableMultiSystemColor.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Color, key).Any())
						{
							if (sourceTableMultiSystemColor.ContainsKey(key) &&
								targetTableMultiSystemColor.ContainsKey(key))
							{
								var targetTableItemMultiSystemColor = targetTableMultiSystemColor[key];
								sourceTableMultiSystemColor[key].CopyTo(targetTableItemMultiSystemColor, false);
								sourceTableColor[key].CopyTo(targetTableColor[key], false);
							}
						}
						else
						{
							// Equal data at the referenced key means the key is reused unchanged.
							if (targetTableMultiSystemColor[key].IsEqual(sourceTableMultiSystemColor[key]))
							{
								tableItemColor.Key = key;
							}
							else
							{

								var item = targetTableMultiSystemColor.FirstOrDefault(_item => _item.IsEqual(sourceTableMultiSystemColor[key]));

								if (item != null)
								{
									tableItemColor.Key = item.Key;
								}
								else
								{
									// As for plating colors, an unreferenced key not yet used as a
									// mapping target is reused before a new key is allocated.
									Key16 targetKey = targetTableMultiSystemColor.Keys.FirstOrDefault(_key =>
																	!targetTableMultiSystemColor.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Color,	_key).Any() &&
																	!_mappingColorKey.ContainsValue(_key));

									if (targetKey.Key != Key16.Empty.Key)
									{
										tableItemColor.Key = targetKey;
										ITableItemRefMultiSystemColor targetMultiSystemColor = targetTableMultiSystemColor[tableItemColor.Key];
										sourceTableMultiSystemColor[key].CopyTo(targetMultiSystemColor, false);
									}
									else
									{
										// Example: no equal or free slot exists, so a new key from
										// GetNextFreeMultiSystemColorKey, say 40, is created in
										// both tables and source key 9 maps to 40.
										Key16 newMultiSystemColorKey = targetTableColor.GetNextFreeMultiSystemColorKey();
										ITableItemRefMultiSystemColor targetMultiSystemColor = targetTableMultiSystemColor.CreateItem(newMultiSystemColorKey);
										targetTableColor.CreateItem(newMultiSystemColorKey);
										sourceTableMultiSystemColor[key].CopyTo(targetMultiSystemColor, false);
										tableItemColor.Key = newMultiSystemColorKey;
									}
								}
							}
						}
						break;
				}

				// Records where the colour ended up and returns that key.
				_mappingColorKey[key] = tableItemColor.Key;
				return tableItemColor.Key;
			}

			// No clash: the clone keeps the source key, is recorded as the identity mapping, and
			// is added to the target.
			tableItemColor.Key = key;
			_mappingColorKey[key] = tableItemColor.Key;
			targetTableColor.Add(tableItemColor);

			// fill special tables
			switch (key.GetTableColorType())
			{
				// The plating entry is copied only if the target lacks one; an existing target
				// entry at this key is left unchanged.
				case TableColorTypes.PlatingColor:
					if (!targetTablePlatingColor.ContainsKey(key))
					{
						ITableItemRefPlatingColor targetTableItemPlatingColor = targetTablePlatingColor.CreateItem(key);
						sourceTablePlatingColor[key].CopyTo(targetTableItemPlatingColor, false);
					}
					break;

				// Same rule for multi-system colors: copy from the source only when the target has
				// no entry yet.
				case TableColorTypes.MultiSystemColor:
					if (!targetTableMultiSystemColor.ContainsKey(key))
					{
						ITableItemRefMultiSystemColor targetTableItemMultiSystemColor = targetTableMultiSystemColor.CreateItem(key);
						sourceTableMultiSystemColor[key].CopyTo(targetTableItemMultiSystemColor, false);
					}
					break;
			}

			// On this path the returned key always equals the source key.
			return tableItemColor.Key;
		}
		#endregion
	}
}
