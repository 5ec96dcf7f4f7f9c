/*
 * Handles two context-menu actions of the control-data area and declares the containers for typed
 * menu contents, taking the project from ProjectVmProvider and the design view from
 * PhxProjectLoaderAppFacade.Instance. ChangeColorArrangement builds a renamed copy of a color
 * arrangement and localizes it into the project's collection. It then points each design row that
 * used the old arrangement at the localized one, refreshes sub-colors and opens a view on the
 * result, and it stops early if localizing yields nothing. ModifyModuleArrangement closes the
 * properties dialog of an arrangement before opening its element view.
 */
using Phx.Components.Business;
using Phx.Components.Business.CdAreaContextMenu;
using Phx.Components.Business.ColorArrangementElements.StitchRow.Update;
using Phx.Components.Business.ColorArrangementElements.StitchRow.Download;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.MonitorViewSettings;
using Phx.Components.Business.Update.ColorArrangement;
using Phx.Components.Business.Update.UpdateColorArrangements;
using Phx.Components.Business.Update.UpdateColorCollection;
using Phx.Components.Business.Update.UpdateCounterInRowRun;
using Phx.Components.Business.Update.UpdateMergedColorsPositions;
using Phx.Components.ControlDataViewModel.CdAreaContextMenu.ControlDataVmFullCycle;
using Phx.Components.ControlDataViewModel.DesignView;
using Phx.Components.Data;
using Phx.Components.Data.AppSettings.MonitorViewSettings;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Processing.MergedColorInfos;
using Phx.Components.Infrastructure;
using Phx.Components.Logging.ExceptionLogging;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.Dialogs.KnittingArrangeElement.KnittingArrangeElementProperties;
using Phx.Components.UI.Dialogs.KnightingElements.KnittingElementProperties;
using Phx.Components.UI.Dialogs.TableItem;
using Phx.Components.UI.MonitorView.ViewModels;
using Phx.Components.UI.ProjectElementDisplayInfo;
using Phx.Components.UI.RasterViews.ViewModels.ColorArrangements.ColorCollection;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.AlphaPaint;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.CaRanges.Info;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.ColorArrangements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.CycleSpecificData;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.CycleSpecificData.ColumnCycle.StartStopMask;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.CycleSpecificData.Cycle.StartStopMask;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.DeviceProperties;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.FournisseurArrangement;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.KnittingArrangeElements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.ModuleArrangements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Patterns;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.TableItems;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.KnittingElements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.KnittingElements.ColorArrangements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.KnittingElements.Designs;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.KnittingElements.ModuleArrangements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.KnittingElements.Needle;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.KnittingElements.PatternList;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.MachineDialog;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.MachineDialog.CaRanges;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Needle;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.PatternList;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.PatternList.Groups;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.PatternList.ViewModelElements;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.PatternProject;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Settings;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Settings.Yarns;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.TableItemCycle;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.TableItemCycle.ColumnCycle;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.TableItemCycle.Cycle;
using Phx.Components.UI.RasterViews.Views.Monitor;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.CycleSpecificData.PositionIndicator;
using Phx.Components.ViewModelFactory.CycleSpecificData.ProcessingIndicator;
using Phx.Components.ViewModelFactory.Monitor;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.Project;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.General;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Patterns.PatternProject;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Patterns.PatternProject.PatternProperties;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    public partial class CdAreaContextMenuManager : ICleanup
    {
        /// <summary>
        /// Replaces the color arrangement caKey in the loaded design with a localized, renamed
        /// copy. Example: if rows 2 and 5 use caKey and localizing returns an arrangement, both
        /// rows end up with its key and a view on it opens. If localizing returns null, the method
        /// returns with the rows unchanged.
        /// </summary>
        private void ChangeColorArrangement(Key16 caKey)
        {
            // The design whose rows are rewritten comes from the application-wide facade, not from
            // the view the menu belongs to.
            var designViewViewModelReplaceCa = PhxProjectLoaderAppFacade.Instance.DesignViewViewModel;

            // The ! operators only silence nullable warnings; a missing provider or current
            // project throws NullReferenceException here, before anything is changed.
            IPatternProjectDataViewModel projectVm = ProjectVmProvider!.CurrentProjectVm!;
            IPatternProjectData patternProjectData = projectVm.PatternProjectData;
            // Resolved through the project view model by the key the menu was opened for.
            IColorArrangementData colorArrangementKnittingElementData = projectVm.GetColorArrangementData(caKey);
            // Only this clone, after getting a new identity, is renamed and localized; the
            // looked-up arrangement is not modified by this method.
            IColorArrangementData changedColorArrangementData = colorArrangementKnittingElementData.PhxClone();
            changedColorArrangementData.ChangeIdentity();
            // The chained assignment writes one generated name, based on the clone's current name,
            // to both FilePath and Name.
            changedColorArrangementData.MetaData.FilePath = changedColorArrangementData.MetaData.Name = DetermineNewColorArrangementName(projectVm, changedColorArrangementData.MetaData.Name);

            // Declared before the block because the view is opened from it after the transaction
            // unit ends.
            IColorArrangementData? localizedColorArrangementData;
            // Localizing, swapping row keys and refreshing sub-colors share one transaction unit,
            // which is disposed when the block is left, including by the early return.
            using (TransactionUnit tu = new(TransactionId.LocalizeColorArrangement))
            {
                // The return value is discarded; only the out arrangement decides what follows.
                _ = DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeColorArrangement(changedColorArrangementData, projectVm.ColorArrangementCollectionViewModel.ColorArrangementCollection, out localizedColorArrangementData);
                // Returning here leaves the using block, so the transaction unit is disposed with
                // no row changed, no refresh done and no view opened.
                if (localizedColorArrangementData == null) return;

                //swap color arrangement in design row
                foreach (var row in designViewViewModelReplaceCa.DesignStateData.Rows)
                {
                    var ciCa = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                    // Rows are matched on the inner Key of the original arrangement; the ?. avoids
                    // dereferencing a CA entry without a key.
                    if (ciCa.Key?.Key == caKey.Key)
                    {
                        // The entry is edited through its writeable form and stored back with Set,
                        // so the row holds the localized key.
                        var ciCaRw = ciCa.GetWriteable();
                        ciCaRw.SetKey(localizedColorArrangementData.Key);
                        row.Set(ControlDataKind.CA, ciCaRw);
                    }
                }
                // Runs once after every row has been swapped, so sub-colors are refreshed against
                // the final keys.
                DependencyInjectionFactory.GetInstance<IUpdateColorArrangements>().RefreshCaSubColors(designViewViewModelReplaceCa.DesignStateData, localizedColorArrangementData);
            }
            if (localizedColorArrangementData != null)
            {
                // The view on the new arrangement is opened after the transaction unit has been
                // disposed.
                IColorArrangementService colorArrangementService = DependencyInjectionFactory.GetInstance<IApplicationService>().ColorArrangementService;
                colorArrangementService.OpenViewForColorArrangementElement(patternProjectData, localizedColorArrangementData.Key, null, null, -1); //Viewer mit den neuen Falleisten öffnen
            }
        }

        /// <summary>
        /// Looks up the module arrangement through the current project view model; an unknown key
        /// returns with no dialog or view change.
        /// </summary>
        private void ModifyModuleArrangement(Key16 maKey)
        {
            IPatternProjectDataViewModel projectVm = ProjectVmProvider!.CurrentProjectVm!;
            var ma = projectVm.GetModuleArrangementData(maKey);
            if (ma is null) return;

            // The properties dialog for this arrangement is closed first, then the element view
            // for the same key is opened.
            DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.ModuleArrangementPropertiesDialogService.CloseDialog(ma);
            DependencyInjectionFactory.GetInstance<IApplicationService>().ModuleArrangementService.OpenViewForModuleArrangementElement(projectVm.PatternProjectData, maKey, null);
        }
    }

    /// <summary>
    /// Pairs the menu items built for one control-data kind with that kind; both properties have no
    /// defaults and stay null until set.
    /// </summary>
    public class ControlDataTypedContextMenuContentElements
    {
        public IReadOnlyList<ContextMenuItemBaseViewModel> ContextMenuItemBaseViewModels { get; set; }
        public RasterImageControlDataKind RasterImageControlDataKind { get; set; }
    }

    /// <summary>
    /// Adds four separate item lists for the fournisseur menu, each null until assigned.
    /// </summary>
    public class ControlDataTypedContextMenuContentElementsFournisseur : ControlDataTypedContextMenuContentElements
    {
        public IReadOnlyList<ContextMenuItemBaseViewModel> CurrentCdAreaContextMenuItemsFournisseurPart1 { get; set; }
        public IReadOnlyList<ContextMenuItemBaseViewModel> CurrentCdAreaContextMenuItemsFournisseurPart2 { get; set; }
        public IReadOnlyList<ContextMenuItemBaseViewModel> CurrentCdAreaContextMenuItemsFournisseurPart3 { get; set; }
        public IReadOnlyList<ContextMenuItemBaseViewModel> CurrentCdAreaContextMenuItemsFournisseurPart4 { get; set; }
    }
}
