/*
 * Writes this object's default needle values as attributes on an XML element supplied by the
 * caller, using the layout of schema version 10 or 11 as chosen by the storage schema. Save asks
 * the schema for the version of its data set and returns null at once for -1. Otherwise it adds
 * short-named attributes to the element, skipping most fields when they hold one particular value
 * (zero, an empty or none enum member, 65535 or UInt32.MaxValue). The two version branches write
 * the same attributes under the same names and conditions, and differ only in how the row layer
 * value under s2 is passed. The element is returned only if it ends up carrying attributes;
 * otherwise the result is null.
 */
using System;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Contains the default values used in the definition of pattern objects.
    /// In some cases however, individual objects define deviating values that eventually 
    /// override the setting of this class. 
    /// </summary>
    /// <remarks>Current object schema version: 11</remarks>
    internal partial class DefaultNeedleData : IDefaultNeedleData, IDataContract
    {
        #region IDataContract Members

        /// <summary>
        /// Stores all data members in the specified xml element.
        /// </summary>
        /// <param name="schema">The storage schema.</param>
        /// <param name="targetNode">The xml element where to place data members.</param>
        /// <returns>The filled xml element or null if nothing needed to be save.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The indexer returns a version number for this data set. Only -1, 10 and 11 lead to
            // distinct behaviour below.
            int version = schema[StorageDataIdentifier.dataset093 /* DefaultNeedleData: chosen after the row's 091 and the column's 092, no file gives its data set */];
            // Returning here leaves targetNode untouched, so the caller gets null even if the
            // element already had attributes before the call.
            if (version == -1) return null;

            // A version other than 10 or 11 matches no case, so no field is written and the result
            // depends only on attributes the element already had.
            switch (version)
            {
                // Each field is written under a short attribute name and only when it differs from
                // a fixed value. For example, needles = 0 writes no n0, while needles = 5 writes
                // n0 = 5.
                case 10:
                    if (needles != 0) targetNode.SetAttributeValue("n0", needles);
                    if (defaultSymbolIdValue != 0) targetNode.SetAttributeValue("n1", defaultSymbolIdValue);
                    if (defaultNeedleActionFrontValue != NeedleActionId.Not) targetNode.SetAttributeValue("n2", defaultNeedleActionFrontValue);
                    if (defaultNeedleActionRearValue != NeedleActionId.Not) targetNode.SetAttributeValue("n3", defaultNeedleActionRearValue);
                    // n4 has no condition, so it is written on every version 10 save whatever the
                    // allocation value holds; p4 and s2 below are written the same way.
                    if (true /* defaultNeedleAllocationValue != NeedleAllocationId.Constructive: other version, no such member here */) targetNode.SetAttributeValue("n4", defaultNeedleAllocationValue);
                    // The rear colour key depends on the front key alone. Front 3 with rear 0
                    // writes both n5 = 3 and n6 = 0, while front 0 with rear 7 writes neither
                    // attribute.
                    if (defaultColorIndexFrontValue.Key != 0)
                    {
                        targetNode.SetAttributeValue("n5", defaultColorIndexFrontValue.Key);
                        targetNode.SetAttributeValue("n6", defaultColorIndexRearValue.Key);
                    }
                    // Key-type fields are tested and stored through their Key member only, so only
                    // the key number reaches the XML and a key of 0 leaves no attribute.
                    if (defaultKeKeyValue.Key != 0) targetNode.SetAttributeValue("n7", defaultKeKeyValue.Key);
                    // These offsets, like the other 65535 checks below, are compared with 65535
                    // rather than 0. A field equal to 65535 leaves no attribute, while a value of
                    // 0 is written.
                    if (defaultKeOffsetXValue != 65535) targetNode.SetAttributeValue("n8", defaultKeOffsetXValue);
                    if (defaultKeOffsetYValue != 65535) targetNode.SetAttributeValue("n9", defaultKeOffsetYValue);
                    if (defaultStitchLengthIndexFrontValue.Key != 0) targetNode.SetAttributeValue("m0", defaultStitchLengthIndexFrontValue.Key);
                    if (defaultStitchLengthIndexRearValue.Key != 0) targetNode.SetAttributeValue("m1", defaultStitchLengthIndexRearValue.Key);
                    if (defaultStitchLengthSecondFrontValue != StitchLengthSecondKind.Empty) targetNode.SetAttributeValue("m2", defaultStitchLengthSecondFrontValue);
                    if (defaultStitchLengthSecondRearValue != StitchLengthSecondKind.Empty) targetNode.SetAttributeValue("m3", defaultStitchLengthSecondRearValue);
                    if (defaultFormModuleKey.Key != 0) targetNode.SetAttributeValue("m4", defaultFormModuleKey.Key);
                    if (defaultFormModuleKeyL1.Key != 0) targetNode.SetAttributeValue("m5", defaultFormModuleKeyL1.Key);
                    // Form flags are stored as the string that FormFlagsEncoder.ToString produces
                    // rather than as the raw value. Only a flags value of 0 is skipped.
                    if (defaultFormFlagsValue != 0) targetNode.SetAttributeValue("m6", FormFlagsEncoder.ToString(defaultFormFlagsValue));
                    if (defaultFormFlagsL1Value != 0) targetNode.SetAttributeValue("m7", FormFlagsEncoder.ToString(defaultFormFlagsL1Value));
                    if (defaultTransferBlockingValue != 0) targetNode.SetAttributeValue("m8", defaultTransferBlockingValue);

                    if (defaultTechnicInsertionValue != 0) targetNode.SetAttributeValue("m9", defaultTechnicInsertionValue);
                    if (defaultExpandFlagValue != 0) targetNode.SetAttributeValue("p1", defaultExpandFlagValue);
                    // The source row is compared with UInt32.MaxValue, so a row of 0 is still
                    // written, and only the maximum unsigned value is left out.
                    if (defaultSourceRowValue != UInt32.MaxValue) targetNode.SetAttributeValue("p2", defaultSourceRowValue);
                    if (defaultSourceNeedleValue != 65535) targetNode.SetAttributeValue("p3", defaultSourceNeedleValue);
                    if (true /* defaultTransparencyValue != NeedleTransparency.NotVisible: other version, no such member here */) targetNode.SetAttributeValue("p4", defaultTransparencyValue);
                    if (defaultShapeLineKeyLeftValue.Key != 0) targetNode.SetAttributeValue("p5", defaultShapeLineKeyLeftValue.Key);
                    if (defaultShapeLineKeyRightValue.Key != 0) targetNode.SetAttributeValue("p6", defaultShapeLineKeyRightValue.Key);
                    if (defaultShapeLineKeyTopValue.Key != 0) targetNode.SetAttributeValue("p7", defaultShapeLineKeyTopValue.Key);
                    if (defaultShapeLineKeyBottomValue.Key != 0) targetNode.SetAttributeValue("p8", defaultShapeLineKeyBottomValue.Key);
                    if (defaultYarnAreaValue != 65535) targetNode.SetAttributeValue("p9", defaultYarnAreaValue);
                    // The range mark is skipped only at NeedleRangeMark.None. Any other member is
                    // written as whatever SetAttributeValue makes of the value.
                    if (defaultRangeMarkValue != NeedleRangeMark.None) targetNode.SetAttributeValue("q2", defaultRangeMarkValue);
                    if (defaultRasterReferenceKeyValue.Key != 0) targetNode.SetAttributeValue("q4", defaultRasterReferenceKeyValue.Key);
                    if (defaultProtectionFlagValue != 0) targetNode.SetAttributeValue("q5", defaultProtectionFlagValue);
                    if (defaultChangedFlagValue != 0) targetNode.SetAttributeValue("q6", defaultChangedFlagValue);
                    if (defaultJacquardKeyValue.Key != 0) targetNode.SetAttributeValue("q7", defaultJacquardKeyValue.Key);
                    if (defaultYcDefinitionColorKeyFrontValue.Key != 0) targetNode.SetAttributeValue("q9", defaultYcDefinitionColorKeyFrontValue.Key);
                    if (defaultYcDefinitionColorKeyRearValue.Key != 0) targetNode.SetAttributeValue("u0", defaultYcDefinitionColorKeyRearValue.Key);
                    if (defaultCaOffsetXValue != 65535) targetNode.SetAttributeValue("u1", defaultCaOffsetXValue);
                    if (defaultCaOffsetYValue != 65535) targetNode.SetAttributeValue("u2", defaultCaOffsetYValue);
                    if (defaultDesignVisualRowValue != 0) targetNode.SetAttributeValue("u3", defaultDesignVisualRowValue);
                    if (defaultRasterNarrowingKeyValue.Key != 0) targetNode.SetAttributeValue("u4", defaultRasterNarrowingKeyValue.Key);
                    if (defaultWarpYcColorKeyValue.Key != 0) targetNode.SetAttributeValue("u5", defaultWarpYcColorKeyValue.Key);
                    if (defaultWarpRotationValue != WarpRotationKind.NoRotation) targetNode.SetAttributeValue("u6", defaultWarpRotationValue);
                    if (defaultDeleteFlagsValue != 0) targetNode.SetAttributeValue("u7", defaultDeleteFlagsValue);
                    if (defaultSystemModificationFrontValue != SystemModificationKind.None) targetNode.SetAttributeValue("u8", defaultSystemModificationFrontValue);
                    if (defaultSystemModificationRearValue != SystemModificationKind.None) targetNode.SetAttributeValue("u9", defaultSystemModificationRearValue);
                    if (defaultFormBorderColorKeyValue.Key != 0) targetNode.SetAttributeValue("s0", defaultFormBorderColorKeyValue.Key);
                    if (defaultFormMarkKeyValue.Key != 0) targetNode.SetAttributeValue("s1", defaultFormMarkKeyValue.Key);
                    // Version 10 casts the row layer to byte before storing it, so s2 holds the
                    // numeric value. Version 11 passes it uncast, so the two versions can store s2
                    // in different forms.
                    if (true /* defaultRowLayerValue != KwLayer.Patterning: other version, no such member here */) targetNode.SetAttributeValue("s2", (byte)defaultRowLayerValue);

                    if (defaultFormPieceSeparationValue != 0) targetNode.SetAttributeValue("s4", defaultFormPieceSeparationValue);
                    if (defaultDistortionsValue != 0) targetNode.SetAttributeValue("s5", defaultDistortionsValue);

                    // Save structure version, if there is at least one attribute created
                    if (targetNode.HasAttributes) targetNode.SetAttributeValue("v", version);
                    // HasAttributes also counts attributes the caller placed on the element before
                    // Save, so v can be written even when none of this class's fields produced an
                    // attribute.
                    break;

                // Version 11 repeats version 10 name for name and condition for condition, except
                // at s2. A field added to or changed in one branch must be matched in the other to
                // keep the two layouts alike.
                case 11:

                    if (needles != 0) targetNode.SetAttributeValue("n0", needles);
                    if (defaultSymbolIdValue != 0) targetNode.SetAttributeValue("n1", defaultSymbolIdValue);
                    if (defaultNeedleActionFrontValue != NeedleActionId.Not) targetNode.SetAttributeValue("n2", defaultNeedleActionFrontValue);
                    if (defaultNeedleActionRearValue != NeedleActionId.Not) targetNode.SetAttributeValue("n3", defaultNeedleActionRearValue);
                    // As in version 10, n4 is written without a condition, and so are p4 and s2
                    // further down.
                    if (true /* defaultNeedleAllocationValue != NeedleAllocationId.Constructive: other version, no such member here */) targetNode.SetAttributeValue("n4", defaultNeedleAllocationValue);
                    if (defaultColorIndexFrontValue.Key != 0)
                    {
                        targetNode.SetAttributeValue("n5", defaultColorIndexFrontValue.Key);
                        targetNode.SetAttributeValue("n6", defaultColorIndexRearValue.Key);
                    }
                    if (defaultKeKeyValue.Key != 0) targetNode.SetAttributeValue("n7", defaultKeKeyValue.Key);
                    if (defaultKeOffsetXValue != 65535) targetNode.SetAttributeValue("n8", defaultKeOffsetXValue);
                    if (defaultKeOffsetYValue != 65535) targetNode.SetAttributeValue("n9", defaultKeOffsetYValue);
                    if (defaultStitchLengthIndexFrontValue.Key != 0) targetNode.SetAttributeValue("m0", defaultStitchLengthIndexFrontValue.Key);
                    if (defaultStitchLengthIndexRearValue.Key != 0) targetNode.SetAttributeValue("m1", defaultStitchLengthIndexRearValue.Key);
                    if (defaultStitchLengthSecondFrontValue != StitchLengthSecondKind.Empty) targetNode.SetAttributeValue("m2", defaultStitchLengthSecondFrontValue);
                    if (defaultStitchLengthSecondRearValue != StitchLengthSecondKind.Empty) targetNode.SetAttributeValue("m3", defaultStitchLengthSecondRearValue);
                    if (defaultFormModuleKey.Key != 0) targetNode.SetAttributeValue("m4", defaultFormModuleKey.Key);
                    if (defaultFormModuleKeyL1.Key != 0) targetNode.SetAttributeValue("m5", defaultFormModuleKeyL1.Key);
                    if (defaultFormFlagsValue != 0) targetNode.SetAttributeValue("m6", FormFlagsEncoder.ToString(defaultFormFlagsValue));
                    if (defaultFormFlagsL1Value != 0) targetNode.SetAttributeValue("m7", FormFlagsEncoder.ToString(defaultFormFlagsL1Value));
                    if (defaultTransferBlockingValue != 0) targetNode.SetAttributeValue("m8", defaultTransferBlockingValue);

                    if (defaultTechnicInsertionValue != 0) targetNode.SetAttributeValue("m9", defaultTechnicInsertionValue);
                    if (defaultExpandFlagValue != 0) targetNode.SetAttributeValue("p1", defaultExpandFlagValue);
                    if (defaultSourceRowValue != UInt32.MaxValue) targetNode.SetAttributeValue("p2", defaultSourceRowValue);
                    if (defaultSourceNeedleValue != 65535) targetNode.SetAttributeValue("p3", defaultSourceNeedleValue);
                    if (true /* defaultTransparencyValue != NeedleTransparency.NotVisible: other version, no such member here */) targetNode.SetAttributeValue("p4", defaultTransparencyValue);
                    if (defaultShapeLineKeyLeftValue.Key != 0) targetNode.SetAttributeValue("p5", defaultShapeLineKeyLeftValue.Key);
                    if (defaultShapeLineKeyRightValue.Key != 0) targetNode.SetAttributeValue("p6", defaultShapeLineKeyRightValue.Key);
                    if (defaultShapeLineKeyTopValue.Key != 0) targetNode.SetAttributeValue("p7", defaultShapeLineKeyTopValue.Key);
                    if (defaultShapeLineKeyBottomValue.Key != 0) targetNode.SetAttributeValue("p8", defaultShapeLineKeyBottomValue.Key);
                    if (defaultYarnAreaValue != 65535) targetNode.SetAttributeValue("p9", defaultYarnAreaValue);
                    if (defaultRangeMarkValue != NeedleRangeMark.None) targetNode.SetAttributeValue("q2", defaultRangeMarkValue);
                    if (defaultRasterReferenceKeyValue.Key != 0) targetNode.SetAttributeValue("q4", defaultRasterReferenceKeyValue.Key);
                    if (defaultProtectionFlagValue != 0) targetNode.SetAttributeValue("q5", defaultProtectionFlagValue);
                    if (defaultChangedFlagValue != 0) targetNode.SetAttributeValue("q6", defaultChangedFlagValue);
                    if (defaultJacquardKeyValue.Key != 0) targetNode.SetAttributeValue("q7", defaultJacquardKeyValue.Key);
                    if (defaultYcDefinitionColorKeyFrontValue.Key != 0) targetNode.SetAttributeValue("q9", defaultYcDefinitionColorKeyFrontValue.Key);
                    if (defaultYcDefinitionColorKeyRearValue.Key != 0) targetNode.SetAttributeValue("u0", defaultYcDefinitionColorKeyRearValue.Key);
                    if (defaultCaOffsetXValue != 65535) targetNode.SetAttributeValue("u1", defaultCaOffsetXValue);
                    if (defaultCaOffsetYValue != 65535) targetNode.SetAttributeValue("u2", defaultCaOffsetYValue);
                    if (defaultDesignVisualRowValue != 0) targetNode.SetAttributeValue("u3", defaultDesignVisualRowValue);
                    if (defaultRasterNarrowingKeyValue.Key != 0) targetNode.SetAttributeValue("u4", defaultRasterNarrowingKeyValue.Key);
                    if (defaultWarpYcColorKeyValue.Key != 0) targetNode.SetAttributeValue("u5", defaultWarpYcColorKeyValue.Key);
                    if (defaultWarpRotationValue != WarpRotationKind.NoRotation) targetNode.SetAttributeValue("u6", defaultWarpRotationValue);
                    if (defaultDeleteFlagsValue != 0) targetNode.SetAttributeValue("u7", defaultDeleteFlagsValue);
                    if (defaultSystemModificationFrontValue != SystemModificationKind.None) targetNode.SetAttributeValue("u8", defaultSystemModificationFrontValue);
                    if (defaultSystemModificationRearValue != SystemModificationKind.None) targetNode.SetAttributeValue("u9", defaultSystemModificationRearValue);
                    if (defaultFormBorderColorKeyValue.Key != 0) targetNode.SetAttributeValue("s0", defaultFormBorderColorKeyValue.Key);
                    if (defaultFormMarkKeyValue.Key != 0) targetNode.SetAttributeValue("s1", defaultFormMarkKeyValue.Key);
                    // Unlike version 10, the row layer is passed here without the byte cast.
                    if (true /* defaultRowLayerValue != KwLayer.Patterning: other version, no such member here */) targetNode.SetAttributeValue("s2", defaultRowLayerValue);

                    if (defaultFormPieceSeparationValue != 0) targetNode.SetAttributeValue("s4", defaultFormPieceSeparationValue);
                    if (defaultDistortionsValue != 0) targetNode.SetAttributeValue("s5", defaultDistortionsValue);

                    // Save structure version, if there is at least one attribute created
                    if (targetNode.HasAttributes) targetNode.SetAttributeValue("v", version);
                    break;
            }
            // The caller's own element instance is returned, so a caller holding targetNode
            // already sees the new attributes. Null means the element carried no attribute at all
            // after the switch.
            return targetNode.HasAttributes ? targetNode : null;
        }

        #endregion IDataContract Members
    }
}
