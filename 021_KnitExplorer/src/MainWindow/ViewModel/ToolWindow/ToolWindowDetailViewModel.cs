/*
 * Drives a detail pane that previews the single repository item selected in a provider view model.
 * The constructor subscribes to the provider's selection, active-directory and search events and
 * works out from the directory's and provider's preview states whether the pane is open; Cleanup
 * removes those subscriptions. On a qualifying selection, UpdatePreview picks a per-type displayer
 * that loads the item's data on a background task and, after the await, hands it to a lazily
 * created raster preview or machine preview view model and sets the HasPreview, HasMachinePreview
 * and HasFabricThumbnail flags the view binds to. Two id fields shared by all displayers tie this
 * together: one marks the item whose load is in progress so late results are dropped, the other
 * marks the item already shown so reselecting it skips the rebuild.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using KnitExplorer.MainWindow.ViewModel.Preview;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;
using KnitExplorer.RepositoryProviderViewModels.Search;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Repository;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace KnitExplorer.MainWindow.ViewModel.ToolWindow
{
    public class ToolWindowDetailViewModel : ToolWindowItemViewModel
    {
        private bool hasPreview;
        private bool hasMachinePreview;
        /// <summary>
        /// Token for the load in progress. Each displayer writes the selected item's id here before
        /// starting its background task, and both the task and the code after the await compare
        /// against it. Example: select A, then B before A's load finishes; the token becomes B, so
        /// A's result (Id A) fails the check and is discarded.
        /// </summary>
        private Guid itmeIdBuildPreview;
        /// <summary>
        /// Id of the item whose raster preview is currently shown. UpdatePreview returns early when
        /// the selected item has this id. Only the knitting element, pattern element, color
        /// arrangement and module arrangement paths set it, so machine, shape and thumbnail
        /// previews are rebuilt on every reselection.
        /// </summary>
        private Guid itmeIdOfPreview;
        private KnitExplorerPreviewViewModel knitExplorerPreviewViewModel;
        private KnitExplorerMachinePreviewViewModel knitExplorerMachinePreviewViewModel;
        private bool isRasterImageRowSeparatorVisible;
        private bool isDesignRowsVisibleInPreview;
        /// <summary>
        /// Temporary pattern project view model for the item being previewed. At most one is held;
        /// ManageTemporarayPatternProjectViewModel removes the previous one from the Factory before
        /// creating the next.
        /// </summary>
        private IPatternProjectDataViewModel currentTempPatternProjectViewModel;
        /// <summary>
        /// Built once, on the first preview, from the pattern project of the injected shape
        /// collection, and kept for the life of this object.
        /// </summary>
        private IPatternProjectDataViewModel fakeMainPatternProjectViewModel;
        private bool hasFabricThumbnail;
        private ImageSource fabricThumbnail;

        public ToolWindowDetailViewModel(MainWindow.MainWindowKnitExplorerViewModel mainWindowKnitExplorerViewModel,
            RepositoryProviderViewModels.RepositoryProviderViewModel providerViewModel) : base(mainWindowKnitExplorerViewModel)
        {
            ProviderViewModel = providerViewModel;

            // Without a provider no events are wired, the pane starts closed and no preview is
            // ever built.
            if (ProviderViewModel != null)
            {
                ProviderViewModel.SelectionChanged += this.OnSelectionChanged;
                ProviderViewModel.ActiveDirectoryChanged += this.OnActiveDirectoryChanged;
                ProviderViewModel.SearchStateChanged += OnSearchStateChanged;
            }

            // The active directory's own preview state wins unless it is Default, in which case
            // the provider's default applies. Example: directory Off and provider default On gives
            // a closed pane; directory Default and provider default On gives an open one.
            if (ProviderViewModel?.ActiveDirectory != null)
            {
                IsOpen = ProviderViewModel.ActiveDirectory.MetaDataPreviewState != PreviewStateType.Default
                    ? ProviderViewModel.ActiveDirectory.MetaDataPreviewState == PreviewStateType.On
                    : ProviderViewModel.DefaultPreviewState == PreviewStateType.On;
            }
            else
            {
                // With no provider the comparison is between null and On, so IsOpen becomes false.
                IsOpen = ProviderViewModel?.DefaultPreviewState == PreviewStateType.On;
            }

            // Runs after the subscriptions so an item already selected at construction gets
            // previewed. It is skipped when there is no provider.
            if (ProviderViewModel != null)
                UpdatePreview();
        }

        /// <summary>
        /// Reading this property creates the raster preview view model on first use, so binding the
        /// content is enough to build it.
        /// </summary>
        public override BindingBase ContentViewModel => KnitExplorerPreviewViewModel;

        public RepositoryProviderViewModel ProviderViewModel { get; private set; }

        /// <summary>
        /// Flag indicating whether the DetailView will be visible. It is set, when the selection
        /// in the provider changes to a viewable item (knitting element, pattern element, ...)
        /// </summary>
        public bool HasPreview
        {
            get => hasPreview;
            set
            {
                if (hasPreview != value)
                {
                    hasPreview = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Flag indicating whether the DetailView will be visible. It is set, when the selection
        /// in the provider changes to a viewable item (machine and ...)
        /// </summary>
        public bool HasMachinePreview
        {
            get => hasMachinePreview;
            set
            {
                if (hasMachinePreview != value)
                {
                    hasMachinePreview = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool HasFabricThumbnail
        {
            get => hasFabricThumbnail;
            set
            {
                if (value == hasFabricThumbnail) return;
                hasFabricThumbnail = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Equals skips the change notification when the same image, or null twice, is assigned.
        /// </summary>
        public ImageSource FabricThumbnail
        {
            get => fabricThumbnail;
            set
            {
                if (Equals(value, fabricThumbnail)) return;
                fabricThumbnail = value;
                OnPropertyChanged(() => FabricThumbnail);
            }
        }

        /// <summary>
        /// This is the ViewModel which is bInternal to the binding of the KnitExplorerPreview . Any changes of the selected item
        /// changes the state data at this view model
        /// </summary>
        public KnitExplorerPreviewViewModel KnitExplorerPreviewViewModel
        {
            // Created lazily on first read; the zoom and the two visibility flags are copied from
            // this object at that moment, so changing InitialPreviewZoomValue afterwards does not
            // affect an already created preview.
            get
            {
                if (knitExplorerPreviewViewModel == null)
                    knitExplorerPreviewViewModel = new KnitExplorerPreviewViewModel
                    {
                        ZoomValue = InitialPreviewZoomValue,
                        IsRasterImageRowSeparatorVisible = IsRasterImageRowSeparatorVisible,
                        IsDesignRowsVisibleInPreview = IsDesignRowsVisibleInPreview,
                    };
                return knitExplorerPreviewViewModel;
            }
        }

        /// <summary>
        /// This is the ViewModel which is bInternal to the binding of the KnitExplorerMachinePreview . 
        /// </summary>
        public KnitExplorerMachinePreviewViewModel KnitExplorerMachinePreviewViewModel
        {
            // Lazily created on first read; it has no settings copied in, and
            // UpdateMachineDisplayer fills it per machine.
            get
            {
                if (knitExplorerMachinePreviewViewModel == null)
                    knitExplorerMachinePreviewViewModel = new KnitExplorerMachinePreviewViewModel();
                return knitExplorerMachinePreviewViewModel;
            }
        }

        /// <summary>
        /// The initial Preview Value for the KnitExplorerPreview
        /// </summary>
        public double InitialPreviewZoomValue { get; internal set; } = 10;

        public bool IsRasterImageRowSeparatorVisible
        {
            get => isRasterImageRowSeparatorVisible;
            set
            {
                // Unlike the Has flags, this setter stores and notifies even when the value is
                // unchanged.
                isRasterImageRowSeparatorVisible = value;
                // The value is pushed to the preview only if it already exists; otherwise the lazy
                // getter copies it on creation, so either order leaves both in sync.
                if (knitExplorerPreviewViewModel != null)
                    knitExplorerPreviewViewModel.IsRasterImageRowSeparatorVisible = IsRasterImageRowSeparatorVisible;
                OnAutoPropertyChanged();
            }
        }

        public bool IsDesignRowsVisibleInPreview
        {
            get => isDesignRowsVisibleInPreview;
            set
            {
                isDesignRowsVisibleInPreview = value;
                // Same forwarding rule as the row separator flag: forward now if the preview
                // exists, otherwise it is picked up when it is created.
                if (knitExplorerPreviewViewModel != null)
                    knitExplorerPreviewViewModel.IsDesignRowsVisibleInPreview = IsDesignRowsVisibleInPreview;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Expects the provider given at construction, because it unsubscribes from it without a
        /// null check before releasing it and the thumbnail.
        /// </summary>
        public override void Cleanup()
        {
            ProviderViewModel.SelectionChanged -= this.OnSelectionChanged;
            ProviderViewModel.ActiveDirectoryChanged -= this.OnActiveDirectoryChanged;
            ProviderViewModel.SearchStateChanged -= OnSearchStateChanged;
            ProviderViewModel = null;
            FabricThumbnail = null;
            base.Cleanup();
        }

        /// <summary>
        /// Hot keys go to the raster preview, which is created here if it did not exist yet.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e) => KnitExplorerPreviewViewModel.HandleHotKey(e);

        /// <summary>
        /// Builds a preview only when the pane is open and exactly one item is selected. Any other
        /// case, including a multi-selection or a closed pane, takes the else branch.
        /// </summary>
        internal void OnSelectionChanged(object sender, EventArgs<RepositoryItemBaseViewModel> eventArgs)
        {
            if (IsOpen && ProviderViewModel.SelectedItems.Count == 1)
            {
                UpdatePreview();
            }
            else
            {
                // Both tokens are cleared so that a pending load finds the token no longer equal
                // to its item's id, and reselecting the previously shown item later rebuilds it
                // instead of hitting UpdatePreview's early return.
                itmeIdBuildPreview = Guid.Empty;
                itmeIdOfPreview = Guid.Empty;
                HasPreview = false;
                HasMachinePreview = false;
                HasFabricThumbnail = false;
            }
        }

        /// <summary>
        /// Dispatches on the type of the first selected item to its displayer. The displayers run
        /// asynchronously, so this returns before the preview is ready.
        /// </summary>
        private void UpdatePreview()
        {
            var firstRepositoryItemBaseViewModel = ProviderViewModel.SelectedItems.FirstOrDefault();

            // No selection, or the item already on display, leaves the current preview untouched.
            if (firstRepositoryItemBaseViewModel == null || firstRepositoryItemBaseViewModel.ItemId == itmeIdOfPreview)
                return;

            // Flags are cleared before dispatch, so the old preview is hidden while the new one
            // loads and stays hidden if the new load yields nothing.
            itmeIdOfPreview = Guid.Empty;
            HasPreview = false;
            HasMachinePreview = false;
            HasFabricThumbnail = false;

            // Each case re-reads the first selected item and casts it with as; a view model that
            // does not match its declared item type becomes null and the displayer returns without
            // doing anything.
            switch (firstRepositoryItemBaseViewModel.RepositoryItemType)
            {
                case RepositoryItemType.KnittingElement:
                {
                    UpdateKnittingElementDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryKnittingElementViewModel);
                    break;
                }
                case RepositoryItemType.PatternElement:
                {
                    UpdatePatternElementDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryPatternElementViewModel);
                    break;
                }
                case RepositoryItemType.ColorArrangement:
                {
                    UpdateColorArrangeElementDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryColorArrangementViewModel);
                    break;
                }
                case RepositoryItemType.YarnType:
                {
                    UpdateYarnTypeDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryYarnTypeViewModel);
                    break;
                }
                case RepositoryItemType.YarnTexture:
                {
                    UpdateYarnTextureDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryYarnTextureViewModel);
                    break;
                }
                case RepositoryItemType.ModuleArrangement:
                {
                    UpdateKnittingArrangeElementDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryKnittingArrangeElementViewModel);
                    break;
                }
                case RepositoryItemType.Link:
                {
                    UpdateLinkDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryLinkViewModel);
                    break;
                }
                case RepositoryItemType.Machine:
                {
                    UpdateMachineDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryMachineViewModel);
                    break;
                }
                case RepositoryItemType.LineShape:
                {
                    UpdateLineShapeDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryLineShapeViewModel);
                    break;
                }
                case RepositoryItemType.GradingShape:
                {
                    UpdateGradingShapeDisplayer(ProviderViewModel.SelectedItems.FirstOrDefault() as
                        RepositoryGradingShapeViewModel);
                    break;
                }
                default:
                {
                    // Unsupported item types clear both tokens, so any load still running for an
                    // earlier selection is dropped, and nothing is shown since the flags were
                    // already cleared.
                    itmeIdBuildPreview = Guid.Empty;
                    itmeIdOfPreview = Guid.Empty;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows a knitting element either as its fabric thumbnail or, failing that, as a raster
        /// preview built from its module data. It is async void, so callers cannot await it and
        /// only the id token orders concurrent runs.
        /// </summary>
        async void UpdateKnittingElementDisplayer(RepositoryKnittingElementViewModel previewItemVm)
        {
            // The selection count is checked again because this is also reached from
            // UpdateLinkDisplayer with a link's target.
            if (ProviderViewModel.SelectedItems.Count != 1 || previewItemVm == null)
                return;

            itmeIdBuildPreview = previewItemVm.ItemId;

            // The thumbnail choice follows the provider's default thumbnail state, not the
            // directory's preview state.
            var useThumbnail = previewItemVm.ProviderViewModel.DefaultFabricThumbnailState ==
                               FabricThumbnailStateType.On;

            // When a thumbnail is shown, no module data is loaded and itmeIdOfPreview is not set,
            // so HasPreview stays false from UpdatePreview and the same item is handled again on
            // reselection.
            if (useThumbnail && previewItemVm.RepositoryModule.FabricThumbnail != null)
            {
                HasFabricThumbnail = true;
                FabricThumbnail = previewItemVm.DisplayBitmap;
                return;
            }
         
            // Fetching the module data and loading its templates run off the calling thread; the
            // result is typed as object and cast back after the await.
            var loadTask = Task.Run(() =>
            {
                // Checked again inside the task because another selection may have replaced the
                // token before the task started, which avoids fetching data nobody will use.
                if (itmeIdBuildPreview != previewItemVm.ItemId)
                    return null;
                var data = previewItemVm.ModuleData;
                if (data != null)
                {
                    // Templates are loaded here, in the background, so the data is complete before
                    // it reaches the preview.
                    var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    templateManager.LoadTemplates(data);
                    return (IModuleData)data;
                }

                return data;
            });

            await loadTask;
            
            // The task has finished by the time Result is read after the await, so this does not
            // block.
            var moduleData = (IModuleData)loadTask.Result;
            
            // A null result or an id that no longer matches the token means the selection moved
            // on; the preview is left as UpdatePreview or a later call set it.
            if (moduleData == null || moduleData.Id  != itmeIdBuildPreview)
                return;
            
            // Recorded before the preview is filled, so a repeated selection of this item returns
            // early in UpdatePreview.
            itmeIdOfPreview = moduleData.Id;
            
            // show wait cursor
            var prevCursor = Mouse.OverrideCursor;
            Mouse.SetCursor(Cursors.Wait);

            // The temporary pattern project view model for the data's pattern project is created
            // before the state data is handed to the preview.
            ManageTemporarayPatternProjectViewModel(moduleData.PatternProject);

            // Assigning the state data is what the raster preview renders; scrolling to the left
            // end then starts the view at the beginning of the new item.
            KnitExplorerPreviewViewModel.StateData = (IStateDataBase)moduleData.StateData;
            KnitExplorerPreviewViewModel.ScrollToLeftEndRequest();

            // Set only after the state data is in place, so the pane is never shown with the
            // previous item's content.
            HasPreview = true;
            HasMachinePreview = false;
            HasFabricThumbnail = false;

            // restore cursor
            Mouse.SetCursor(prevCursor);
        }

        /// <summary>
        /// Keeps a single temporary pattern project view model alive: the long-lived one is made
        /// once from the shape collection, and the per-item one is removed from the Factory and
        /// replaced on each call.
        /// </summary>
        private void ManageTemporarayPatternProjectViewModel(IPatternProjectData patternProjectData)
        {
            if (fakeMainPatternProjectViewModel == null)
            {
                var shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();

                fakeMainPatternProjectViewModel = Factory.GetPatternProjectDataViewModel(shapeCollection.PatternProject);
            }

            // Removing the previous temporary view model first means a sequence of previews does
            // not accumulate view models in the Factory.
            if (currentTempPatternProjectViewModel != null)
            {
                // remove
                Factory.RemoveViewModel(currentTempPatternProjectViewModel);
                currentTempPatternProjectViewModel = null;
            }

            // Each raster displayer calls this with its data's pattern project on every successful
            // load.
            currentTempPatternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(patternProjectData);
        }

        /// <summary>
        /// Same load, check and display sequence as the knitting element path, using the pattern
        /// element data and without the thumbnail shortcut.
        /// </summary>
        async void UpdatePatternElementDisplayer(RepositoryPatternElementViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                itmeIdBuildPreview = previewItemVm.ItemId;

                // The token is rechecked inside the task so a superseded selection skips fetching
                // the pattern element data and loading its templates.
                var loadTask = Task.Run(() =>
                {
                    if (itmeIdBuildPreview != previewItemVm.ItemId)
                        return null;
                    var data = previewItemVm.PatternElementData;
                    if (data != null)
                    {
                        var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                        templateManager.LoadTemplates(data);
                        return (IPatternElementData)data;
                    }

                    return data;
                });

                await loadTask;
                
                var patternElementData = (IPatternElementData)loadTask.Result;
                // The result is used only if it belongs to the item still named by the token.
                if (patternElementData != null && patternElementData.Id == itmeIdBuildPreview)
                {
                    itmeIdOfPreview = patternElementData.Id;

                    // show wait cursor
                    var prevCursor = Mouse.OverrideCursor;
                    Mouse.SetCursor(Cursors.Wait);

                    ManageTemporarayPatternProjectViewModel(patternElementData.PatternProject);

                    KnitExplorerPreviewViewModel.StateData = (IStateDataBase)patternElementData.StateData;
                    KnitExplorerPreviewViewModel.ScrollToLeftEndRequest();

                    HasPreview = true;
                    HasMachinePreview = false;
                    HasFabricThumbnail = false;

                    // restore cursor
                    Mouse.SetCursor(prevCursor);
                }
            }
        }

        /// <summary>
        /// Same sequence as the pattern element path, for color arrangement data.
        /// </summary>
        async void UpdateColorArrangeElementDisplayer(RepositoryColorArrangementViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                itmeIdBuildPreview = previewItemVm.ItemId;

                var loadTask = Task.Run(() =>
                {
                    if (itmeIdBuildPreview != previewItemVm.ItemId)
                        return null;
                    var data = previewItemVm.ColorArrangeElementData;
                    if (data != null)
                    {
                        var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                        templateManager.LoadTemplates(data);
                        return (IColorArrangementData)data;
                    }

                    return data;
                });

                await loadTask;
                
                var colorArrangementElementData = (IColorArrangementData)loadTask.Result;

                // Results for an item that is no longer the one being built are ignored, leaving
                // the flags cleared by UpdatePreview.
                if (colorArrangementElementData != null &&
                    colorArrangementElementData.Id == itmeIdBuildPreview)
                {
                    itmeIdOfPreview = colorArrangementElementData.Id;

                    // show wait cursor
                    var prevCursor = Mouse.OverrideCursor;
                    Mouse.SetCursor(Cursors.Wait);

                    ManageTemporarayPatternProjectViewModel(colorArrangementElementData.PatternProject);

                    KnitExplorerPreviewViewModel.StateData = (IStateDataBase)colorArrangementElementData.StateData;
                    KnitExplorerPreviewViewModel.ScrollToLeftEndRequest();

                    HasPreview = true;
                    HasMachinePreview = false;
                    HasFabricThumbnail = false;

                    // restore cursor
                    Mouse.SetCursor(prevCursor);
                }
            }
        }

        void UpdateYarnTypeDisplayer(RepositoryYarnTypeViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1)
            {
            }
        }

        void UpdateYarnTextureDisplayer(RepositoryYarnTextureViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1)
            {
            }
        }

        /// <summary>
        /// Loads the machine data in the background and shows it in the machine preview instead of
        /// the raster preview. itmeIdOfPreview is not written, so OnSearchStateChanged does not
        /// restore a machine preview when a search ends.
        /// </summary>
        async void UpdateMachineDisplayer(RepositoryMachineViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                itmeIdBuildPreview = previewItemVm.ItemId;
                // No templates are loaded for machine data; the task only reads MachineData if the
                // token still names this item.
                var loadTask = Task.Run( () =>
                {
                    if (itmeIdBuildPreview != previewItemVm.ItemId)
                        return null;
                    return previewItemVm.MachineData;
                });

                await loadTask;
                var machineData = loadTask.Result;
                
                if (machineData != null && machineData.Id == itmeIdBuildPreview)
                {
                    // The machine preview receives both the repository view model and the loaded
                    // data; the two preview flags are then set so only the machine pane is
                    // visible.
                    KnitExplorerMachinePreviewViewModel.UpdateMachine(previewItemVm, machineData);

                    HasMachinePreview = true;
                    HasPreview = false;
                    HasFabricThumbnail = false;
                }
            }
        }

        /// <summary>
        /// Loads the shape data for the current item; when it arrives and still matches the token,
        /// all three flags are set false, so no preview pane is shown for line shapes.
        /// </summary>
        async void UpdateLineShapeDisplayer(RepositoryLineShapeViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                itmeIdBuildPreview = previewItemVm.ItemId;
                var loadTask = Task.Run( () =>
                {
                    if (itmeIdBuildPreview != previewItemVm.ItemId)
                        return null;
                    return previewItemVm.ShapeData;
                });
                await loadTask;
                
                var shapeData = loadTask.Result;
                // The id check follows the same token rule as the other displayers.
                if (shapeData != null && shapeData.Id == itmeIdBuildPreview)
                {
                    HasMachinePreview = false;
                    HasPreview = false;
                    HasFabricThumbnail = false;
                }
            }
        }

        /// <summary>
        /// Same handling as line shapes: the shape data is loaded and, if current, all preview
        /// flags end up false.
        /// </summary>
        async void UpdateGradingShapeDisplayer(RepositoryGradingShapeViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                itmeIdBuildPreview = previewItemVm.ItemId;
                var loadTask = Task.Run( () =>
                {
                    if (itmeIdBuildPreview != previewItemVm.ItemId)
                        return null;
                    return previewItemVm.ShapeData;
                });
                await loadTask;
                var shapeData = loadTask.Result;
                if (shapeData != null && shapeData.Id == itmeIdBuildPreview)
                {
                    HasMachinePreview = false;
                    HasPreview = false;
                    HasFabricThumbnail = false;
                }
            }
        }

        /// <summary>
        /// Same sequence as the knitting element path, for module arrangement data, without the
        /// thumbnail shortcut.
        /// </summary>
        async void UpdateKnittingArrangeElementDisplayer(
            RepositoryKnittingArrangeElementViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                itmeIdBuildPreview = previewItemVm.ItemId;

                var loadTask = Task.Run(() =>
                {
                    if (itmeIdBuildPreview != previewItemVm.ItemId)
                        return null;
                    // Templates are loaded for the arrangement data on the background thread
                    // before it is returned.
                    var data = previewItemVm.ModuleArrangeElementData;
                    if (data != null)
                    {
                        var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                        templateManager.LoadTemplates(data);
                        return (IModuleArrangementData)data;
                    }

                    return data;
                });
                
                await loadTask;
                
                var moduleArrangementData = (IModuleArrangementData)loadTask.Result;

                // Only a result whose id still equals the token is shown.
                if (moduleArrangementData != null &&
                    moduleArrangementData.Id == itmeIdBuildPreview)
                {
                    itmeIdOfPreview = moduleArrangementData.Id;

                    // show wait cursor
                    var prevCursor = Mouse.OverrideCursor;
                    Mouse.SetCursor(Cursors.Wait);

                    ManageTemporarayPatternProjectViewModel(moduleArrangementData.PatternProject);

                    KnitExplorerPreviewViewModel.StateData = (IStateDataBase)moduleArrangementData.StateData;
                    KnitExplorerPreviewViewModel.ScrollToLeftEndRequest();

                    HasPreview = true;
                    HasMachinePreview = false;
                    HasFabricThumbnail = false;

                    // restore cursor
                    Mouse.SetCursor(prevCursor);
                }
            }
        }

        /// <summary>
        /// Previews a link by sending its target view model to the matching displayer. Those
        /// displayers set the token and itmeIdOfPreview to the target's id, while UpdatePreview
        /// compares itmeIdOfPreview with the link's own id.
        /// </summary>
        void UpdateLinkDisplayer(RepositoryLinkViewModel previewItemVm)
        {
            if (ProviderViewModel.SelectedItems.Count == 1 && previewItemVm != null)
            {
                // A link without a target gives a null type here and falls through to the default
                // branch.
                var itemType = previewItemVm.LinkTargetViewModel?.RepositoryItemType;
                // There is no Link case, so a link whose target is another link is treated like an
                // unsupported type.
                switch (itemType)
                {
                    case RepositoryItemType.KnittingElement:
                    {
                        UpdateKnittingElementDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryKnittingElementViewModel);
                        break;
                    }
                    case RepositoryItemType.PatternElement:
                    {
                        UpdatePatternElementDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryPatternElementViewModel);
                        break;
                    }
                    case RepositoryItemType.ColorArrangement:
                    {
                        UpdateColorArrangeElementDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryColorArrangementViewModel);
                        break;
                    }
                    case RepositoryItemType.YarnType:
                    {
                        UpdateYarnTypeDisplayer(previewItemVm.LinkTargetViewModel as RepositoryYarnTypeViewModel);
                        break;
                    }
                    case RepositoryItemType.YarnTexture:
                    {
                        UpdateYarnTextureDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryYarnTextureViewModel);
                        break;
                    }
                    case RepositoryItemType.ModuleArrangement:
                    {
                        UpdateKnittingArrangeElementDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryKnittingArrangeElementViewModel);
                        break;
                    }
                    case RepositoryItemType.Machine:
                    {
                        UpdateMachineDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryMachineViewModel);
                        break;
                    }
                    case RepositoryItemType.LineShape:
                    {
                        UpdateLineShapeDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryLineShapeViewModel);
                        break;
                    }
                    case RepositoryItemType.GradingShape:
                    {
                        UpdateGradingShapeDisplayer(previewItemVm.LinkTargetViewModel as
                            RepositoryGradingShapeViewModel);
                        break;
                    }
                    default:
                    {
                        // Only the displayed-item id is cleared here; the build token keeps its
                        // value.
                        itmeIdOfPreview = Guid.Empty;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens or closes the pane when the active directory changes, using the same precedence as
        /// the constructor: the directory's state unless it is Default.
        /// </summary>
        void OnActiveDirectoryChanged(object sender, EventArgs<RepositoryDirectoryViewModel> args)
        {
            var directoryViewModel = args.Argument;

            // A null directory leaves IsOpen unchanged. Opening the pane here does not build a
            // preview; that waits for the next selection change.
            if (directoryViewModel != null)
                switch (directoryViewModel.MetaDataPreviewState)
                {
                    case PreviewStateType.Default:
                    {
                        // Default falls back to the provider's default state, which may open or
                        // close the pane.
                        IsOpen = ProviderViewModel.DefaultPreviewState == PreviewStateType.On;
                        break;
                    }
                    case PreviewStateType.Off:
                    {
                        // Off and On assign only when the value actually differs.
                        if (IsOpen)
                            IsOpen = false;
                        break;
                    }
                    case PreviewStateType.On:
                    {
                        if (!IsOpen)
                            IsOpen = true;
                        break;
                    }
                }
        }

        /// <summary>
        /// Hides the preview while a search is active and, when the search ends, restores the
        /// existing raster preview only if it still matches the selection, without reloading
        /// anything.
        /// </summary>
        void OnSearchStateChanged(object sender, EventArgs<RepositorySearchOptions> e)
        {
            // A closed pane ignores search changes entirely.
            if (IsOpen == false)
                return;

            if (e.Argument.IsSearchActive)
            {
                HasPreview = false;
                HasMachinePreview = false;
                HasFabricThumbnail = false;
            }
            else
            {
                // Restoring needs exactly one selected item that is the one already previewed and
                // whose parent is the active directory; otherwise nothing is rebuilt.
                if (ProviderViewModel.SelectedItems.Count == 1)
                {
                    var firstRepositoryItemBaseViewModel = ProviderViewModel.SelectedItems.FirstOrDefault();
                    // Example: item X was previewed, a search ran, and X is still selected in its
                    // own directory afterwards, so HasPreview is turned back on using the state
                    // data the preview still holds.
                    if (firstRepositoryItemBaseViewModel != null &&
                        itmeIdOfPreview == firstRepositoryItemBaseViewModel.ItemId &&
                        ProviderViewModel.ActiveDirectory ==
                        firstRepositoryItemBaseViewModel.GetParentViewModel())
                    {
                        HasPreview = true;
                        HasMachinePreview = false;
                        HasFabricThumbnail = false;
                        return;
                    }
                }

                // Any other outcome leaves all panes hidden until the next selection change builds
                // a new preview.
                HasPreview = false;
                HasMachinePreview = false;
                HasFabricThumbnail = false;
            }
        }
    }
}
