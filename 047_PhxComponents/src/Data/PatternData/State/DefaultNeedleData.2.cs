/*
 * Maps each needle data kind to its default and empty value, and keeps the default values in step
 * with the prebuilt default needle data objects. GetDefaultValue and GetEmptyValue turn a
 * NeedleDataKind into the matching member through a switch and return it as an object, or null for
 * a kind with no case. Each Default…Value property keeps a backing field. When a new value differs
 * from the field, the setter stores it and rebuilds that kind's entry in the shared
 * defaultNeedleData map from the needles member. An entry is rebuilt only when its kind is already
 * in the map, so the map has to be filled before these setters can change it.
 */
namespace Phx.Components.Data.PatternData.State;

using System;

using Phx.Components.Data.PatternData;

partial class DefaultNeedleData : IDefaultNeedleData, IDataContract
{
    /// <summary>
    /// Returns the current default for the requested kind by reading the matching property.
    /// Value-type results are boxed, so a caller has to unbox to the property's exact type, such as
    /// UInt16 for KeOffsetX or Key16 for ColorIndexFront. Any kind without a case below falls
    /// through to null.
    /// </summary>
    public object? GetDefaultValue(NeedleDataKind requestNeedleDataKind)
    {
        // Each case returns a live property value rather than a stored copy, so the result
        // reflects the latest setter call on this instance.
        switch (requestNeedleDataKind)
        {
            // ExpandFlags, FormPieceSeparation and several other kinds read members whose setters
            // are not in this file.
            case NeedleDataKind.ExpandFlags: return DefaultExpandFlagValue;
            case NeedleDataKind.FormPieceSeparation: return DefaultFormPieceSeparationValue;
            case NeedleDataKind.ColorIndexFront: return DefaultColorIndexFrontValue;
            case NeedleDataKind.ColorIndexRear: return DefaultColorIndexRearValue;
            case NeedleDataKind.FormBorderColorKey: return DefaultFormBorderColorKeyValue;
            case NeedleDataKind.FormMarkKey: return DefaultFormMarkKeyValue;
            case NeedleDataKind.KeKey: return DefaultKeKeyValue;
            case NeedleDataKind.KeOffsetX: return DefaultKeOffsetXValue;
            case NeedleDataKind.KeOffsetY: return DefaultKeOffsetYValue;
            case NeedleDataKind.CaOffsetX: return DefaultCaOffsetXValue;
            case NeedleDataKind.CaOffsetY: return DefaultCaOffsetYValue;
            case NeedleDataKind.NeedleActionFront: return DefaultNeedleActionFrontValue;
            case NeedleDataKind.NeedleActionRear: return DefaultNeedleActionRearValue;
            // The four allocation kinds fall through to one shared return, so all of them report
            // the same default and cannot be set apart here.
            case NeedleDataKind.NeedleAllocationFront:
            case NeedleDataKind.NeedleAllocationRear:
            case NeedleDataKind.NeedleAllocationAuxFront:
            case NeedleDataKind.NeedleAllocationAuxRear: return DefaultNeedleAllocationValue;
            case NeedleDataKind.NeedleRangeMarks: return DefaultRangeMarkValue;
            // other version: case NeedleDataKind.Reserved3: (no such kind here)
            // other version: case NeedleDataKind.Reserved1: (no such kind here)
            // The reserved kinds have no backing default property. They return a boxed int zero,
            // so callers that cast the result to another numeric type must unbox it as int first.
            // other version: case NeedleDataKind.Reserved2: return 0; (no such kind here)
            case NeedleDataKind.FormModuleKey: return DefaultFormModuleKey;
            // From here the cases go on in the same one-to-one pattern: each kind reads the
            // default member of the same name.
            case NeedleDataKind.DeleteFlags: return DefaultDeleteFlagsValue;
            case NeedleDataKind.FormFlags: return DefaultFormFlagsValue;
            case NeedleDataKind.FormFlagsL1: return DefaultFormFlagsL1Value;
            case NeedleDataKind.FormModuleKeyL1: return DefaultFormModuleKeyL1;
            case NeedleDataKind.ShapeLineKeyBottom: return DefaultShapeLineKeyBottomValue;
            case NeedleDataKind.ShapeLineKeyLeft: return DefaultShapeLineKeyLeftValue;
            case NeedleDataKind.ShapeLineKeyRight: return DefaultShapeLineKeyRightValue;
            case NeedleDataKind.ShapeLineKeyTop: return DefaultShapeLineKeyTopValue;
            case NeedleDataKind.SourceNeedle: return DefaultSourceNeedleValue;
            case NeedleDataKind.SourceRow: return DefaultSourceRowValue;
            case NeedleDataKind.StitchLengthIndexFront: return DefaultStitchLengthIndexFrontValue;
            case NeedleDataKind.StitchLengthIndexRear: return DefaultStitchLengthIndexRearValue;
            case NeedleDataKind.StitchLengthSecondFront: return DefaultStitchLengthSecondFrontValue;
            case NeedleDataKind.StitchLengthSecondRear: return DefaultStitchLengthSecondRearValue;
            case NeedleDataKind.SymbolId: return DefaultSymbolIdValue;
            case NeedleDataKind.TechnicInsertion: return DefaultTechnicInsertionValue;
            case NeedleDataKind.TransferBlocking: return DefaultTransferBlockingValue;
            case NeedleDataKind.Transparency: return DefaultTransparencyValue;
            // User-defined data has no single default, so null is returned just as for an unknown
            // kind. Callers cannot tell these two cases apart by the result alone.
            // other version: case NeedleDataKind.UserDefined: return null; (no such kind here)
            case NeedleDataKind.YarnArea: return DefaultYarnAreaValue;
            case NeedleDataKind.DesignVisualRow: return DefaultDesignVisualRowValue;
            // The two form-key kinds read members named Raster…, so a search by kind name alone
            // will not find the member that backs them.
            case NeedleDataKind.FormFadeoutKey: return DefaultRasterFadeoutKeyValue;
            case NeedleDataKind.FormReferenceKey: return DefaultRasterFormKeyValue;
            case NeedleDataKind.ProtectionFlag: return DefaultProtectionFlagValue;
            case NeedleDataKind.ChangedFlag: return DefaultChangedFlagValue;
            case NeedleDataKind.JacquardKey: return DefaultJacquardKeyValue;
            case NeedleDataKind.YcDefinitionColorKeyFront: return DefaultYcDefinitionColorKeyFrontValue;
            case NeedleDataKind.YcDefinitionColorKeyRear: return DefaultYcDefinitionColorKeyRearValue;
            case NeedleDataKind.WarpYcColorKey: return DefaultWarpYcColorKeyValue;
            case NeedleDataKind.WarpRotation: return DefaultWarpRotationValue;
            case NeedleDataKind.SystemModificationFront: return DefaultSystemModificationFrontValue;
            case NeedleDataKind.SystemModificationRear: return DefaultSystemModificationRearValue;
            case NeedleDataKind.RowLayer: return DefaultRowLayerValue;
            case NeedleDataKind.Distortions: return DefaultDistortionsValue;
            // Null here covers every kind with no case above. A caller that needs to tell "no
            // default" from "unknown kind" cannot do it from this result.
            default: return null;
        }
    }

