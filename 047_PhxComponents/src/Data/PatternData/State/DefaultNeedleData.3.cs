/*
 * Keeps two values per kind of needle data: an Empty value stored as a plain property, and a
 * Default value held in a backing field and mirrored into the defaultNeedleData dictionary keyed
 * by NeedleDataKind. Every Default setter follows the same path. It ignores a value equal to the
 * stored one and then stores the new value. Only if the dictionary already holds an entry for its
 * kind does it replace that entry with a new NeedleData object built from this.needles and the new
 * value passed twice. A Default set before its kind is in the dictionary therefore updates only
 * the field, and key-typed Defaults compare only their Key member to decide whether anything
 * changed.
 */
using System;


namespace Phx.Components.Data.PatternData.State
{
   internal partial class DefaultNeedleData : IDefaultNeedleData, IDataContract
   {
      #region Members a model of: SymbolId

      /// <summary>
      /// Empty values are auto properties with no check and no side effect. Changing one never
      /// touches defaultNeedleData, so no dictionary entry reflects it.
      /// </summary>
      public SymbolId EmptySymbolIdValue { get; set; }

      #endregion

      #region Members a model of: ColorIndex

      /// <summary>
      /// Front and rear colour indexes are kept apart. Setting one leaves the other as it was, and
      /// neither has a Default counterpart that feeds the dictionary.
      /// </summary>
      public Key16 EmptyColorIndexFrontValue { get; set; }

      public Key16 EmptyColorIndexRearValue { get; set; }

      #endregion

      #region Members a model of: BorderColorKey

      public Key16 EmptyBorderColorKeyValue { get; set; }

      #endregion

      #region Members a model of: ShapeMarkKey

      public Key16 EmptyShapeMarkKeyValue { get; set; }

      #endregion

      #region Members a model of: NeedleAction

      /// <summary>
      /// The front and rear actions are independent plain values. Nothing ties them together or
      /// validates them against each other.
      /// </summary>
      public NeedleActionId EmptyNeedleActionFrontValue { get; set; }

      public NeedleActionId EmptyNeedleActionRearValue { get; set; }

      #endregion

      #region Members a model of: KeKey16

      public KeKey16 EmptyKeKeyValue { get; set; }

      #endregion

      #region Members a model of: StitchLengthIndex

      public Key16 EmptyStitchLengthIndexFrontValue { get; set; }

      public Key16 EmptyStitchLengthIndexRearValue { get; set; }

      #endregion

      #region Members a model of: StitchLengthSecond

      public StitchLengthSecondKind EmptyStitchLengthSecondFrontValue { get; set; }

      public StitchLengthSecondKind EmptyStitchLengthSecondRearValue { get; set; }

      #endregion

      #region Members a model of: KeOffsetX/Y

      /// <summary>
      /// The offsets are unsigned 16-bit values, so a negative offset cannot be stored here at all.
      /// The range is 0 to 65535.
      /// </summary>
      public UInt16 EmptyKeOffsetXValue { get; set; }

      public UInt16 EmptyKeOffsetYValue { get; set; }

      #endregion

      #region Members a model of: CaOffsetX/Y

      public UInt16 EmptyCaOffsetXValue { get; set; }

      public UInt16 EmptyCaOffsetYValue { get; set; }

      #endregion

      #region Members a model of: NeedleAllocation

      /// <summary>
      /// Like the other plain Empty values, this is stored exactly as assigned, with no link to the
      /// needles collection.
      /// </summary>
      public NeedleAllocationId EmptyNeedleAllocationValue { get; set; }

      #endregion

      #region Members a model of: FormModuleKey

      /// <summary>
      /// Two separate keys are kept, the base one and the L1 one. Setting one does not change the
      /// other.
      /// </summary>
      public KeKey16 EmptyFormModuleKey { get; set; }

      public KeKey16 EmptyFormModuleKeyL1 { get; set; }

      #endregion

      #region Members a model of: FormFlags

