/*
 * Writes a source shape's shape-line defaults into the matching target shape's line table as
 * explicit per-line values. This happens only where a source line leaves a setting unset and the
 * two shapes' grading defaults differ. UpdateDefaultsInLineTable walks the source table, finds the
 * target item with the same key, and fills each unset field. Knitting-element references go
 * through GetDifferentDefaultUnionKeKeyOrId, which yields null when both defaults denote the same
 * element. The target table must hold an item under every key of a top-level source item.
 */
using System;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Localizing;

internal partial class Localizer : ILocalizer
{
    private void UpdateDefaultsInLineTable([NotNull] ISingleShapeData sourceSingleShape, [NotNull] ISingleShapeData targetSingleShape)
    {
        ITableRefShapeLine tableRefShapeLine = sourceSingleShape.TableShapeLine;
        ITableRefShapeLine tableRefShapeLine2 = targetSingleShape.TableShapeLine;
        IDefaultShapeLineValueData defaultShapeLineValues = sourceSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
        IDefaultShapeLineValueData defaultShapeLineValues2 = targetSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
        var moduleCollection = sourceSingleShape.PatternProject.ModuleCollection;
        var moduleCollection2 = targetSingleShape.PatternProject.ModuleCollection;
        // Sub-items are skipped, so only top-level lines receive the source defaults.
        foreach (ITableItemRefShapeLine item in tableRefShapeLine)
        {
            if (item.IsSubItem)
            {
                continue;
            }

            ITableItemRefShapeLine tableItemRefShapeLine = tableRefShapeLine2[item.Key];
            // A fade-out filling is either a knitting element or a pattern element, so a default
            // is applied only when the source line sets neither. The knitting-element default
            // takes precedence whenever it is non-empty. The helper alone decides whether it
            // differs from the target's default.
            if (!item.FadeOut.FillingKnittingElementKeyOrId.HasValue && !item.FadeOut.FillingPatternElementKeyOrId.HasValue && !defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId.IsEmpty)
            {
                tableItemRefShapeLine.FadeOut.FillingKnittingElementKeyOrId = GetDifferentDefaultUnionKeKeyOrId(moduleCollection, moduleCollection2, defaultShapeLineValues.FadeOutFillingKnittingElementKeyOrId, defaultShapeLineValues2.FadeOutFillingKnittingElementKeyOrId);
            }
            else if (!item.FadeOut.FillingKnittingElementKeyOrId.HasValue && !item.FadeOut.FillingPatternElementKeyOrId.HasValue && !defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId.IsEmpty && defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId != defaultShapeLineValues2.FadeOutFillingPatternElementKeyOrId)
            {
                // The pattern-element branch has no helper, so it compares the two defaults
                // directly before writing the source value.
                tableItemRefShapeLine.FadeOut.FillingPatternElementKeyOrId = defaultShapeLineValues.FadeOutFillingPatternElementKeyOrId;
            }

            // Plain values are written only when the defaults differ. When they are equal, the
            // target field is left untouched and keeps inheriting its own equal default.
            if (!item.FadeOut.Width.HasValue && defaultShapeLineValues.FadeOutWidth != defaultShapeLineValues2.FadeOutWidth)
            {
                tableItemRefShapeLine.FadeOut.Width = defaultShapeLineValues.FadeOutWidth;
            }

            // Unlike widths, element references are assigned without a guard. When the helper
            // finds both defaults equivalent it returns null, and that null is stored in the
            // target field.
            if (!item.BindOffKnittingElement.HasValue)
            {
                tableItemRefShapeLine.BindOffKnittingElement = GetDifferentDefaultUnionKeKeyOrId(moduleCollection, moduleCollection2, defaultShapeLineValues.BindOffKnittingElement, defaultShapeLineValues2.BindOffKnittingElement);
            }

            if (!item.Narrowing.FillingUnionKeyOrId.HasValue)
            {
                tableItemRefShapeLine.Narrowing.FillingUnionKeyOrId = GetDifferentDefaultUnionKeKeyOrId(moduleCollection, moduleCollection2, defaultShapeLineValues.NarrowingFillingUnionKeyOrId, defaultShapeLineValues2.NarrowingFillingUnionKeyOrId);
            }

            if (!item.Narrowing.Width.HasValue && defaultShapeLineValues.NarrowingWidth != defaultShapeLineValues2.NarrowingWidth)
            {
                tableItemRefShapeLine.Narrowing.Width = defaultShapeLineValues.NarrowingWidth;
            }

            if (!item.Narrowing.ShapeNarrowingLook.HasValue && defaultShapeLineValues.NarrowingShapeNarrowingLook != defaultShapeLineValues2.NarrowingShapeNarrowingLook)
            {
                tableItemRefShapeLine.Narrowing.ShapeNarrowingLook = defaultShapeLineValues.NarrowingShapeNarrowingLook;
            }

            if (!item.MultiStepNarrowing.FillingUnionKeyOrId.HasValue)
            {
                tableItemRefShapeLine.MultiStepNarrowing.FillingUnionKeyOrId = GetDifferentDefaultUnionKeKeyOrId(moduleCollection, moduleCollection2, defaultShapeLineValues.MultiStepNarrowingFillingUnionKeyOrId, defaultShapeLineValues2.MultiStepNarrowingFillingUnionKeyOrId);
            }

            if (!item.Widening.FillingUnionKeyOrId.HasValue)
            {
                tableItemRefShapeLine.Widening.FillingUnionKeyOrId = GetDifferentDefaultUnionKeKeyOrId(moduleCollection, moduleCollection2, defaultShapeLineValues.WideningFillingUnionKeyOrId, defaultShapeLineValues2.WideningFillingUnionKeyOrId);
            }

            if (!item.Widening.Width.HasValue && defaultShapeLineValues.WideningWidth != defaultShapeLineValues2.WideningWidth)
            {
                tableItemRefShapeLine.Widening.Width = defaultShapeLineValues.WideningWidth;
            }

            if (!item.MultiStepWidening.FillingUnionKeyOrId.HasValue)
            {
                tableItemRefShapeLine.MultiStepWidening.FillingUnionKeyOrId = GetDifferentDefaultUnionKeKeyOrId(moduleCollection, moduleCollection2, defaultShapeLineValues.MultiStepWideningFillingUnionKeyOrId, defaultShapeLineValues2.MultiStepWideningFillingUnionKeyOrId);
            }

            // Only the Key parts of the two border defaults are compared, but the whole source
            // value is copied when they differ.
            if (!item.StitchLengthBorderKeyFront.HasValue && defaultShapeLineValues.StitchLengthBorderKeyFront.Key != defaultShapeLineValues2.StitchLengthBorderKeyFront.Key)
            {
                tableItemRefShapeLine.StitchLengthBorderKeyFront = defaultShapeLineValues.StitchLengthBorderKeyFront;
            }

            if (!item.StitchLengthBorderKeyRear.HasValue && defaultShapeLineValues.StitchLengthBorderKeyRear.Key != defaultShapeLineValues2.StitchLengthBorderKeyRear.Key)
            {
                tableItemRefShapeLine.StitchLengthBorderKeyRear = defaultShapeLineValues.StitchLengthBorderKeyRear;
            }

            if (!item.StitchLengthBorderWidthFront.HasValue && defaultShapeLineValues.StitchLengthBorderWidthFront != defaultShapeLineValues2.StitchLengthBorderWidthFront)
            {
                tableItemRefShapeLine.StitchLengthBorderWidthFront = defaultShapeLineValues.StitchLengthBorderWidthFront;
            }

            if (!item.StitchLengthBorderWidthRear.HasValue && defaultShapeLineValues.StitchLengthBorderWidthRear != defaultShapeLineValues2.StitchLengthBorderWidthRear)
            {
                tableItemRefShapeLine.StitchLengthBorderWidthRear = defaultShapeLineValues.StitchLengthBorderWidthRear;
            }
        }
    }