    /// <summary>
    /// Gives the value that marks a needle as holding no data for the requested kind, boxed like
    /// the results of GetDefaultValue. Kinds without a case return null.
    /// </summary>
    public object? GetEmptyValue(NeedleDataKind requestNeedleDataKind)
    {
        // Mirrors the order and grouping of the default switch above. A kind added to one switch
        // needs a matching case in the other, or it silently falls through to null.
        switch (requestNeedleDataKind)
        {
            case NeedleDataKind.ExpandFlags: return EmptyExpandFlagValue;
            case NeedleDataKind.FormPieceSeparation: return EmptyFormPieceSeparationValue;
            case NeedleDataKind.ColorIndexFront: return EmptyColorIndexFrontValue;
            case NeedleDataKind.ColorIndexRear: return EmptyColorIndexRearValue;
            // The empty members for the border-colour and mark kinds use the names
            // EmptyBorderColorKeyValue and EmptyShapeMarkKeyValue, which differ from the pattern
            // of the kind names.
            case NeedleDataKind.FormBorderColorKey: return EmptyBorderColorKeyValue;
            case NeedleDataKind.FormMarkKey: return EmptyShapeMarkKeyValue;
            case NeedleDataKind.KeKey: return EmptyKeKeyValue;
            case NeedleDataKind.KeOffsetX: return EmptyKeOffsetXValue;
            case NeedleDataKind.KeOffsetY: return EmptyKeOffsetYValue;
            case NeedleDataKind.CaOffsetX: return EmptyCaOffsetXValue;
            case NeedleDataKind.CaOffsetY: return EmptyCaOffsetYValue;
            case NeedleDataKind.NeedleActionFront: return EmptyNeedleActionFrontValue;
            case NeedleDataKind.NeedleActionRear: return EmptyNeedleActionRearValue;
            // The four allocation kinds share one empty value, matching the shared default above.
            case NeedleDataKind.NeedleAllocationFront:
            case NeedleDataKind.NeedleAllocationRear:
            case NeedleDataKind.NeedleAllocationAuxFront:
            case NeedleDataKind.NeedleAllocationAuxRear: return EmptyNeedleAllocationValue;
            case NeedleDataKind.NeedleRangeMarks: return EmptyRangeMarkValue;
            // other version: case NeedleDataKind.Reserved3: (no such kind here)
            // other version: case NeedleDataKind.Reserved1: (no such kind here)
            // The reserved kinds clear to a boxed int zero, matching their default.
            // other version: case NeedleDataKind.Reserved2: return 0; (no such kind here)
            case NeedleDataKind.FormModuleKey: return EmptyFormModuleKey;
            case NeedleDataKind.DeleteFlags: return EmptyDeleteFlagsValue;
            case NeedleDataKind.FormFlags: return EmptyFormFlagsValue;
            case NeedleDataKind.FormFlagsL1: return EmptyFormFlagsL1Value;
            case NeedleDataKind.FormModuleKeyL1: return EmptyFormModuleKeyL1;
            case NeedleDataKind.ShapeLineKeyBottom: return EmptyShapeLineKeyBottomValue;
            case NeedleDataKind.ShapeLineKeyLeft: return EmptyShapeLineKeyLeftValue;
            case NeedleDataKind.ShapeLineKeyRight: return EmptyShapeLineKeyRightValue;
            case NeedleDataKind.ShapeLineKeyTop: return EmptyShapeLineKeyTopValue;
            case NeedleDataKind.SourceNeedle: return EmptySourceNeedleValue;
            case NeedleDataKind.SourceRow: return EmptySourceRowValue;
            case NeedleDataKind.StitchLengthIndexFront: return EmptyStitchLengthIndexFrontValue;
            case NeedleDataKind.StitchLengthIndexRear: return EmptyStitchLengthIndexRearValue;
            case NeedleDataKind.StitchLengthSecondFront: return EmptyStitchLengthSecondFrontValue;
            case NeedleDataKind.StitchLengthSecondRear: return EmptyStitchLengthSecondRearValue;
            case NeedleDataKind.SymbolId: return EmptySymbolIdValue;
            case NeedleDataKind.TechnicInsertion: return EmptyTechnicInsertionValue;
            case NeedleDataKind.TransferBlocking: return EmptyTransferBlockingValue;
            case NeedleDataKind.Transparency: return EmptyTransparencyValue;
            // Like the default lookup, user-defined data has no empty value and yields null.
            // other version: case NeedleDataKind.UserDefined: return null; (no such kind here)
            case NeedleDataKind.YarnArea: return EmptyYarnAreaValue;
            case NeedleDataKind.DesignVisualRow: return EmptyDesignVisualRowValue;
            // As in the default lookup, the fade-out and reference form kinds read Raster-named
            // empty members.
            case NeedleDataKind.FormFadeoutKey: return EmptyRasterFadeoutKeyValue;
            case NeedleDataKind.FormReferenceKey: return EmptyRasterFormKeyValue;
            case NeedleDataKind.ProtectionFlag: return EmptyProtectionFlagValue;
            case NeedleDataKind.ChangedFlag: return EmptyChangedFlagValue;
            case NeedleDataKind.JacquardKey: return EmptyJacquardKeyValue;
            case NeedleDataKind.YcDefinitionColorKeyFront: return EmptyYcDefinitionColorKeyFrontValue;
            case NeedleDataKind.YcDefinitionColorKeyRear: return EmptyYcDefinitionColorKeyRearValue;
            case NeedleDataKind.WarpYcColorKey: return EmptyWarpYcColorKeyValue;
            case NeedleDataKind.WarpRotation: return EmptyWarpRotationValue;
            case NeedleDataKind.SystemModificationFront: return EmptySystemModificationFrontValue;
            case NeedleDataKind.SystemModificationRear: return EmptySystemModificationRearValue;
            case NeedleDataKind.RowLayer: return EmptyRowLayerValue;
            case NeedleDataKind.Distortions: return EmptyDistortionsValue;
            // A kind missing from this switch reads as null, the same as a kind with no empty
            // value at all.
            default: return null;
        }
    }

