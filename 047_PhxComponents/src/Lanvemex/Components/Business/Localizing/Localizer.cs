/*
 * Copies the dimensionings and control dimensionings of one fabric piece from a source shape
 * collection's grading into a target shape collection's grading, together with the measurements
 * and formulas they reference. Source keys are turned into target keys through mapping
 * dictionaries held on the instance. The fabric piece and grading point mappings are only read
 * here, so they must already hold this piece's keys. The measurement and formula mappings are
 * filled here, so a source item referenced several times is copied once. Size-specific data from
 * the source's selected shape size is replicated to the target's shape sizes, and formula
 * expressions get their embedded measurement and formula keys rewritten to target keys.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using JetBrains.Annotations;

using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;



using Phx.Translation;

namespace Phx.Components.Business.Localizing
{
	internal partial class Localizer : ILocalizer
	{
		#region private methods
        /// <summary>
        /// Only source dimensionings that reference a measurement or a formula are copied; items
        /// with neither key are passed over. Each copy gets a fresh target key, the mapped fabric
        /// piece key and remapped grading points, and is appended to the target dimensioning table.
        /// </summary>
        private void LocalizeDimensionings(Key16 sourceFabricPieceKey, [NotNull] IShapeCollection sourceShapeCollection, [NotNull] IShapeCollection targetShapeCollection)
        {
            //Referenced tables
            ITableRefDimensioning targetTableDimensioning = targetShapeCollection.Grading.TableDimensioning;
            ITableRefMeasurement targetTableMeasurement = targetShapeCollection.Grading.TableMeasurement;
            ITableRefFormula targetTableFormula = targetShapeCollection.Grading.TableFormula;
            ITableRefMeasurement sourceTableMeasurement = sourceShapeCollection.Grading.TableMeasurement;
            ITableRefFormula sourceTableFormula = sourceShapeCollection.Grading.TableFormula;

            // Compares the raw key values, so a source item matches whenever its fabric piece key
            // value equals the requested one.
            foreach (var sourceTableItemDimensioning in sourceShapeCollection.Grading.TableDimensioning
                .Where(dim => dim.FabricPieceKey.Key == sourceFabricPieceKey.Key))
            {
                // When both a measurement key and a formula key are set, the measurement branch
                // wins and the formula is not localized.
                if (sourceTableItemDimensioning.MeasurementKey != null) // dimensioning with reference to measurement
                {
                    // The referenced measurement is read with the source table indexer, so the
                    // measurement key must exist in the source measurement table.
                    ITableItemRefMeasurement referencedMeasurementTableItem = sourceTableMeasurement[sourceTableItemDimensioning.MeasurementKey.Value];
                    //Dimensioning localizing
                    var newTableItemDimensioning = sourceTableItemDimensioning.PhxClone();
                    //Measurement localizing
                    var newMeasurementKey = LocalizeMeasurementTableItem(referencedMeasurementTableItem, sourceTableMeasurement, targetTableMeasurement);

                    // The key comes from the target table rather than the source, because source
                    // and target key ranges are independent.
                    newTableItemDimensioning.Key = targetTableDimensioning.GetNextFreeMainKey();
                    newTableItemDimensioning.FabricPieceKey = this._mappingFabricPieceKey[sourceFabricPieceKey];
                    newTableItemDimensioning.ShapeTypeControlId = Guid.Empty;
                    newTableItemDimensioning.MeasurementKey = newMeasurementKey;

                    // ToList takes a snapshot, so removing entries does not alter the sequence
                    // being enumerated; afterwards the clone holds no size-specific data.
                    foreach (var sizeSpecificDimensioningData in newTableItemDimensioning.SizeSpecificDimensioningDataCollection.ToList())
                    {
                        newTableItemDimensioning.RemoveSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                    }

                    // The source item's data for the source's selected shape size becomes the
                    // template for every target size; if the source item has no entry for that
                    // size, the copy is still added but with no size-specific data.
                    var sourceSizeSpecificDimensioning = sourceTableItemDimensioning.SizeSpecificDimensioningDataCollection.FirstOrDefault(d => d.ShapeSizeId.Equals(sourceShapeCollection.Grading.SelectedShapeSize.Id));

                    // Example: with target sizes S, M and L, three entries are created, each a
                    // copy of the template with its ShapeSizeId set to that target size.
                    foreach (var shapeSizeData in targetShapeCollection.ShapeSizes)
                    {
                        //no difference with or without kind of piece
                        if (sourceSizeSpecificDimensioning != null)
                        {
                            var newSizeSpecificDimensioning = newTableItemDimensioning.CreateSizeSpecificDimensioningData();
                            sourceSizeSpecificDimensioning.CopyTo(newSizeSpecificDimensioning);
                            newSizeSpecificDimensioning.ShapeSizeId = shapeSizeData.Id;
                            newTableItemDimensioning.AddSizeSpecificDimensioningData(newSizeSpecificDimensioning);
                        }
                    }
                    // Uses the indexer on the grading point mapping, so every start and end point
                    // of the concrete data must already be mapped.
                    foreach (var concreteDimensioningData in newTableItemDimensioning.ConcreteDimensioningDataCollection)
                    {
                        concreteDimensioningData.StartGradingPointKey = this._mappingGradingPointKey[concreteDimensioningData.StartGradingPointKey];
                        concreteDimensioningData.EndGradingPointKey = this._mappingGradingPointKey[concreteDimensioningData.EndGradingPointKey];
                    }

                    // Adds the copy only after all of its keys point into the target.
                    targetTableDimensioning.Add(newTableItemDimensioning);
                }
                else
                {
                    // Same steps as the measurement branch, except that the formula and the
                    // measurements it uses are localized instead.
                    if (sourceTableItemDimensioning.FormulaKey != null)// dimensioning with reference to formula
                    {
                        ITableItemRefFormula referencedFormulaTableItem = sourceTableFormula[sourceTableItemDimensioning.FormulaKey.Value];
                        //Dimensioning localizing
                        var newTableItemDimensioning = sourceTableItemDimensioning.PhxClone();
                        //Formula localizing
                        var newFormulaKey = LocalizeFormulaTableItem(referencedFormulaTableItem, sourceTableMeasurement, sourceTableFormula, targetTableMeasurement, targetTableFormula);

                        newTableItemDimensioning.Key = targetTableDimensioning.GetNextFreeMainKey();
                        newTableItemDimensioning.FabricPieceKey = this._mappingFabricPieceKey[sourceFabricPieceKey];
                        newTableItemDimensioning.ShapeTypeControlId = Guid.Empty;
                        newTableItemDimensioning.FormulaKey = newFormulaKey;

                        foreach (var sizeSpecificDimensioningData in newTableItemDimensioning.SizeSpecificDimensioningDataCollection.ToList())
                        {
                            newTableItemDimensioning.RemoveSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                        }

                        var sourceSizeSpecificDimensioning = sourceTableItemDimensioning.SizeSpecificDimensioningDataCollection.FirstOrDefault(d => d.ShapeSizeId.Equals(sourceShapeCollection.Grading.SelectedShapeSize.Id));

                        foreach (var shapeSizeData in targetShapeCollection.ShapeSizes)
                        {
                            //no difference with or without kind of piece
                            if (sourceSizeSpecificDimensioning != null)
                            {
                                var newSizeSpecificDimensioning = newTableItemDimensioning.CreateSizeSpecificDimensioningData();
                                sourceSizeSpecificDimensioning.CopyTo(newSizeSpecificDimensioning);
                                newSizeSpecificDimensioning.ShapeSizeId = shapeSizeData.Id;
                                newTableItemDimensioning.AddSizeSpecificDimensioningData(newSizeSpecificDimensioning);
                            }
                        }

                        foreach (var concreteDimensioningData in newTableItemDimensioning.ConcreteDimensioningDataCollection)
                        {
                            concreteDimensioningData.StartGradingPointKey = this._mappingGradingPointKey[concreteDimensioningData.StartGradingPointKey];
                            concreteDimensioningData.EndGradingPointKey = this._mappingGradingPointKey[concreteDimensioningData.EndGradingPointKey];
                        }

                        targetTableDimensioning.Add(newTableItemDimensioning);
                    }
                }
            }
        }

	    /// <summary>
	    /// Localization of control dimensioning.
	    /// </summary>
	    private void LocalizeControlDimensionings(Key16 sourceFabricPieceKey, [NotNull] IShapeCollection sourceShapeCollection, [NotNull] IShapeCollection targetShapeCollection)
        {
            //Referenced tables
            ITableRefControlDimensioning targetTableControlDimensioning = targetShapeCollection.Grading.TableControlDimensioning;
            // The source grading point table is needed because control dimensionings carry no
            // fabric piece key of their own.
            ITableRefControlDimensioning sourceTableControlDimensioning = sourceShapeCollection.Grading.TableControlDimensioning;
            ITableRefGradingPoint sourceTableGradingPoint = sourceShapeCollection.Grading.TableGradingPoint;

            // A control dimensioning belongs to the piece when its start grading point does; the
            // start key must exist in the source grading point table.
            foreach (var sourceTableControlDimensioningItem in sourceTableControlDimensioning.Where(dim => sourceTableGradingPoint[dim.StartGradingPointKey].FabricPieceKey.Key == sourceFabricPieceKey.Key))
            {
                // The clone becomes the target item, so from here on its collections are the ones
                // being read and changed.
                var targetTableItemControlDimensioning = sourceTableControlDimensioningItem.PhxClone();
                targetTableItemControlDimensioning.Key = targetTableControlDimensioning.GetNextFreeMainKey();

                // Unlike dimensionings, unmapped grading point keys are tolerated here and left
                // unchanged.
                if (_mappingGradingPointKey.TryGetValue(targetTableItemControlDimensioning.StartGradingPointKey, out var startGradingPointKey))
                {
                    targetTableItemControlDimensioning.StartGradingPointKey = startGradingPointKey;
                }
                if (_mappingGradingPointKey.TryGetValue(targetTableItemControlDimensioning.EndGradingPointKey, out var endGradingPointKey))
                {
                    targetTableItemControlDimensioning.EndGradingPointKey = endGradingPointKey;
                }

				// The template must be captured before the clone's size-specific collection is
				// emptied below.
				ISizeSpecificControlDimensioningData? sourceSizeSpecificControlDimensionings = null;
				//in case of no selected shapesize use the first 
				if(sourceShapeCollection.Grading.SelectedShapeSize == null || !targetTableItemControlDimensioning.SizeSpecificControlDimensioningDataCollection.Any(sizeSpecificControlDimensioningData => sizeSpecificControlDimensioningData.ShapeSizeId.Equals(sourceShapeCollection.Grading.SelectedShapeSize.Id)))
                {
					// Falls back to the first entry when there is no selected size or no entry for
					// it; with an empty collection the template is null and no size data is
					// created.
					sourceSizeSpecificControlDimensionings = targetTableItemControlDimensioning.SizeSpecificControlDimensioningDataCollection.FirstOrDefault();
                } else
                {
				    sourceSizeSpecificControlDimensionings = targetTableItemControlDimensioning.SizeSpecificControlDimensioningDataCollection.FirstOrDefault(d => d.ShapeSizeId.Equals(sourceShapeCollection.Grading.SelectedShapeSize.Id));
				}

                // Snapshot via ToList so removal during the loop is possible; the template
                // captured above is kept as a reference.
                foreach (var sizeSpecificControlDimensioningData in targetTableItemControlDimensioning.SizeSpecificControlDimensioningDataCollection.ToList())
                {
                    targetTableItemControlDimensioning.RemoveSizeSpecificControlDimensioningData(sizeSpecificControlDimensioningData);
                }

                // Each target size gets at most one copy of the template.
                foreach (var shapeSizeData in targetShapeCollection.ShapeSizes)
                {
                    //no difference with or without kind of piece
                    if (sourceSizeSpecificControlDimensionings != null)
                    {
					    //real coordinaten nutzen, weil nicht alle Formen in allen Grössen enthalten sind
					    if (true /* targetShapeCollection.PatternProject.ProjectKind != PatternProjectKind.RealCoordinates: other version */)
                        {
						    // Skips sizes whose single shapes lack the mapped fabric piece.
						    // Example: if the piece appears only in sizes S and M of S, M and L,
						    // entries are created for S and M only.
						    if (shapeSizeData.SingleShapes.All(singleShapeData => singleShapeData.FabricPieceKey.Key != this._mappingFabricPieceKey[sourceFabricPieceKey].Key))
                            {
                                continue; //do not insert control dimensioning data because not found fabric piece key in current shape size
                            }
                        }

                        var newSizeSpecificControlDimensioningData = targetTableItemControlDimensioning.CreateSizeSpecificControlDimensioningData();
						sourceSizeSpecificControlDimensionings.CopyTo(newSizeSpecificControlDimensioningData);
                        newSizeSpecificControlDimensioningData.ShapeSizeId = shapeSizeData.Id;
                        targetTableItemControlDimensioning.AddSizeSpecificControlDimensioningData(newSizeSpecificControlDimensioningData);
                    }
                }

                // The item is added even when no size-specific data was created for it.
                targetTableControlDimensioning.Add(targetTableItemControlDimensioning);
            }
        }

        /// <summary>
        /// Returns the target key for a source measurement, reusing an existing target item where
        /// possible, otherwise adding a copy with per-size data and a unique description.
        /// </summary>
        private Key16 LocalizeMeasurementTableItem([NotNull] ITableItemRefMeasurement sourceMeasurementTableItem, [NotNull] ITableRefMeasurement sourceMeasurementTable, [NotNull] ITableRefMeasurement targetTableMeasurement)
        {
			Key16 newKey = sourceMeasurementTableItem.Key;

            // A key whose value is zero is returned unchanged; nothing is copied or recorded for
            // it.
            if (newKey.Key == 0) return newKey;

            Key16 newMappingKey;
            // A source measurement already localized in this run maps straight to its earlier
            // target key.
            if (this._mappingMeasurementKey.TryGetValue(newKey, out newMappingKey))
            {
                newKey = newMappingKey;
                return newKey; // measurement already exists in target table -> use its key
            }

            // Reuse needs both the same key and the same description in the target; this path does
            // not record a mapping, so the check runs again on each call.
            if (targetTableMeasurement.ContainsKey(newKey) && targetTableMeasurement[newKey].Description.Equals(sourceMeasurementTableItem.Description)) // candidate to reuse: same key with same description -> reuse same key
            {
                return newKey;
            }

            // The cast is needed because the clone result is not typed as a measurement item.
            var newTableItemMeasurement = (ITableItemRefMeasurement)sourceMeasurementTableItem.PhxClone();

            // Otherwise the copy keeps the source key, since that key is still free in the target.
            if (targetTableMeasurement.ContainsKey(newKey))
            {
                // key already used by another item with different description or shape -> generate new key
                newTableItemMeasurement.Key = targetTableMeasurement.GetNextFreeMainKey();
            }
            newTableItemMeasurement.ShapeTypeControlId = Guid.Empty;

            // The template is taken from the clone before its collection is cleared; it selects
            // the entry of the source table's selected shape size.
            var sourceMeasurementTableItemSizeSpecificMeasurementOrFormulaDataForSelectedShapeSize = newTableItemMeasurement.SizeSpecificMeasurementOrFormulaDataCollection.FirstOrDefault(d => d.ShapeSizeId.Equals(sourceMeasurementTable.GradingData.SelectedShapeSize.Id));

		    foreach (var sizeSpecificMeasurementData in newTableItemMeasurement.SizeSpecificMeasurementOrFormulaDataCollection.ToList())
		    {
			    newTableItemMeasurement.RemoveSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementData);
		    }

		    // Replicates the template to every size of the target's shape collection; without a
		    // template the copy ends up with no size-specific data.
		    foreach (var shapeSizeData in targetTableMeasurement.GradingData.ShapeCollection.ShapeSizes)
		    {
			    if (sourceMeasurementTableItemSizeSpecificMeasurementOrFormulaDataForSelectedShapeSize != null)
			    {
				    var newSizeSpecificDimensioning = newTableItemMeasurement.CreateSizeSpecificMeasurementOrFormulaData();
				    sourceMeasurementTableItemSizeSpecificMeasurementOrFormulaDataForSelectedShapeSize.CopyTo(newSizeSpecificDimensioning);
				    newSizeSpecificDimensioning.ShapeSizeId = shapeSizeData.Id;
				    newTableItemMeasurement.AddSizeSpecificMeasurementOrFormulaData(newSizeSpecificDimensioning);
			    }
		    }

            // Renaming is needed only when the description is already used in the target table.
            if( targetTableMeasurement.Any(mea => mea.Description.Equals(newTableItemMeasurement.Description)) )
            {
                string tempName = TranslationManager.GetTextByGID(newTableItemMeasurement.Description);

                // Tries suffixes 1 to 65534 on the text returned by
                // TranslationManager.GetTextByGID. Example: if "Length" and "Length 1" exist, the
                // copy becomes "Length 2". If all suffixes are taken, the description is left
                // unchanged.
                for (int i = 1; i < 65535; i++)
                {
                    StringBuilder sb_testName = new StringBuilder();
                    sb_testName.Append(tempName);
                    sb_testName.Append(" ");
                    sb_testName.Append(i.ToString());

                    if (!targetTableMeasurement.Any(fp => fp.Description.Equals(sb_testName.ToString())))
                    {
                        newTableItemMeasurement.Description = sb_testName.ToString();
                        break;
                    }
                }
            }

            targetTableMeasurement.Add(newTableItemMeasurement);
            // Recording the mapping makes later calls for the same source measurement return this
            // key instead of adding another copy.
            _mappingMeasurementKey.Add(sourceMeasurementTableItem.Key, newTableItemMeasurement.Key);
            return newTableItemMeasurement.Key;
        }

        /// <summary>
        /// Returns the target key for a source formula, localizing first the measurements and then
        /// the formulas its expression depends on, and rewriting their key references inside the
        /// expression.
        /// </summary>
        private Key16 LocalizeFormulaTableItem([NotNull] ITableItemRefFormula sourceFormulaTableItem, [NotNull] ITableRefMeasurement sourceTableMeasurement, [NotNull] ITableRefFormula sourceTableFormula, [NotNull] ITableRefMeasurement targetTableMeasurement, [NotNull] ITableRefFormula targetTableFormula)
        {
			Key16 newKey = sourceFormulaTableItem.Key;

            // A key whose value is zero is returned unchanged; nothing is copied or recorded for
            // it.
            if (newKey.Key == 0) return newKey;

            Key16 newMappingKey;
            // A formula already localized in this run is not copied again.
            if (this._mappingFormulaKey.TryGetValue(newKey, out newMappingKey))
            {
                newKey = newMappingKey;
                return newKey; // formula already exists in target table -> use its key
            }

            // Reuse requires matching key, description and expression; the source expression is
            // compared before any key rewriting.
            if (targetTableFormula.ContainsKey(newKey) && targetTableFormula[newKey].Description.Equals(sourceFormulaTableItem.Description) && targetTableFormula[newKey].FormulaExpression.Equals(sourceFormulaTableItem.FormulaExpression)) // candidate to reuse: same key with same description and same formula -> reuse same key
            {
                return newKey;
            }

            var newTableItemFormula = (ITableItemRefFormula)sourceFormulaTableItem.PhxClone();
            // The grading service supplies the parser that lists which measurement and formula
            // keys an expression refers to.
            var grading = DependencyInjectionFactory.GetInstance<IShapingGrading>();

            // Measurement keys not found in the source table are left untouched in the expression.
            foreach (var dependentMeasurementKey in grading.MeasurementBusiness.GetDependentMeasurementKeys(newTableItemFormula.FormulaExpression))
            {
                if (sourceTableMeasurement.ContainsKey(dependentMeasurementKey))
                {
	                ITableItemRefMeasurement dependentSourceMeasurementTableItem = sourceTableMeasurement[dependentMeasurementKey];

                    var localizedMeasurementKey = LocalizeMeasurementTableItem(dependentSourceMeasurementTableItem, sourceTableMeasurement, targetTableMeasurement);

					// Text is rewritten only when the key actually changed, since an unchanged key
					// needs no replacement.
					if (dependentMeasurementKey.Key != localizedMeasurementKey.Key)
                    {
                        StringBuilder oldKeyText = new StringBuilder();
                        oldKeyText.Append("[M");
                        oldKeyText.Append(dependentMeasurementKey.ToString());
                        oldKeyText.Append("]");

                        StringBuilder newKeyText = new StringBuilder();
                        newKeyText.Append("[\u0001M");
                        newKeyText.Append(localizedMeasurementKey.ToString());
                        newKeyText.Append("]");

                        newTableItemFormula.FormulaExpression = newTableItemFormula.FormulaExpression.Replace(oldKeyText.ToString(), newKeyText.ToString());
                    }
                }
            }

            // Strips the markers once all measurement replacements are done, leaving ordinary
            // "[M…]" references.
            newTableItemFormula.FormulaExpression = newTableItemFormula.FormulaExpression.Replace("[\u0001M", "[M");

            // The expression now holds target measurement keys, but formula references are
            // unchanged, so the parsed formula keys are still source keys.
            foreach (var dependentFormulaKey in grading.MeasurementBusiness.GetDependentFormulaKeys(newTableItemFormula.FormulaExpression))
            {
                if (sourceTableFormula.ContainsKey(dependentFormulaKey))
                {
	                ITableItemRefFormula dependentSourceFormulaTableItem = sourceTableFormula[dependentFormulaKey];

                    // Recursion localizes dependent formulas first, so their target keys are known
                    // before this expression is rewritten.
                    var localizedFormulaKey = LocalizeFormulaTableItem(dependentSourceFormulaTableItem, sourceTableMeasurement, sourceTableFormula, targetTableMeasurement, targetTableFormula);

					// Compares the dependency's own key value with its target key to decide
					// whether a rewrite is needed.
					if (dependentSourceFormulaTableItem.Key.Key != localizedFormulaKey.Key)
                    {
                        StringBuilder oldKeyText = new StringBuilder();
                        oldKeyText.Append("[F");
                        oldKeyText.Append(dependentFormulaKey.ToString());
                        oldKeyText.Append("]");

                        StringBuilder newKeyText = new StringBuilder();
                        newKeyText.Append("[\u0001F");
                        newKeyText.Append(localizedFormulaKey.ToString());
                        newKeyText.Append("]");

                        newTableItemFormula.FormulaExpression = newTableItemFormula.FormulaExpression.Replace(oldKeyText.ToString(), newKeyText.ToString());
                    }
                }
            }

            // Removes the formula markers the same way, after every formula replacement is done.
            newTableItemFormula.FormulaExpression = newTableItemFormula.FormulaExpression.Replace("[\u0001F", "[F");

            // Checks the original source key; if it is free in the target, the copy keeps it.
            if (targetTableFormula.ContainsKey(newKey))
            {
                // key already used by another item with different description or shape -> generate new key
                newTableItemFormula.Key = targetTableFormula.GetNextFreeMainKey();
            }
            newTableItemFormula.ShapeTypeControlId = Guid.Empty;

            // Captures the template from the clone before the collection is cleared, using the
            // source formula table's selected shape size.
            var sourceFormulaTableItemSizeSpecificMeasurementOrFormulaDataForSelectedShapeSize = newTableItemFormula.SizeSpecificMeasurementOrFormulaDataCollection.FirstOrDefault(d => d.ShapeSizeId.Equals(sourceTableFormula.GradingData.SelectedShapeSize.Id));

            foreach (var sizeSpecificMeasurementData in newTableItemFormula.SizeSpecificMeasurementOrFormulaDataCollection.ToList())
            {
                newTableItemFormula.RemoveSizeSpecificMeasurementOrFormulaData(sizeSpecificMeasurementData);
            }

            // Replicates the template to every target shape size; without a template the formula
            // keeps no size-specific data.
            foreach (var shapeSizeData in targetTableFormula.GradingData.ShapeCollection.ShapeSizes)
            {
                if (sourceFormulaTableItemSizeSpecificMeasurementOrFormulaDataForSelectedShapeSize != null)
                {
                    var newSizeSpecificDimensioning = newTableItemFormula.CreateSizeSpecificMeasurementOrFormulaData();
                    sourceFormulaTableItemSizeSpecificMeasurementOrFormulaDataForSelectedShapeSize.CopyTo(newSizeSpecificDimensioning);
                    newSizeSpecificDimensioning.ShapeSizeId = shapeSizeData.Id;
                    newTableItemFormula.AddSizeSpecificMeasurementOrFormulaData(newSizeSpecificDimensioning);
                }
            }

            // Same renaming scheme as for measurements: a numeric suffix on the text returned by
            // TranslationManager.GetTextByGID until the description is unique in the target
            // formula table.
            if (targetTableFormula.Any(mea => mea.Description.Equals(newTableItemFormula.Description)))
            {
                string tempName = TranslationManager.GetTextByGID(newTableItemFormula.Description);

                for (int i = 1; i < 65535; i++)
                {
                    StringBuilder sb_testName = new StringBuilder();
                    sb_testName.Append(tempName);
                    sb_testName.Append(" ");
                    sb_testName.Append(i.ToString());


                    if (!targetTableFormula.Any(fp => fp.Description.Equals(sb_testName.ToString())))
                    {
                        newTableItemFormula.Description = sb_testName.ToString();
                        break;
                    }
                }
            }

            targetTableFormula.Add(newTableItemFormula);
            // The mapping is recorded only after the dependencies are done, so repeated calls for
            // this source formula reuse the target key.
            _mappingFormulaKey.Add(sourceFormulaTableItem.Key, newTableItemFormula.Key);
            return newTableItemFormula.Key;
        }
        #endregion
	}
}