      /// <summary>
      /// Of the three flag values in this region, only the L1 form flags also have a Default that
      /// feeds the dictionary. The delete flags and the other form flags are plain stored values.
      /// </summary>
      public DeleteFlags EmptyDeleteFlagsValue { get; set; }

      public FormFlags EmptyFormFlagsValue { get; set; }

      public FormFlags EmptyFormFlagsL1Value { get; set; }

      /// <summary>
      /// Example: with the field holding A and a FormFlagsL1 entry present, setting B stores B and
      /// replaces the entry with NeedleDataFormFlagsL1(needles, B, B). Setting B again does
      /// nothing. With no FormFlagsL1 entry, only the field becomes B.
      /// </summary>
      public FormFlags DefaultFormFlagsL1Value
      {
         get { return this.defaultFormFlagsL1Value; }

         set
         {
            // Returning early on an equal value avoids building a new NeedleData object and
            // swapping the dictionary entry when nothing changed.
            if (this.defaultFormFlagsL1Value != value)
            {
               this.defaultFormFlagsL1Value = value;
               // The ContainsKey test keeps this setter from adding a kind the dictionary does not
               // already track. On a standard dictionary, the indexer assignment below would
               // otherwise insert it.
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.FormFlagsL1))
               {
                  // The new value goes into both constructor arguments, so the replacement entry
                  // is built over the same needles with one value in both slots. The previous
                  // entry object is replaced, not changed in place.
                  this.defaultNeedleData[NeedleDataKind.FormFlagsL1] = new NeedleDataFormFlagsL1(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: TransferBlocking

      public byte EmptyTransferBlockingValue { get; set; }

      /// <summary>
      /// Bytes compare numerically. Setting 3 when 3 is stored changes nothing. Setting 4 stores 4
      /// and rebuilds the TransferBlocking entry, but only if that entry exists.
      /// </summary>
      public byte DefaultTransferBlockingValue
      {
         get { return this.defaultTransferBlockingValue; }

         set
         {
            if (this.defaultTransferBlockingValue != value)
            {
               this.defaultTransferBlockingValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.TransferBlocking))
               {
                  this.defaultNeedleData[NeedleDataKind.TransferBlocking] = new NeedleDataTransferBlocking(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: TechnicInsertion

      public byte EmptyTechnicInsertionValue { get; set; }

      /// <summary>
      /// Follows the same store-then-rebuild rule, with the TechnicInsertion kind and
      /// NeedleDataTechnicInsertion as the entry type.
      /// </summary>
      public byte DefaultTechnicInsertionValue
      {
         get { return this.defaultTechnicInsertionValue; }

         set
         {
            if (this.defaultTechnicInsertionValue != value)
            {
               this.defaultTechnicInsertionValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.TechnicInsertion))
               {
                  this.defaultNeedleData[NeedleDataKind.TechnicInsertion] = new NeedleDataTechnicInsertion(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ExpandFlag

      public ExpandFlags EmptyExpandFlagValue { get; set; }

      /// <summary>
      /// The dictionary kind here is NeedleDataKind.ExpandFlags and the entry type is
      /// NeedleDataExpandFlag. Renaming either one means changing this setter too.
      /// </summary>
      public ExpandFlags DefaultExpandFlagValue
      {
         get { return this.defaultExpandFlagValue; }

         set
         {
            if (this.defaultExpandFlagValue != value)
            {
               this.defaultExpandFlagValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ExpandFlags))
               {
                  this.defaultNeedleData[NeedleDataKind.ExpandFlags] = new NeedleDataExpandFlag(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: FormPieceSeparation

      public FormPieceSeparationFlags EmptyFormPieceSeparationValue { get; set; }

      /// <summary>
      /// The change test uses the != operator of FormPieceSeparationFlags. For a flags value, any
      /// differing bit counts as a change and triggers the rebuild.
      /// </summary>
      public FormPieceSeparationFlags DefaultFormPieceSeparationValue
      {
         get { return this.defaultFormPieceSeparationValue; }

         set
         {
            if (this.defaultFormPieceSeparationValue != value)
            {
               this.defaultFormPieceSeparationValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.FormPieceSeparation))
               {
                  this.defaultNeedleData[NeedleDataKind.FormPieceSeparation] = new NeedleDataFormPieceSeparation(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: SourceRow

      public UInt32 EmptySourceRowValue { get; set; }

      /// <summary>
      /// Source row and source needle are independent Defaults with separate dictionary kinds.
      /// Changing the row never rebuilds the SourceNeedle entry, and the reverse holds as well.
      /// </summary>
      public UInt32 DefaultSourceRowValue
      {
         get { return this.defaultSourceRowValue; }

         set
         {
            if (this.defaultSourceRowValue != value)
            {
               this.defaultSourceRowValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.SourceRow))
               {
                  this.defaultNeedleData[NeedleDataKind.SourceRow] = new NeedleDataSourceRow(this.needles, value, value);
               }
            }
         }
      }

      /// <summary>
      /// The source needle is a UInt16 while the source row is a UInt32, so each is held and
      /// compared in its own width.
      /// </summary>
      public UInt16 EmptySourceNeedleValue { get; set; }

      public UInt16 DefaultSourceNeedleValue
      {
         get { return this.defaultSourceNeedleValue; }

         set
         {
            if (this.defaultSourceNeedleValue != value)
            {
               this.defaultSourceNeedleValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.SourceNeedle))
               {
                  this.defaultNeedleData[NeedleDataKind.SourceNeedle] = new NeedleDataSourceNeedle(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: Transparency

      public NeedleTransparency EmptyTransparencyValue { get; set; }

      /// <summary>
      /// Whether an assigned value counts as unchanged is decided by the != operator of
      /// NeedleTransparency, not by this class.
      /// </summary>
      public NeedleTransparency DefaultTransparencyValue
      {
         get { return this.defaultTransparencyValue; }

         set
         {
            if (this.defaultTransparencyValue != value)
            {
               this.defaultTransparencyValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.Transparency))
               {
                  this.defaultNeedleData[NeedleDataKind.Transparency] = new NeedleDataTransparency(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ShapeLineKeyLeft

      public Key16 EmptyShapeLineKeyLeftValue { get; set; }

      /// <summary>
      /// Unlike the value-typed Defaults above, Key16 Defaults compare only their Key member. A
      /// value whose Key equals the stored Key is ignored as a whole, so the field and the
      /// ShapeLineKeyLeft entry stay as they were.
      /// </summary>
      public Key16 DefaultShapeLineKeyLeftValue
      {
         get { return this.defaultShapeLineKeyLeftValue; }

         set
         {
            if (this.defaultShapeLineKeyLeftValue.Key != value.Key)
            {
               this.defaultShapeLineKeyLeftValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ShapeLineKeyLeft))
               {
                  this.defaultNeedleData[NeedleDataKind.ShapeLineKeyLeft] = new NeedleDataShapeLineKeyLeft(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ShapeLineKeyTop

      public Key16 EmptyShapeLineKeyTopValue { get; set; }

      /// <summary>
      /// The same Key-only rule applies to the top shape line key. Each of the four sides has its
      /// own field and its own dictionary kind.
      /// </summary>
      public Key16 DefaultShapeLineKeyTopValue
      {
         get { return this.defaultShapeLineKeyTopValue; }

         set
         {
            if (this.defaultShapeLineKeyTopValue.Key != value.Key)
            {
               this.defaultShapeLineKeyTopValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ShapeLineKeyTop))
               {
                  this.defaultNeedleData[NeedleDataKind.ShapeLineKeyTop] = new NeedleDataShapeLineKeyTop(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ShapeLineKeyRight

      public Key16 EmptyShapeLineKeyRightValue { get; set; }

      /// <summary>
      /// The right side is handled like the left and top sides, and only its own ShapeLineKeyRight
      /// entry is rebuilt.
      /// </summary>
      public Key16 DefaultShapeLineKeyRightValue
      {
         get { return this.defaultShapeLineKeyRightValue; }

         set
         {
            if (this.defaultShapeLineKeyRightValue.Key != value.Key)
            {
               this.defaultShapeLineKeyRightValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ShapeLineKeyRight))
               {
                  this.defaultNeedleData[NeedleDataKind.ShapeLineKeyRight] = new NeedleDataShapeLineKeyRight(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ShapeLineKeyBottom

      public Key16 EmptyShapeLineKeyBottomValue { get; set; }

      /// <summary>
      /// Setting the bottom key never affects the other three sides, even when they hold the same
      /// Key.
      /// </summary>
      public Key16 DefaultShapeLineKeyBottomValue
      {
         get { return this.defaultShapeLineKeyBottomValue; }

         set
         {
            if (this.defaultShapeLineKeyBottomValue.Key != value.Key)
            {
               this.defaultShapeLineKeyBottomValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ShapeLineKeyBottom))
               {
                  this.defaultNeedleData[NeedleDataKind.ShapeLineKeyBottom] = new NeedleDataShapeLineKeyBottom(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: YarnArea

      public UInt32 EmptyYarnAreaValue { get; set; }

      /// <summary>
      /// The yarn area is an unsigned 32-bit value compared numerically. Any different number,
      /// including 0, stores it and rebuilds the YarnArea entry if one is present.
      /// </summary>
      public UInt32 DefaultYarnAreaValue
      {
         get { return this.defaultYarnAreaValue; }

         set
         {
            if (this.defaultYarnAreaValue != value)
            {
               this.defaultYarnAreaValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.YarnArea))
               {
                  this.defaultNeedleData[NeedleDataKind.YarnArea] = new NeedleDataYarnArea(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: Distortions

      public UInt32 EmptyDistortionsValue { get; set; }

      /// <summary>
      /// Distortions use the same UInt32 compare and rebuild as the yarn area, but with their own
      /// field and kind.
      /// </summary>
      public UInt32 DefaultDistortionsValue
      {
         get { return this.defaultDistortionsValue; }

         set
         {
            if (this.defaultDistortionsValue != value)
            {
               this.defaultDistortionsValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.Distortions))
               {
                  this.defaultNeedleData[NeedleDataKind.Distortions] = new NeedleDataDistortions(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: DesignVisualRow

      public Int32 EmptyDesignVisualRowValue { get; set; }

      /// <summary>
      /// The design visual row is a signed Int32, so negative rows are accepted and stored as
      /// given, with no range check.
      /// </summary>
      public Int32 DefaultDesignVisualRowValue
      {
         get { return this.defaultDesignVisualRowValue; }

         set
         {
            if (this.defaultDesignVisualRowValue != value)
            {
               this.defaultDesignVisualRowValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.DesignVisualRow))
               {
                  this.defaultNeedleData[NeedleDataKind.DesignVisualRow] = new NeedleDataDesignVisualRow(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: RangeMark

      public NeedleRangeMark EmptyRangeMarkValue { get; set; }

      /// <summary>
      /// The property is named for a single mark but feeds the NeedleRangeMarks kind, and the entry
      /// it builds is a NeedleDataRangeMarks.
      /// </summary>
      public NeedleRangeMark DefaultRangeMarkValue
      {
         get { return this.defaultRangeMarkValue; }

         set
         {
            if (this.defaultRangeMarkValue != value)
            {
               this.defaultRangeMarkValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.NeedleRangeMarks))
               {
                  this.defaultNeedleData[NeedleDataKind.NeedleRangeMarks] = new NeedleDataRangeMarks(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ColorAllocation

      public Key16 EmptyColorAllocationKeyValue { get; set; }

      #endregion

      #region Members a model of: RasterReferenceKey

      public Key16 EmptyRasterFadeoutKeyValue { get; set; }

      /// <summary>
      /// This Default reads and writes the defaultRasterReferenceKeyValue field and updates the
      /// FormFadeoutKey entry. Like the other Key16 Defaults, it compares only Key.
      /// </summary>
      public Key16 DefaultRasterFadeoutKeyValue
      {
         get { return this.defaultRasterReferenceKeyValue; }

         set
         {
            if (this.defaultRasterReferenceKeyValue.Key != value.Key)
            {
               this.defaultRasterReferenceKeyValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.FormFadeoutKey))
               {
                  this.defaultNeedleData[NeedleDataKind.FormFadeoutKey] = new NeedleDataFormFadeoutKey(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: RasterNarrowingKey

      public FKey32 EmptyRasterFormKeyValue { get; set; }

      /// <summary>
      /// Reads and writes defaultRasterNarrowingKeyValue and rebuilds the FormReferenceKey entry as
      /// a NeedleDataFormReferenceReferenceKey. FKey32 changes are detected by Key alone, like the
      /// 16-bit keys.
      /// </summary>
      public FKey32 DefaultRasterFormKeyValue
      {
         get { return this.defaultRasterNarrowingKeyValue; }

         set
         {
            if (this.defaultRasterNarrowingKeyValue.Key != value.Key)
            {
               this.defaultRasterNarrowingKeyValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.FormReferenceKey))
               {
                  this.defaultNeedleData[NeedleDataKind.FormReferenceKey] = new NeedleDataFormReferenceReferenceKey(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ProtectionFlag

      public byte EmptyProtectionFlagValue { get; set; }

      /// <summary>
      /// The protection flag is a byte compared numerically. A new value rebuilds the
      /// ProtectionFlag entry only when the dictionary already holds that kind.
      /// </summary>
      public byte DefaultProtectionFlagValue
      {
         get { return this.defaultProtectionFlagValue; }

         set
         {
            if (this.defaultProtectionFlagValue != value)
            {
               this.defaultProtectionFlagValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ProtectionFlag))
               {
                  this.defaultNeedleData[NeedleDataKind.ProtectionFlag] = new NeedleDataProtectionFlag(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: ChangedFlag

      public byte EmptyChangedFlagValue { get; set; }

      /// <summary>
      /// The changed flag has the same byte rule as the protection flag, but with its own field and
      /// the ChangedFlag kind.
      /// </summary>
      public byte DefaultChangedFlagValue
      {
         get { return this.defaultChangedFlagValue; }

         set
         {
            if (this.defaultChangedFlagValue != value)
            {
               this.defaultChangedFlagValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.ChangedFlag))
               {
                  this.defaultNeedleData[NeedleDataKind.ChangedFlag] = new NeedleDataChangedFlag(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: JacquardKey

      public JKey16 EmptyJacquardKeyValue { get; set; }

      /// <summary>
      /// JKey16 Defaults also compare by Key only. Assigning a value with the stored Key leaves
      /// both the field and the JacquardKey entry untouched.
      /// </summary>
      public JKey16 DefaultJacquardKeyValue
      {
         get { return this.defaultJacquardKeyValue; }

         set
         {
            if (this.defaultJacquardKeyValue.Key != value.Key)
            {
               this.defaultJacquardKeyValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.JacquardKey))
               {
                  this.defaultNeedleData[NeedleDataKind.JacquardKey] = new NeedleDataJacquardKey(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: YcDefinitionColorKeyFront

      public Key16 EmptyYcDefinitionColorKeyFrontValue { get; set; }

      /// <summary>
      /// The front Yc definition colour key is independent of the rear one. Each compares by Key
      /// and rebuilds only its own entry.
      /// </summary>
      public Key16 DefaultYcDefinitionColorKeyFrontValue
      {
         get { return this.defaultYcDefinitionColorKeyFrontValue; }

         set
         {
            if (this.defaultYcDefinitionColorKeyFrontValue.Key != value.Key)
            {
               this.defaultYcDefinitionColorKeyFrontValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.YcDefinitionColorKeyFront))
               {
                  this.defaultNeedleData[NeedleDataKind.YcDefinitionColorKeyFront] = new NeedleDataYcDefinitionColorKeyFront(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: YcDefinitionColorKeyRear

      public Key16 EmptyYcDefinitionColorKeyRearValue { get; set; }

      /// <summary>
      /// The rear counterpart of the front Yc key, with its own field and the
      /// YcDefinitionColorKeyRear kind.
      /// </summary>
      public Key16 DefaultYcDefinitionColorKeyRearValue
      {
         get { return this.defaultYcDefinitionColorKeyRearValue; }

         set
         {
            if (this.defaultYcDefinitionColorKeyRearValue.Key != value.Key)
            {
               this.defaultYcDefinitionColorKeyRearValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.YcDefinitionColorKeyRear))
               {
                  this.defaultNeedleData[NeedleDataKind.YcDefinitionColorKeyRear] = new NeedleDataYcDefinitionColorKeyRear(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: WarpYcColorKey

      public Key16 EmptyWarpYcColorKeyValue { get; set; }

      /// <summary>
      /// The warp Yc colour key follows the Key-only compare and rebuilds the WarpYcColorKey entry
      /// when present.
      /// </summary>
      public Key16 DefaultWarpYcColorKeyValue
      {
         get { return this.defaultWarpYcColorKeyValue; }

         set
         {
            if (this.defaultWarpYcColorKeyValue.Key != value.Key)
            {
               this.defaultWarpYcColorKeyValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.WarpYcColorKey))
               {
                  this.defaultNeedleData[NeedleDataKind.WarpYcColorKey] = new NeedleDataWarpYcColorKey(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: WarpRotation

      public WarpRotationKind EmptyWarpRotationValue { get; set; }

      /// <summary>
      /// WarpRotationKind values are compared with != before anything is stored. An equal value
      /// leaves the WarpRotation entry as it was.
      /// </summary>
      public WarpRotationKind DefaultWarpRotationValue
      {
         get { return this.defaultWarpRotationValue; }

         set
         {
            if (this.defaultWarpRotationValue != value)
            {
               this.defaultWarpRotationValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.WarpRotation))
               {
                  this.defaultNeedleData[NeedleDataKind.WarpRotation] = new NeedleDataWarpRotation(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: SystemModificationFront

      public SystemModificationKind EmptySystemModificationFrontValue { get; set; }

      /// <summary>
      /// The front system modification uses the SystemModificationFront kind. Setting it does not
      /// change the rear value or the rear entry.
      /// </summary>
      public SystemModificationKind DefaultSystemModificationFrontValue
      {
         get { return this.defaultSystemModificationFrontValue; }

         set
         {
            if (this.defaultSystemModificationFrontValue != value)
            {
               this.defaultSystemModificationFrontValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.SystemModificationFront))
               {
                  this.defaultNeedleData[NeedleDataKind.SystemModificationFront] = new NeedleDataSystemModificationFront(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: SystemModificationRear

      public SystemModificationKind EmptySystemModificationRearValue { get; set; }

      /// <summary>
      /// The rear system modification has the same rule as the front one, with its own field and
      /// the SystemModificationRear kind.
      /// </summary>
      public SystemModificationKind DefaultSystemModificationRearValue
      {
         get { return this.defaultSystemModificationRearValue; }

         set
         {
            if (this.defaultSystemModificationRearValue != value)
            {
               this.defaultSystemModificationRearValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.SystemModificationRear))
               {
                  this.defaultNeedleData[NeedleDataKind.SystemModificationRear] = new NeedleDataSystemModificationRear(this.needles, value, value);
               }
            }
         }
      }

      #endregion

      #region Members a model of: RowLayer

      public KwLayer EmptyRowLayerValue { get; set; }

      /// <summary>
      /// The row layer compares KwLayer values with != and, when they differ, replaces the RowLayer
      /// entry with one built over the current needles.
      /// </summary>
      public KwLayer DefaultRowLayerValue
      {
         get { return this.defaultRowLayerValue; }

         set
         {
            if (this.defaultRowLayerValue != value)
            {
               this.defaultRowLayerValue = value;
               if (this.defaultNeedleData.ContainsKey(NeedleDataKind.RowLayer))
               {
                  this.defaultNeedleData[NeedleDataKind.RowLayer] = new NeedleDataRowLayer(this.needles, value, value);
               }
            }
         }
      }

      #endregion
   }
}