    /// <summary>
    /// The default symbol id. The setter is also the path that refreshes the SymbolId entry in the
    /// default needle data map.
    /// </summary>
    public SymbolId DefaultSymbolIdValue
    {
        get { return defaultSymbolIdValue; }
        set
        {
            // Compared with the type's own inequality operator, so assigning an equal value leaves
            // both the field and the map untouched.
            if (defaultSymbolIdValue != value)
            {
                defaultSymbolIdValue = value;
                // The map entry is replaced but never added. If SymbolId is absent, only the field
                // changes, and the map has no entry for this kind.
                if (defaultNeedleData.ContainsKey(NeedleDataKind.SymbolId))
                {
                  // A new data object is built from the needles member with the new value passed
                  // as both value arguments, replacing the previous object in the map.
                  defaultNeedleData[NeedleDataKind.SymbolId] = new NeedleDataSymbolId(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// The default front colour index. Like the other Key16 properties below, its setter compares
    /// keys only.
    /// </summary>
    public Key16 DefaultColorIndexFrontValue
    {
        get { return defaultColorIndexFrontValue; }
        set
        {
            // Only the Key members are compared. Assigning a Key16 whose Key equals the current
            // one is ignored, even if its other contents differ, and the old value stays stored.
            if (defaultColorIndexFrontValue.Key != value.Key)
            {
                // The whole incoming struct is stored, not just its Key, so any other data it
                // carries replaces the previous value.
                defaultColorIndexFrontValue = value;
                // A missing ColorIndexFront entry means the new default is kept in the field only.
                if (defaultNeedleData.ContainsKey(NeedleDataKind.ColorIndexFront))
                {
                  // For example, changing the front key from 3 to 7 puts a
                  // NeedleDataColorIndexFront built with 7 for both values into the map. A later
                  // assignment with key 7 does nothing.
                  defaultNeedleData[NeedleDataKind.ColorIndexFront] = new NeedleDataColorIndexFront(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Rear counterpart of the front colour index, with the same key-only comparison and
    /// replace-if-present rule.
    /// </summary>
    public Key16 DefaultColorIndexRearValue
    {
        get { return defaultColorIndexRearValue; }
        set
        {
            if (defaultColorIndexRearValue.Key != value.Key)
            {
                defaultColorIndexRearValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.ColorIndexRear))
                {
                  defaultNeedleData[NeedleDataKind.ColorIndexRear] = new NeedleDataColorIndexRear(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default border colour key for forms. The rebuilt entry uses the
    /// NeedleDataFormFormBorderColorKey type.
    /// </summary>
    public Key16 DefaultFormBorderColorKeyValue
    {
        get { return defaultFormBorderColorKeyValue; }
        set
        {
            if (defaultFormBorderColorKeyValue.Key != value.Key)
            {
                defaultFormBorderColorKeyValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.FormBorderColorKey))
                {
                  defaultNeedleData[NeedleDataKind.FormBorderColorKey] = new NeedleDataFormFormBorderColorKey(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default form mark key, with the same key-only comparison.
    /// </summary>
    public Key16 DefaultFormMarkKeyValue
    {
        get { return defaultFormMarkKeyValue; }
        set
        {
            if (defaultFormMarkKeyValue.Key != value.Key)
            {
                defaultFormMarkKeyValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.FormMarkKey))
                {
                  defaultNeedleData[NeedleDataKind.FormMarkKey] = new NeedleDataFormMarkKey(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default front needle action, compared by the NeedleActionId inequality operator rather than
    /// by a key.
    /// </summary>
    public NeedleActionId DefaultNeedleActionFrontValue
    {
        get { return defaultNeedleActionFrontValue; }
        set
        {
            // An unchanged action skips the map update, so repeated assignments do not allocate
            // new data objects.
            if (defaultNeedleActionFrontValue != value)
            {
                defaultNeedleActionFrontValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.NeedleActionFront))
                {
                  defaultNeedleData[NeedleDataKind.NeedleActionFront] = new NeedleDataNeedleActionFront(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Rear counterpart of the front needle action setter.
    /// </summary>
    public NeedleActionId DefaultNeedleActionRearValue
    {
        get { return defaultNeedleActionRearValue; }
        set
        {
            if (defaultNeedleActionRearValue != value)
            {
                defaultNeedleActionRearValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.NeedleActionRear))
                {
                  defaultNeedleData[NeedleDataKind.NeedleActionRear] = new NeedleDataNeedleActionRear(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default value for the KeKey kind, held as KeKey16 and compared by its Key member.
    /// </summary>
    public KeKey16 DefaultKeKeyValue
    {
        get { return defaultKeKeyValue; }
        set
        {
            // As with Key16, a KeKey16 that differs from the current one only outside Key is
            // ignored.
            if (defaultKeKeyValue.Key != value.Key)
            {
                defaultKeKeyValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.KeKey))
                {
                  defaultNeedleData[NeedleDataKind.KeKey] = new NeedleDataKeKey(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default front stitch length index, stored as a Key16 and compared by Key.
    /// </summary>
    public Key16 DefaultStitchLengthIndexFrontValue
    {
        get { return defaultStitchLengthIndexFrontValue; }
        set
        {
            if (defaultStitchLengthIndexFrontValue.Key != value.Key)
            {
                defaultStitchLengthIndexFrontValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.StitchLengthIndexFront))
                {
                  defaultNeedleData[NeedleDataKind.StitchLengthIndexFront] = new NeedleDataStitchLengthIndexFront(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Rear counterpart of the front stitch length index.
    /// </summary>
    public Key16 DefaultStitchLengthIndexRearValue
    {
        get { return defaultStitchLengthIndexRearValue; }
        set
        {
            if (defaultStitchLengthIndexRearValue.Key != value.Key)
            {
                defaultStitchLengthIndexRearValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.StitchLengthIndexRear))
                {
                  defaultNeedleData[NeedleDataKind.StitchLengthIndexRear] = new NeedleDataStitchLengthIndexRear(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default second stitch length kind for the front bed side, compared directly with the
    /// inequality operator.
    /// </summary>
    public StitchLengthSecondKind DefaultStitchLengthSecondFrontValue
    {
        get { return defaultStitchLengthSecondFrontValue; }
        set
        {
            if (defaultStitchLengthSecondFrontValue != value)
            {
                defaultStitchLengthSecondFrontValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.StitchLengthSecondFront))
                {
                  defaultNeedleData[NeedleDataKind.StitchLengthSecondFront] = new NeedleDataStitchLengthSecondFront(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Rear counterpart of the front second stitch length setter.
    /// </summary>
    public StitchLengthSecondKind DefaultStitchLengthSecondRearValue
    {
        get { return defaultStitchLengthSecondRearValue; }
        set
        {
            if (defaultStitchLengthSecondRearValue != value)
            {
                defaultStitchLengthSecondRearValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.StitchLengthSecondRear))
                {
                  defaultNeedleData[NeedleDataKind.StitchLengthSecondRear] = new NeedleDataStitchLengthSecondRear(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Plain UInt16 default, so the whole value takes part in the comparison.
    /// </summary>
    public UInt16 DefaultKeOffsetXValue
    {
        get { return defaultKeOffsetXValue; }
        set
        {
            // For example, changing the field from 0 to 5 stores 5 and, if KeOffsetX is in the
            // map, replaces that entry with NeedleDataKeOffsetX built with 5 for both values.
            // Assigning 5 again changes nothing.
            if (defaultKeOffsetXValue != value)
            {
                defaultKeOffsetXValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.KeOffsetX))
                {
                  defaultNeedleData[NeedleDataKind.KeOffsetX] = new NeedleDataKeOffsetX(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Same UInt16 pattern as the X offset above, for KeOffsetY.
    /// </summary>
    public UInt16 DefaultKeOffsetYValue
    {
        get { return defaultKeOffsetYValue; }
        set
        {
            if (defaultKeOffsetYValue != value)
            {
                defaultKeOffsetYValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.KeOffsetY))
                {
                  defaultNeedleData[NeedleDataKind.KeOffsetY] = new NeedleDataKeOffsetY(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// UInt16 default for CaOffsetX, following the same compare, store and replace steps.
    /// </summary>
    public UInt16 DefaultCaOffsetXValue
    {
        get { return defaultCaOffsetXValue; }
        set
        {
            if (defaultCaOffsetXValue != value)
            {
                defaultCaOffsetXValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.CaOffsetX))
                {
                  defaultNeedleData[NeedleDataKind.CaOffsetX] = new NeedleDataCaOffsetX(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// UInt16 default for CaOffsetY, following the same compare, store and replace steps.
    /// </summary>
    public UInt16 DefaultCaOffsetYValue
    {
        get { return defaultCaOffsetYValue; }
        set
        {
            if (defaultCaOffsetYValue != value)
            {
                defaultCaOffsetYValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.CaOffsetY))
                {
                  defaultNeedleData[NeedleDataKind.CaOffsetY] = new NeedleDataCaOffsetY(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// One default serves all four allocation kinds, which matches their shared case in
    /// GetDefaultValue.
    /// </summary>
    public NeedleAllocationId DefaultNeedleAllocationValue
    {
        get { return defaultNeedleAllocationValue; }
        set
        {
            // A value equal to the current one leaves all four map entries unchanged.
            if (defaultNeedleAllocationValue != value)
            {
                defaultNeedleAllocationValue = value;
                // Only the front allocation entry is tested. When it is present, all four entries
                // below are written, and any of the rear or auxiliary entries that were absent are
                // added.
                if (defaultNeedleData.ContainsKey(NeedleDataKind.NeedleAllocationFront))
                {
                  // Each kind gets its own data type, all built from the same needles member and
                  // the new allocation id.
                  defaultNeedleData[NeedleDataKind.NeedleAllocationFront] = new NeedleDataNeedleAllocationFront(needles, value, value);
                  defaultNeedleData[NeedleDataKind.NeedleAllocationRear] = new NeedleDataNeedleAllocationRear(needles, value, value);
                  defaultNeedleData[NeedleDataKind.NeedleAllocationAuxFront] = new NeedleDataNeedleAllocationAuxFront(needles, value, value);
                  defaultNeedleData[NeedleDataKind.NeedleAllocationAuxRear] = new NeedleDataNeedleAllocationAuxRear(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default form module key, stored as KeKey16 and compared by Key alone.
    /// </summary>
    public KeKey16 DefaultFormModuleKey
    {
        get { return defaultFormModuleKey; }
        set
        {
            if (defaultFormModuleKey.Key != value.Key)
            {
                defaultFormModuleKey = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.FormModuleKey))
                {
                  defaultNeedleData[NeedleDataKind.FormModuleKey] = new NeedleDataFormModuleKey(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Separate default for the FormModuleKeyL1 kind, with its own field and map entry, independent
    /// of DefaultFormModuleKey.
    /// </summary>
    public KeKey16 DefaultFormModuleKeyL1
    {
        get { return defaultFormModuleKeyL1; }
        set
        {
            if (defaultFormModuleKeyL1.Key != value.Key)
            {
                defaultFormModuleKeyL1 = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.FormModuleKeyL1))
                {
                  defaultNeedleData[NeedleDataKind.FormModuleKeyL1] = new NeedleDataFormModuleKeyL1(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// The type is qualified with the PatternData namespace. The setter compares the whole value
    /// with the inequality operator.
    /// </summary>
    public PatternData.FormFlags DefaultFormFlagsValue
    {
        get { return defaultFormFlagsValue; }
        set
        {
            if (defaultFormFlagsValue != value)
            {
                defaultFormFlagsValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.FormFlags))
                {
                  defaultNeedleData[NeedleDataKind.FormFlags] = new NeedleDataFormFlags(needles, value, value);
                }
            }
        }
    }
    
    /// <summary>
    /// Default delete flags, which follow the same store and replace steps as the other setters.
    /// </summary>
    public DeleteFlags DefaultDeleteFlagsValue
    {
        get { return defaultDeleteFlagsValue; }
        set
        {
            // Any difference in the flags value counts as a change, so the map entry is rebuilt
            // whenever the flags differ.
            if (defaultDeleteFlagsValue != value)
            {
                defaultDeleteFlagsValue = value;
                if (defaultNeedleData.ContainsKey(NeedleDataKind.DeleteFlags))
                {
                  // The replacement object reads the needles member when it is built, so it takes
                  // whatever needles the instance holds at the moment of this assignment.
                  defaultNeedleData[NeedleDataKind.DeleteFlags] = new NeedleDataDeleteFlags(needles, value, value);
                }
            }
        }
    }
}
