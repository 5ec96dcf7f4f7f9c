/*
 * Detaches the control data context menu from the pattern project and from global state, and
 * builds the menu entry that resets a control data kind to its default drawing attribute.
 * Detaching covers twelve reference tables, the knitting element collection, the status view model
 * and the global drawing attributes, and then each cached top-level standard menu item is cleaned
 * up. The default entry's command passes its kind and a default drawing attribute, obtained when
 * the command runs, to SetGlobalStatusAndStartDrawing.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.KnittingElementCollection;
using Phx.Components.CrossCutting.EventLog.ExtensionMethods;
using Phx.Components.CrossCutting.Resources;
using Phx.Components.CrossCutting.String;
using Phx.Components.CrossCutting.ValidationAttributes;
using Phx.Components.Data.PatternData.ControlData;
using Phx.Components.Data.PatternData.Cycling.Shape.Functions;
using Phx.Components.Data.PatternData.ExtensionMethods;
using Phx.Components.Data.PatternData.GlobalStatusVisualizer;
using Phx.Components.Data.PatternData.State;
using Phx.Components.GlobalStatusProvider;
using Phx.Components.InfoMessages;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.ActionCommands.Base;
using Phx.Components.UI.BasicControls.Controls.NumericUpDown.ViewModels;
using Phx.Components.UI.BasicControls.Controls.NumericUpDown.Views;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.ViewModels;
using Phx.Components.UI.MainView.ViewModels.StatusBar;
using Phx.Components.UI.MainView.ViewModels.StatusBar.Base.ToolStrips;
using Phx.Components.UI.RasterViews.DesignerActions;
using Phx.Components.UI.RasterViews.DesignerActions.Base;
using Phx.Components.UI.RasterViews.StitchMovements.DrawingEngines.DrawingAreaStitches;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Context.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Definition;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;

namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu
{
    /// <summary>
    /// Manage items of the control data context menu.
    /// </summary>
    public partial class CdAreaContextMenuManager : ICleanup
    {
        /// <summary>
        /// Detach events.
        /// </summary>
        private void DetachEvents()
        {
            // Each table is unhooked in three ways: its per-item change event, its IsUsed flag
            // event and changes to its Items collection. The tables are long-lived project
            // objects, and their event lists keep a reference to this manager. If a hook is left
            // in place, the manager stays reachable and its handlers keep running after cleanup.
            // The same pattern repeats for every table below, so a newly added table needs the
            // same three lines here.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthViewModel.ItemChanged -=
                OnStitchLengthTableItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthViewModel.IsUsedChanged -=
                TableStitchLengthViewModel_IsUsedChanged;
            // RemoveCollectionChanged is an extension method that takes the handler to remove. It
            // is the collection-level counterpart of the `-=` lines above.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.RemoveCollectionChanged(
                OnTableStitchLengthCollectionChanged);

            // The second stitch length table has its own handler set, separate from the first
            // stitch length table.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthSecondViewModel.ItemChanged -=
                OnStitchLengthSecondTableItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthSecondViewModel.IsUsedChanged -=
                TableStitchLengthSecondViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthSecondViewModel.Items
                .RemoveCollectionChanged(OnTableStitchLengthSecondCollectionChanged);

            // The main and auxiliary take-down tables are detached as two independent sources,
            // each with its own handlers.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownMainViewModel.ItemChanged -=
                OnTableTakeDownMainViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownMainViewModel.IsUsedChanged -=
                TableTakeDownMainViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownMainViewModel.Items
                .RemoveCollectionChanged(OnTableTakeDownMainViewModelCollectionChanged);

            DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.ItemChanged -=
                OnTableTakeDownAuxiliaryViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.IsUsedChanged -=
                TableTakeDownAuxiliaryViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.Items
                .RemoveCollectionChanged(OnTableTakeDownAuxiliaryViewModelCollectionChanged);

            // Cycle, carriage speed and reclaiming tables follow the same item, IsUsed and
            // collection sequence.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableCycleViewModel.ItemChanged -=
                OnTableCycleViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableCycleViewModel.IsUsedChanged -=
                TableCycleViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableCycleViewModel.Items.RemoveCollectionChanged(
                OnTableCycleViewModelCollectionChanged);

            DrawingViewViewModelBase.PatternProjectDataViewModel.TableCarriageSpeedViewModel.ItemChanged -=
                OnTableCarriageSpeedViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableCarriageSpeedViewModel.IsUsedChanged -=
                TableCarriageSpeedViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableCarriageSpeedViewModel.Items
                .RemoveCollectionChanged(OnTableCarriageSpeedViewModelCollectionChanged);

            DrawingViewViewModelBase.PatternProjectDataViewModel.TableReclaimingViewModel.ItemChanged -=
                OnTableReclaimingViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableReclaimingViewModel.IsUsedChanged -=
                TableReclaimingViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableReclaimingViewModel.Items
                .RemoveCollectionChanged(OnTableReclaimingViewModelCollectionChanged);

            // The Ydi, Ypi and Yci tables each have dedicated handlers, so each is detached on its
            // own.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYdiViewModel.ItemChanged -=
                OnTableYdiViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYdiViewModel.IsUsedChanged -=
                TableYdiViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYdiViewModel.Items.RemoveCollectionChanged(
                OnTableYdiViewModelCollectionChanged);

            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel.ItemChanged -=
                OnTableYpiViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel.IsUsedChanged -=
                TableYpiViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel.Items.RemoveCollectionChanged(
                OnTableYpiViewModelCollectionChanged);

            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYciViewModel.ItemChanged -=
                OnTableYciViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYciViewModel.IsUsedChanged -=
                TableYciViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableYciViewModel.Items
                .RemoveCollectionChanged(OnTableYciViewModelCollectionChanged);

            // For the presser foot correction table, the collection handler name differs from the
            // item and IsUsed handler names. It must match the handler that the code subscribing
            // to this table uses.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel.ItemChanged -=
                OnTablePresserFootCorrectionViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel.IsUsedChanged -=
                TablePresserFootCorrectionViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel.Items
                .RemoveCollectionChanged(OnTablePresserFootViewModelCollectionChanged);

            // The racking correction handlers carry a doubled "ViewModel" in their names. They are
            // used exactly as they stand.
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableRackingCorrectionViewModel.ItemChanged -=
                OnTableRackingCorrectionViewModelViewModelOnItemChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableRackingCorrectionViewModel.IsUsedChanged -=
                TableRackingCorrectionViewModelViewModel_IsUsedChanged;
            DrawingViewViewModelBase.PatternProjectDataViewModel.TableRackingCorrectionViewModel.Items
                .RemoveCollectionChanged(OnTableRackingCorrectionViewModelViewModelCollectionChanged);

            // The knitting element module collection only has a collection-changed handler. It has
            // no item or IsUsed events to detach.
            DrawingViewViewModelBase.PatternProjectDataViewModel.ModuleCollectionViewModel.Collection
                .RemoveCollectionChanged(OnKnittingElementCollectionChanged);

            // Only the status view model is null-checked. Every table view model above is
            // dereferenced directly, so each must be non-null when this runs, or a
            // NullReferenceException stops the rest of the detaching.
            var statusViewModel = DrawingViewViewModelBase.PatternProjectDataViewModel.StatusViewModel;
            if (statusViewModel != null)
            {
                // The property-changed handler is removed only when a status view model exists.
                // Its absence is not treated as an error.
                statusViewModel.PropertyChanged -= OnStatusViewModelPropertyChanged;
            }

            // GlobalStatus is reached through the type, not through this instance. Its event can
            // therefore outlive the current drawing view and would keep invoking this manager
            // unless it is removed here.
            GlobalStatus.DrawingAttributes.Changed -= OnDrawingAttributesChanged;

            // Cleanup all ContextMenuItemStandardViewModel.
            foreach (var rootViewModel in from res in controlDataKindContextMenuItemsCache
                                          from rootViewModel in res.Value
                                          select rootViewModel)
            {
                // The query flattens every cache entry's list of root items. Items that are not
                // ContextMenuItemStandardViewModel yield null from the `as` cast and are skipped
                // by the null-conditional call. Only these root-level objects are cleaned by this
                // loop.
                var standardViewModel = rootViewModel as ContextMenuItemStandardViewModel;
                standardViewModel?.Cleanup();
            }
        }
        /// <summary>
        /// Gets the default item of the kind (e.g. stitch length table).
        /// </summary>
        /// <param name="kind"></param>
        /// <returns></returns>
        private ContextMenuItemBaseViewModel GetDefaultItemOf(ControlDataKind kind)
        {
            // A new item is built on every call. The command lambda captures the kind, so each
            // default entry acts only on the control data kind it was created for.
            var defaultItem = new ContextMenuItemStandardViewModel
            {
                TranslationKey = nameof(MUEN.SymbolView_MenuItem_CdDefault),
                IconResource = Res.CdDrawingAttributeDefaultsAll16.ToString(),
                ContextMenuItemType = ContextMenuItemType.Default,
                ContextMenuCdAreaActiveItemCommand = new ActionCommand(() =>
                {
                    // The default drawing attribute is resolved from the dependency injection
                    // factory inside the lambda. Resolution therefore happens when the user
                    // executes the command, not when the menu is built.
                    // SetGlobalStatusAndStartDrawing receives both the kind and that attribute.
                    SetGlobalStatusAndStartDrawing(kind, DependencyInjectionFactory.GetInstance<IDrawingAttributeDefault>());
                })
            };

            // The item is returned without being added to controlDataKindContextMenuItemsCache
            // here. Whether the cleanup loop in DetachEvents reaches it depends on the caller
            // storing it in that cache.
            return defaultItem;
        }
    }
}