    /// <summary>
    /// Returns the source default when it names a different knitting element than the target
    /// default, and null when both resolve to the same element. Each value may hold either a module
    /// key or an element Id.
    /// </summary>
    private UnionKeKeyOrId? GetDifferentDefaultUnionKeKeyOrId([NotNull] IModuleCollection sourceKeCollection, [NotNull] IModuleCollection targetKeCollection, UnionKeKeyOrId soureKeKeyOrId, UnionKeKeyOrId targetKeKeyOrId)
    {
        // When both values use the same form, whether both keys or both Ids, a plain equality
        // check is enough.
        if (soureKeKeyOrId.IsKey == targetKeKeyOrId.IsKey)
        {
            if (soureKeKeyOrId != targetKeKeyOrId)
            {
                return soureKeKeyOrId;
            }

            return null;
        }

        // For mixed forms, a key is resolved through its own shape's module collection to the
        // module's element Id. For example, a source key is looked up in the source collection and
        // its Id is compared against a target value that already holds an Id.
        Guid guid = (soureKeKeyOrId.IsKey ? ((IKnittingElementBaseData)sourceKeCollection.GetModuleRegionHost(soureKeKeyOrId.Key).Module).Id : soureKeKeyOrId.Id);
        Guid guid2 = (targetKeKeyOrId.IsKey ? ((IKnittingElementBaseData)targetKeCollection.GetModuleRegionHost(targetKeKeyOrId.Key).Module).Id : targetKeKeyOrId.Id);
        // The same Id still counts as different if the mirror kind or knitting technology differs.
        if (guid == guid2 && soureKeKeyOrId.MirrorKind == targetKeKeyOrId.MirrorKind && soureKeKeyOrId.KnittingTechnology == targetKeKeyOrId.KnittingTechnology)
        {
            return null;
        }

        // The source value is returned in its original form, not the resolved Id.
        return soureKeKeyOrId;
    }
}
