/*
 * Subscribes this context-menu manager to change notifications from twelve pattern-project tables
 * and from the knitting-element module collection. Each table gets the same three hooks in the
 * same order: its ItemChanged event, its IsUsedChanged event, and a collection-change handler on
 * its Items list added through the AddCollectionChanged extension. The module collection gets only
 * a collection-change hook. Every target is reached through
 * DrawingViewViewModelBase.PatternProjectDataViewModel, so the handlers attach to whichever table
 * objects that path returns when AttachEvents runs.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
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
    public partial class CdAreaContextMenuManager : ICleanup
    {
       /// <summary>
       /// DrawingViewViewModelBase, its PatternProjectDataViewModel and every table on that path
       /// must be non-null before this runs. A null at any step throws a NullReferenceException
       /// partway through. Tables handled before that point stay subscribed and the rest are not.
       /// Each += adds another delegate entry, so calling this twice without removing the handlers
       /// makes every table event invoke its handler twice. Handlers attached with += keep this
       /// manager referenced by the table view models until they are removed with -=.
       /// </summary>
       private void AttachEvents()
        {
            // The stitch length table opens the repeating triple. A table added to the project
            // should get all three subscriptions here, in the same order, so it matches the
            // others.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableStitchLengthViewModel.ItemChanged +=
                this.OnStitchLengthTableItemChanged;
            // A handler for the table's usage flag, kept separate from the item handler above. A
            // change to the flag and a change to an entry therefore reach different methods.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthViewModel.IsUsedChanged += this.TableStitchLengthViewModel_IsUsedChanged;

            // This hook is added through an extension method, not with += on an event. It is
            // attached to the collection object that Items returns at this moment, not to the
            // table view model.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableStitchLengthViewModel.Items.AddCollectionChanged(this.OnTableStitchLengthCollectionChanged);

            // The second stitch length table has its own three handlers, separate from the first
            // table's. Changes to the two tables can be told apart by which method runs.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableStitchLengthSecondViewModel.ItemChanged +=
                this.OnStitchLengthSecondTableItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableStitchLengthSecondViewModel.IsUsedChanged += this.TableStitchLengthSecondViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .
                TableStitchLengthSecondViewModel.Items.AddCollectionChanged(this
                    .OnTableStitchLengthSecondCollectionChanged);

            // The take-down main and auxiliary tables each get their own triple of handlers. One
            // handler is never shared between the two tables.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableTakeDownMainViewModel.ItemChanged +=
                this.OnTableTakeDownMainViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownMainViewModel.IsUsedChanged += this.TableTakeDownMainViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableTakeDownMainViewModel.Items.AddCollectionChanged(this
                    .OnTableTakeDownMainViewModelCollectionChanged);

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableTakeDownAuxiliaryViewModel.ItemChanged +=
                this.OnTableTakeDownAuxiliaryViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.IsUsedChanged += this.TableTakeDownAuxiliaryViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .
                TableTakeDownAuxiliaryViewModel.Items.AddCollectionChanged(this
                    .OnTableTakeDownAuxiliaryViewModelCollectionChanged);

            // The cycle table is wired the same way as the stitch length and take-down tables.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableCycleViewModel.ItemChanged +=
                this.OnTableCycleViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableCycleViewModel.IsUsedChanged += this.TableCycleViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableCycleViewModel.Items.AddCollectionChanged(this
                    .OnTableCycleViewModelCollectionChanged);

            // The carriage speed table follows the same triple: item, usage flag, then the Items
            // collection.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableCarriageSpeedViewModel.ItemChanged +=
                this.OnTableCarriageSpeedViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableCarriageSpeedViewModel.IsUsedChanged += this.TableCarriageSpeedViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .
                TableCarriageSpeedViewModel.Items.AddCollectionChanged(this
                    .OnTableCarriageSpeedViewModelCollectionChanged);

            // The reclaiming table uses the same three hooks.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableReclaimingViewModel.ItemChanged +=
                this.OnTableReclaimingViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableReclaimingViewModel.IsUsedChanged += this.TableReclaimingViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableReclaimingViewModel.Items.AddCollectionChanged(this
                    .OnTableReclaimingViewModelCollectionChanged);

            // The Ydi, Ypi and Yci tables are wired one after another, each with its own item,
            // usage and collection handlers.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableYdiViewModel.ItemChanged +=
                this.OnTableYdiViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableYdiViewModel.IsUsedChanged += this.TableYdiViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableYdiViewModel.Items.AddCollectionChanged(this
                    .OnTableYdiViewModelCollectionChanged);

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableYpiViewModel.ItemChanged +=
                this.OnTableYpiViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableYpiViewModel.IsUsedChanged += this.TableYpiViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableYpiViewModel.Items.AddCollectionChanged(this
                    .OnTableYpiViewModelCollectionChanged);

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableYciViewModel.ItemChanged +=
                this.OnTableYciViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableYciViewModel.IsUsedChanged += this.TableYciViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableYciViewModel.Items.AddCollectionChanged(this
                    .OnTableYciViewModelCollectionChanged);

            // The collection hook for the presser foot table is
            // OnTablePresserFootViewModelCollectionChanged. Unlike its two sibling handlers, that
            // name lacks "Correction", so search for it under that exact name when tracing this
            // table's collection changes.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TablePresserFootCorrectionViewModel.ItemChanged +=
                this.OnTablePresserFootCorrectionViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TablePresserFootCorrectionViewModel.IsUsedChanged += this.TablePresserFootCorrectionViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .
                TablePresserFootCorrectionViewModel.Items.AddCollectionChanged(
                    this.OnTablePresserFootViewModelCollectionChanged);

            // The racking correction handlers repeat "ViewModelViewModel" in their names. Search
            // for them under those exact names.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .TableRackingCorrectionViewModel.ItemChanged +=
                this.OnTableRackingCorrectionViewModelViewModelOnItemChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel.TableRackingCorrectionViewModel.IsUsedChanged += this.TableRackingCorrectionViewModelViewModel_IsUsedChanged;

            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .
                TableRackingCorrectionViewModel.Items.AddCollectionChanged(
                    this.OnTableRackingCorrectionViewModelViewModelCollectionChanged);

            // The module collection is the only non-table source. Just its collection change is
            // watched, with no item or usage-flag events, unlike every table above.
            this.DrawingViewViewModelBase.PatternProjectDataViewModel
                .ModuleCollectionViewModel.Collection
                .AddCollectionChanged(this.OnKnittingElementCollectionChanged);
        }
    }
}
