using Phx.Attributes;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Base;
using Phx.Components.Data.PatternData.Geometries;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.DataBasics;
using Phx.Components.DataModul.Structs;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Messages;
#if CTRCAD
#else
#endif
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CessorialProductRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.HistogramLabelRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JointDesignRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.LayerToLayerRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MachinePunchModeRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MachineTypeRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RoleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SeamQualityRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchPunchModeRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchToStitchRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TractionRef;
using Phx.Extensions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        #region Sintral print

        private void CreateContextSintralPrint()
        {
            var items = new List<ContextMenuItemBaseViewModel>();
            var tableVm = this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableSintralPrintViewModel;
            if (tableVm != null)
            {
                items.Add(new ContextMenuTableHeaderItemViewModel(TableKind.SintralPrint, false));

                var allItems = tableVm.Items;
                var firmwareItems = allItems.Where(d => d.IsFirmware && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex).ToList();
                var otherItems = allItems.Where(d => !d.IsFirmware).OrderBy(d => d.SortIndex).ToList();

                firmwareItems.Union(otherItems).ForEach(d =>
                {
                    items.Add(CreateContextMenuRepositoryItemViewModel<IControlDataSintralPrintRw>(d, tableVm.DataTable,
                        d.DataItem));
                });

                items.Add(new ContextMenuItemSeparatorViewModel());

                Add_Transparent_Default_Delete_MenuItems(ControlDataKind.SintralPrint, ref items);

                items.Add(new ContextMenuItemSeparatorViewModel());
                items.Add(this.OpenTableInteractionViewModel);
                controlDataKindContextMenuItemsCache[RasterImageControlDataKind.SintralPrint] = items;
            }
        }

        #endregion

        #region TakeDownAuxiliary

        private void CreateContextTakeDownAuxiliary()
        {
            var items = new List<ContextMenuItemBaseViewModel>();
            var tableVm = this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel;
            if (tableVm != null)
            {
                var tableItems = tableVm.Items;

                // Parameter
                var allItems = tableItems.Where(d => false /* d.ItemType == TableItemTakeDownAuxiliaryType.Parameter (other version) */)
                    .ToList();
                var firmwareItems = allItems.Where(d => d.IsFirmware && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex).ToList();
                var intralFunctionItems = allItems.Where(d => d.IsUsedInSintralFunction).OrderBy(d => d.SortIndex)
                    .ToList();
                var otherItems = allItems.Where(d =>
                        !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex).ToList();
                AddParameterTableRefByItems<IControlDataTakeDownAuxiliaryRw>(
                    tableVm.DataTable,
                    firmwareItems.Union(intralFunctionItems).Union(otherItems).ToList(), items, false);

                // Attachment
                var attachmentItems = tableItems.Where(d => false /* d.ItemType == TableItemTakeDownAuxiliaryType.Attachment (other version) */)
                    .ToList();
                var allAttachmentItems = attachmentItems.Where(d => d.IsFirmware && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex).ToList();
                var intralFunctionAttachmentItems = attachmentItems.Where(d => d.IsUsedInSintralFunction)
                    .OrderBy(d => d.SortIndex).ToList();

                var otherAttachmentItems = attachmentItems.Where(d =>
                        !d.IsFirmware && !d.IsUsedInSintralFunction && (d.IsUsed || d.IsFavorite))
                    .OrderBy(d => d.SortIndex).ToList();
                AddParameterTableRefByItems<IControlDataTakeDownAuxiliaryRw>(
                    tableVm.DataTable,
                    allAttachmentItems.Union(intralFunctionAttachmentItems).Union(otherAttachmentItems).ToList(), items, true);
            }

            Add_Transparent_Default_Delete_MenuItems(ControlDataKind.TakeDownAuxiliary, ref items);
            items.Add(new ContextMenuItemSeparatorViewModel());
            items.Add(this.OpenTableInteractionViewModel);
            controlDataKindContextMenuItemsCache[RasterImageControlDataKind.TakeDownAuxiliary] = items;
        }

        #endregion // TakeDownAuxiliary

        #region QType

        private ContextMenuRepositoryItemViewModel CreateQTypeContextMenuRepositoryItemViewModel(
            List<IControlDataItemYpiAdditionalViewModel> additionalItemViewModels,
            YpiInstructionKind instructionKind)
        {
            var instance = DependencyInjectionFactory.GetInstance<IControlDataYpiRw>();
            instance.SetYpiInstruction(instructionKind);
            var result = new ContextMenuRepositoryItemViewModel(
                ControlDataKind.Ypi,
                additionalItemViewModels.FirstOrDefault(d => d.YpiInstructionKind == instructionKind))
            {
                ContextMenuCdAreaActiveItemCommand =
                        new ActionCommand(
                            () =>
                            {
                                SetGlobalStatusAndStartDrawing(ControlDataKind.Ypi, instance);
                            }),
                    ContextMenuCdDefaultAreaActiveItemCommand =
                        new ActionCommand(() => { SetDefaultControlData(instance); })
                };

            return result;
        }

        #endregion // QType
    }
}
