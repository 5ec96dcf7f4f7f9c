using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Phx.Components.Business;
using Phx.Components.Business.Interfaces.Repositories;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Entities;
using Phx.Components.Data.PatternData.Parameters;
using Phx.Components.Data.PatternData.TableBySection;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.TableItemParameterFixationMounting;
using Phx.Components.Data.PatternData.TableItemParameterFixationWorking;
using Phx.Components.Data.Repositories.PatternData.Parameters;
using Phx.Components.Data.Repositories.PatternData.TableBySection;
using Phx.Components.Infrastructure.Interfaces.KnittingActionDefinition;
using Phx.Components.Infrastructure.Interfaces.Messages;
using Phx.Components.Infrastructure.Interfaces.PatternData;
using Phx.Components.Infrastructure.Interfaces.PatternData.Parameters.Knittingset;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.Bindings.Table.BorderProcessing;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.UserSettings;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.ViewModels.Base;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table.PartGrid;
using Phx.Components.ViewModelFactory.Base.Table.PartGridDefinition;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternData.KnittingSets.TableItemParameterFixationMounting;
using Phx.Components.ViewModelFactory.PatternData.KnittingSets.TableItemParameterFixationWorking;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.Sections.Parts.Cylinder;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef.Intarsia;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef.Intarsia.Wrapper;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FaceFrame;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System.Linq.Expressions;
using TableSpecificDrawingAttribute = Phx.Components.Business.IDrawingAttribute.TableSpecificDrawingAttribute;
namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    /// <summary>
    /// Table color parameter control view model.
    /// </summary>
    public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        /// <summary>
        /// Pick color by creating a color attribute in global drawing attributes.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private static void PickColor(PickUpType pickUpType, object obj)
        {
            // Only the color pick is gated by the pick up type. All other pick handlers in this
            // class ignore pickUpType.
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                if (obj is TableItemColorParameterWrapperViewModel wrapper)
                {
                    // The row-pick flag is set before the color is stored, the same order every
                    // pick handler in this class uses.
                    GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                    GlobalStatusHelper.SetColorToGlobalStatus(wrapper.ItemViewModel.TableItemColorViewModel.DataItem);
                }
            }
        }

        /// <summary>
        /// Picks up the intarsia for the left needle.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickIntarsiaLeft(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;

                // Reset old global knitting actions.
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.FlatMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachineDouble); (no such kind here)

                // An empty inherited identifier has no knitting action view model to copy, so the
                // NoTechnicModule marker is stored instead, and painting this pick writes "no
                // technique" rather than leaving the old action in place.
                if (wrapper.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
                {
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, KnittingElementHelperEnum.NoTechnicModule);
                }
                else
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
                }
            }
        }

        /// <summary>
        /// Picks the left binding type.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickLeftBindingType(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The binding type is stored as a knitting action attribute without the
                // machine-kind reset that the intarsia pickers perform.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.IntarsiaBindingViewModel.LeftBindingType);
            }
        }


        /// <summary>
        /// Picks the right binding type.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickRightBindingType(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The right binding type is stored the same way as the left, with no reset and no
                // null check.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.IntarsiaBindingViewModel.RightBindingType);
            }
        }


        /// <summary>
        /// Picks the left binding direction.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickLeftBindingDirection(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The binding direction is also stored under KnittingAction, so it goes through
                // the same Add as binding types and clamp values.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.IntarsiaBindingViewModel.LeftBindingDirection);
            }
        }


        /// <summary>
        /// Picks the right binding direction.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickRightBindingDirection(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The right binding direction is stored the same way as the left.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.IntarsiaBindingViewModel.RightBindingDirection);
            }
        }

        /// <summary>
        /// Picks up the intarsia for the right needle.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickIntarsiaRight(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;

                // Reset old global knitting actions.
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.FlatMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachineDouble); (no such kind here)

                // An empty right binding identifier becomes NoTechnicModule, as on the left side.
                if (wrapper.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
                {
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, KnittingElementHelperEnum.NoTechnicModule);
                }
                else
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
                }

            }
        }

        /// <summary>
        /// Picks the step left.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickStepLeft(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                // A step without a value is not picked at all. The global attributes, and the
                // row-pick flag, keep whatever they held before.
                if (wrapper.ItemViewModel.BorderProcessingViewModel.StepLeft.HasValue)
                {
                    // The flag is set only inside the HasValue check, so a row with no left step
                    // leaves the table-specific attribute unchanged.
                    GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues, wrapper.ItemViewModel.BorderProcessingViewModel.StepLeft);
                }
            }
        }

        /// <summary>
        /// Picks the step right.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickStepRight(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                // The same HasValue rule as the left step: a null right step leaves the global
                // state untouched.
                if (wrapper.ItemViewModel.BorderProcessingViewModel.StepRight.HasValue)
                {
                    GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues, wrapper.ItemViewModel.BorderProcessingViewModel.StepRight);
                }
            }
        }

        /// <summary>
        /// Picks the step multi gauge.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickStepMultiGauge(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                // The same HasValue rule: a null multi gauge step changes nothing.
                if (wrapper.ItemViewModel.BorderProcessingViewModel.StepMultiGauge.HasValue)
                {
                    GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableNumberValues, wrapper.ItemViewModel.BorderProcessingViewModel.StepMultiGauge);
                }
            }
        }

        /// <summary>
        /// Picks the clamp kind.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickClampKind(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The clamp kind is stored directly with no HasValue guard, unlike RowKind and
                // Open below.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.ClampViewModel.Kind);
            }
        }

        /// <summary>
        /// Picks the clamp kind rows.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickClampRowKind(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // Unlike the step pickers, the row-pick flag above is set even when RowKind has no
                // value. In that case nothing else is added.
                if (wrapper.ItemViewModel.ClampViewModel.RowKind.HasValue)
                {
                    // The row kind is paired with its row offset in a one-entry map, so both go
                    // through a single Add. The offset may be null while the kind is set, for
                    // example a kind with a null offset.
                    Dictionary<Enum, ushort?> clampChangeRowOffsets = new Dictionary<Enum, ushort?>
                    {
                        { wrapper.ItemViewModel.ClampViewModel.RowKind, wrapper.ItemViewModel.ClampViewModel.RowOffset },
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, clampChangeRowOffsets);
                }
            }
        }

        /// <summary>
        /// Picks the Clamp open.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickClampOpen(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // As with the clamp row kind, the flag is set first and the open kind is added
                // only when it has a value.
                if (wrapper.ItemViewModel.ClampViewModel.Open.HasValue)
                {
                    // A one-entry map keyed by the open kind, holding the open row offset, which
                    // may be null.
                    Dictionary<Enum, ushort?> clampOpenRowOffsets = new Dictionary<Enum, ushort?>
                    {
                        { wrapper.ItemViewModel.ClampViewModel.Open, wrapper.ItemViewModel.ClampViewModel.OpenRowOffset },
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, clampOpenRowOffsets);
                }
            }
        }

        /// <summary>
        /// Pick ycBorderPosInstruction.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickYcBorderPosInstruction(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The flag is set even when no instruction is chosen. The instruction is added
                // only when it has a value.
                if (wrapper.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction.HasValue)
                {
                    // The value type here is short? rather than ushort?, so the needle offset,
                    // unlike the clamp row offsets, can be negative.
                    Dictionary<Enum, short?> instructionNeedleOffsets = new Dictionary<Enum, short?>
                    {
                        { wrapper.ItemViewModel.AdditionalViewModel.YcBorderPosInstruction, wrapper.ItemViewModel.AdditionalViewModel.YcBorderPosNeedleOffset },
                    };
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, instructionNeedleOffsets);
                }
            }
        }





        /// <summary>
        /// Picks the additional YcInSystem.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickAdditionalYcInSystem(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // YcInSystem is added as it stands, without a HasValue check. Whatever it holds is
                // stored, including an unset value.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.AdditionalViewModel.YcInSystem);
            }
        }

        /// <summary>
        /// Picks the yarn carrier swing.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickYarnCarrierSwing(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;
                // The swing is added without a check, so an unset swing is stored as well.
                GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, wrapper.ItemViewModel.YarnCarrierViewModel.Swing);
            }
        }

        /// <summary>
        /// Picks up the border processing for the left needle.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickBorderProcessingLeft(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;

                // Reset old global knitting actions.
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.FlatMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachineDouble); (no such kind here)

                // When the left correcting action is empty, NoTechnicModule is stored so that the
                // pick still replaces what was there before.
                if (wrapper.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
                {
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, KnittingElementHelperEnum.NoTechnicModule);
                }
                else
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
                }

            }
        }

        /// <summary>
        /// Picks up the border processing for the right needle.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickBorderProcessingRight(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;

                // Reset old global knitting actions.
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.FlatMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachineDouble); (no such kind here)

                if (wrapper.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
                {
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, KnittingElementHelperEnum.NoTechnicModule);
                }
                else
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
                }
            }
        }

        /// <summary>
        /// Picks up the border processing for the multigauge.
        /// </summary>
        /// <param name="pickUpType">Pick up type.</param>
        /// <param name="obj">Object containing the type.</param>
        private void PickBorderProcessingMultiGauge(PickUpType pickUpType, object obj)
        {
            if (obj is TableItemColorParameterWrapperViewModel wrapper)
            {
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.TableColorParameter;

                // Reset old global knitting actions.
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.FlatMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachine); (no such kind here)
                // other version: GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.CylinderMachineDouble); (no such kind here)

                // An empty multi gauge action is stored as NoTechnicModule, as on the left and
                // right sides.
                if (wrapper.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingActionIdentifierWithInheritanceViewModel.IsEmpty)
                {
                    GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.TableEnumValues, KnittingElementHelperEnum.NoTechnicModule);
                }
                else
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.BorderProcessingViewModel.MultiGaugeKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
                }
            }
        }

    }
}
