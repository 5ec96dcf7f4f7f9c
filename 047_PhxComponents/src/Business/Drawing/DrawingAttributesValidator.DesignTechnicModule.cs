/*
 * Checks pending drawing attributes, each a kind paired with a value, against what the
 * design/technician module accepts. It returns the kind together with a translated message for
 * every rule the attribute breaks. Some kinds are rejected whatever their value; others are
 * rejected only for particular value shapes, such as delete or control-data-transparent markers,
 * placeholder or jacquard colours, relative rear racking, or conflicting system-modification
 * flags. Kinds with no case here produce no entry and are accepted. The method is private to this
 * part of the validator, so its result goes to the rest of the class.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

using PatternElementSource = Phx.Components.Data.PatternData.KnittingElements.PatternElementSource;
using IDrawingAttributePatternElement = Phx.Components.Business.IDrawingAttribute.IDrawingAttributePatternElement;


namespace Phx.Components.Business.Drawing;

internal partial class DrawingAttributesValidator : IDrawingAttributesValidator
{


  #region Design/Technicians
  /// <summary>
  /// Finds the <see cref="DrawingAttributeKind"/>'s in the
  /// <paramref name="currentDrawingAttributes"/> that are invalid in the design/technician module.
  /// </summary>
  /// <param name="currentDrawingAttributes">The <see cref="DrawingAttributeKind"/>'s and/or patterns that need to be checked.</param>
  /// <returns> The invalid <see cref="DrawingAttributeKind"/>'s together with the translated reason</returns>
  private (DrawingAttributeKind attributeKind, string translationKey)[] FindDrawingAttributesInDesignTechnicModule(KeyValuePair<DrawingAttributeKind, object>[] currentDrawingAttributes)
  {
    // Results keep the order of the input array, and one attribute can add several entries with
    // the same kind. For example, a rear racking value that is transparent, a delete marker and
    // relative at once yields three. An empty input gives an empty array.
    List<(DrawingAttributeKind attributeKind, string translationKey)> invalidDrawingAttributes = [];
    foreach (var currentDrawingAttribute in currentDrawingAttributes)
    {
      switch (currentDrawingAttribute.Key)
      {
        case DrawingAttributeKind.Color:
          // Only a table colour reference whose colour type is placeholder or jacquard is
          // rejected. Other colour types, and values that are not table colour references, add
          // nothing.
          if (currentDrawingAttribute.Value is ITableItemRefColor { ColorType: TableColorTypes.PlaceHolderColor or TableColorTypes.JacquardColor })
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_Design_InvalidColorType"].ToString()));
          }

          break;
        case DrawingAttributeKind.KnittingElement:
          // This case and the CA, MA, jacquard and column-cycle cases below reject the kind
          // outright, without looking at the value, each with its own message key.
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_KnittingElement"].ToString()));
          break;
        case DrawingAttributeKind.CA:
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_CA"].ToString()));
          break;
        case DrawingAttributeKind.MA:
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_MA"].ToString()));
          break;
        case DrawingAttributeKind.Jacquard:
        // Both jacquard kinds share one message, so the caller cannot tell them apart by the
        // message alone.
        case DrawingAttributeKind.JacquardTableItem:
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Jacquard"].ToString()));
          break;
        case DrawingAttributeKind.ColumnCycle:
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ColumnCycle"].ToString()));
          break;
        case DrawingAttributeKind.GlobalControlData:
          // Global control data is rejected only when the value is a delete marker; any other
          // value passes.
          if (currentDrawingAttribute.Value is IDrawingAttribute.IDrawingAttributeDelete)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_DeleteGlobalControlData"].ToString()));
          }
          break;
        // These attributes are not possible to draw at the current point
        case DrawingAttributeKind.ShapeAttribute:
        case DrawingAttributeKind.FormBorderColor:
        case DrawingAttributeKind.FormMark:
        case DrawingAttributeKind.InsideOutsideForm:
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
          break;
        case DrawingAttributeKind.GlobalDeleteFinishingLayer:
        case DrawingAttributeKind.PendingFormTransparency:
          // Uses the same "not possible here" message as the shape and form kinds above, so the
          // two case groups give identical results.
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_NotPossibleHere"].ToString()));
          break;
        case DrawingAttributeKind.PatternElement:
          if (currentDrawingAttribute.Value is not IDrawingAttributePatternElement drawingAttributePatternElement)
          {
            continue;
          }

          switch ((drawingAttributePatternElement.PatternElementDataWithTransformation ?? drawingAttributePatternElement.ActivePatternElementData).MetaData.Source)
          {
            // other version: case PatternElementSource.Jacquard:
            // other version: case PatternElementSource.WarpJacquard:
            //   invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
            //   break;
            // Collection and center countershape elements are accepted only when their source
            // state is Checked; other sources not listed here pass.
            // other version: case PatternElementSource.CenterCountershape:
            // other version: case PatternElementSource.Collection:
            // {
              // The checked state is read from the active data even when the source was taken from
              // the transformed data above.
            //   if (drawingAttributePatternElement.ActivePatternElementData.MetaData.SourceStateKind != Phx.Components.Data.PatternData.State.StateKind.Checked)
            //   {
            //     invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_PatternElement"].ToString()));
            //   }

            //   break;
            // }
          }

          break;

        // These control-data kinds are accepted with ordinary values and rejected only as a
        // transparent or delete marker.
        case DrawingAttributeKind.CarriageDirection:
        case DrawingAttributeKind.CarriageSpeed:
        case DrawingAttributeKind.CollectionChamberMonitoring:
        case DrawingAttributeKind.CollectionClamp:
        case DrawingAttributeKind.Comb:
        case DrawingAttributeKind.Cycle:
        case DrawingAttributeKind.HoldDownFront:
        case DrawingAttributeKind.HoldDownRear:
        case DrawingAttributeKind.IntarsiaBinding:
        case DrawingAttributeKind.KnittingInRacking:
        case DrawingAttributeKind.KnittingOut:
        case DrawingAttributeKind.KnittingSystem:
        case DrawingAttributeKind.KwLayer:
        case DrawingAttributeKind.KwNarrowingSequence:
        case DrawingAttributeKind.KwStructureTransferSequence:
        case DrawingAttributeKind.LockRearrangeRow:
        case DrawingAttributeKind.Fournisseur:
        case DrawingAttributeKind.MachineSlow:
        case DrawingAttributeKind.MachineStop:
        case DrawingAttributeKind.PresserFootW:
        case DrawingAttributeKind.PresserFootE:
        case DrawingAttributeKind.PresserFootS:
        case DrawingAttributeKind.PresserFootCorrection:
        case DrawingAttributeKind.RackingAdditionalFrontValue:
        case DrawingAttributeKind.RackingAdditionalRearValue:
        case DrawingAttributeKind.RackingCorrection:
        case DrawingAttributeKind.RackingRearType:
        case DrawingAttributeKind.ReclaimingFront:
        case DrawingAttributeKind.ReclaimingRear:
        case DrawingAttributeKind.SintralFunction:
        case DrawingAttributeKind.SintralPrint:
        case DrawingAttributeKind.Stroke:
        case DrawingAttributeKind.TakeDownAuxiliary:
        case DrawingAttributeKind.TakeDownFabricSensor:
        case DrawingAttributeKind.TakeDownMain:
        case DrawingAttributeKind.TakeDownMainOpen:
        case DrawingAttributeKind.TransferCastingOffCombine:
        case DrawingAttributeKind.TransferMultiSystem:
        case DrawingAttributeKind.TransferSeparateKw:
        case DrawingAttributeKind.TransferSurrounding:
        case DrawingAttributeKind.Yci:
        case DrawingAttributeKind.Ycs:
        case DrawingAttributeKind.Ydi:
        case DrawingAttributeKind.Ylc:
        case DrawingAttributeKind.Ypi:
        case DrawingAttributeKind.YcPreset:
        case DrawingAttributeKind.RowRangeMark:
        case DrawingAttributeKind.CheckAreaYcOffset:
        case DrawingAttributeKind.SystemFunction:
        case DrawingAttributeKind.LockBorderFixation:
        case DrawingAttributeKind.NeedleBedDistance:
        case DrawingAttributeKind.Ycli:
          // The transparent and delete checks are independent ifs, not else-if, so a value that
          // implements both interfaces adds two entries for the same kind.
          if (currentDrawingAttribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
          }

          if (currentDrawingAttribute.Value is IDrawingAttribute.IDrawingAttributeDelete)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
          }

          break;
        // Rear racking value keeps the transparent and delete checks of the group above and adds
        // one more rule, so it cannot share that case list.
        case DrawingAttributeKind.RackingRearValue:
          if (currentDrawingAttribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataTransparent"].ToString()));
          }

          if (currentDrawingAttribute.Value is IDrawingAttribute.IDrawingAttributeDelete)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_ControlDataDelete"].ToString()));
          }

          // Only a relative racking relation is rejected here; other relations pass this check.
          if (currentDrawingAttribute.Value is IControlDataRackingRearValue {RackingRelationInstruction: RackingRelation.Relative} /* other version: BasedOnRear */)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_ControlDataRelativeRacking"].ToString()));
          }

          break;

        case DrawingAttributeKind.StitchLengthFront:
        case DrawingAttributeKind.StitchLengthRear:
        case DrawingAttributeKind.StitchLengthSecondFront:
        case DrawingAttributeKind.StitchLengthSecondRear:
          // Stitch lengths are rejected only when transparent, using the CA-specific message; a
          // delete marker is not checked for these kinds and passes.
          if (currentDrawingAttribute.Value is IDrawingAttribute.IDrawingAttributeCdTransparent)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_CA_ControlDataTransparent"].ToString()));
          }

          break;
        case DrawingAttributeKind.SystemModification:
        {
          // The value is looked up again in the whole input instead of taken from the current
          // pair. First cannot throw, because the current pair itself matches. If the input holds
          // several system-modification entries, each pass reads the value of the first one.
          var systemModificationAttribute = currentDrawingAttributes.First(attr => attr.Key == DrawingAttributeKind.SystemModification);

          // Values that are not needle data skip straight to the next attribute.
          if (systemModificationAttribute.Value is not IDrawingAttribute.IDrawingAttributeSystemModificationNeedleData systemModificationNeedle)
          {
            continue;
          }

          // The front flags are cast to a byte, and the value is invalid when bit 0 and bit 1 are
          // both set. Example: a value of 3 (0b11) adds an entry, while 1 or 2 does not. Higher
          // bits are ignored.
          if (((byte)systemModificationNeedle.Front & 0b00000001) == 0b00000001
              && ((byte)systemModificationNeedle.Front & 0b00000010) == 0b00000010)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
          }

          // The rear flags get the same two-bit test on their own, so a value set wrong on both
          // beds adds two identical entries.
          if (((byte)systemModificationNeedle.Rear & 0b00000001) == 0b00000001
              && ((byte)systemModificationNeedle.Rear & 0b00000010) == 0b00000010)
          {
            invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_InvalidCombinationSystemModification"].ToString()));
          }

          break;
        }
        case DrawingAttributeKind.WarpRotation:
        case DrawingAttributeKind.WarpYcColor:
        case DrawingAttributeKind.WarpCamElementFront:
        case DrawingAttributeKind.WarpCamElementRear:
          // All four warp kinds are rejected whatever their value, with a single shared warp
          // message.
          invalidDrawingAttributes.Add((currentDrawingAttribute.Key, Translation.TranslationManager.Translation["DrawingAttributeValidator_KnittingElement_Warp"].ToString()));
          break;
      }
    }
    // The list is copied into a new array, so callers receive a fixed snapshot of the findings
    // rather than the working list.
    return invalidDrawingAttributes.ToArray();
  }
  #endregion



}
