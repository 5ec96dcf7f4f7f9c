/*
 * Wraps one single-pattern data object in a bindable view model inside an order of a pattern
 * project. The constructor builds the child view models, resolves the pattern's group and
 * stitch-density item from the surrounding view-model tree, and subscribes to the data object's
 * events. OnDataChanged and OnPendingFormCollectionChanged turn data events into property
 * notifications and into creating or disposing child view models, and every data change is
 * re-fired through the Changed weak event. Most persisted setters write back inside an
 * EditingWithTrunc transaction, while commands hand work to application services, dialogs and the
 * view manager. Cleanup reverses the constructor's subscriptions and group registration.
 */
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using JetBrains.Annotations;
    using Business;
    using Business.Importers;
    using Data;
    using Data.PatternData;
    using Data.PatternData.Config;
    using Data.PatternData.Pattern;
    using Data.PatternData.PatternProject;
    using Data.PatternData.Start;
    using Data.PatternData.State;
    using Data.PatternData.Tables;
    using Extensions;
    using Framework;
    using global::Microsoft.WindowsAPICodePack.Dialogs;
    using Infrastructure;
    using KnittingElementCollection;
    using KnittingArrangeElementCollection;
    using ColorArrangeElementCollection;
    using PatternCollection.Configuration;
    using PatternCollection.Order.SinglePattern.KnitProgramm;
    using PatternCollection.Order.SinglePattern.PendingForm;
    using PatternCollection.Order.SinglePattern.Thumbnail;
    using PatternProject;
    using ShapeCollection.ShapeSize.SingleShape;
    using TableRepositories.ColorCombinationRef;
    using TableRepositories.FormBorderColorRef;
    using TableRepositories.FormMarksRef;
    using TableRepositories.FormPieceRef;
    using TableRepositories.StitchDensity;
    using TableRepositories.SinglePatternGroupRef;
    using Translation;
    using StaticRepositories.KnittingTechnology;
    using UI;
    using UI.ApplicationService;
    using UI.BasicControls.ActionCommands;
    using UI.BasicControls.BaseClasses;
    using UI.BasicControls.Enums;
    using UI.BasicControls.Validation;
    using UI.BasicControls.Validation.Rules;
    using UI.Dialogs.Common;
    using UI.Dialogs.Common.ProgressBar;
    using UI.Dialogs.Pattern.ResizePattern;
    using UI.ApplicationService.Services;
    using UI.Dialogs.Pattern.TechnicProcess;
    using UI.Dialogs.Pattern.SinglePatternProperties;
    using ViewModelFactory;
    using Base.State;
    using Base.Thumbnail;
    using Base;

    /// <summary>
    /// The debugger shows the DebuggerDisplay string, which is also what ToString returns. Sibling
    /// patterns of the same order are cast to this concrete type in OnDataChanged so that
    /// UpdateNameValidation can be called on each of them, and the group, shape and status view
    /// models are reached the same way through concrete casts.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class SinglePatternDataViewModel : BindingBase, ISinglePatternDataViewModel
    {
        /// <summary>
        /// Backing store for the Changed event. Subscribers are kept by UiWeakEvent instead of a
        /// delegate field. OnDataChanged fires it after every data-object change, whatever the
        /// property, and Cleanup empties it.
        /// </summary>
        private readonly UiWeakEvent singlePatternChangeWeakEvent = new UiWeakEvent("SinglePattern Change Event");
        /// <summary>
        /// True while an inline rename is running. Its setter refreshes every binding, and
        /// OnRemoveSinglePatternCommandCanExecute refuses removal while it is set.
        /// </summary>
        private bool isRenamingActive;
        /// <summary>
        /// These three document flags are UI-only state and are never written to the data object.
        /// They are changed from outside through SetDocumentOpen, SetDocumentFocus and
        /// SetDocumentSelection, and each change raises its own notification.
        /// </summary>
        private bool hasDocumentFocus;
        private bool hasDocumentSelection;
        private bool hasDocumentOpen;
        /// <summary>
        /// Null while the data object has no technic state. It is created in the constructor or in
        /// the TechnicState case of OnDataChanged, and cleaned up and nulled there when the state
        /// goes away.
        /// </summary>
        private ITechnicStateViewModel technicStateViewModel;
        /// <summary>
        /// Stitch-density table item whose key equals StitchDensityKey. The property setter keeps
        /// exactly one ItemChanged subscription, always on the item currently stored here.
        /// </summary>
        private ITableItemStitchDensityViewModel currentActiveStitchDensityItemViewModel;
        /// <summary>
        /// Lazily filled cache of the group table item for GroupKey. The GroupKey case of
        /// OnDataChanged sets it back to null so the getter resolves the new group.
        /// </summary>
        private ITableItemSinglePatternGroupViewModel tableItemSinglePatternGroupViewModel;
        /// <summary>
        /// Holds a view model only while the data object has an ExpandedState, as maintained by the
        /// ExpandedState case of OnDataChanged.
        /// </summary>
        private IExpandedStateViewModel expandedStateViewModel;

        /// <summary>
        /// SinglePattern must be assigned before the child view models are built, because
        /// KnitProgram, DesignState and TechnicState, passed below, read through it. The parent
        /// chain (order, its pattern collection and that collection's parent) must already be
        /// linked, since the start data, the group lookup and the used-element lookups walk it.
        /// </summary>
        public SinglePatternDataViewModel(OrderDataViewModel parentViewModel, ISinglePatternData singlePattern)
        {
            this.ParentViewModel = parentViewModel;
            this.SinglePattern = singlePattern;
            this.SinglePattern.Changed += this.OnDataChanged;
            
            // The Items collections are the ones that the UpdateUsed methods add to and remove
            // from. Each ReadOnlyObservableCollection wraps the same instance, so bindings on the
            // read-only view see those changes without a second list being kept in step.
            UsedKnittingElementItems = new AsyncObservableCollection<IModuleLocalViewModel>();
            UsedKnittingElementCollection = new ReadOnlyObservableCollection<IModuleLocalViewModel>(UsedKnittingElementItems);
            UsedModuleArrangementItems = new AsyncObservableCollection<IModuleArrangementLocalViewModel>();
            UsedModuleArrangementCollection = new ReadOnlyObservableCollection<IModuleArrangementLocalViewModel>(UsedModuleArrangementItems);
            UsedColorArrangementItems = new AsyncObservableCollection<IColorArrangementLocalViewModel>();
            UsedColorArrangementCollection = new ReadOnlyObservableCollection<IColorArrangementLocalViewModel>(UsedColorArrangementItems);
            ConfigurationDataViewModel = new ConfigurationDataViewModel(this, this.SinglePattern.Configuration);
            KnitProgramDataViewModel = new KnitProgramDataViewModel(this, KnitProgram);
            // Start data is built against the grandparent of the order, the same object whose
            // module and arrangement collections the UpdateUsed methods use.
            StartDataViewModel = new StartDataRefViewModel(this.ParentViewModel.ParentViewModel.ParentViewModel, this.SinglePattern.StartData);
            DesignThumbnail = new DesignThumbnailViewModel(this, this.SinglePattern.DesignStateThumbnail);
            TechnicThumbnail = new TechnicThumbnailViewModel(this, this.SinglePattern.TechnicStateThumbnail);
            DesignStateViewModel = new DesignStateViewModel(this, DesignState);
            
            // The technic state is optional, so its view model is only created when the data
            // object already has one. Later appearance or removal is handled in the TechnicState
            // case of OnDataChanged.
            if (TechnicState is not null)
            {
                TechnicStateViewModel = new TechnicStateViewModel(this, TechnicState);
            }

            // Must exist before the loop below, because OnPendingFormCollectionChanged adds the
            // new view models to this collection.
            PendingFormItems = new AsyncObservableCollection<IPendingFormDataViewModel>();

            // Each call takes the Added branch of the handler. That branch wraps the form,
            // registers it with its single-shape view model and notifies the status view model,
            // once per existing form.
            foreach (IPendingFormData pendingFormData in PendingForms)
            {
                // do "InitPendingFormItems" directly in constructor, because normally the complete viewmodel 
                // structure is built before the structure is filled with data.
                this.OnPendingFormCollectionChanged(null, new EventArgs<PendingFormsChangeType, IPendingFormData>(PendingFormsChangeType.Added, pendingFormData));
            }

            // The read-only wrapper is created after the initial fill, and it shows later
            // additions and removals on PendingFormItems.
            PendingFormCollection = new ReadOnlyObservableCollection<IPendingFormDataViewModel>(PendingFormItems);
            // The subscription is made only after the initial fill. The Added branch checks by
            // reference, so an event for a form that is already wrapped does not create a second
            // view model.
            this.SinglePattern.PendingFormsCollectionChanged += this.OnPendingFormCollectionChanged;

            // set CurrentActiveStitchDensityItemViewModel only if ShapeCollectionViewModel is already build up,
            // otherwise ACS has not been read and the current ACS-Key will fail.
            if (ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel is not null)
            {                
                // FirstOrDefault leaves the property null when no table item has a key equal to
                // StitchDensityKey. Assigning through the property rather than the field attaches
                // the ItemChanged handler.
                CurrentActiveStitchDensityItemViewModel = ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.StitchDensityKey));
            }

            TableColorCombinationViewModel = new TableColorCombinationViewModel(this, this.SinglePattern.TableColorCombination);
            TableFormBorderColorViewModel = new TableFormBorderColorViewModel(this, this.SinglePattern.TableFormBorderColor);
            TableFormMarksViewModel = new TableFormMarksViewModel(this, this.SinglePattern.TableFormMarks);
            TableFormPieceViewModel = new TableFormPieceViewModel(this, this.SinglePattern.TableFormPiece);

            // Reading the property resolves and caches the group item. Only the concrete
            // TableItemSinglePatternGroupViewModel has AddSinglePattern, so a missing group or
            // another implementation is skipped. Cleanup and the GroupKey case of OnDataChanged
            // undo this registration.
            if (TableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel singlePatternGroupViewModel)
            {
                singlePatternGroupViewModel.AddSinglePattern(this);
            }

            // Any change of used modules, module arrangements or color arrangements in the data
            // object reruns the matching UpdateUsed method. The handlers ignore the event's key
            // and flag and rebuild the whole list.
            this.SinglePattern.UsedInformation.ModuleChanged += this.OnUsedInformationModuleChanged;
            this.SinglePattern.UsedInformation.ModuleArrangementChanged += this.OnUsedInformationModuleArrangementChanged;
            this.SinglePattern.UsedInformation.ColorArrangementChanged += this.OnUsedInformationColorArrangementChanged;
            
            // Removing this technic state and removing all technic states of the group share
            // OnRemoveTechnicStateCommandCanExecute. Both are enabled only while a technic state
            // exists and no technic process is in progress.
            this.RemoveTechnicStateCommand = new ActionRibbonCommand(
                this.OnRemoveTechnicStateCommandExecute,
                this.OnRemoveTechnicStateCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_DeleteTechnicState",
                ImageSourceSmallKey = "Delete16",
            };

            this.RemoveAllTechnicStatesCommand = new ActionRibbonCommand(this.OnRemoveAllTechnicStatesCommandExecute, this.OnRemoveTechnicStateCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_DeleteAllTechnicStatesInGroup",
                ImageSourceSmallKey = "Delete16"
            };

            // Opening the technic view and creating Sintral from the technic state both use
            // CanExecuteHasTechnicState, which requires a technic state and no running technic
            // process.
            this.ShowSymbolViewTechnicCommand = new ActionRibbonCommand(this.OnShowSymbolViewTechnicCommandExecute, this.CanExecuteHasTechnicState)
            {
                LabelTranslationKey = "OrderManagement_ContextMenu_OpenTechnicView",
                ScreenTipDescriptionTranslationKey = "OrderManagement_Tooltip_OpenTechnicView",
                ImageSourceSmallKey = "SymbolViewTech16"
            };
            
            // Creating a technic state has no can-execute delegate. Its checks run inside
            // OnCreateSymbolViewTechnicCommandExecute and are reported through message boxes.
            this.CreateSymbolViewTechnicCommand = new ActionRibbonCommand(this.OnCreateSymbolViewTechnicCommandExecute)
            {
                LabelTranslationKey = "PatternManagement_ContextMenu_CreateTechnicState",
                ImageSourceSmallKey = "StartProcessingTechColored32"
            };
            
            this.ShowDesignViewCommand = new ActionRibbonCommand(this.OnShowDesignViewCommandExecute)
            {
                LabelTranslationKey = "OrderManagement_ContextMenu_OpenSymbolView"
            };

            this.OpenResizePatternDialogCommand = new ActionRibbonCommand(this.OnOpenResizePatternDialogCommandExecute)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_ResizePattern"
            };

            // The three duplicate commands share
            // OnDuplicateSinglePatternWithoutShapeCommandCanExecute, which disables them while the
            // order's YC view is open.
            this.DuplicateSinglePatternWithoutShapeCommand = new ActionRibbonCommand(
                this.DuplicateSinglePatternWithoutShapeCommandExecute,
                this.OnDuplicateSinglePatternWithoutShapeCommandCanExecute)
            {
                LabelTranslationKey = "OrderManagement_DuplicateSinglePatternCommand"
            };

            this.DuplicateAndMirrorSinglePatternWithoutShapeCommand = new ActionRibbonCommand(
                this.DuplicateAndMirrorSinglePatternWithoutShapeCommandExecute,
                this.OnDuplicateSinglePatternWithoutShapeCommandCanExecute)
            {
                LabelTranslationKey = "OrderManagement_DuplicateAndMirrorSinglePatternWithoutShapeCommand"
            };

            this.DuplicateSinglePatternAndMirrorMotifWithoutShapeCommand = new ActionRibbonCommand(
                this.DuplicateSinglePatternAndMirrorMotifWithoutShapeCommandExecute,
                this.OnDuplicateSinglePatternWithoutShapeCommandCanExecute)
            {
                LabelTranslationKey = "OrderManagement_DuplicateSinglePatternAndMirrorMotifWithoutShapeCommand"
            };

            // The hotkey is read from the hotkey configuration for the DeleteSinglePattern action
            // in the order-management context.
            this.RemoveSinglePatternCommand = new ActionRibbonCommand(
                this.OnRemoveSinglePatternCommandExecute,
                this.OnRemoveSinglePatternCommandCanExecute)
            {
                LabelTranslationKey = "DeleteRmContextMenu",
                ImageSourceSmallKey = "Delete16",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteSinglePattern, typeof(IHotkeyConfigurationOrderManagementViewModel))
            };

            this.OpenSinglePatternPropertiesCommand = new ActionRibbonCommand(this.OnOpenSinglePatternPropertiesCommandExecute)
            {
                LabelTranslationKey = "ContextMenu_Properties",
            };

            // Creating Sintral has no can-execute delegate. OnCreateSintralCommandExecute returns
            // at once when there is no technic state.
            this.CreateSintralCommand = new ActionRibbonCommand(this.OnCreateSintralCommandExecute)
            {
                LabelTranslationKey = "CreateMultipleSintralDialogTitle",
                ImageSourceSmallKey = "GenerateSintralFromTechnicStateColored16"
            };

            // ShowSintral, ExportMachineData, StartSintralCheck, RemoveSintral and
            // RemoveAllSintral are all enabled by KnitProgramDataViewModel.IsSintralFileExist.
            // ShowJacquard, ShowSetup and ShowWkt each depend on their own file-exists flag.
            this.ShowSintralCommand = new ActionRibbonCommand(
                this.OnShowSintralCommandExecute,
                this.OnShowSintralCommandCanExecute)
            {
                LabelTranslationKey = "OrderManagement_ContextMenu_OpenSintral",
                ImageSourceSmallKey = "ShowSintralCol16"
            };

            this.ShowJacquardCommand = new ActionRibbonCommand(
                this.OnShowJacquardCommandExecute,
                this.OnShowJacquardCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_ShowJacquard",
                ImageSourceSmallKey = "ShowJacquardColored16"
            };

            this.ShowSetupCommand = new ActionRibbonCommand(
                this.OnShowSetupCommandExecute,
                this.OnShowSetupCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_ShowSetup",
                ImageSourceSmallKey = "ShowSetupColored16"
            };

            this.ExportMachineDataCommand = new ActionRibbonCommand(
                this.OnExportMachineDataCommandExecute,
                this.OnExportMachineDataCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_ExportMachineData",
                ImageSourceSmallKey = "FileSave16"
            };

            this.CreateSintralFromTechnicStateCommand = new ActionRibbonCommand(
                this.OnCreateSintralFromTechnicStateCommandExecute,
                this.CanExecuteHasTechnicState)
            {
                LabelTranslationKey = "RegionManagementDialog_CreateSintralFromTechnicState",
                ImageSourceSmallKey = "GenerateSintralFromTechnicStateColored16"
            };

            this.ShowWktCommand = new ActionRibbonCommand(
                this.OnShowWktCommandExecute,
                this.OnShowWktCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_ShowWkt",
                ImageSourceSmallKey = "ShowWktColored16"
            };

            this.StartSintralCheckCommand = new ActionRibbonCommand(
                this.OnStartSintralCheckCommandExecute,
                this.OnStartSintralCheckCommandCanExecute)
            {
                LabelTranslationKey = "PatternManagement_StartSintralCheck",
                ImageSourceSmallKey = "CheckSintralCol16"
            };

            this.RemoveSintralCommand = new ActionRibbonCommand(
                this.OnRemoveSintralCommandExecute,
                this.OnRemoveSintralCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_DeleteSintralFiles",
                ImageSourceSmallKey = "Delete16"
            };

            this.RemoveAllSintralCommand = new ActionRibbonCommand(
                this.OnRemoveAllSintralCommandExecute,
                this.OnRemoveSintralCommandCanExecute)
            {
                LabelTranslationKey = "RegionManagementDialog_DeleteAllSintralFilesInGroup",
                ImageSourceSmallKey = "Delete16"
            };

            this.ExportSinglePatternCommand = new ActionRibbonCommand(this.OnExportSinglePatternCommandExecute)
            {
                LabelTranslationKey = "PatternManagement_ExportSinglePattern"
            };

            this.ExportMcJacquardCommand = new ActionRibbonCommand(this.OnExportMcJacquardCommandExecute)
            {
                LabelTranslationKey = "PatternManagement_ExportSinglePatternAsMcJacquard"
            };

            // The generic command receives the shape view model to place on this pattern as its
            // parameter. SelectSinglePatternCommand is a plain ActionCommand with no can-execute
            // delegate.
            this.ShapeToSinglePatternCommand = new ActionRibbonCommand<ISingleShapeDataViewModel>(this.OnShapeToSinglePatternCommandExecute, this.OnShapeToSinglePatternCommandCanExecute);
            this.SelectSinglePatternCommand = new ActionCommand(this.OnSelectSinglePatternCommandExecute, null, true);

            // These calls run last, after PendingFormItems is filled, because each list merges the
            // pattern's own used keys with the collections of every pending form. Run earlier, the
            // lists would lack the pending-form entries until the next change event.
            this.UpdateUsedKnittingElements();

            this.UpdateUsedModuleArrangements();

            this.UpdateUsedColorArrangements();
        }

        /// <summary>
        /// Asks the mirroring service for a mirrored copy of the full content and then opens the
        /// copy's design view. A missing service, a null SinglePattern or a null result ends the
        /// command without any message. To find the copy's view model, the code first looks for the
        /// order view model whose OrderData is the copy's Order, then looks in that order for the
        /// pattern by reference. If either lookup finds nothing, no view opens.
        /// </summary>
        private void DuplicateSinglePatternAndMirrorMotifWithoutShapeCommandExecute()
        {
            var singlePatternMirroring = DependencyInjectionFactory.GetInstance<Business.ISinglePatternMirroring>();
            if (this.SinglePattern != null && singlePatternMirroring is not null)
            {
                ISinglePatternData newSinglePatternData = singlePatternMirroring.MirrorSinglePatternFullContent(this.SinglePattern);

                if (newSinglePatternData is null)
                {
                    return;
                }

                // Wählt die Order des Duplikat aus.
                IOrderDataViewModel targetOrder = this.OrderDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault(itm => itm.OrderData == newSinglePatternData.Order);

                if (targetOrder is not null)
                {
                    ISinglePatternDataViewModel newSinglePattern = targetOrder.SinglePatternCollection.FirstOrDefault(itm => itm.SinglePattern == newSinglePatternData);

                    if (newSinglePattern is not null)
                    {
                        // The view manager gets both the copy's view model and its DesignState,
                        // the same pair OnShowDesignViewCommandExecute builds for this pattern.
                        var designParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternDesignViewParameter
                        {
                            SinglePatternDataViewModel = newSinglePattern,
                            StateData = newSinglePattern.DesignState
                        };

                        DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(designParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as DuplicateSinglePatternAndMirrorMotifWithoutShapeCommandExecute, including
        /// the two-step lookup and the silent exit. Only the service call differs:
        /// MirrorSinglePatternOnlyLocations instead of MirrorSinglePatternFullContent.
        /// </summary>
        private void DuplicateAndMirrorSinglePatternWithoutShapeCommandExecute()
        {
            var singlePatternMirroring = DependencyInjectionFactory.GetInstance<Business.ISinglePatternMirroring>();
            if (this.SinglePattern != null && singlePatternMirroring is not null)
            {
                ISinglePatternData newSinglePatternData = singlePatternMirroring.MirrorSinglePatternOnlyLocations(this.SinglePattern);

                if (newSinglePatternData is null)
                {
                    return;
                }

                // Wählt die Order des Duplikat aus.
                IOrderDataViewModel targetOrder = this.OrderDataViewModel.PatternCollectionViewModel.OrderCollection.FirstOrDefault(itm => itm.OrderData == newSinglePatternData.Order);

                if (targetOrder is not null)
                {
                    ISinglePatternDataViewModel newSinglePattern = targetOrder.SinglePatternCollection.FirstOrDefault(itm => itm.SinglePattern == newSinglePatternData);

                    if (newSinglePattern is not null)
                    {
                        var designParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternDesignViewParameter
                        {
                            SinglePatternDataViewModel = newSinglePattern,
                            StateData = newSinglePattern.DesignState
                        };

                        DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenView(designParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Resolved from the dependency-injection container on every read, not cached. It is
        /// static, so it can be used without reference to this instance.
        /// </summary>
        public static IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        public ActionRibbonCommand<ISingleShapeDataViewModel> ShapeToSinglePatternCommand { get; }

        public ActionRibbonCommand RemoveSintralCommand { get; }

        public ActionRibbonCommand CreateSintralFromTechnicStateCommand { get; }

        public ActionRibbonCommand RemoveAllSintralCommand { get; }

        public ActionRibbonCommand ShowWktCommand { get; }

        public ActionRibbonCommand StartSintralCheckCommand { get; }

        public ActionRibbonCommand ExportMachineDataCommand { get; }

        public ActionRibbonCommand ShowSetupCommand { get; }

        public ActionRibbonCommand ShowJacquardCommand { get; }

        public ActionRibbonCommand ShowSintralCommand { get; }

        public ActionRibbonCommand CreateSintralCommand { get; }

        public ActionRibbonCommand OpenSinglePatternPropertiesCommand { get; }

        /// <summary>
        ///     Command to select this single pattern as current active pattern.
        /// </summary>
        public ActionCommand SelectSinglePatternCommand { get; }

        /// <summary>
        /// The setter raises OnAllPropertiesChanged rather than a single property change, so every
        /// binding on this view model reads its value again when renaming starts or ends.
        /// </summary>
        public bool IsRenamingActive
        {
            get
            {
                return this.isRenamingActive;
            }

            set
            {
                if (this.IsRenamingActive != value)
                {
                    this.isRenamingActive = value;
                    this.OnAllPropertiesChanged();
                }
            }
        }

        public ActionRibbonCommand RemoveSinglePatternCommand { get; }

        public ActionRibbonCommand DuplicateSinglePatternWithoutShapeCommand { get; }

        public ActionRibbonCommand DuplicateSinglePatternAndMirrorMotifWithoutShapeCommand { get; }

        public ActionRibbonCommand DuplicateAndMirrorSinglePatternWithoutShapeCommand { get; }

        public ActionRibbonCommand OpenResizePatternDialogCommand { get; }

        public ActionRibbonCommand RemoveAllTechnicStatesCommand { get; }

        /// <summary>
        ///     Command (backing to the command of the ribbon), to create a pattern workspace.
        /// </summary>
        public ActionRibbonCommand ShowDesignViewCommand { get; }

        /// <summary>
        ///     Command (backing to the command of the ribbon), to create a technic workspace.
        /// </summary>
        public ActionRibbonCommand CreateSymbolViewTechnicCommand { get; }

        /// <summary>
        ///     Command, to open a existing technic workspace.
        /// </summary>
        public ActionRibbonCommand ShowSymbolViewTechnicCommand { get; }

        /// <summary>
        ///     Command (backing to the command of the ribbon), to remove/delete the current technic data.
        /// </summary>
        public ActionRibbonCommand RemoveTechnicStateCommand { get; }

        public ActionRibbonCommand ExportSinglePatternCommand { get; }

        public ActionRibbonCommand ExportMcJacquardCommand { get; }

        public AsyncObservableCollection<IModuleLocalViewModel> UsedKnittingElementItems { get; }

        public ReadOnlyObservableCollection<IModuleLocalViewModel> UsedKnittingElementCollection { get; }

        public AsyncObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementItems { get; }

        public ReadOnlyObservableCollection<IColorArrangementLocalViewModel> UsedColorArrangementCollection { get; }

        public AsyncObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementItems { get; }

        public ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> UsedModuleArrangementCollection { get; }

        /// <summary>
        ///     Properties are shown, if the view debugger "XAMLSpy" is used for debugging.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(SinglePatternDataViewModel)} {"Name"} : {this.Name} {nameof(this.OrderDataViewModel)} : {this.OrderDataViewModel}";

        /// <summary>
        ///     Properties are shown, if the log outputs are active (IL > Debug).
        /// </summary>
        /// <returns>properties that are shown in debug output..</returns>
        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        public IConfigurationData Configuration => this.SinglePattern.Configuration;

        public IConfigurationDataViewModel ConfigurationDataViewModel { get; }

        /// <summary>
        /// When the value is unchanged the setter returns early, so the handler is never attached
        /// twice to the same item. Otherwise the handler moves from the old item to the new one,
        /// and either side may be null. The setter raises no property-changed notification.
        /// </summary>
        public ITableItemStitchDensityViewModel CurrentActiveStitchDensityItemViewModel
        {
            get
            {
                return this.currentActiveStitchDensityItemViewModel;
            }

            set
            {
                if (this.currentActiveStitchDensityItemViewModel == value)
                {
                    return;
                }

                if (this.currentActiveStitchDensityItemViewModel is not null)
                {
                    // first unregister from current viewmodel
                    this.currentActiveStitchDensityItemViewModel.ItemChanged -= this.CurrentActiveStitchDensityItemViewModel_ItemChanged;
                }

                this.currentActiveStitchDensityItemViewModel = value;

                if (this.currentActiveStitchDensityItemViewModel is not null)
                {
                    // then register to new viewmodel
                    this.currentActiveStitchDensityItemViewModel.ItemChanged += this.CurrentActiveStitchDensityItemViewModel_ItemChanged;
                }
            }
        }

        /// <summary>
        /// An unchanged value opens no transaction. The setter raises no notification itself; the
        /// Description case of OnDataChanged raises it when the data object reports the change. The
        /// other transactional setters follow the same pattern.
        /// </summary>
        public string Description
        {
            get
            {
                return this.SinglePattern.Description;
            }

            set
            {
                if (this.Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.Description = value);
                }
            }
        }

        public IDesignStateData DesignState => this.SinglePattern.DesignState;

        public IDesignStateViewModel DesignStateViewModel { get; }

        /// <summary>
        /// Null whenever the data object has no expanded state. The private setter is used only by
        /// OnDataChanged and notifies bindings on each change.
        /// </summary>
        [CanBeNull]
        public IExpandedStateViewModel ExpandedStateViewModel
        {
            get
            {
                return this.expandedStateViewModel;
            }

            private set
            {
                if (this.ExpandedStateViewModel != value)
                {
                    this.expandedStateViewModel = value;
                    this.OnAutoPropertyChanged(nameof(this.ExpandedStateViewModel));
                }
            }
        }

        public IThumbnailViewModel DesignThumbnail { get; }

        /// <summary>
        /// Decoration is added only when the pattern collection holds more than one order. In order
        /// mode the order name is appended. In group mode the group name is appended when the group
        /// was found. In every other case the plain Name is returned. Example: pattern "Front" in
        /// order "A", with two orders in order mode, gives "Front [A]".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (this.ParentViewModel.ParentViewModel.OrderCollection.Count > 1)
                {
                    if (this.ParentViewModel.ParentViewModel.PatternCollection.IsWorkingWithOrders)
                    {
                        return this.Name + " [" + this.ParentViewModel.Name + "]";
                    }

                    if (this.ParentViewModel.ParentViewModel.PatternCollection.IsWorkingWithGroups && this.TableItemSinglePatternGroupViewModel is not null)
                    {
                        return this.Name + " [" + this.TableItemSinglePatternGroupViewModel.Name + "]";
                    }
                }

                return this.Name;
            }
        }

        /// <summary>
        /// Builds a fresh expanded-state view model for the given data. It is not stored in
        /// ExpandedStateViewModel, so the property and Cleanup do not know about it.
        /// </summary>
        public IExpandedStateViewModel CreatePartlyExpandedStateDataViewModel(IExpandedStateData expandedStateData)
        {
            return new ExpandedStateViewModel(this, expandedStateData);
        }

        public IExpandedStateData ExpandedState => this.SinglePattern.ExpandedState;

        public Guid ExpandedStateId => this.SinglePattern.ExpandedStateId;

        public Guid TechnicStateId => this.SinglePattern.TechnicStateId;

        /// <summary>
        /// Derived from TechnicState on every read. UpdateTechnicState raises notifications for
        /// both properties together.
        /// </summary>
        public bool HasTechnicState => this.TechnicState is not null;

        /// <summary>
        /// The internal setter writes straight to the data object without a transaction. The
        /// IsCurrent case of OnDataChanged raises the notification.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return this.SinglePattern.IsCurrent;
            }

            internal set
            {
                if (this.IsCurrent != value)
                {
                    this.SinglePattern.IsCurrent = value;
                }
            }
        }

        public bool HasDocumentFocus
        {
            get
            {
                return this.hasDocumentFocus;
            }

            set
            {
                if (this.HasDocumentFocus != value)
                {
                    this.hasDocumentFocus = value;
                    this.OnAutoPropertyChanged(nameof(this.HasDocumentFocus));
                }
            }
        }

        public bool HasDocumentSelection
        {
            get
            {
                return this.hasDocumentSelection;
            }

            set
            {
                if (this.HasDocumentSelection != value)
                {
                    this.hasDocumentSelection = value;
                    this.OnAutoPropertyChanged(nameof(this.HasDocumentSelection));
                }
            }
        }

        public bool HasDocumentOpen
        {
            get
            {
                return this.hasDocumentOpen;
            }

            set
            {
                if (this.HasDocumentOpen != value)
                {
                    this.hasDocumentOpen = value;
                    this.OnAutoPropertyChanged(nameof(this.HasDocumentOpen));
                }
            }
        }

        /// <summary>
        /// Each Set method assigns through its property, so an unchanged value raises nothing and a
        /// new value raises the matching notification.
        /// </summary>
        public void SetDocumentOpen(bool value)
        {
            this.HasDocumentOpen = value;
        }

        public void SetDocumentFocus(bool value)
        {
            this.HasDocumentFocus = value;
        }

        public void SetDocumentSelection(bool value)
        {
            this.HasDocumentSelection = value;
        }

        /// <summary>
        /// Like the other transactional setters, the UI learns of the change through the
        /// IsMasterSetup case of OnDataChanged.
        /// </summary>
        public bool IsMasterSetup
        {
            get
            {
                return this.SinglePattern.IsMasterSetup;
            }

            set
            {
                if (this.IsMasterSetup != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.IsMasterSetup = value);
                }
            }
        }

        public Key16 Key => this.SinglePattern.Key;

        public IKnitProgramData KnitProgram => this.SinglePattern.KnitProgram;

        public IKnitProgramDataViewModel KnitProgramDataViewModel { get; }

        public KnittingTechnology KnittingTechnology
        {
            get
            {
                return this.SinglePattern.KnittingTechnology;
            }

            set
            {
                if (this.KnittingTechnology != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.KnittingTechnology = value);
                }
            }
        }

        /// <summary>
        /// The item is looked up on every read in the factory's knitting-technology list by value.
        /// First throws InvalidOperationException if no item matches this pattern's
        /// KnittingTechnology. The KnittingTechnology case of OnDataChanged raises this property as
        /// well.
        /// </summary>
        public IKnittingTechnologyItemViewModel KnittingTechnologyViewModel
        {
            get
            {
                return ViewModel.Factory.GetKnittingTechnologyViewModel().Items.First(itm => itm.Value == this.KnittingTechnology);
            }
        }

        /// <summary>
        /// The getter passes the stored name through TranslationManager.GetTextByGID, so the
        /// translated text is what is shown and compared. The setter writes a value only when it
        /// differs and NameValidation returns ErrorState.NoError; a rejected value is dropped
        /// without notice. After the write, EmptySintralName clears SintralName in a second
        /// transaction.
        /// </summary>
        public string Name
        {
            get
            {
                return TranslationManager.GetTextByGID(this.SinglePattern.Name);
            }

            set
            {
                if (this.Name != value && this.NameValidation.Validate(value) == ErrorState.NoError)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.Name = value);

                    this.EmptySintralName();
                }
            }
        }

        /// <summary>
        ///     Exposes the <see cref="Validator" /> that validates <see cref="Name" />. This
        ///     is a bindable property.
        /// </summary>
        public Validator NameValidation
        {
            // A new Validator is built on every read, so the deny list always reflects the current
            // sibling names. A valid name is non-empty, contains none of the banned characters and
            // differs from every other pattern name in the order. Example: with names "Front",
            // "Back" and this pattern's own "Sleeve", the list [Front, Back, Sleeve] loses
            // "Sleeve". Renaming to "Back" is then denied, while keeping "Sleeve" passes.
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                var bannedStringRule = new BannedStringRule
                {
                    BannedChars = "*/%&()[]={}!(\"\\§$`´@<>|;:'?µ@~^°"
                };

                validator.AddRule(bannedStringRule);

                var denyValuesRule = new DenyValuesRule();

                var forbiddenStrings = this.ParentViewModel.SinglePatternItems.Select(itm => itm.Name).ToList();
                forbiddenStrings.Remove(this.Name); // Remove own Name from DenyValuesRule!
                denyValuesRule.DeniedValues = forbiddenStrings;
                validator.AddRule(denyValuesRule);

                return validator;
            }
        }

        /// <summary>
        ///     Exposes the <see cref="Validator" /> that validates <see cref="SintralName" />. This
        ///     is a bindable property.
        /// </summary>
        public Validator SintralNameValidation
        {
            // Requires a non-empty name that passes MachineCompatibilityRule. The
            // properties-dialog variant below leaves out the non-empty rule, so an empty Sintral
            // name passes there.
            get
            {
                var validator = new Validator();
                validator.AddRule(new DenyEmptyValueRule());
                validator.AddRule(new MachineCompatibilityRule());
                return validator;
            }
        }

        /// <summary>
        ///     Exposes the <see cref="Validator" /> that validates <see cref="SintralName" />
        ///     in the single pattern properties dialog.
        /// </summary>
        public Validator SintralNameValidationForProperties
        {
            get
            {
                var validator = new Validator();
                validator.AddRule(new MachineCompatibilityRule());

                return validator;
            }
        }

        /// <summary>
        /// Exposes the data object's CountOfPiecesToKnit. Its notification comes from the
        /// CountOfPiecesToKnit case of OnDataChanged.
        /// </summary>
        public int NumberOfPiecesToKnit
        {
            get
            {
                return this.SinglePattern.CountOfPiecesToKnit;
            }

            set
            {
                if (this.NumberOfPiecesToKnit != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.CountOfPiecesToKnit = value);
                }
            }
        }

        public IOrderDataViewModel OrderDataViewModel => this.ParentViewModel;

        /// <summary>
        /// The setter is private and only UpdateParentOrder replaces the value, when the data
        /// object has moved to another order. OrderDataViewModel returns the same instance through
        /// the interface type.
        /// </summary>
        public OrderDataViewModel ParentViewModel { get; private set; }

        public ReadOnlyObservableCollection<IPendingFormDataViewModel> PendingFormCollection { get; }

        /// <summary>
        /// Returns a dictionary without duplicates.
        /// Order is not stable!
        /// IDictionary<IPendingFormDataViewModel, int>
        /// IPendingFormDataViewModel pendingForm, with number of the same items of same SingleShape
        ///     KEY, VALUE
        /// </summary>
        public Dictionary<IPendingFormDataViewModel, int> DistinctPendingFormCollection
        {
            // Keeps the first pending form seen for each SingleShapeKey.Key, with the number of
            // pending forms sharing that key as its value. Example: forms with keys A, A and B
            // give two entries: the first A form with 2 and the B form with 1. The dictionary is
            // rebuilt on every read, and the pending-form handler raises its change on each add
            // and remove.
            get
            {
                var dict = new Dictionary<IPendingFormDataViewModel, int>();
                foreach (var item in this.PendingFormCollection)
                {
                    if (dict.FirstOrDefault(x => x.Key.SingleShapeKey.Key == item.SingleShapeKey.Key).Key is null)
                    {
                        var count = this.PendingFormCollection.Count(x => x.SingleShapeKey.Key == item.SingleShapeKey.Key);
                        dict.Add(item, count);
                    }
                }

                return dict;
            }
        }

        /// <summary>
        /// Notified by the pending-form handler whenever a form view model is added or removed.
        /// </summary>
        public bool HasPendingForms => this.PendingFormCollection.Any();

        public AsyncObservableCollection<IPendingFormDataViewModel> PendingFormItems { get; }

        public IEnumerable<IPendingFormData> PendingForms => this.SinglePattern.PendingForms;

        public UnionKeKeyOrId PickingUpElementKeyOrId
        {
            get
            {
                return this.SinglePattern.PickingUpElementKeyOrId;
            }

            set
            {
                if (this.PickingUpElementKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.PickingUpElementKeyOrId = value);
                }
            }
        }

        public TimeSpan? Runtime
        {
            get
            {
                return this.SinglePattern.Runtime;
            }

            set
            {
                if (this.Runtime != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.Runtime = value);
                }
            }
        }

        public ISinglePatternData SinglePattern { get; }

        /// <summary>
        /// The value is a ushort kept in a transaction. Its change also refreshes
        /// AllSinglePatternSortIndex through OnDataChanged.
        /// </summary>
        public ushort SortIndexInOrder
        {
            get
            {
                return this.SinglePattern.SortIndexInOrder;
            }

            set
            {
                if (this.SortIndexInOrder != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.SortIndexInOrder = value);
                }
            }
        }

        public IStartData StartData => this.SinglePattern.StartData;

        public IStartDataRefViewModel StartDataViewModel { get; }

        public ITableColorCombinationViewModel TableColorCombinationViewModel { get; }

        public ITableFormBorderColorViewModel TableFormBorderColorViewModel { get; }

        public ITableFormMarksViewModel TableFormMarksViewModel { get; }

        public ITableFormPieceViewModel TableFormPieceViewModel { get; }

        /// <summary>
        ///     TechnicProcessing - WorkflowLog of Pattern
        /// </summary>
        public XElement TechnicalProcessingWorkflow
        {
            get
            {
                return this.SinglePattern.TechnicalProcessingWorkflow;
            }

            set
            {
                if (this.TechnicalProcessingWorkflow != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.TechnicalProcessingWorkflow = value);
                }
            }
        }

        public string TechnicalProcessingWorkflowCurrentPUName
        {
            get
            {
                return this.SinglePattern.TechnicalProcessingWorkflowCurrentPUName;
            }

            set
            {
                if (this.TechnicalProcessingWorkflowCurrentPUName != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.TechnicalProcessingWorkflowCurrentPUName = value);
                }
            }
        }

        public ITechnicStateData TechnicState => this.SinglePattern.TechnicState;

        /// <summary>
        /// The private setter is used by the constructor and by the TechnicState case of
        /// OnDataChanged, and notifies bindings when the instance changes.
        /// </summary>
        public ITechnicStateViewModel TechnicStateViewModel
        {
            get { return this.technicStateViewModel; }
            private set
            {
                if (this.TechnicStateViewModel != value)
                {
                    this.technicStateViewModel = value;
                    this.OnAutoPropertyChanged(nameof(this.TechnicStateViewModel));
                }
            }
        }

        public IThumbnailViewModel TechnicThumbnail { get; }

        public IYarnConsumptionData YarnConsumption => this.SinglePattern.YarnConsumption;

        public IYcStateData YcState => this.SinglePattern.YcState;

        public Key16 GroupKey => this.SinglePattern.GroupKey;

        /// <summary>
        /// Only the Key member is compared, so a value with the same key is not written. Unlike
        /// most setters it writes directly, without a transaction. XmlIgnore keeps it out of
        /// XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public Key16 StitchDensityKey
        {
            get
            {
                return this.SinglePattern.StitchDensityKey;
            }

            set
            {
                if (this.StitchDensityKey.Key != value.Key)
                {
                    this.SinglePattern.StitchDensityKey = value;
                }
            }
        }

        /// <summary>
        /// Written directly without a transaction. The SortIndexInGroup case of OnDataChanged also
        /// refreshes AllSinglePatternSortIndex.
        /// </summary>
        [XmlIgnore]
        public int SortIndexInGroup
        {
            get
            {
                return this.SinglePattern.SortIndexInGroup;
            }

            set
            {
                if (this.SortIndexInGroup != value)
                {
                    this.SinglePattern.SortIndexInGroup = value;
                }
            }
        }

        /// <summary>
        /// Packs two positions into one decimal. The integer part is the 1-based group or order
        /// index, and the fraction is the 1-based index inside it divided by 100. Example: group
        /// SortIndex 2 with SortIndexInGroup 4 gives 3 + 5/100 = 3.05. Order SortIndex 0 with
        /// SortIndexInOrder 9 gives 1.10. Group mode is checked first, and the result is 0 when
        /// neither mode is active.
        /// </summary>
        public decimal AllSinglePatternSortIndex
        {
            get
            {
                if (this.ParentViewModel.ParentViewModel.IsWorkingWithGroups)
                {
                    return (decimal)(this.TableItemSinglePatternGroupViewModel.SortIndex + 1 + ((this.SortIndexInGroup + 1) / 100d));
                }

                if (this.ParentViewModel.ParentViewModel.IsWorkingWithOrders)
                {
                    return (decimal)(this.ParentViewModel.SortIndex + 1 + ((this.SortIndexInOrder + 1) / 100d));
                }

                return 0;
            }
        }

        public ITableItemRefSinglePatternGroup GroupItem => this.SinglePattern.GroupItem;

        /// <summary>
        /// The group table of the project is searched by GroupKey only while the cache is null. A
        /// failed lookup stays null and is tried again on the next read.
        /// </summary>
        public ITableItemSinglePatternGroupViewModel TableItemSinglePatternGroupViewModel
        {
            get
            {
                if (this.tableItemSinglePatternGroupViewModel is null)
                {
                    this.tableItemSinglePatternGroupViewModel = this.ParentViewModel.ParentViewModel.ParentViewModel.TableSinglePatternGroupViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.GroupKey));
                }

                return this.tableItemSinglePatternGroupViewModel;
            }
        }

        /// <summary>
        /// Names of up to 12 characters are returned unchanged. Longer names keep their first 11
        /// characters plus "...", so a 20-character name becomes 14 characters long.
        /// </summary>
        public string ShortenedName
        {
            get
            {
                if (this.Name.Length <= 12)
                {
                    return this.Name;
                }

                return this.Name.Substring(0, 11) + "...";
            }
        }

        /// <summary>
        /// Besides direct edits, this value is cleared whenever Name is set successfully. Its
        /// notification comes from the SintralName case of OnDataChanged.
        /// </summary>
        public string SintralName
        {
            get
            {
                return this.SinglePattern.SintralName;
            }

            set
            {
                if (this.SintralName != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditingWithTrunc, () => this.SinglePattern.SintralName = value);
                }
            }
        }

        /// <summary>
        /// Limit on pending forms: 1 when the MaxFourShapesOnPattern feature is off, 2 when the
        /// feature is on but the IndependentOfFeatures right is not granted, otherwise 8.
        /// </summary>
        [XmlIgnore]
        public ushort MaxNumberOfShapesOnPattern
        {
            get
            {
                if (!Features.IsFeatureEnabled(FeatureKind.MaxFourShapesOnPattern))
                {
                    return 1;
                }

                if (!AccessSecurity.IsRightGranted(SecurityRights.IndependentOfFeatures) && true /* this.SinglePattern.PatternProject.ProjectKind != PatternProjectKind.NewModuleCollection: other version */)
                {
                    return 2;
                }

                return 8;
            }
        }

        /// <summary>
        ///     Gets whether there are <see cref="MaxNumberOfShapesOnPattern" /> pending forms to a pattern.
        /// </summary>
        [XmlIgnore]
        public bool CanPlaceSingleShapeOnSinglePattern
        {
            // Example: with a limit of 2 and two pending forms, 2 < 2 is false, so
            // OnShapeToSinglePatternCommandCanExecute refuses a third shape. The pending-form
            // handler raises this property after every add or remove.
            get
            {
                return this.PendingFormCollection.Count < this.MaxNumberOfShapesOnPattern;
            }
        }

        /// <summary>
        /// Handlers are added to and removed from the weak event, not a delegate field. Each event
        /// carries the SinglePatternProperties value that the data object reported.
        /// </summary>
        public event EventHandler<EventArgs<SinglePatternProperties>> Changed
        {
            add
            {
                this.singlePatternChangeWeakEvent.Add(value);
            }

            remove
            {
                this.singlePatternChangeWeakEvent.Remove(value);
            }
        }
        

        /// <summary>
        /// Undoes the constructor's setup in this order: data-object subscriptions, the
        /// stitch-density ItemChanged handler, registration in the group, every child view model,
        /// then all Changed subscribers. The casts expect the concrete child types this class
        /// creates. TechnicStateViewModel may be null, so its call is null-conditional.
        /// </summary>
        public void Cleanup()
        {
            this.SinglePattern.Changed -= this.OnDataChanged;
            this.SinglePattern.PendingFormsCollectionChanged -= this.OnPendingFormCollectionChanged;

            if (this.CurrentActiveStitchDensityItemViewModel is not null)
            {
                this.CurrentActiveStitchDensityItemViewModel.ItemChanged -= this.CurrentActiveStitchDensityItemViewModel_ItemChanged;
            }

            // Reading the property may still perform the group lookup if it was never cached.
            if (this.TableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel singlePatternGroupViewModel)
            {
                singlePatternGroupViewModel.RemoveSinglePattern(this);
            }

            // clean up all childs first
            this.PendingFormItems.OfType<PendingFormDataViewModel>().ForEach(itm =>
            {
                itm.Cleanup();
            });

            ((ConfigurationDataViewModel)this.ConfigurationDataViewModel).Cleanup();
            ((KnitProgramDataViewModel)this.KnitProgramDataViewModel).Cleanup();
            ((StartDataRefViewModel)this.StartDataViewModel).Cleanup();
            ((ThumbnailBaseViewModel)this.DesignThumbnail).Cleanup();
            ((ThumbnailBaseViewModel)this.TechnicThumbnail).Cleanup();
            ((StateBaseViewModel)this.DesignStateViewModel).Cleanup();
            ((TechnicStateViewModel)this.TechnicStateViewModel)?.Cleanup();
            ((TableColorCombinationViewModel)this.TableColorCombinationViewModel)?.Cleanup();
            ((TableFormBorderColorViewModel)this.TableFormBorderColorViewModel)?.Cleanup();
            ((TableFormMarksViewModel)this.TableFormMarksViewModel)?.Cleanup();
            ((TableFormPieceViewModel)this.TableFormPieceViewModel)?.Cleanup();
            this.singlePatternChangeWeakEvent.Clear();
        }

        /// <summary>
        /// If Order changes, also change viewmodel order and update display name.
        /// </summary>
        public void UpdateParentOrder()
        {
            // if pattern node has switched to different order, find order viewmodel (again) and re-init display name
            var newOrderDataViewModel = this.ParentViewModel.ParentViewModel.OrderCollection.OfType<OrderDataViewModel>().FirstOrDefault(itm => itm.OrderData == this.SinglePattern.Order);

            // When no order view model holds the data object's Order, the parent stays as it was
            // and nothing is raised. Otherwise the parent is swapped, OrderDataViewModel is
            // notified, and the display name and state titles are refreshed.
            if (newOrderDataViewModel != null)
            {
                this.ParentViewModel = newOrderDataViewModel;
                this.OnPropertyChanged(() => this.OrderDataViewModel);
                this.UpdateDisplayName();
            }
        }

        /// <summary>
        /// Passes a language switch to every child view model first. Then it raises Translation,
        /// Name and DisplayName, because Name is a translated text and DisplayName is built from
        /// it.
        /// </summary>
        public void ChangeLanguage()
        {
            this.PendingFormItems.OfType<PendingFormDataViewModel>().ForEach(itm =>
            {
                itm.ChangeLanguage();
            });

            ((ConfigurationDataViewModel)this.ConfigurationDataViewModel).ChangeLanguage();
            ((KnitProgramDataViewModel)this.KnitProgramDataViewModel).ChangeLanguage();
            ((StartDataRefViewModel)this.StartDataViewModel).ChangeLanguage();
            ((ThumbnailBaseViewModel)this.DesignThumbnail).ChangeLanguage();
            ((ThumbnailBaseViewModel)this.TechnicThumbnail).ChangeLanguage();
            ((StateBaseViewModel)this.DesignStateViewModel).ChangeLanguage();
            ((TechnicStateViewModel)this.TechnicStateViewModel)?.ChangeLanguage();
            ((TableColorCombinationViewModel)this.TableColorCombinationViewModel)?.ChangeLanguage();
            ((TableFormBorderColorViewModel)this.TableFormBorderColorViewModel)?.ChangeLanguage();
            ((TableFormMarksViewModel)this.TableFormMarksViewModel)?.ChangeLanguage();
            ((TableFormPieceViewModel)this.TableFormPieceViewModel)?.ChangeLanguage();
            this.OnPropertyChanged(() => this.Translation);
            this.OnPropertyChanged(() => this.Name);
            this.UpdateDisplayName();
        }

        /// <summary>
        /// Besides DisplayName, refreshes the titles of the design and technic state view models
        /// when they derive from SinglePatternStateViewModelBase. The expanded-state view model is
        /// not refreshed here.
        /// </summary>
        internal void UpdateDisplayName()
        {
            this.OnPropertyChanged(() => this.DisplayName);
            if (this.DesignStateViewModel is SinglePatternStateViewModelBase designStateViewModelBase)
            {
                designStateViewModelBase.UpdateTitle();
            }

            if (this.TechnicStateViewModel is SinglePatternStateViewModelBase technicStateViewModelBase)
            {
                technicStateViewModelBase.UpdateTitle();
            }
        }

        /// <summary>
        ///     Combination that compines <see cref="SortIndexInGroup" /> or <see cref="SortIndexInOrder" /> to
        ///     one value for a graphical Web view for sorting left to right.
        /// </summary>
        internal void OrderSortIndexChanged()
        {
            // Only raises AllSinglePatternSortIndex, because the packed value depends on the
            // order's SortIndex, which this view model does not watch.
            this.OnPropertyChanged(() => this.AllSinglePatternSortIndex);
        }

        /// <summary>
        ///     Combination that compines <see cref="SortIndexInGroup" /> or <see cref="SortIndexInOrder" /> to
        ///     one value for a graphical Web view for sorting left to right.
        /// </summary>
        internal void GroupSortIndexChanged()
        {
            // Only raises AllSinglePatternSortIndex, because the packed value depends on the
            // group's SortIndex, which this view model does not watch.
            this.OnPropertyChanged(() => this.AllSinglePatternSortIndex);
        }

        /// <summary>
        /// Raises notifications only. The technic state view model itself is created and disposed
        /// in OnDataChanged before this call.
        /// </summary>
        internal void UpdateTechnicState()
        {
            this.OnPropertyChanged(() => this.TechnicState);
            this.OnPropertyChanged(() => this.HasTechnicState);
        }

        /// <summary>
        /// Builds the target list from the pattern's own used module keys, resolved through the
        /// project's module collection, plus every pending form's used knitting elements.
        /// UsedKnittingElementItems is then synced in place: missing items are added and items no
        /// longer in the list are removed. Because Contains is checked before each add, duplicates
        /// in the target list do no harm. Example: current {M1, M2} and target {M2, M3, M3} add M3
        /// once and remove M1. The group view model is told only when something actually changed.
        /// </summary>
        internal void UpdateUsedKnittingElements()
        {
            bool usedKnittingElementsChanged = false;
            var usedKnittingElementKeys = this.SinglePattern.UsedInformation.GetUsedKnittingElementKeys().ToList();
            var newUsedKnittingElements = new List<IModuleLocalViewModel>();

            foreach (var moduleKey in usedKnittingElementKeys)
            {
                IModuleLocalViewModel moduleLocalViewModel = this.ParentViewModel.ParentViewModel.ParentViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(moduleKey);
                newUsedKnittingElements.Add(moduleLocalViewModel);
            }

            foreach (var item in this.PendingFormItems)
            {
                newUsedKnittingElements.AddRange(item.UsedKnittingElementCollection);
            }

            // possible modules are added
            foreach (var item in newUsedKnittingElements)
            {
                if (!this.UsedKnittingElementItems.Contains(item))
                {
                    this.UsedKnittingElementItems.Add(item);
                    usedKnittingElementsChanged = true;
                }
            }

            // surplus modules are removed
            foreach (var item in this.UsedKnittingElementItems.ToList())
            {
                if (!newUsedKnittingElements.Contains(item))
                {
                    this.UsedKnittingElementItems.Remove(item);
                    usedKnittingElementsChanged = true;
                }
            }

            // update SinglePatternGroup also when used knitting elements are changed
            if (usedKnittingElementsChanged &&
                this.TableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel singlePatternGroupViewModel)
            {
                singlePatternGroupViewModel.UpdateUsedKnittingElements();
            }
        }

        internal void UpdateWorkWithGroupsOrOrders()
        {
            this.OnPropertyChanged(() => this.AllSinglePatternSortIndex);
        }

        /// <summary>
        /// Same add-missing, remove-surplus sync as UpdateUsedKnittingElements, applied to module
        /// arrangements resolved through the project's module-arrangement collection and to each
        /// pending form's arrangement list.
        /// </summary>
        internal void UpdateUsedModuleArrangements()
        {
            bool userdModuleArrangmentsChanged = false;
            var usedModuleArrangmentKeys = this.SinglePattern.UsedInformation.GetUsedModuleArrangementsKeys();
            var newUsedModuleArrangements = new List<IModuleArrangementLocalViewModel>();

            foreach (var moduleArrangementKey in usedModuleArrangmentKeys)
            {
                IModuleArrangementLocalViewModel moduleArrangementLocalViewModel = this.ParentViewModel.ParentViewModel.ParentViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementKey);
                newUsedModuleArrangements.Add(moduleArrangementLocalViewModel);
            }

            foreach (var item in this.PendingFormItems)
            {
                newUsedModuleArrangements.AddRange(item.UsedModuleArrangementCollection);
            }

            // possible modules are added
            foreach (var item in newUsedModuleArrangements)
            {
                if (!this.UsedModuleArrangementItems.Contains(item))
                {
                    this.UsedModuleArrangementItems.Add(item);
                    userdModuleArrangmentsChanged = true;
                }
            }

            // surplus modules are removed
            foreach (var item in this.UsedModuleArrangementItems.ToList())
            {
                if (!newUsedModuleArrangements.Contains(item))
                {
                    this.UsedModuleArrangementItems.Remove(item);
                    userdModuleArrangmentsChanged = true;
                }
            }

            // update SinglePatternGroup also when used knitting elements are changed
            if (userdModuleArrangmentsChanged &&
                this.TableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel singlePatternGroupViewModel)
            {
                singlePatternGroupViewModel.UpdateUsedModuleArrangements();
            }
        }

        /// <summary>
        /// Same sync again for color arrangements, resolved through the project's color-arrangement
        /// collection. The group is told only when the list changed.
        /// </summary>
        internal void UpdateUsedColorArrangements()
        {
            bool userdColorArrangmentsChanged = false;
            var usedColorArrangmentKeys = this.SinglePattern.UsedInformation.GetUsedColorArrangementsKeys();
            var newUsedColorArrangmentKeys = new List<IColorArrangementLocalViewModel>();

            foreach (var moduleArrangementKey in usedColorArrangmentKeys)
            {
                IColorArrangementLocalViewModel moduleArrangementLocalViewModel = this.ParentViewModel.ParentViewModel.ParentViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(moduleArrangementKey);
                newUsedColorArrangmentKeys.Add(moduleArrangementLocalViewModel);
            }

            foreach (var item in this.PendingFormItems)
            {
                newUsedColorArrangmentKeys.AddRange(item.UsedColorArrangementCollection);
            }

            // possible modules are added
            foreach (IColorArrangementLocalViewModel item in newUsedColorArrangmentKeys)
            {
                if (!this.UsedColorArrangementItems.Contains(item))
                {
                    this.UsedColorArrangementItems.Add(item);
                    userdColorArrangmentsChanged = true;
                }
            }

            // surplus modules are removed
            foreach (IColorArrangementLocalViewModel item in this.UsedColorArrangementItems.ToList())
            {
                if (!newUsedColorArrangmentKeys.Contains(item))
                {
                    this.UsedColorArrangementItems.Remove(item);
                    userdColorArrangmentsChanged = true;
                }
            }

            // update SinglePatternGroup also when used color arrangments are changed
            if (userdColorArrangmentsChanged &&
                this.TableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel singlePatternGroupViewModel)
            {
                singlePatternGroupViewModel.UpdateUsedColorArrangements();
            }
        }

        /// <summary>
        /// Goes through the SintralName property, so nothing happens when the name is already
        /// empty; otherwise the clearing runs in its own transaction.
        /// </summary>
        private void EmptySintralName()
        {
            this.SintralName = string.Empty;
        }

        /// <summary>
        /// Maps each reported property to the view-model properties that depend on it. For states,
        /// the group key and the stitch-density key it also rebuilds or rebinds dependent objects.
        /// Values not listed in the switch still reach the weak event, which fires for every
        /// argument after the switch.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs<SinglePatternProperties> e)
        {
            switch (e.Argument)
            {
                case SinglePatternProperties.Name:
                    // A name change affects the display name, the shortened name and the validator
                    // of every sibling, because each sibling's deny list contains this name.
                    this.OnPropertyChanged(() => this.Name);
                    this.UpdateDisplayName();
                    this.OnPropertyChanged(() => this.ShortenedName);

                    // inform other items to re-evaluate name validation
                    this.ParentViewModel.SinglePatternItems.OfType<SinglePatternDataViewModel>().ForEach(itm => itm.UpdateNameValidation());
                    break;

                case SinglePatternProperties.Description:
                    this.OnPropertyChanged(() => this.Description);
                    break;

                case SinglePatternProperties.SortIndexInOrder:
                    this.OnPropertyChanged(() => this.SortIndexInOrder);
                    // The packed sort value depends on this index, so both properties are raised.
                    this.OnPropertyChanged(() => this.AllSinglePatternSortIndex);
                    break;

                case SinglePatternProperties.SortIndexInGroup:
                    this.OnPropertyChanged(() => this.SortIndexInGroup);
                    this.OnPropertyChanged(() => this.AllSinglePatternSortIndex);
                    break;

                case SinglePatternProperties.SintralName:
                    this.OnPropertyChanged(() => this.SintralName);
                    break;

                case SinglePatternProperties.Runtime:
                    this.OnPropertyChanged(() => this.Runtime);
                    break;

                case SinglePatternProperties.KnittingTechnology:
                    this.OnPropertyChanged(() => this.KnittingTechnology);
                    this.OnPropertyChanged(() => this.KnittingTechnologyViewModel);
                    break;

                case SinglePatternProperties.CountOfPiecesToKnit:
                    this.OnPropertyChanged(() => this.NumberOfPiecesToKnit);
                    break;

                case SinglePatternProperties.IsMasterSetup:
                    this.OnPropertyChanged(() => this.IsMasterSetup);
                    break;

                case SinglePatternProperties.TechnicalProcessingWorkflow:
                    this.OnPropertyChanged(() => this.TechnicalProcessingWorkflow);
                    break;

                case SinglePatternProperties.TechnicalProcessingWorkflowCurrentPUName:
                    this.OnPropertyChanged(() => this.TechnicalProcessingWorkflowCurrentPUName);
                    break;

                case SinglePatternProperties.ExpandedState:
                    // State has been changed but maybe the state has only be disabled or enabled.
                    if (this.ExpandedState is null && this.ExpandedStateViewModel is not null)
                    {
                        ((SinglePatternStateViewModelBase)this.ExpandedStateViewModel).Cleanup();
                        // The old expanded-state view model is cleaned up before the property is
                        // set to null and notifies bindings.
                        this.ExpandedStateViewModel = null;
                    }
                    else if (this.ExpandedState is not null && this.ExpandedStateViewModel is null)
                    {
                        // A state that appears after construction gets its view model here. The
                        // property change below is raised in every case.
                        this.ExpandedStateViewModel = new ExpandedStateViewModel(this, this.ExpandedState);
                    }

                    // Because of the binding the propertychange has to be sent even the State has only be disable or enable.
                    this.OnPropertyChanged(() => this.ExpandedState);
                    break;

                case SinglePatternProperties.TechnicState:
                    // State has been changed but maybe the state has only be disabled or enabled.
                    if (this.TechnicState is null && this.TechnicStateViewModel is not null)
                    {
                        ((TechnicStateViewModel)this.TechnicStateViewModel).Cleanup();
                        // The old technic state view model is cleaned up before the reference is
                        // dropped. UpdateTechnicState then raises TechnicState and
                        // HasTechnicState.
                        this.TechnicStateViewModel = null;
                    }
                    else if (this.TechnicState is not null && this.TechnicStateViewModel is null)
                    {
                        this.TechnicStateViewModel = new TechnicStateViewModel(this, this.TechnicState);
                    }

                    this.UpdateTechnicState();
                    break;

                case SinglePatternProperties.PickingUpElementKeyOrId:
                    this.OnPropertyChanged(() => this.PickingUpElementKeyOrId);
                    break;

                case SinglePatternProperties.IsCurrent:
                    this.OnPropertyChanged(() => this.IsCurrent);
                    break;

                case SinglePatternProperties.GroupKey:
                    // Detach item from old group.
                    if (this.tableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel oldSinglePatternGroupViewModel)
                    {
                        oldSinglePatternGroupViewModel.RemoveSinglePattern(this);
                    }

                    // The field, not the getter, was read above, so the old group is detached
                    // without looking up the new one. Clearing it makes the next read of
                    // TableItemSinglePatternGroupViewModel resolve the group for the new GroupKey,
                    // and the registration below depends on that.
                    this.tableItemSinglePatternGroupViewModel = null;
                    
                    // Select new group.
                    this.OnPropertyChanged(() => this.GroupKey);
                    this.OnPropertyChanged(() => this.GroupItem);
                    this.OnPropertyChanged(() => this.TableItemSinglePatternGroupViewModel);

                    if (this.TableItemSinglePatternGroupViewModel is TableItemSinglePatternGroupViewModel newSinglePatternGroupViewModel)
                    {
                        newSinglePatternGroupViewModel.AddSinglePattern(this);
                    }

                    break;

                case SinglePatternProperties.StitchDensityKey:
                    this.OnPropertyChanged(() => this.StitchDensityKey);
                    // Re-resolves the item through the property setter, which moves the
                    // ItemChanged handler to the new item. A key with no matching table item
                    // leaves the property null.
                    this.CurrentActiveStitchDensityItemViewModel = this.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(this.StitchDensityKey));
                    this.UpdateDisplayName();
                    break;
            }

            // propagate to high-level viewmodel
            this.singlePatternChangeWeakEvent.FireEvent(this, new EventArgs<SinglePatternProperties>(e.Argument));
        }

        /// <summary>
        /// Raising the change makes bindings read NameValidation again, which builds a fresh
        /// validator with the current sibling names.
        /// </summary>
        private void UpdateNameValidation()
        {
            this.OnPropertyChanged(() => this.NameValidation);
        }

        /// <summary>
        /// The key and flag in the event are not used; the whole list is rebuilt.
        /// </summary>
        private void OnUsedInformationModuleChanged(object sender, EventArgs<Key16, bool> e)
        {
            this.UpdateUsedKnittingElements();
        }

        private void OnUsedInformationModuleArrangementChanged(object sender, EventArgs<Key16, bool> e)
        {
            this.UpdateUsedModuleArrangements();
        }

        private void OnUsedInformationColorArrangementChanged(object sender, EventArgs<Key16, bool> e)
        {
            this.UpdateUsedColorArrangements();
        }

        private void CurrentActiveStitchDensityItemViewModel_ItemChanged(object sender, EventArgs<TableItemRefStitchDensityProperties> e)
        {
            var tableItemChange = e.Argument;

            // if Name or SortIndex has changed
            if (false /* tableItemChange == TableItemRefStitchDensityProperties.Name: other version */ ||
                false /* tableItemChange == TableItemRefStitchDensityProperties.SortIndex: other version */)
            {
                this.UpdateDisplayName();
            }
        }

        /// <summary>
        /// Wait blocks the calling thread until the service's task finishes. The task's result is
        /// not checked, unlike in OnCreateSintralCommandExecute.
        /// </summary>
        private void OnCreateSintralFromTechnicStateCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().TechnicService.BeginCreateSintral(this).Wait();
        }

        private bool OnRemoveSintralCommandCanExecute(object t)
        {
            // Shared can-execute for removing this pattern's Sintral files and those of the whole
            // group. The command parameter is ignored.
            return this.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnRemoveSintralCommandExecute()
        {
            // The knit program is deleted first, then any open Sintral view of this pattern is
            // closed.
            this.KnitProgramDataViewModel.KnitProgram.DeleteKnitProgram();
            ApplicationService.ViewManagerService.CloseSpecificSintralView(this.SinglePattern);
        }

        private void OnRemoveAllSintralCommandExecute()
        {
            // Removes the Sintral files of every pattern whose group matches GroupKey, searching
            // all orders of the pattern collection.
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.RemoveAllSintralFilesInGroup(this.ParentViewModel.PatternCollectionViewModel.OrderCollection, this.GroupKey);
        }

        private bool OnShowWktCommandCanExecute(object t)
        {
            return this.KnitProgramDataViewModel.IsWktFileExist;
        }

        private void OnShowWktCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.OpenWkt(this);
        }

        private bool OnStartSintralCheckCommandCanExecute(object t)
        {
            return this.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnStartSintralCheckCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().TechnicService.StartSintralCheck(this, false);
        }

        /// <summary>
        /// Asks for a target file and exports a delocalized copy. IDelocalizer.ExportSinglePattern
        /// fills localizedSinglePatternData, and the copy's Order.PatternCollection is saved with
        /// the latest storage schema. Cancelling the dialog does nothing. The result message is
        /// formatted with this pattern's Name.
        /// </summary>
        private void OnExportSinglePatternCommandExecute()
        {
            using (var dialog = new CommonSaveFileDialog())
            {
                if (false /* this.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.ModuleCollection: other version */)
                {
                    dialog.Filters.Add(new CommonFileDialogFilter(this.Translation["RegionManagement_Column_Pattern"].ToString(), ".spf"));
                    dialog.DefaultExtension = ".spf";
                }
                else if (false /* this.ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.NewModuleCollection: other version */)
                {
                    dialog.Filters.Add(new CommonFileDialogFilter(this.Translation["RegionManagement_Column_Pattern"].ToString(), ".spfkw"));
                    dialog.DefaultExtension = ".spfkw";
                }
                else
                {
                    dialog.Filters.Add(new CommonFileDialogFilter(this.Translation["RegionManagement_Column_Pattern"].ToString(), ".sdpf"));
                    dialog.DefaultExtension = ".sdpf";
                }

                // The default extension is always appended to the chosen name, and the suggested
                // file name is Name plus that extension.
                dialog.AlwaysAppendDefaultExtension = true;
                dialog.DefaultFileName = this.Name + dialog.DefaultExtension;

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    // Mouse cursor: Waiting 
                    Cursor mouseOverrideCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;

                    ISinglePatternData localizedSinglePatternData;
                    DependencyInjectionFactory.GetInstance<Business.Localizing.IDelocalizer>().ExportSinglePattern(this.SinglePattern, out localizedSinglePatternData);

                    var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                    storageSchema.LoadLatestSchema();
                    bool patternExported = localizedSinglePatternData.Order.PatternCollection.SaveFile(dialog.FileName, storageSchema);

                    Mouse.OverrideCursor = mouseOverrideCursor;

                    // Show message
                    if (patternExported)
                    {
                        PhxMessageBox.Show(string.Format(this.Translation["PatternManagement_Label_ExportSinglePatternSuccessful"].ToString(), this.Name), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        PhxMessageBox.Show(string.Format(this.Translation["PatternManagement_Label_ExportSinglePatternFailed"].ToString(), this.Name), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the design state to a fixed temporary .jac file. Only when ExportJac reports
        /// success does it start the application with the MCJAC start option followed by that file
        /// path. TempDirectory is joined to the file name by plain concatenation, so it has to end
        /// with a separator.
        /// </summary>
        protected void OnExportMcJacquardCommandExecute()
        {
            // StorageSchema neu laden, da ein neue McJacquard-Datei angelegt werden soll.
            DependencyInjectionFactory.GetInstance<IStorageSchema>().LoadLatestSchema();

            string fileName = "NewMcJacFromSelection_Temp";
            // Temp-File speichern
            string fullTempFileName = ApplicationSettings.Directories.TempDirectory + fileName + ".jac";

            if (DependencyInjectionFactory.GetInstance<IJacImportExport>().ExportJac(this.DesignState, fullTempFileName, true, -1, -1, -1))
            {
                ProcessStarter.StartPhxApp(string.Concat("-", StartOptions.MCJAC, " ", fullTempFileName));
            }
        }

        /// <summary>
        /// UNION also PendingForms from CollectionChangedEvents, triggerd from data layer, and from old dataservices (for loading).
        /// </summary>
        private void OnPendingFormCollectionChanged(object sender, EventArgs<PendingFormsChangeType, IPendingFormData> e)
        {
            // After either branch, including when the form was a duplicate or unknown,
            // CanPlaceSingleShapeOnSinglePattern is raised and the project's status view model
            // handles the pending-form change.
            switch (e.FirstArgument)
            {
                case PendingFormsChangeType.Added:

                    // A form is wrapped only if no existing item refers to the same data instance.
                    // The new view model is registered with its single-shape view model, when that
                    // exists, before it is added on the UI thread through
                    // Factory.AddSyncToUiThread.
                    if (this.PendingFormItems.All(itm => !ReferenceEquals(itm.PendingFormData, e.SecondArgument)))
                    {
                        var pendingFormDataViewModel = new PendingFormDataViewModel(this, e.SecondArgument);
                        if (pendingFormDataViewModel.SingleShapeDataViewModel is not null)
                        {
                            ((SingleShapeDataViewModel)pendingFormDataViewModel.SingleShapeDataViewModel).AddPendingFormItem(pendingFormDataViewModel);
                        }

                        Factory.AddSyncToUiThread(this.PendingFormItems, pendingFormDataViewModel);
                        this.OnPropertyChanged(() => this.HasPendingForms);
                        this.OnPropertyChanged(() => this.DistinctPendingFormCollection);
                    }

                    break;

                case PendingFormsChangeType.Removed:
                    // The item is found by reference; an unknown form is ignored. It is
                    // unregistered from its shape and cleaned up before being removed on the UI
                    // thread.
                    var removedPendingFormItem = (PendingFormDataViewModel)this.PendingFormItems.FirstOrDefault(itm => ReferenceEquals(itm.PendingFormData, e.SecondArgument));
                    if (removedPendingFormItem is not null)
                    {
                        if (removedPendingFormItem.SingleShapeDataViewModel is not null)
                        {
                            ((SingleShapeDataViewModel)removedPendingFormItem.SingleShapeDataViewModel).RemovePendingFormItem(removedPendingFormItem);
                        }

                        removedPendingFormItem.Cleanup();
                        Factory.RemoveSyncToUiThread(this.PendingFormItems, removedPendingFormItem);
                        this.OnPropertyChanged(() => this.HasPendingForms);
                        this.OnPropertyChanged(() => this.DistinctPendingFormCollection);
                    }

                    break;
            }

            // Notifiy viewmodels that check if CanPlaceSingleShapeOnSinglePattern.
            this.OnPropertyChanged(() => this.CanPlaceSingleShapeOnSinglePattern);
            ((Status.StatusViewModel)this.ParentViewModel.ParentViewModel.ParentViewModel.StatusViewModel).HandlePendingFormChange();
        }

        private bool OnExportMachineDataCommandCanExecute(object t)
        {
            // Exporting machine data is gated on the Sintral file, not on a separate flag.
            return this.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnExportMachineDataCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.ExportMachineData(this);
        }

        private bool OnShowSetupCommandCanExecute(object t)
        {
            // Setup availability has its own flag, separate from the Sintral file.
            return this.KnitProgramDataViewModel.IsSetupFileExist;
        }

        private void OnShowSetupCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.OpenSetup(this);
        }

        private bool OnShowJacquardCommandCanExecute(object t)
        {
            // Jacquard availability has its own flag, separate from the Sintral file.
            return this.KnitProgramDataViewModel.IsJacquardFileExist;
        }

        private void OnShowJacquardCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.OpenJacquard(this);
        }

        private bool OnShowSintralCommandCanExecute(object t)
        {
            return this.KnitProgramDataViewModel.IsSintralFileExist;
        }

        private void OnShowSintralCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.OpenSintral(this);
        }

        private void OnCreateSintralCommandExecute()
        {
            if (!this.HasTechnicState)
            {
                return;
            }

            // create sintral, even when technic state is not modified
            IProgressBarDialog dialog = DependencyInjectionFactory.GetInstance<IProgressBarDialog>();
            dialog.ToDo = () =>
                {
                    var task = DependencyInjectionFactory.GetInstance<IApplicationService>().TechnicService.BeginCreateSintral(this);

                    // Wait for async conversion
                    task.Wait();
                    if (task.Result != AsynchronousResult.Failed)
                    {
                        // open workspace in main thread of MDI-Window
                        var techParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternTechnicViewParameter
                        {
                            SinglePatternDataViewModel = this,
                            StateData = this.TechnicState
                        };

                        // A null dispatcher, or one owned by the current thread, lets the call run
                        // directly. Otherwise Invoke runs it synchronously on the UI thread.
                        if (ApplicationSettings.UIDispatcher is null || ApplicationSettings.UIDispatcher.CheckAccess())
                        {
                            DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenOrActivateTechnicView(techParameter);
                        }
                        else
                        {
                            ApplicationSettings.UIDispatcher.Invoke(() =>
                            {
                                DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.OpenOrActivateTechnicView(techParameter);
                            }, System.Windows.Threading.DispatcherPriority.Normal);
                        }
                    }
                    else
                    {
                        EventAggregator.Publish(new MessageBoxMessage { Title = this.Translation["Error"].ToString(), Text = this.Translation["MainWindow_MessageBoxMessage_TextGenerateSintralFailed"].ToString(), Image = MessageBoxMessageImage.Error });
                    }
                };

            dialog.DoModal(Application.Current.MainWindow, false);
            dialog.Cleanup();

            // This reset runs after the dialog returns, also when creation failed.
            this.KnitProgram.IsKnitProgramModified = false;
        }

        private void OnOpenSinglePatternPropertiesCommandExecute()
        {
            ApplicationService.DialogContainerService.SinglePatternPropertiesDialogService.OpenDialog(this);
        }

        private bool OnRemoveSinglePatternCommandCanExecute(object t)
        {
            // The argument is ignored. Removal is refused while renaming is active or the order's
            // YC view is open.
            return !this.IsRenamingActive && !this.OrderDataViewModel.IsYcViewOpen;
        }

        private bool OnDuplicateSinglePatternWithoutShapeCommandCanExecute(object t)
        {
            // The argument is ignored. The YC view being open is the only condition.
            return !this.OrderDataViewModel.IsYcViewOpen;
        }

        private void DuplicateSinglePatternWithoutShapeCommandExecute()
        {
            // The copy's shapes (pending forms) are detached, as the command's name says.
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.DuplicateSinglePatternWithoutShape(this);
        }

        private void OnOpenResizePatternDialogCommandExecute()
        {
            IDesignStateData singlePatternModel = this.DesignState;
            if (false /* singlePatternModel.PatternProject.ProjectKind == PatternProjectKind.JacquardMotifs: other version */)
            {
                IResizeDesignPatternDialog designPatternResizeDialog = DependencyInjectionFactory.GetInstance<IResizeDesignPatternDialog>();
                designPatternResizeDialog.Init(singlePatternModel);
                designPatternResizeDialog.DoModal(Application.Current.MainWindow, false);
                designPatternResizeDialog.Cleanup();
            }
            else
            {
                // The dialog works on the design state data. It follows Init, DoModal on the main
                // window, then Cleanup.
                IResizePatternDialog resizePatternDialog = DependencyInjectionFactory.GetInstance<IResizePatternDialog>();
                resizePatternDialog.Init(singlePatternModel);
                resizePatternDialog.DoModal(Application.Current.MainWindow, false);
                resizePatternDialog.Cleanup();
            }
        }

        /// <summary>
        /// Uses OpenView with the design state, while technic processing uses
        /// OpenOrActivateTechnicView.
        /// </summary>
        private void OnShowDesignViewCommandExecute()
        {
            var mdiService = ApplicationService.ViewManagerService;

            var designParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternDesignViewParameter
            {
                SinglePatternDataViewModel = this,
                StateData = this.DesignState
            };

            mdiService.OpenView(designParameter);
        }

        /// <summary>
        /// Three checks run before the technic process dialog. A user-modified technic state needs
        /// a Yes answer to continue. When the YC view is open and a recolor state and its view
        /// model exist, an out-of-date state or a modified state stops the command with a warning.
        /// Only a dialog exit of Ok opens or activates the technic view.
        /// </summary>
        private void OnCreateSymbolViewTechnicCommandExecute()
        {
            if (this.TechnicStateViewModel is { IsModifiedByUser: true })
            {
                var caption = this.Translation["MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Caption"].ToString();
                if (PhxMessageBox.Show(this.Translation["MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Content"].ToString(), caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }
            }

            // is there a asynchrone ycview with a out-of-date recolor-state?
            if (this.OrderDataViewModel.IsYcViewOpen &&
                this.OrderDataViewModel.RecolorSlimState is not null &&
                this.OrderDataViewModel.RecolorSlimStateViewModel is not null)
            {
                var stateViewModel = this.OrderDataViewModel.RecolorSlimStateViewModel;
                if (stateViewModel.IsOutOfDate)
                {
                    var caption = this.Translation["MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Caption"].ToString();
                    PhxMessageBox.Show(this.Translation["MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Content"].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                else if (stateViewModel.RecolorSlimState.IsModified &&
                         true /* stateViewModel.StateInformation is not RecolorSlimStateInformation.EditingProcess: other version */)
                {
                    var caption = this.Translation["MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Caption"].ToString();
                    PhxMessageBox.Show(this.Translation["MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Content"].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            var technicProcessDialog = DependencyInjectionFactory.GetInstance<ITechnicProcessDialog>();
            technicProcessDialog.Init(this);
            technicProcessDialog.DoModal(Application.Current.MainWindow, false);
            technicProcessDialog.Cleanup();

            // open workspace in main thread of MDI-Window
            if (technicProcessDialog.ExitState == DialogExitState.Ok)
            {
                // TechnicState is read only after the dialog has closed, so the view receives the
                // state the process produced.
                var technicParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternTechnicViewParameter
                {
                    SinglePatternDataViewModel = this,
                    StateData = this.TechnicState
                };

                ApplicationService.ViewManagerService.OpenOrActivateTechnicView(technicParameter);
            }
        }
        
        private void OnRemoveAllTechnicStatesCommandExecute()
        {
            // Removes the technic states of every pattern whose group matches GroupKey, searching
            // all orders of the pattern collection.
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.RemoveAllTechnicStatesInGroup(this.ParentViewModel.PatternCollectionViewModel.OrderCollection, this.GroupKey);
        }

        private bool OnRemoveTechnicStateCommandCanExecute(object t)
        {
            // Checks TechnicState directly, which gives the same result as HasTechnicState in
            // CanExecuteHasTechnicState.
            return this.TechnicState is not null && !ApplicationService.TechnicService.IsTechnicProcessInProgress;
        }
        

        private void OnRemoveTechnicStateCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.RemoveTechnicState(this);
        }

        private bool CanExecuteHasTechnicState(object t)
        {
            return this.HasTechnicState && !ApplicationService.TechnicService.IsTechnicProcessInProgress;
        }

        private void OnShowSymbolViewTechnicCommandExecute()
        {
            // Because of the tightly binding into the ribbon wrapping the ribbon command.
            var mdiService = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;

            var technicParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternTechnicViewParameter
            {
                SinglePatternDataViewModel = this,
                StateData = this.TechnicState
            };

            mdiService.OpenView(technicParameter);
        }

        /// <summary>
        /// After the service removes this pattern, an order left without patterns is also removed
        /// from the data collection, and then the transaction manager is reset.
        /// </summary>
        private void OnRemoveSinglePatternCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.RemoveSinglePattern(this, true);

            // remove order if empty
            if (!this.OrderDataViewModel.SinglePatternCollection.Any())
            {
                this.OrderDataViewModel.PatternCollectionViewModel.PatternCollection.RemoveOrder(this.OrderDataViewModel.OrderData);
            }

            // Note: order and empty order are removed, increase timestamp to update all UI elements
            DependencyInjectionFactory.GetInstance<Data.ITransactionManager>().Reset();
        }

        private void OnShapeToSinglePatternCommandExecute(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            // The remaining arguments are fixed for this command. Capacity and the YC-view state
            // are checked in the can-execute method.
            DependencyInjectionFactory.GetInstance<IApplicationService>().SinglePatternService.AddSingleShapeToSinglePattern(singleShapeDataViewModel, this, false, true, null);
        }

        /// <summary>
        /// Returns false while the order's YC view is open or when the pattern already has
        /// MaxNumberOfShapesOnPattern pending forms. The shape parameter itself is not inspected.
        /// </summary>
        private bool OnShapeToSinglePatternCommandCanExecute(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            if (this.OrderDataViewModel.IsYcViewOpen)
            {
                return false;
            }

            if (!this.CanPlaceSingleShapeOnSinglePattern)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks this pattern as current in the pattern collection first, then opens its design
        /// view with the design state.
        /// </summary>
        private void OnSelectSinglePatternCommandExecute()
        {
            this.ParentViewModel.ParentViewModel.SetCurrentSinglePattern(this);

            // Because of the tightly binding into the ribbon wrapping the ribbon command.
            var mdiService = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;

            // this way only, to be inform about error reading the state.
            var productionParameter = new Option.OpenViewParameter.OpenRasterViewSinglePatternDesignViewParameter
            {
                SinglePatternDataViewModel = this,
                StateData = this.DesignState
            };

            mdiService.OpenView(productionParameter);
        }
    }
}
