/*
 * Holds the editor-wide drawing state in one object: the active tool view models for the Nd, Cd
 * and NdBar areas, the drawing attributes and their table mirror, and the echo,
 * drawing-with-selection, edging and insert options. Changes are published through
 * WeakEvent-backed events. The main path is assigning CurrentActiveDrawingNdAreaViewModel: the
 * preview method prepares the incoming tool while the outgoing one is still current, then the
 * setter swaps them. Each attribute change recomputes element size and KwLayer infos for the areas
 * and rebuilds TableDrawingAttributes. Knit explorer selections become attributes, and undoing a
 * KnittingElementCollection_Add drops attributes with empty ids and keys.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml.Linq;

    using ActiproSoftware.Windows.Controls.Ribbon.Input;

    using Phx.Components.Business.DrawingAttribute;
    using Phx.Components.Business.IDrawingAttribute;
    using Phx.Components.Business.SelectionService;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.CommandService;
    using Phx.Components.UI.SelectionStrategyEngine;
    using Phx.Components.ViewModelFactory.Drawing;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

    /// <summary>
    /// Implements IGlobalStatus on top of ViewModelBase. Teardown has two parts that must both run:
    /// Cleanup drops the transaction subscriptions and the EventAggregator registration, and
    /// Dispose unregisters the knit explorer callback and cleans up the selection service.
    /// </summary>
    internal class GlobalStatus : ViewModelBase, IGlobalStatus, IDisposable
    {
        /// <summary>
        /// Backs the public Changed event. The string given to WeakEvent labels it, and
        /// FireChangedEvent raises it with property-name arguments such as "Drawing" or
        /// nameof(IsGksWorkingWithYarn).
        /// </summary>
        private readonly WeakEvent changedWeakEvent = new($"{nameof(GlobalStatus)}.{nameof(Changed)}");

        /// <summary>
        /// Raised only by the CurrentInsertRangeOptions setter, with the new options instance as
        /// the argument.
        /// </summary>
        private readonly WeakEvent currentInsertRangeOptionsChangedWeakEvent = new();

        /// <summary>
        /// Resolved once at field initialization. IsGksWorkingWithYarn and
        /// IsDrawingWithSelectionModeActive keep their values in this store rather than in fields,
        /// and the knit explorer selection string is read from it.
        /// </summary>
        private readonly IInterProcessData interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();

        /// <summary>
        /// Raised by Reset after the early-exit checks but before any attribute or area is cleared,
        /// so handlers still see the old state.
        /// </summary>
        private readonly WeakEvent previewResetOccuredWeakEvent = new();

        /// <summary>
        /// Raised as the last step of a full Reset. The constructor subscribes
        /// GlobalStatus_OnResetOccured to it, so drawing element sizes go back to 1x1 after every
        /// full reset.
        /// </summary>
        private readonly WeakEvent resetOccuredWeakEvent = new();

        /// <summary>
        /// Its TransactionClosed notifications drive the undo cleanup in OnTransactionClosed. The
        /// subscription is made in the constructor and removed in Cleanup.
        /// </summary>
        private readonly ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();

        /// <summary>
        /// Starts with insert inactive and direction Left. Only a different instance assigned
        /// through CurrentInsertRangeOptions raises a change notification.
        /// </summary>
        private InsertRangeOptions insertRangeOptions = new(isInsertActive: false, direction: StateDirection.Left);

        /// <summary>
        /// Created eagerly, one per GlobalStatus instance, and exposed read-only.
        /// </summary>
        public IYarnCarrierSelectionService YarnCarrierSelectionService { get; } = new YarnCarrierSelectionService();

        /// <summary>
        /// Set in the constructor, and recreated lazily by the property getter if it is ever null.
        /// </summary>
        private IDrawingAttributeInsertMode drawingAttributeInsertMode;
        private bool isDisposed;
        private IPatternProjectDataViewModel patternProjectDataViewModel;
        private string selectedShapeLinesInfoOutput;
        /// <summary>
        /// Created lazily by the SelectionService property. Dispose reaches it through that
        /// property, so disposing creates a service and cleans it up if none existed before.
        /// </summary>
        private ISelectionService selectionService;
        /// <summary>
        /// Owned by this instance and created once in the constructor. Its Changed,
        /// ChangedForTableGlobalStatus and RepetitionElementFactorChanged events are what keep
        /// element sizes and the table mirror up to date.
        /// </summary>
        private readonly DictionaryDrawingAttributes drawingAttributes;
        /// <summary>
        /// Mirror of drawingAttributes for table use. OnDrawingAttributesChanged rebuilds it from
        /// scratch after each change, so direct edits to it last only until the next attribute
        /// change.
        /// </summary>
        private readonly DictionaryTableDrawingAttributes tableDrawingAttributes;

        /// <summary>
        /// Wiring order matters little, but every subscription made here needs a matching removal:
        /// the transaction events are removed in Cleanup, and the inter-process registration is
        /// removed in Dispose. The class subscribes to its own ResetOccured and
        /// CurrentEdgingTypeChanged events, so resets and edging changes reach the area view models
        /// through the same events outside listeners see.
        /// </summary>
        public GlobalStatus()
        {
            this.drawingAttributes = new DictionaryDrawingAttributes();
            // Changed recomputes element size and KwLayer infos and rebuilds the table mirror.
            // ChangedForTableGlobalStatus replaces the mirror with a single entry.
            // RepetitionElementFactorChanged only recomputes size.
            this.drawingAttributes.Changed += this.OnDrawingAttributesChanged;
            this.drawingAttributes.ChangedForTableGlobalStatus += this.OnDrawingAttributesChangedForTableGlobalStatus;
            this.drawingAttributes.RepetitionElementFactorChanged += this.OnDrawingAttributes_RepetitionElementFactorChanged;
            this.tableDrawingAttributes = new DictionaryTableDrawingAttributes();

            // Assigning here means the lazy fallback in the getter is only reached if someone
            // later sets the property to null.
            this.DrawingAttributeInsertMode = new DrawingAttributeInsertMode();

            this.ResetOccured += this.GlobalStatus_OnResetOccured;
            this.CurrentEdgingTypeChanged += this.GlobalStatus_CurrentEdgingTypeChanged;

            // The handler reads the selection string and then does its work through
            // ApplicationSettings.UIDispatcher.Invoke, so the notification can be raised from
            // wherever the inter-process store calls back.
            this.interProcessData.RegisterNotifyKnitExplorerSelection(this.OnMonitorKnitExplorerSelectionChanged);

            this.transactionManager.TransactionStarted += this.OnTransactionStarted;
            this.transactionManager.TransactionClosed += this.OnTransactionClosed;
        }

        /// <summary>
        /// Uses string value equality, so assigning an equal string raises no PropertyChanged. Null
        /// is accepted and compares equal only to null.
        /// </summary>
        public string SelectedShapeLinesInfoOutput
        {
            get => this.selectedShapeLinesInfoOutput;
            set
            {
                if (value == this.selectedShapeLinesInfoOutput)
                {
                    return;
                }

                this.selectedShapeLinesInfoOutput = value;
                base.OnPropertyChanged(nameof(this.SelectedShapeLinesInfoOutput));
            }
        }

        public IDrawingAttributeInsertMode DrawingAttributeInsertMode
        {
            // Never returns null: if the field was cleared, a fresh DrawingAttributeInsertMode is
            // created and kept.
            get => this.drawingAttributeInsertMode ??= new DrawingAttributeInsertMode();
            set => this.drawingAttributeInsertMode = value;
        }

        /// <summary>
        /// Has no backing field. Every read asks interProcessData, so the value is shared through
        /// that store rather than held here.
        /// </summary>
        public bool IsGksWorkingWithYarn
        {
            get => this.interProcessData.GetIsWorkingWithYarn();

            set
            {
                // Writes, Changed and the auto property notification happen only when the stored
                // value actually differs, so setting the same value twice raises nothing.
                if (this.interProcessData.GetIsWorkingWithYarn() != value)
                {
                    this.interProcessData.SetIsWorkingWithYarn(value);
                    this.FireChangedEvent(new System.EventArgs<string>(nameof(this.IsGksWorkingWithYarn)));
                    base.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Change detection is by reference. A new InsertRangeOptions with identical contents still
        /// fires the event, while mutating the current instance fires nothing.
        /// </summary>
        public InsertRangeOptions CurrentInsertRangeOptions
        {
            get => this.insertRangeOptions;
            set
            {
                if (!ReferenceEquals(this.insertRangeOptions, value))
                {
                    this.insertRangeOptions = value;
                    this.currentInsertRangeOptionsChangedWeakEvent.FireEvent(this, new EventArgs<InsertRangeOptions>(value));
                }
            }
        }

        /// <summary>
        /// Lazily creates the concrete SelectionService on first access, and every later access
        /// returns that same instance.
        /// </summary>
        public ISelectionService SelectionService => this.selectionService ??= new SelectionService.SelectionService();

        /// <summary>
        /// The setter only stores the value and raises no notification. The reference check does
        /// not change the outcome, because assigning the same instance is harmless.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel
        {
            get => this.patternProjectDataViewModel;
            set
            {
                if (!ReferenceEquals(this.patternProjectDataViewModel, value))
                {
                    this.patternProjectDataViewModel = value;
                }
            }
        }

        /// <summary>
        /// Null when no project view model is set. Otherwise it forwards that view model's
        /// PatternProjectData.
        /// </summary>
        public IPatternProjectData PatternProjectData => this.patternProjectDataViewModel?.PatternProjectData;

        /// <summary>
        /// Standard dispose pattern: managed cleanup runs once, and the finalizer is suppressed so
        /// Dispose(false) will not run later.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Add and remove go to changedWeakEvent. Raising happens only through FireChangedEvent.
        /// </summary>
        public event EventHandler<EventArgs<string>> Changed
        {
            add => this.changedWeakEvent.Add(value);
            remove => this.changedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Subscribers receive the new InsertRangeOptions instance as the argument.
        /// </summary>
        public event EventHandler<EventArgs<InsertRangeOptions>> CurrentInsertRangeOptionsChanged
        {
            add => this.currentInsertRangeOptionsChangedWeakEvent.Add(value);
            remove => this.currentInsertRangeOptionsChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Also used internally: the constructor hooks GlobalStatus_OnResetOccured here.
        /// </summary>
        public event EventHandler ResetOccured
        {
            add => this.resetOccuredWeakEvent.Add(value);
            remove => this.resetOccuredWeakEvent.Remove(value);
        }

        /// <summary>
        /// Handlers run before Reset clears attributes and areas, so this is the place to read
        /// state that is about to be lost.
        /// </summary>
        public event EventHandler PreviewResetOccured
        {
            add => this.previewResetOccuredWeakEvent.Add(value);
            remove => this.previewResetOccuredWeakEvent.Remove(value);
        }

        /// <summary>This function decides whether currently a secondary drawing tool (text creator, copying callback, ...) is active. If active then this will
        /// be disabled and the previously used primary drawing tool set again.</summary>
        /// <returns><c>true</c> if CurrentDrawingTool was secondary drawing tool, <c>false</c> if it is a "normal" primary drawing tool (line, pencil, ...)</returns>
        public bool CheckAndSetLastDrawing()
        {
            // Dereferences CurrentActiveDrawingNdAreaViewModel and its Drawing without a null
            // check, so a current tool must be set. The switch back goes through the property
            // setter, which runs the full preview and hand-over logic.
            if (this.CurrentActiveDrawingNdAreaViewModel.Drawing.IsSecondary() && this.LastActiveDrawingNdAreaViewModel != null)
            {
                this.CurrentActiveDrawingNdAreaViewModel = this.LastActiveDrawingNdAreaViewModel;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works in two stages. If any area is mid-drawing, only that area is reset. Only when all
        /// three are idle does the full clear run. Example: with the Nd area Active and the others
        /// Idle, the first call resets just the Nd area and raises no events, and a second call
        /// clears all attributes.
        /// </summary>
        public void Reset()
        {
            // Areas are checked in the order Cd, Nd, NdBar, and the first one in Active or
            // Finalized mode is the only one reset. All three area view models must be non-null,
            // because each is dereferenced here.
            if (this.CurrentActiveDrawingCdAreaViewModel.WorkingMode is WorkingModeKind.Active or WorkingModeKind.Finalized)
            {
                this.CurrentActiveDrawingCdAreaViewModel.Reset();
                return;
            }
            else if (this.CurrentActiveDrawingNdAreaViewModel.WorkingMode is WorkingModeKind.Active or WorkingModeKind.Finalized)
            {
                this.CurrentActiveDrawingNdAreaViewModel.Reset();
                return;
            }
            else if (this.CurrentActiveDrawingNdBarAreaViewModel.WorkingMode is WorkingModeKind.Active or WorkingModeKind.Finalized)
            {
                this.CurrentActiveDrawingNdBarAreaViewModel.Reset();
                return;
            }

            // Raised only on the full-clear path, so listeners are never told about the partial
            // resets above.
            this.previewResetOccuredWeakEvent.FireEvent(this, EventArgs.Empty);

            // The replace-color items are cleared first so the insert mode holds nothing that
            // refers to attributes that are about to be removed.
            this.DrawingAttributeInsertMode.SetReplaceColorItems(null);
            this.DrawingAttributes.Clear();
            // The table mirror and its specific-attribute marker are cleared explicitly as well,
            // so the table state is empty even if clearing the main dictionary does not rebuild
            // it.
            this.TableDrawingAttributes.Clear();
            this.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.None;
            // All three areas are reset after the attributes are gone, so none of them keeps a
            // preview of the old element.
            this.CurrentActiveDrawingCdAreaViewModel.Reset();
            this.CurrentActiveDrawingNdAreaViewModel.Reset();
            this.CurrentActiveDrawingNdBarAreaViewModel.Reset();

            // Listeners, including GlobalStatus_OnResetOccured, run after everything above is
            // cleared, which sets each area's element size back to 1x1.
            this.resetOccuredWeakEvent.FireEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the base cleanup and then detaches from the transaction manager and the
        /// EventAggregator. It does not touch the inter-process registration or the selection
        /// service, which Dispose handles.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            this.transactionManager.TransactionStarted -= this.OnTransactionStarted;
            this.transactionManager.TransactionClosed -= this.OnTransactionClosed;
            EventAggregator.Unsubscribe(this);
        }

        /// <summary>
        /// When disposing is false (the finalizer), managed objects are left alone. isDisposed is
        /// set on both paths, so any later call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // Unregisters the same method group that the constructor registered, so the
                    // inter-process store stops calling this instance.
                    DependencyInjectionFactory.GetInstance<IInterProcessData>().UnregisterNotifyKnitExplorerSelection(this.OnMonitorKnitExplorerSelectionChanged);
                    // Goes through the lazy property, so a selection service that was never used
                    // is created here and then cleaned up.
                    this.SelectionService.Cleanup();
                }
            }

            this.isDisposed = true;
        }

        /// <summary>
        /// Single place where Changed is raised. The sender is always this instance.
        /// </summary>
        private void FireChangedEvent(EventArgs<string> e) => this.changedWeakEvent.FireEvent(this, e);

        /// <summary>
        /// Only the Nd area receives the new edging mode here. The Cd and NdBar areas are not
        /// updated by this handler, and a tool set later takes CurrentEdgingType during the preview
        /// hand-over.
        /// </summary>
        private void GlobalStatus_CurrentEdgingTypeChanged(object sender, EventArgs<EdgingType> e)
        {
            if (this.CurrentActiveDrawingNdAreaViewModel != null)
            {
                this.CurrentActiveDrawingNdAreaViewModel.EdgingMode = e.Argument;
            }
        }

        /// <summary>
        /// Runs after every full Reset. For each non-null area, the element size becomes 1x1, the
        /// KwLayer filter size and first row/column info become Empty, and the has-info flag is
        /// cleared, leaving no leftover element footprint.
        /// </summary>
        private void GlobalStatus_OnResetOccured(object sender, System.EventArgs e)
        {
            if (this.CurrentActiveDrawingNdAreaViewModel != null)
            {
                this.CurrentActiveDrawingNdAreaViewModel.SizeOfDrawingElement = new Dimension<int>(1, 1);
                this.CurrentActiveDrawingNdAreaViewModel.KwLayerFilterSizeOfDrawingElement = Dimension<int>.Empty;
                this.CurrentActiveDrawingNdAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement = Position<KwLayer>.Empty;
                this.CurrentActiveDrawingNdAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = false;
            }

            if (this.CurrentActiveDrawingCdAreaViewModel != null)
            {
                this.CurrentActiveDrawingCdAreaViewModel.SizeOfDrawingElement = new Dimension<int>(1, 1);
                this.CurrentActiveDrawingCdAreaViewModel.KwLayerFilterSizeOfDrawingElement = Dimension<int>.Empty;
                this.CurrentActiveDrawingCdAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement = Position<KwLayer>.Empty;
                this.CurrentActiveDrawingCdAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = false;
            }

            if (this.CurrentActiveDrawingNdBarAreaViewModel != null)
            {
                this.CurrentActiveDrawingNdBarAreaViewModel.SizeOfDrawingElement = new Dimension<int>(1, 1);
                this.CurrentActiveDrawingNdBarAreaViewModel.KwLayerFilterSizeOfDrawingElement = Dimension<int>.Empty;
                this.CurrentActiveDrawingNdBarAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement = Position<KwLayer>.Empty;
                this.CurrentActiveDrawingNdBarAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = false;
            }
        }

        /// <summary>
        /// The key argument is not used. The selection string is read before dispatching, so the
        /// lambda works on the value current at notification time. Nothing happens when no
        /// UIDispatcher is set.
        /// </summary>
        private void OnMonitorKnitExplorerSelectionChanged(InterProcessDataKey key)
        {
            string selectionInfo = this.interProcessData.GetKnitExplorerSelection();

            if (ApplicationSettings.UIDispatcher != null)
            {
                switch (this.PatternProjectDataViewModel?.ProjectKind)
                {
                    // A null ProjectKind, whether from a missing project view model or a null
                    // kind, ends the handler before any attribute is touched.
                    case null:
                    // case PatternProjectKind.Ig: (other version)
                    // case PatternProjectKind.Wg: (other version)
                    // case PatternProjectKind.GarmentPattern: (other version)
                        return;
                }

                // Turns the selection into at most one drawing attribute. Each successful branch
                // adds exactly one entry and returns, and unrecognized selections leave the
                // attributes unchanged.
                Action actionShowStandardShape = () =>
                {
                    // A selection string that is not a Guid is ignored.
                    if (!Guid.TryParse(selectionInfo, out Guid selectedId))
                    {
                        return;
                    }

                    // An empty Guid removes a single attribute in the priority order
                    // KnittingElement, CA, MA, PatternElement. Example: with both CA and MA
                    // present, only CA is removed. If none of these is present, the code falls
                    // through to the lookup below with the empty id.
                    if (selectedId == Guid.Empty)
                    {
                        if (this.DrawingAttributes.ContainsKey(DrawingAttributeKind.KnittingElement))
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                            return;
                        }

                        if (this.DrawingAttributes.ContainsKey(DrawingAttributeKind.CA))
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.CA);
                            return;
                        }

                        if (this.DrawingAttributes.ContainsKey(DrawingAttributeKind.MA))
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.MA);
                            return;
                        }

                        if (this.DrawingAttributes.ContainsKey(DrawingAttributeKind.PatternElement))
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.PatternElement);
                            return;
                        }
                    }

                    // Taken once here. The lambda reads the project view model again only through
                    // this local.
                    IPatternProjectDataViewModel patternProjectDataVM = this.PatternProjectDataViewModel;

                    // The lookup may return null. In that case every type test below fails and no
                    // attribute is added.
                    IKnittingActionViewModelBase element = patternProjectDataVM.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(selectedId);
                    if (element is IModuleViewModelBase moduleElement)
                    {
                        if (moduleElement.ModuleData != null)
                        {
                            // Prefers the module instance held by the module collection's region
                            // hosts with the same Id, and falls back to the element's own
                            // ModuleData. This way the attribute points at the collection's
                            // instance whenever one exists.
                            IModuleData module = patternProjectDataVM.ModuleCollectionViewModel.ModuleCollection.ModuleRegionHosts.FirstOrDefault(a => a.Id == moduleElement.ModuleData.Id)?.Module ?? moduleElement.ModuleData;
                            if (module != null)
                            {
                                // Every ModuleType reaches the default branch, which creates a
                                // knitting element attribute.
                                switch (module.ModuleType)
                                {
                                    // case ModuleTypes.ModuleNeedle: (other version: ModuleTypes ModuleNeedle, ModuleWG, ModuleInterTuck, ModuleTuck, ModuleDynamicTuck, ModuleContinuousTuck and ModuleSpecial, and ModuleRegionKind.Background, are not this version's)
                                    // case ModuleTypes.ModuleWG:
                                    // case ModuleTypes.ModuleInterTuck:
                                    // case ModuleTypes.ModuleTuck:
                                    // case ModuleTypes.ModuleDynamicTuck:
                                    // case ModuleTypes.ModuleContinuousTuck:
                                        // {
                                            // IDrawingAttributeFormNeedleData formNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
                                            // formNeedleData.CheckAndSetShapeFlags(FormFlagsEncoder.SetNarrowingLook(formNeedleData.FormFlags, ShapeNarrowingLook.Underlying), module.ModuleType);
                                            // formNeedleData.ModuleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                                            // formNeedleData.ModuleRegionHost.Module = module;
                                            // formNeedleData.ModuleRegionHost.CheckAndSetActiveRegion();
                                            // this.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, formNeedleData);
                                            // return;
                                        // }

                                    // case ModuleTypes.ModuleSpecial:
                                        // {
                                            // IDrawingAttributeJacquard drawingAttributeJacquard = DependencyInjectionFactory.GetInstance<IDrawingAttributeJacquard>();
                                            // IList<JacquardPictureSide> possiblePictureSides = moduleElement.ActiveRegionizedModuleViewModel.ModuleJacquardInfoViewModel.PossiblePictureSides;
                                            // drawingAttributeJacquard.PictureSide = possiblePictureSides.FirstOrDefault();
                                            // drawingAttributeJacquard.ModuleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                                            // drawingAttributeJacquard.ModuleRegionHost.Module = module;
                                            // drawingAttributeJacquard.ModuleRegionHost.Module.MetaData.ActiveRegionKind = ModuleRegionKind.Background;
                                            // this.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, drawingAttributeJacquard);
                                            // return;
                                        // }

                                    default:
                                        {
                                            // The repetition flag in the module's metadata selects
                                            // the repetition variant of the attribute. Both
                                            // variants are obtained from the factory as
                                            // IDrawingAttributeKnittingElement.
                                            IDrawingAttributeKnittingElement knittingElementAttribute = module.MetaData.IsRepetition ? DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElementRepetition>() : DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElement>();
                                            // A fresh region host is created for each selection
                                            // and wraps the chosen module. The attribute holds
                                            // this host, not the module directly.
                                            IModuleRegionHost moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                                            moduleRegionHost.Module = module;
                                            knittingElementAttribute.ModuleRegionHost = moduleRegionHost;
                                            // knittingElementAttribute.ModuleRegionHost.Module.MetaData.ActiveRegionKind = ModuleRegionKind.Background; (other version: ModuleRegionKind holds no background region)
                                            this.DrawingAttributes.Add(DrawingAttributeKind.KnittingElement, knittingElementAttribute);
                                            return;
                                        }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Repeats the lookup by the same id and tests it for a color-arrangement
                        // view model that carries data.
                        element = patternProjectDataVM.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(selectedId);
                        // ReSharper disable once SuspiciousTypeConversion.Global
                        if (element is IColorArrangementViewModelBase caVm && caVm.ColorArrangementData != null)
                        {
                            // As with modules, the instance in ColorArrangementCollection with the
                            // same Id is preferred, and the view model's own data is the fallback.
                            IColorArrangementData colorArrangement = patternProjectDataVM.ColorArrangementCollectionViewModel.ColorArrangementCollection.ColorArrangements
                                .FirstOrDefault(a => a.Id == caVm.ColorArrangementData.Id) ?? caVm.ColorArrangementData;
                            if (colorArrangement != null)
                            {
                                // The resulting attribute is stored under CA, and the handler
                                // returns right after.
                                IDrawingAttributeColorArrangeElement drawingCAAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeColorArrangeElement>();
                                drawingCAAttribute.ColorArrangeElement = colorArrangement;
                                this.DrawingAttributes.Add(DrawingAttributeKind.CA, drawingCAAttribute);
                                return;
                            }
                        }
                        else
                        {
                            // Third attempt with the same id, this time for a module-arrangement
                            // view model that has data.
                            element = patternProjectDataVM.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(selectedId);
                            if (element is IModuleArrangementViewModelBase maVm && maVm.ModuleArrangementData != null)
                            {
                                // Prefers the ModuleArrangementCollection entry with the same Id,
                                // falling back to the view model's data, and stores the result
                                // under MA.
                                IModuleArrangementData moduleArrangement = patternProjectDataVM.ModuleArrangementCollectionViewModel.ModuleArrangementCollection.ModuleArrangements
                                    .FirstOrDefault(a => a.Id == maVm.ModuleArrangementData.Id) ?? maVm.ModuleArrangementData;
                                if (moduleArrangement != null)
                                {
                                    IDrawingAttributeModuleArrangementElement moduleArrangeAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeModuleArrangementElement>();
                                    moduleArrangeAttribute.ModuleArrangeElement = moduleArrangement;
                                    this.DrawingAttributes.Add(DrawingAttributeKind.MA, moduleArrangeAttribute);
                                    return;
                                }
                            }
                            else
                            {
                                // Last case: a pattern element view model. Its data is used
                                // directly without a collection lookup, and the repetition flag in
                                // its metadata picks the repetition attribute variant.
                                IPatternElementViewModelBase peVm = patternProjectDataVM.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(selectedId) as IPatternElementViewModelBase;
                                if (peVm != null && peVm.PatternElementData != null)
                                {
                                    IDrawingAttributePatternElement drawingPEAttribute = peVm.PatternElementData.MetaData.IsRepetition
                                        ? DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElementRepetition>()
                                        : DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
                                    drawingPEAttribute.SourcePatternElementData = peVm.PatternElementData;
                                    this.DrawingAttributes.Add(DrawingAttributeKind.PatternElement, drawingPEAttribute);
                                }
                            }
                        }
                    }

                    return;
                };

                // Runs the whole selection-to-attribute logic through the dispatcher's Invoke. Any
                // attribute changes and the resulting size recalculation happen inside that call.
                ApplicationSettings.UIDispatcher.Invoke(actionShowStandardShape);
            }
        }

        /// <summary>
        /// Acts only on notifications from this instance's own transaction manager, while it is in
        /// undo state, for a KnittingElementCollection_Add transaction. Every other close leaves
        /// the attributes untouched.
        /// </summary>
        private void OnTransactionClosed(object sender, EventArgs<TransactionId> e)
        {
            if (sender == this.transactionManager
                && this.transactionManager.IsUndoState)
            {
                if (e.Argument == TransactionId.KnittingElementCollection_Add)
                {
                    //// Remove formOfNeedle/ModuleFormNeedle-Shape from gs if the created patternelement or moduleformneedle with shape and the creation was undone.
                    if (this.DrawingAttributes.TryGetValue(DrawingAttributeKind.ShapeAttribute, out IDrawingAttributeFormNeedleData shape))
                    {
                        // Removal needs both conditions: a host Id equal to Guid.Empty and a
                        // module key equal to KeKey16.Empty.Key. An attribute with only one of
                        // them empty is kept.
                        if (shape.ModuleRegionHost.Id == Guid.Empty && shape.ModuleRegionHost.Module.Key.Key == KeKey16.Empty.Key)
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.ShapeAttribute);
                        }
                    }

                    // Same two-part emptiness test as the shape attribute, applied to the knitting
                    // element attribute's region host.
                    if (this.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out IDrawingAttributeKnittingElement drawingAttributeKnittingElement))
                    {
                        if (drawingAttributeKnittingElement.ModuleRegionHost.Id == Guid.Empty && drawingAttributeKnittingElement.ModuleRegionHost.Module.Key.Key == KeKey16.Empty.Key)
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                        }
                    }

                    // Same test for the Jacquard attribute's region host.
                    if (this.DrawingAttributes.TryGetValue(DrawingAttributeKind.Jacquard, out IDrawingAttributeJacquard drawingAttributeJacquard))
                    {
                        if (drawingAttributeJacquard.ModuleRegionHost.Id == Guid.Empty && drawingAttributeJacquard.ModuleRegionHost.Module.Key.Key == KeKey16.Empty.Key)
                        {
                            this.DrawingAttributes.Remove(DrawingAttributeKind.Jacquard);
                        }
                    }

                    // These two checks read the arrangement data held by the stored attribute.
                    if (this.DrawingAttributes.TryGetValue(DrawingAttributeKind.CA, out object colorArrangement))
                    {
                        // The property pattern both checks the stored attribute type and pulls out
                        // its arrangement data. A non-matching value or null data skips the
                        // removal.
                        if (colorArrangement is IDrawingAttributeColorArrangeElement { ColorArrangeElement: IColorArrangementData colorArrangementData })
                        {
                            // CA is removed only when the arrangement's Id is Guid.Empty and its
                            // key equals KeKey16.Empty.Key.
                            if (colorArrangementData.Id == Guid.Empty && colorArrangementData.Key.Key == KeKey16.Empty.Key)
                            {
                                this.DrawingAttributes.Remove(DrawingAttributeKind.CA);
                            }
                        }
                    }

                    if (this.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, out object moduleArrangement))
                    {
                        if (moduleArrangement is IDrawingAttributeModuleArrangementElement { ModuleArrangeElement: IModuleArrangementData moduleArrangementData })
                        {
                            // Same two-part test for the module arrangement stored under MA.
                            if (moduleArrangementData.Id == Guid.Empty && moduleArrangementData.Key.Key == KeKey16.Empty.Key)
                            {
                                this.DrawingAttributes.Remove(DrawingAttributeKind.MA);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed in the constructor and removed in Cleanup. Its body is empty, so starting a
        /// transaction changes nothing here.
        /// </summary>
        private void OnTransactionStarted(object sender, EventArgs<TransactionId> e)
        { }

        #region Destructor

        /// <summary>
        /// Finalizer path: calls Dispose(false), which touches no managed objects and only marks
        /// the instance disposed.
        /// </summary>
        ~GlobalStatus() => this.Dispose(false);

        #endregion

        #region Ribbon Commands

        #region DrawingToolEchoCommand

        /// <summary>Gets a command that can switch into the global status drawing-tool echo kind.</summary>
        /// <value>The drawing tool echo mode command.</value>
        public ICommand DrawingToolEchoModeCommand
        {
            // Built on first access and cached in drawingToolEchoModeCommand. Image, screen tip
            // and label resources are looked up by key, and the hot key comes from
            // HotkeyConfiguration for EchoHolderOn in the drawing-view configuration.
            get
            {
                return this.drawingToolEchoModeCommand ??= new ActionRibbonCommand(
                        this.EchoModeCommand_Executed,
                        this.EchoModeCommand_CanExecute /* , shouldExecuteInDesignMode: true - other version's option: the written command has no design mode */)
                {
                    ImageSourceSmallKey = "AchieveDrawingEcho16",
                    ImageSourceLargeKey = "AchieveDrawingEcho32",
                    ScreenTipHeaderTranslationKey = "SymbolView_Drawing_EchoMode_Header",
                    LabelTranslationKey = "SymbolView_Drawing_EchoMode_Label",
                    ScreenTipDescriptionTranslationKey = "SymbolView_Drawing_EchoMode_ToolTip",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.EchoHolderOn, typeof(IHotkeyConfigurationDrawingView))
                };
            }
        }

        #endregion DrawingToolEchoCommand

        #region DrawingWithSelectionCommand

        /// <summary>
        /// Built once and cached. Executing it toggles IsDrawingWithSelectionModeActive, and
        /// CanExecute always allows it while reporting the checked state.
        /// </summary>
        public ICommand DrawingWithSelectionModeCommand => this.drawingWithSelectionModeCommand ??= new ActionRibbonCommand(
                this.DrawingWithSelectionModeCommand_Executed, this.DrawingWithSelectionModeCommand_CanExecute, true) {
            ImageSourceSmallKey = "DrawWithSelection16",
            ImageSourceLargeKey = "DrawWithSelection16",
            ScreenTipHeaderTranslationKey = "DrawingWithSelectionCommand_TooltipHeader",
            LabelTranslationKey = "DrawingWithSelectionCommand_Label",
            ScreenTipDescriptionTranslationKey = "DrawingWithSelectionCommand_TooltipDescription",
        };

        #endregion DrawingWithSelectionCommand

        /// <summary>
        /// A plain delegate event, unlike the WeakEvent-backed ones. It is raised through
        /// OnDrawingToolEchoModeChangedWeakEvent with the new value.
        /// </summary>
        public event EventHandler<bool> CurrentDrawingToolEchoModeChanged;
        /// <summary>
        /// A plain delegate event raised through OnDrawingWithSelectionModeChangedWeakEvent
        /// whenever the stored mode changes.
        /// </summary>
        public event EventHandler<bool> DrawingWithSelectionModeChanged;

        /// <summary>
        /// The private setter is used by the echo command and by the tool-switch logic. Every real
        /// change raises CurrentDrawingToolEchoModeChanged before the property notification, so a
        /// force-then-restore during a tool switch can raise two events.
        /// </summary>
        public bool IsDrawingToolEchoModeActive
        {
            get => this.isDrawingToolEchoModeActive;
            private set
            {
                if (this.isDrawingToolEchoModeActive == value)
                {
                    return;
                }

                this.isDrawingToolEchoModeActive = value;
                this.OnDrawingToolEchoModeChangedWeakEvent(value);
                base.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The value lives in interProcessData, and the setter compares against the current stored
        /// value before writing and notifying.
        /// </summary>
        public bool IsDrawingWithSelectionModeActive
        {
            get => this.interProcessData.GetIsDrawingWithSelectionModeActive();
            private set
            {
                if (this.IsDrawingWithSelectionModeActive == value)
                {
                    return;
                }

                this.interProcessData.SetIsDrawingWithSelectionModeActive(value);
                this.OnDrawingWithSelectionModeChangedWeakEvent(value);
                base.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Switching on clears both DrawingAttributes and TableDrawingAttributes before the flag is
        /// stored. Switching off clears nothing.
        /// </summary>
        public bool IsGlobalDeleteNeedleData
        {
            get => this.isGlobalDeleteNeedleData;
            set
            {
                if (this.isGlobalDeleteNeedleData == value)
                {
                    return;
                }

                if (value)
                {
                    this.DrawingAttributes.Clear();
                    this.TableDrawingAttributes.Clear();
                }

                this.isGlobalDeleteNeedleData = value;
                base.OnAutoPropertyChanged();
            }
        }

        #region Events

        /// <summary>Raises the <see cref="CurrentDrawingToolEchoModeChanged" /> event.</summary>
        /// <param name="e">The new echo mode state.</param>
        protected virtual void OnDrawingToolEchoModeChangedWeakEvent(bool e)
        {
            // Null-conditional invoke, so the event may have no subscribers.
            CurrentDrawingToolEchoModeChanged?.Invoke(this, e);
        }

        /// <summary>Raises the <see cref="DrawingWithSelectionModeChanged"/> event.</summary>
        /// <param name="e">The new drawing with selection mode state.</param>
        protected virtual void OnDrawingWithSelectionModeChangedWeakEvent(bool e)
        {
            // Raised with the new mode after it has been written to interProcessData.
            DrawingWithSelectionModeChanged?.Invoke(this, e);
        }

        #endregion Events

        /// <summary>
        /// Always returns true. For a checkable parameter, it also reports the current mode as the
        /// check state and marks the parameter handled so the ribbon shows the toggle correctly.
        /// </summary>
        private bool DrawingWithSelectionModeCommand_CanExecute(object obj)
        {
            if (obj is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = this.IsDrawingWithSelectionModeActive;
                checkableCommandParameter.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Toggles the mode. The setter stores it in interProcessData and raises the change event
        /// and property notification.
        /// </summary>
        private void DrawingWithSelectionModeCommand_Executed() => this.IsDrawingWithSelectionModeActive = !this.IsDrawingWithSelectionModeActive;

        #endregion Ribbon Commands

        /// <summary>
        /// Echoholder Command CanExecute check.
        /// </summary>
        /// <param name="obj">The command parameter.</param>
        private bool EchoModeCommand_CanExecute(object obj)
        {
            if (obj is ICheckableCommandParameter checkableCommandParameter)
            {
                checkableCommandParameter.IsChecked = this.IsDrawingToolEchoModeActive;
                checkableCommandParameter.Handled = true;
            }

            // Tools whose kind is in either fixed list disable the command. Example: a current
            // tool of kind Text or Pen returns false, while a kind in neither list returns true.
            if (this.GetInfoIfDrawingHasFixedActiveEchoMode(this.currentActiveDrawingNdAreaViewModel))
            {
                return false;
            }

            if (this.GetInfoIfDrawingHasFixedInactiveEchoMode(this.currentActiveDrawingNdAreaViewModel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Echoholder Command executed event.
        /// </summary>
        private void EchoModeCommand_Executed()
        {
            // After toggling, the new value is remembered in lastIsDrawingToolEchoModeActive. Tool
            // switches restore this remembered choice when entering a tool that is in neither
            // fixed list.
            this.IsDrawingToolEchoModeActive = !this.IsDrawingToolEchoModeActive;

            this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
        }

        /// <summary>
        /// Kinds for which the echo command is disabled. The preview method does not restore the
        /// remembered echo choice when switching into a tool whose kind is here. The array is a
        /// public mutable field.
        /// </summary>
        public DrawingToolKind[] DrawingToolsWithFixedActiveEchoMode =
        [
            DrawingToolKind.MultiCopy,
            DrawingToolKind.Text,
            DrawingToolKind.Rotate,
            DrawingToolKind.RotateSelection,
            DrawingToolKind.Scale,
            DrawingToolKind.ScaleSelection,
            DrawingToolKind.SuspendInsert
        ];

        /// <summary>
        /// Kinds for which the echo command is also disabled. Membership in this list or the
        /// previous one decides whether the remembered echo value is saved before, or restored
        /// after, a tool switch.
        /// </summary>
        public DrawingToolKind[] DrawingToolsWithFixedInactiveEchoMode =
        [
            DrawingToolKind.Pen,
            DrawingToolKind.Filling,
            DrawingToolKind.FillingLine,
            DrawingToolKind.FillingSelection,
            DrawingToolKind.SprayCan
        ];

        private bool isDrawingToolEchoModeActive;
        private bool isGlobalDeleteNeedleData;
        private ActionRibbonCommand drawingToolEchoModeCommand;
        /// <summary>
        /// The user's last free echo choice. It is saved only when leaving a tool outside both
        /// fixed lists, and put back when entering such a tool, so a detour through fixed tools
        /// does not lose it.
        /// </summary>
        private bool lastIsDrawingToolEchoModeActive;
        private ActionRibbonCommand drawingWithSelectionModeCommand;
        /// <summary>
        /// Backing field for the Nd area tool. The property setter, not this field, runs the
        /// preview and hand-over logic.
        /// </summary>
        private IDrawingNdAreaBaseViewModel currentActiveDrawingNdAreaViewModel;
        private IDrawingCdAreaBaseViewModel currentActiveDrawingCdAreaViewModel;
        private IDrawingNdBarAreaBaseViewModel currentActiveDrawingNdBarAreaViewModel;

        /// <summary>
        /// Membership test on the tool view model's ToolKind. The argument must be non-null.
        /// </summary>
        private bool GetInfoIfDrawingHasFixedActiveEchoMode(IDrawingNdAreaBaseViewModel drawingNdAreaBaseViewModel) => this.DrawingToolsWithFixedActiveEchoMode.Contains(drawingNdAreaBaseViewModel.ToolKind);

        private bool GetInfoIfDrawingHasFixedInactiveEchoMode(IDrawingNdAreaBaseViewModel drawingNdAreaBaseViewModel) => this.DrawingToolsWithFixedInactiveEchoMode.Contains(drawingNdAreaBaseViewModel.ToolKind);

        /// <summary>
        /// The setter is the central tool-switch path. The preview runs first, while the old tool
        /// is still current, so it can read the old state. Then the new tool is stored, notified,
        /// subscribed to DrawingPropertyChanged and announced.
        /// </summary>
        public IDrawingNdAreaBaseViewModel CurrentActiveDrawingNdAreaViewModel
        {
            get => this.currentActiveDrawingNdAreaViewModel;
            set
            {
                // The change-request event fires on every assignment, including re-assigning the
                // current tool, because it comes before the reference check.
                this.currentDrawingToolChangeRequestWeakEvent.FireEvent(this, new EventArgs<IDrawingNdAreaBaseViewModel>(value));
                if (ReferenceEquals(this.CurrentActiveDrawingNdAreaViewModel, value))
                {
                    return;
                }

                // Must run before the field is overwritten: it saves
                // LastActiveDrawingNdAreaViewModel, copies state from the outgoing tool and
                // unsubscribes that tool's DrawingPropertyChanged.
                this.PreviewCurrentActiveNdAreaDrawingViewModelChange(value);

                this.currentActiveDrawingNdAreaViewModel = value;
                base.OnAutoPropertyChanged();
                if (this.CurrentActiveDrawingNdAreaViewModel?.Drawing != null)
                {
                    this.currentDrawingToolChangedWeakEvent.FireEvent(this, new EventArgs<IDrawing2>(this.CurrentActiveDrawingNdAreaViewModel.Drawing));
                }

                if (this.CurrentActiveDrawingNdAreaViewModel != null)
                {
                    // The subscription is paired with the removal at the end of the preview
                    // method, so only the current tool's property changes reach this class.
                    this.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged += this.CurrentActiveDrawingViewModel_DrawingPropertyChanged;
                }

                this.currentDrawingToolViewModelChangedWeakEvent.FireEvent(this, new EventArgs<IDrawingNdAreaBaseViewModel>(this.CurrentActiveDrawingNdAreaViewModel));
                this.FireChangedEvent(new EventArgs<string>("Drawing"));
                // The argument is the private field's name with a lower-case first letter, so
                // listeners matching on this string must use that spelling.
                this.FireChangedEvent(new EventArgs<string>(nameof(this.currentActiveDrawingNdAreaViewModel)));
            }
        }

        /// <summary>
        /// Written by the preview method whenever the outgoing tool's Drawing is not secondary.
        /// CheckAndSetLastDrawing switches back to it.
        /// </summary>
        public IDrawingNdAreaBaseViewModel LastActiveDrawingNdAreaViewModel { get; set; }

        /// <summary>
        /// The setter assigns Last before Current. The Current setter's preview may then overwrite
        /// Last with the outgoing tool if that tool is not secondary, so the Last value given here
        /// is kept only when the outgoing tool is secondary or there was none.
        /// </summary>
        public (IDrawingNdAreaBaseViewModel Current, IDrawingNdAreaBaseViewModel Last) CurrentAndLastActiveDrawingViewModel
        {
            get => (this.CurrentActiveDrawingNdAreaViewModel, this.LastActiveDrawingNdAreaViewModel);

            set
            {
                this.LastActiveDrawingNdAreaViewModel = value.Last;
                this.CurrentActiveDrawingNdAreaViewModel = value.Current;
            }
        }

        public IStateDataBase CurrentDrawingStateForSearchAndReplace { get; set; }

        public event EventHandler<System.EventArgs<IDrawingNdAreaBaseViewModel>> PreviewCurrentDrawingNdAreaViewModelChanged
        {
            add => this.previewCurrentDrawingToolViewModelChangedWeakEvent.Add(value);
            remove => this.previewCurrentDrawingToolViewModelChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Raised on every CurrentActiveDrawingNdAreaViewModel assignment with the requested view
        /// model, even when it equals the current one.
        /// </summary>
        public event EventHandler<System.EventArgs<IDrawingNdAreaBaseViewModel>> CurrentDrawingToolChangeRequestChanged
        {
            add => this.currentDrawingToolChangeRequestWeakEvent.Add(value);
            remove => this.currentDrawingToolChangeRequestWeakEvent.Remove(value);
        }

        public event EventHandler<System.EventArgs<IDrawingNdAreaBaseViewModel>> CurrentDrawingNdAreaViewModelChanged
        {
            add => this.currentDrawingToolViewModelChangedWeakEvent.Add(value);
            remove => this.currentDrawingToolViewModelChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Needs a PatternElement attribute with non-null ActivePatternElementData. The rotated
        /// copy is stored as PatternElementDataWithTransformation while the source data stays, and
        /// the attribute is added again under the same key.
        /// </summary>
        private void CalculateAndSetRotationElementInGS(int rotationAngle)
        {
            if (this.DrawingAttributes.TryGetValue(
                DrawingAttributeKind.PatternElement,
                out IDrawingAttributePatternElement drawingAttributePatternElement))
            {
                IPatternElementData arrangedPatternElement = drawingAttributePatternElement.ActivePatternElementData;
                if (arrangedPatternElement == null)
                {
                    return;
                }

                IPatternElementData rotatedPatternElementData = DependencyInjectionFactory.GetInstance<IPatternElementTransformation>()
                    .RotatePatternElement(
                        rotationAngle, 
                        arrangedPatternElement);
                // A null result from the transformation leaves the previous transformed data and
                // the attribute entry unchanged.
                if (rotatedPatternElementData != null)
                {
                    drawingAttributePatternElement.PatternElementDataWithTransformation = rotatedPatternElementData;
                    this.drawingAttributes.Add(
                        DrawingAttributeKind.PatternElement, 
                        drawingAttributePatternElement);
                }
            }
        }
        
        /// <summary>
        /// Same flow as rotation but with a scale factor pair. The transformation service builds
        /// the scaled copy from the active data, and only a non-null result replaces
        /// PatternElementDataWithTransformation.
        /// </summary>
        private void CalculateAndSetScalingElementInGS(Point scaleXY)
        {
            if (this.DrawingAttributes.TryGetValue(
                DrawingAttributeKind.PatternElement,
                out IDrawingAttributePatternElement drawingAttributePatternElement))
            {
                IPatternElementData arrangedPatternElement = drawingAttributePatternElement.ActivePatternElementData;
                if (arrangedPatternElement == null)
                {
                    return;
                }

                IPatternElementData scaledPatternElementData = DependencyInjectionFactory.GetInstance<IPatternElementTransformation>()
                    .ScalePatternElement(scaleXY, arrangedPatternElement);
                if (scaledPatternElementData != null)
                {
                    drawingAttributePatternElement.PatternElementDataWithTransformation = scaledPatternElementData;
                    this.drawingAttributes.Add(
                        DrawingAttributeKind.PatternElement,
                        drawingAttributePatternElement);
                }
            }
        }

        private void CalculateAndSetElementWithSuspendingRowsInGS(IDrawingNdAreaSuspendInsertViewModel suspendInsert)
        {
            if (this.DrawingAttributes.TryGetValue(
                DrawingAttributeKind.PatternElement,
                out IDrawingAttributePatternElement drawingAttributePatternElement))
            {
                // Nothing can be suspended without active state data, because the source row is
                // read from it below.
                if (suspendInsert.CurrentActiveStateData == null)
                {
                    return;
                }

                IPatternElementData arrangedPatternElement = drawingAttributePatternElement.ActivePatternElementData;
                if (arrangedPatternElement == null || suspendInsert.CurrentActiveStateData == null)
                {
                    return;
                }

                int? lastSuspendingTargetRows = drawingAttributePatternElement.PatternElementDataWithTransformation?.StateData.NrOfRows;
                int sourceSuspendingElementRows = drawingAttributePatternElement.SourcePatternElementData.StateData.NrOfRows;
                // Skips recomputing once the requested extra rows exceed the maximum and the last
                // result was already clamped. Example: source 10 rows, maximum 4, requested 6,
                // last target 14 returns early; a last target of 12 recomputes.
                if (suspendInsert.AdditionalRowsCount > suspendInsert.MaxPossibleAdditionalRows
                    && lastSuspendingTargetRows == suspendInsert.MaxPossibleAdditionalRows + sourceSuspendingElementRows)
                {
                    return;
                }

                // The row used for suspending is taken from the active state data at the tool's
                // SourcePosition.Y. A missing row stops the update.
                IRowData rowToSuspendWith = suspendInsert.CurrentActiveStateData.GetRowByIndex(suspendInsert.SourcePosition.Y);
                if (rowToSuspendWith == null)
                {
                    return;
                }

                IPatternElementData rowsSuspendedPatternElementData = DependencyInjectionFactory.GetInstance<IPatternElementTransformation>()
                    .SuspendRowsInsert(rowToSuspendWith, arrangedPatternElement, suspendInsert.IsInsertToTop, suspendInsert.AdditionalRowsCount, suspendInsert.KnitRowsCount, suspendInsert.SuspendingRowsCount);
                if (rowsSuspendedPatternElementData != null)
                {
                    // Builds the name from the source name and the settings. Example: source "A"
                    // with IsInsertToTop true and counts 2, 3, 4 gives "A suspend insert
                    // totop=True 2-3-4".
                    rowsSuspendedPatternElementData.MetaData.Name = $"{arrangedPatternElement.MetaData.Name} suspend insert totop={suspendInsert.IsInsertToTop} {suspendInsert.SuspendingRowsCount}-{suspendInsert.KnitRowsCount}-{suspendInsert.AdditionalRowsCount}";

                    drawingAttributePatternElement.PatternElementDataWithTransformation = rowsSuspendedPatternElementData;
                    this.drawingAttributes.Add(
                        DrawingAttributeKind.PatternElement,
                        drawingAttributePatternElement);
                }
            }
        }

        /// <summary>
        /// The BeginInit/EndInit pair brackets every grasper change, including the early return for
        /// transform tools. Existing graspers on the destination are removed first, so destination
        /// graspers never mix old and copied positions.
        /// </summary>
        private void CopyDrawingGraspers(IDrawingNdAreaBaseViewModel srcDrawingNdAreaViewModel, IDrawingNdAreaBaseViewModel destDrawingNdAreaViewModel)
        {
            destDrawingNdAreaViewModel.BeginInit();

            if (destDrawingNdAreaViewModel.Graspers.Any())
            {
                destDrawingNdAreaViewModel.ResetAllGraspers();
            }

            // A multi-copy destination takes only the first source grasper, and no temporary flag
            // is copied.
            if (destDrawingNdAreaViewModel is IDrawingNdAreaMultiCopyViewModel)
            {
                if (srcDrawingNdAreaViewModel.Graspers.Any())
                {
                    Position<int> firstCopyGrasper = srcDrawingNdAreaViewModel.Graspers.First();
                    destDrawingNdAreaViewModel.AddGrasper(ref firstCopyGrasper);
                }
            }
            else
            {
                // Rotate, scale and suspend-insert destinations keep no graspers from the previous
                // tool. The early return still closes the init bracket.
                if (destDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel
                    || destDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel
                    || destDrawingNdAreaViewModel is IDrawingNdAreaScaleViewModel
                    || destDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel
                    || destDrawingNdAreaViewModel is IDrawingNdAreaSuspendInsertViewModel)
                {
                    destDrawingNdAreaViewModel.EndInit();
                    return;
                }

                // Copies only when the destination accepts more than one grasper, the source has
                // some, and the source is not a rotate tool.
                if (destDrawingNdAreaViewModel.MaxGraspers > 1 && srcDrawingNdAreaViewModel.Graspers.Any()
                    && !(srcDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel
                    || srcDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel))
                {
                    List<Position<int>> srcGraspers = srcDrawingNdAreaViewModel.Graspers.ToList();
                    if (srcDrawingNdAreaViewModel is IDrawingNdAreaMultiCopyViewModel destMultiCopyViewModel)
                    {
                        // A multi-copy source contributes one extra point: its first grasper
                        // shifted by its Offset. Example: first grasper (2,3) and offset 4x1 add
                        // (6,4), and the source's temporary flag is set so this point becomes the
                        // temporary grasper.
                        Position<int> a = new Position<int>(srcGraspers[0].X + destMultiCopyViewModel.Offset.Width, srcGraspers[0].Y + destMultiCopyViewModel.Offset.Height);
                        srcGraspers.Add(a);
                        srcDrawingNdAreaViewModel.IsLastGrasperTheTemporaryGrasper = true;
                    }

                    // Adds the first count-1 graspers in order, then the list's last entry
                    // separately. Example: 5 source graspers and a maximum of 3 copy indices 0 and
                    // 1, then index 4.
                    int count = Math.Min(srcGraspers.Count, destDrawingNdAreaViewModel.MaxGraspers);
                    for (int i = 0; i < count - 1; i++)
                    {
                        Position<int> grasperPosition = srcGraspers[i];
                        destDrawingNdAreaViewModel.AddGrasper(ref grasperPosition);
                    }

                    Position<int> lastGrasperPosition = srcGraspers.Last();
                    // The last position becomes a temporary grasper when the source marks its last
                    // grasper as temporary, and a normal grasper otherwise.
                    if (srcDrawingNdAreaViewModel.IsLastGrasperTheTemporaryGrasper)
                    {
                        destDrawingNdAreaViewModel.AddTemporaryGrasper(ref lastGrasperPosition);
                    }
                    else
                    {
                        destDrawingNdAreaViewModel.AddGrasper(ref lastGrasperPosition);
                    }
                }

                // The flag is copied even when no graspers were copied, so the destination's
                // temporary state follows the source.
                destDrawingNdAreaViewModel.IsLastGrasperTheTemporaryGrasper = srcDrawingNdAreaViewModel.IsLastGrasperTheTemporaryGrasper;
            }

            destDrawingNdAreaViewModel.EndInit();
        }

        /// <summary>
        /// Reacts only to property changes of the current Nd tool, because the preview method moves
        /// the subscription. Each case checks the sender's view model type before acting, except
        /// the KwLayer case.
        /// </summary>
        private void CurrentActiveDrawingViewModel_DrawingPropertyChanged(object sender, System.EventArgs<Drawing2PropertyKind> e)
        {
            switch (e.Argument)
            {
                case Drawing2PropertyKind.Rotate_Angle:
                {
                    if (sender is IDrawingNdAreaRotateViewModel drawingNdAreaRotateViewModel)
                    {
                        // Every angle change recomputes the rotated pattern element from the
                        // untransformed active data, so rotations do not accumulate.
                        this.CalculateAndSetRotationElementInGS(drawingNdAreaRotateViewModel.Angle);
                    }
                }

                break;

                case Drawing2PropertyKind.Scale_ScaleXY:
                {
                    if (sender is IDrawingNdAreaScaleViewModel drawingNdAreaScaleViewModel)
                    {
                        this.CalculateAndSetScalingElementInGS(drawingNdAreaScaleViewModel.ScaleXY);
                    }
                }

                break;

                // Any of the four suspend settings triggers a full recompute with the tool's
                // current values.
                case Drawing2PropertyKind.SuspendInsert_SuspendingRowsCount:
                case Drawing2PropertyKind.SuspendInsert_KnitRowsCount:
                case Drawing2PropertyKind.SuspendInsert_AdditionalRowsCount:
                    case Drawing2PropertyKind.SuspendInsert_IsInsertToTop:
                {
                    if (sender is IDrawingNdAreaSuspendInsertViewModel drawingNdAreaSuspendInsertViewModel)
                    {
                        this.CalculateAndSetElementWithSuspendingRowsInGS(drawingNdAreaSuspendInsertViewModel);
                    }
                }

                break;

                case Drawing2PropertyKind.Drawing_KwLayerMode:
                {
                    // Copies the Nd tool's KwLayerMode to the Cd and NdBar areas, both of which
                    // must be non-null, and then recomputes size and KwLayer infos for the new
                    // mode.
                    this.CurrentActiveDrawingCdAreaViewModel.KwLayerMode = this.CurrentActiveDrawingNdAreaViewModel.KwLayerMode;
                    this.CurrentActiveDrawingNdBarAreaViewModel.KwLayerMode = this.CurrentActiveDrawingNdAreaViewModel.KwLayerMode;

                    this.UpdateSizeAndKwLayerInfosOfDrawingElement();
                }

                break;
            }
        }

        /// <summary>
        /// Runs while the outgoing tool is still current. It prepares the incoming tool according
        /// to its view model type, decides the echo mode, carries over graspers, working mode and
        /// view state, and then resets or adjusts the outgoing tool. The incoming Drawing is held
        /// in BeginInit throughout.
        /// </summary>
        private void PreviewCurrentActiveNdAreaDrawingViewModelChange(IDrawingNdAreaBaseViewModel nextDrawingNdAreaViewViewModel)
        {
            // Returns without doing anything when the runtime type of the current Drawing equals
            // the runtime type of the next view model.
            if (this.CurrentActiveDrawingNdAreaViewModel?.Drawing != null && this.CurrentActiveDrawingNdAreaViewModel.Drawing.GetType() == nextDrawingNdAreaViewViewModel.GetType())
            {
                return;
            }

            // Both preview events fire before the outgoing tool is inspected, including when there
            // is no current tool yet.
            this.previewCurrentDrawingToolChangedWeakEvent.FireEvent(this, new EventArgs<IDrawing2>(nextDrawingNdAreaViewViewModel.Drawing));
            this.previewCurrentDrawingToolViewModelChangedWeakEvent.FireEvent(this, new EventArgs<IDrawingNdAreaBaseViewModel>(nextDrawingNdAreaViewViewModel));

            // With no current tool, the incoming tool gets no echo decision, graspers, working
            // mode or state hand-over.
            if (this.CurrentActiveDrawingNdAreaViewModel == null)
            {
                return;
            }

            // Only primary drawings are remembered as last tool, so CheckAndSetLastDrawing never
            // returns to a secondary one.
            if (!this.CurrentActiveDrawingNdAreaViewModel.Drawing.IsSecondary())
            {
                this.LastActiveDrawingNdAreaViewModel = this.CurrentActiveDrawingNdAreaViewModel;
            }

            // True when the outgoing tool's kind is in either fixed echo list. In that case the
            // current echo value is not the user's free choice and is not saved into
            // lastIsDrawingToolEchoModeActive.
            bool activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore = this.GetInfoIfDrawingHasFixedActiveEchoMode(this.CurrentActiveDrawingNdAreaViewModel)
                || this.GetInfoIfDrawingHasFixedInactiveEchoMode(this.CurrentActiveDrawingNdAreaViewModel);
            // The same test for the incoming tool. When it is false, the remembered echo choice is
            // restored after the switch and overrides any value forced in the cases below.
            bool activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeAfter = this.GetInfoIfDrawingHasFixedActiveEchoMode(nextDrawingNdAreaViewViewModel)
                || this.GetInfoIfDrawingHasFixedInactiveEchoMode(nextDrawingNdAreaViewViewModel);

            // Held open until EndInit at the end of this method, so the incoming drawing sees the
            // whole hand-over as one update.
            nextDrawingNdAreaViewViewModel.Drawing.BeginInit();

            // Null when the active view is not a drawing document view. The clipboard and
            // selection steps below are then skipped or cleared.
            IDocumentWindowDrawingViewViewModelBase activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;

            switch (nextDrawingNdAreaViewViewModel)
            {
                case IDrawingNdAreaCircleViewModel:
                case IDrawingNdAreaDeleteNeedlesViewModel:
                case IDrawingNdAreaDeleteRowsViewModel:
                    break;

                case IDrawingNdAreaFillingLineViewModel:
                {
                    // The current echo value is saved only when leaving a tool with a free echo
                    // choice, and then echo is forced off. This same pattern repeats for each tool
                    // below that forces echo on or off.
                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = false;
                }

                break;

                case IDrawingNdAreaFillingManualViewModel:
                    break;

                case IDrawingNdAreaFillingSelectionViewModel:
                case IDrawingNdAreaFillingViewModel:
                {
                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = false;
                }

                break;

                case IDrawingNdAreaInsertModuleInMaViewModel:
                case IDrawingNdAreaInsertNeedlesViewModel:
                case IDrawingNdAreaInsertRowsViewModel:
                case IDrawingNdAreaLineViewModel:
                case IDrawingNdAreaMoveShapeViewModel:
                case IDrawingNdAreaMoveViewModel:
                    break;

                case IDrawingNdAreaMultiCopyViewModel drawingNdAreaMultiCopyViewModel:
                {
                    if (activeView != null)
                    {
                        // Without attributes, the current selection is copied to the clipboard,
                        // and its position becomes the start position, or null when nothing was
                        // copied. With attributes present, the tool's options are reset instead.
                        if (!this.DrawingAttributes.Any())
                        {
                            (bool executed, Position<int> position) = activeView.CopySelectionToClipboard();
                            drawingNdAreaMultiCopyViewModel.ExternalStartPosition = executed
                                ? position
                                : null;
                        }
                        else
                        {
                            drawingNdAreaMultiCopyViewModel.ResetOptions();
                        }
                    }

                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = true;
                }

                break;

                case IDrawingNdAreaPencilViewModel drawingNdAreaPencilViewModel:
                {
                    // The pencil tool is reset on every switch into it before echo is forced off.
                    drawingNdAreaPencilViewModel.Reset();

                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = false;
                }

                break;

                case IDrawingNdAreaPolygonViewModel:
                case IDrawingNdAreaRectangleViewModel:
                    break;

                case IDrawingNdAreaRotateViewModel drawingNdAreaRotateViewModel:
                {
                    if (activeView != null)
                    {
                        bool isTransformed = false;
                        if (this.DrawingAttributes.Any())
                        {
                            // With attributes present, copying the drawing echo is chosen only
                            // when the outgoing tool is not a transformation tool, echo is on and
                            // the outgoing tool is Finalized.
                            if (!this.IsThisADrawingToolForTransformation(this.CurrentActiveDrawingNdAreaViewModel) 
                                && this.IsDrawingToolEchoModeActive 
                                && this.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Finalized)
                            {
                                (bool executed, Position<int> position) = activeView.CopyDrawingEchoToClipboard();

                                drawingNdAreaRotateViewModel.ExternalStartPosition = executed
                                    ? position
                                    : null;
                            }
                            else
                            {
                                // Takes the first attribute of the concrete
                                // DrawingAttributePatternElement type. Any pending transformation
                                // becomes the new source and is written to the clipboard, so a
                                // rotate that follows a scale starts from the scaled element.
                                IDrawingAttributePatternElement attr = this.DrawingAttributes.Values.OfType<DrawingAttributePatternElement>().FirstOrDefault();
                                if (attr != null)
                                {
                                    if (attr.PatternElementDataWithTransformation != null)
                                    {
                                        attr.SourcePatternElementData = attr.PatternElementDataWithTransformation;
                                        attr.PatternElementDataWithTransformation = null;

                                        SetPatternElementToClipboard(attr.SourcePatternElementData);
                                    }

                                    // A scale tool that has graspers hands its scaled element
                                    // position to the rotate tool as the start position. Otherwise
                                    // the start position is cleared.
                                    if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleViewModel scaleViewModel && scaleViewModel.Graspers.Any())
                                    {
                                        drawingNdAreaRotateViewModel.ExternalStartPosition =
                                            new Position<int>?(scaleViewModel.PositionOfScaledElement);
                                    }
                                    else
                                    {
                                        drawingNdAreaRotateViewModel.ExternalStartPosition =
                                            null;
                                    }
                                }
                                else
                                {
                                    // Without a pattern element attribute there is nothing to
                                    // transform, so the selection-copy fallback below is used.
                                    isTransformed = true;
                                }
                            }
                        }
                        else
                        {
                            isTransformed = true;
                        }

                        // Reached with no attributes, or with attributes but no pattern element.
                        // The current selection is copied and its position is used as the start,
                        // or null if nothing was copied.
                        if (isTransformed)
                        {
                            (bool executed, Position<int> position) = activeView.CopySelectionToClipboard();
                            drawingNdAreaRotateViewModel.ExternalStartPosition = executed
                                ? position
                                : null;
                        }
                    }

                    // The rotate tool is reset after its start position is set, and echo is then
                    // forced on.
                    drawingNdAreaRotateViewModel.Reset();

                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = true;
                }

                break;

                // Mirrors the rotate case with the roles swapped: an outgoing rotate tool that has
                // graspers provides PositionOfRotatedElement as the scale tool's start position.
                case IDrawingNdAreaScaleViewModel drawingNdAreaScaleViewModel:
                {
                    if (activeView != null)
                    {
                        bool isTransformed = false;
                        if (this.DrawingAttributes.Any())
                        {
                            if (!this.IsThisADrawingToolForTransformation(this.CurrentActiveDrawingNdAreaViewModel) 
                                && this.IsDrawingToolEchoModeActive 
                                && this.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Finalized)
                            {
                                (bool executed, Position<int> position) = activeView.CopyDrawingEchoToClipboard();

                                drawingNdAreaScaleViewModel.ExternalStartPosition = executed
                                    ? position
                                    : null;
                            }
                            else
                            {
                                IDrawingAttributePatternElement attr = this.DrawingAttributes.Values.OfType<DrawingAttributePatternElement>().FirstOrDefault();
                                if (attr != null)
                                {
                                    if (attr.PatternElementDataWithTransformation != null)
                                    {
                                        attr.SourcePatternElementData = attr.PatternElementDataWithTransformation;
                                        attr.PatternElementDataWithTransformation = null;

                                        SetPatternElementToClipboard(attr.SourcePatternElementData);
                                    }

                                    if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel rotateViewModel && rotateViewModel.Graspers.Any())
                                    {
                                        drawingNdAreaScaleViewModel.ExternalStartPosition =
                                            new Position<int>?(rotateViewModel.PositionOfRotatedElement);
                                    }
                                    else
                                    {
                                        drawingNdAreaScaleViewModel.ExternalStartPosition =
                                            null;
                                    }
                                }
                                else
                                {
                                    isTransformed = true;
                                }
                            }
                        }
                        else
                        {
                            isTransformed = true;
                        }

                        if (isTransformed)
                        {
                            (bool executed, Position<int> position) = activeView.CopySelectionToClipboard();
                            drawingNdAreaScaleViewModel.ExternalStartPosition = executed
                                ? position
                                : null;
                        }
                    }

                    drawingNdAreaScaleViewModel.Reset();

                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = true;
                }

                break;

                case IDrawingNdAreaRotateSelectionViewModel drawingNdAreaRotateSelectionViewModel:
                {
                    if (activeView != null)
                    {
                        // A new selection element is built unless attributes exist, echo is on and
                        // the outgoing tool is Finalized. In that case the previous SelectionArea
                        // and positions are left as they were.
                        if (!this.DrawingAttributes.Any() || !this.IsDrawingToolEchoModeActive || this.CurrentActiveDrawingNdAreaViewModel.WorkingMode != WorkingModeKind.Finalized)
                        {
                            // The serialization id is cleared first and set again only when an
                            // element was created, so a failed creation never points at the active
                            // view.
                            drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;

                            (IPatternElementData element, Position<int> position) = activeView.CreatePatternElementFromSelection(true);
                            drawingNdAreaRotateSelectionViewModel.SelectionArea = element;
                            drawingNdAreaRotateSelectionViewModel.ExternalStartPosition = element == null ? null : position;

                            if (element != null)
                            {
                                drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId = activeView.SerializationId;
                                drawingNdAreaRotateSelectionViewModel.SourcePosition = position;
                            }
                        }
                    }
                    else
                    {
                        // Without a drawing view, the selection state is cleared completely: no
                        // source window, no area and an empty source position.
                        drawingNdAreaRotateSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;
                        drawingNdAreaRotateSelectionViewModel.SelectionArea = null;
                        drawingNdAreaRotateSelectionViewModel.SourcePosition = Position<int>.Empty;
                    }

                    drawingNdAreaRotateSelectionViewModel.Reset();

                    // Equivalent to the saved outgoing-tool flag: the echo value is saved only
                    // when the outgoing tool's kind is in neither fixed list.
                    if (!this.GetInfoIfDrawingHasFixedActiveEchoMode(this.CurrentActiveDrawingNdAreaViewModel) 
                        && !this.GetInfoIfDrawingHasFixedInactiveEchoMode(this.CurrentActiveDrawingNdAreaViewModel))
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = true;
                }

                break;

                case IDrawingNdAreaScaleSelectionViewModel drawingNdAreaScaleSelectionViewModel:
                {
                    if (activeView != null)
                    {
                        if (!this.DrawingAttributes.Any() || !this.IsDrawingToolEchoModeActive || this.CurrentActiveDrawingNdAreaViewModel.WorkingMode != WorkingModeKind.Finalized)
                        {
                            // Same preparation as rotate-with-selection: the element is created
                            // from the selection, and the view id and source position are recorded
                            // only on success.
                            drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;

                            (IPatternElementData element, Position<int> position) = activeView.CreatePatternElementFromSelection(true);
                            drawingNdAreaScaleSelectionViewModel.SelectionArea = element;
                            drawingNdAreaScaleSelectionViewModel.ExternalStartPosition = element == null ? null : position;

                            if (element != null)
                            {
                                drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId = activeView.SerializationId;
                                drawingNdAreaScaleSelectionViewModel.SourcePosition = position;
                            }
                        }
                    }
                    else
                    {
                        drawingNdAreaScaleSelectionViewModel.DocumentWindowSerializationId = Guid.Empty;
                        drawingNdAreaScaleSelectionViewModel.SelectionArea = null;
                        drawingNdAreaScaleSelectionViewModel.SourcePosition = Position<int>.Empty;
                    }

                    drawingNdAreaScaleSelectionViewModel.Reset();

                    if (!this.GetInfoIfDrawingHasFixedActiveEchoMode(this.CurrentActiveDrawingNdAreaViewModel)
                        && !this.GetInfoIfDrawingHasFixedInactiveEchoMode(this.CurrentActiveDrawingNdAreaViewModel))
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = true;
                }

                break;

                case IDrawingNdAreaSplineViewModel:
                    break;

                case IDrawingNdAreaTextViewModel:
                {
                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    // The text tool always gets echo on before the end-of-method restore is
                    // applied.
                    this.IsDrawingToolEchoModeActive = true;
                }

                break;

                case IDrawingNdAreaSprayCanViewModel:
                {
                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    // The spray can gets echo off, after saving the free choice if there was one.
                    this.IsDrawingToolEchoModeActive = false;
                }

                break;

                case IDrawingNdAreaSuspendInsertViewModel suspendInsert:
                {
                    if (activeView != null)
                    {
                        bool copySelection = false;
                        if (this.DrawingAttributes.Any())
                        {
                            // Same echo-copy condition as rotate and scale. The other path calls
                            // the full Reset, which only resets an area that is mid-drawing if one
                            // is, and then copies the selection.
                            if (!this.IsThisADrawingToolForTransformation(this.CurrentActiveDrawingNdAreaViewModel)
                                && this.IsDrawingToolEchoModeActive
                                && this.CurrentActiveDrawingNdAreaViewModel.WorkingMode == WorkingModeKind.Finalized)
                            {
                                (bool executed, Position<int> position) = activeView.CopyDrawingEchoToClipboard();

                                suspendInsert.ExternalStartPosition = executed
                                    ? position
                                    : null;
                            }
                            else
                            {
                                this.Reset();
                                copySelection = true;
                            }
                        }
                        else
                        {
                            copySelection = true;
                        }

                        if (copySelection)
                        {
                            // The serialization id is cleared and set to the active view's id only
                            // when the copy actually happened. The start position follows the same
                            // result.
                            suspendInsert.DocumentWindowSerializationId = Guid.Empty;

                            (bool executed, Position<int> position) = activeView.CopySelectionToClipboard();

                            if (executed)
                            {
                                suspendInsert.DocumentWindowSerializationId = activeView.SerializationId;
                            }

                            suspendInsert.ExternalStartPosition = executed
                                ? position
                                : null;
                        }
                    }

                    suspendInsert.Reset();

                    if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeBefore)
                    {
                        this.lastIsDrawingToolEchoModeActive = this.IsDrawingToolEchoModeActive;
                    }

                    this.IsDrawingToolEchoModeActive = true;
                }

                break;
            }

            // Restores the remembered echo choice for every incoming tool outside the fixed lists,
            // replacing whatever the switch forced. Example: echo was on with a free tool, a fixed
            // tool turned it off, and switching to another free tool turns it on again.
            if (!activeWheelInOneOfDrawingToolsWithFixedActiveEchoModeAfter)
            {
                this.IsDrawingToolEchoModeActive = this.lastIsDrawingToolEchoModeActive;
            }

            // Graspers carry over only between circle, line, polygon, rectangle and spline tools.
            // Any other pair starts the incoming tool with no graspers.
            if (this.IsThisADrawingToolWhereToApplyLastGraspers(this.CurrentActiveDrawingNdAreaViewModel) 
                && this.IsThisADrawingToolWhereToApplyLastGraspers(nextDrawingNdAreaViewViewModel))
            {
                this.CopyDrawingGraspers(this.CurrentActiveDrawingNdAreaViewModel, nextDrawingNdAreaViewViewModel);
            }
            else
            {
                nextDrawingNdAreaViewViewModel.ResetAllGraspers();
            }

            // The working mode carries over within the same five tool types. Example: Line in
            // Active mode to Rectangle keeps Active, and any other pair starts the incoming tool
            // Idle.
            if (this.IsThisADrawingToolWhereToApplyLastDrawingState(this.CurrentActiveDrawingNdAreaViewModel) 
                && this.IsThisADrawingToolWhereToApplyLastDrawingState(nextDrawingNdAreaViewViewModel))
            {
                nextDrawingNdAreaViewViewModel.WorkingMode = this.CurrentActiveDrawingNdAreaViewModel.WorkingMode;
            }
            else
            {
                nextDrawingNdAreaViewViewModel.WorkingMode = WorkingModeKind.Idle;
            }

            // View state always passes to the incoming tool: active state data, filter, design
            // view, form symbol display, KwLayerMode, and the global edging type.
            nextDrawingNdAreaViewViewModel.CurrentActiveStateData = this.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData;
            nextDrawingNdAreaViewViewModel.CurrentStateFilter = this.CurrentActiveDrawingNdAreaViewModel.CurrentStateFilter;
            nextDrawingNdAreaViewViewModel.DesignViewMode = this.CurrentActiveDrawingNdAreaViewModel.DesignViewMode;
            nextDrawingNdAreaViewViewModel.ShowFormSymbolsMode = this.CurrentActiveDrawingNdAreaViewModel.ShowFormSymbolsMode;
            nextDrawingNdAreaViewViewModel.KwLayerMode = this.CurrentActiveDrawingNdAreaViewModel.KwLayerMode;
            nextDrawingNdAreaViewViewModel.EdgingMode = this.CurrentEdgingType;

            // The selection transform tools work on a single cell. Example: an attribute footprint
            // of 8x5 becomes 1x1 for them, while 1x1 stays unchanged.
            Dimension<int> drawingElementSize = this.GetDrawingElementSizeOfDrawingAttributes().DrawingElementSize;
            if (nextDrawingNdAreaViewViewModel is IDrawingNdAreaRotateSelectionViewModel || nextDrawingNdAreaViewViewModel is IDrawingNdAreaScaleSelectionViewModel)
            {
                if (drawingElementSize.Width > 1 || drawingElementSize.Height > 1)
                {
                    drawingElementSize = new Dimension<int>(1, 1);
                }
            }

            nextDrawingNdAreaViewViewModel.SizeOfDrawingElement = drawingElementSize;

            // After a rotate or scale, a pending transformed element is promoted to the source and
            // added again, and the outgoing tool is reset so that its preview does not remain.
            if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel || this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleViewModel)
            {
                // in rotate- and scaledrawing GS contains rotated/scaled PatternElements --> wrong PatternElement(and size). next open-click ok-with the right PatternElement
                if (this.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out IDrawingAttributePatternElement attr))
                {
                    if (attr.PatternElementDataWithTransformation != null)
                    {
                        attr.SourcePatternElementData = attr.PatternElementDataWithTransformation;
                        attr.PatternElementDataWithTransformation = null;
                        this.DrawingAttributes.Add(DrawingAttributeKind.PatternElement, attr);
                    }
                }
                // The outgoing rotate or scale tool is reset after the promotion, so its preview
                // is dropped once the attribute holds the promoted element.
                this.CurrentActiveDrawingNdAreaViewModel.Reset();
            }
            else if(this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSuspendInsertViewModel)
            {
                //after suspend insert with multiple clicks the GS will be cleared, reset to prevent error while clicking not for this viewmodel eg rectangle
                this.Reset();
                nextDrawingNdAreaViewViewModel.SizeOfDrawingElement = new Dimension<int>(1, 1); //Reset() is not enough
            }
            else if(this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel || this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel)
            {
                //after click rotate/scale with selection show all selected elements , hide temporary frame and temporary preview
                this.CurrentActiveDrawingNdAreaViewModel.Reset();
            }
            else if(this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaMultiCopyViewModel drawingNdAreaMultiCopyViewModel)
            {
                // fix in following scenario: shape inMA --> use multicopy, click a few times then work with another tool --> multicopy placeholder finalized with "old" values
                // fix: reset multicopy if not used 
                drawingNdAreaMultiCopyViewModel.Reset();
            }

            // Closes the BeginInit opened above. All property changes on the incoming drawing made
            // during the hand-over are now applied together.
            nextDrawingNdAreaViewViewModel.Drawing.EndInit();

            // Detaches from the outgoing tool. The setter subscribes the incoming one after it
            // becomes current.
            this.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.CurrentActiveDrawingViewModel_DrawingPropertyChanged;
        }

        /// <summary>
        /// Classifies by ToolKind. These five kinds are also in
        /// DrawingToolsWithFixedActiveEchoMode, alongside MultiCopy and Text.
        /// </summary>
        private bool IsThisADrawingToolForTransformation(IDrawingNdAreaBaseViewModel nextDrawingNdAreaViewViewModel)
        {
            switch (nextDrawingNdAreaViewViewModel.ToolKind)
            {
                case DrawingToolKind.Rotate:
                case DrawingToolKind.RotateSelection:
                case DrawingToolKind.Scale:
                case DrawingToolKind.ScaleSelection:
                case DrawingToolKind.SuspendInsert:
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same five view model types decide both working-mode hand-over and grasper copying.
        /// Changing one list without the other makes them diverge.
        /// </summary>
        private bool IsThisADrawingToolWhereToApplyLastDrawingState(IDrawingNdAreaBaseViewModel nextDrawingNdAreaViewViewModel)
        {
            return nextDrawingNdAreaViewViewModel is IDrawingNdAreaCircleViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaLineViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaPolygonViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaRectangleViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaSplineViewModel;
        }

        private bool IsThisADrawingToolWhereToApplyLastGraspers(IDrawingNdAreaBaseViewModel nextDrawingNdAreaViewViewModel)
        {
            return nextDrawingNdAreaViewViewModel is IDrawingNdAreaCircleViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaLineViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaPolygonViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaRectangleViewModel
                || nextDrawingNdAreaViewViewModel is IDrawingNdAreaSplineViewModel;
        }

        /// <summary>
        /// Loads the latest storage schema and marks the element's source as CopyOperation, which
        /// changes the object passed in. It then saves the element's PatternProject under a
        /// "PatternElement" root and puts the text on the clipboard under the "PatternElement"
        /// format. If Save returns null, the clipboard is not changed.
        /// </summary>
        private static void SetPatternElementToClipboard(IPatternElementData patternElement)
        {
            IStorageSchema schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            schema.LoadLatestSchema();

            patternElement.MetaData.Source = PatternElementSource.CopyOperation;
            YElement element = patternElement.PatternProject.Save(schema, new YElement("PatternElement"));
            if (element != null)
            {
                Clipboard.SetData("PatternElement", element.ToString());
            }
        }

        #region Drawings

        /// <summary>
        /// The Cd area setter. Assigning the same instance does nothing. When both the old and new
        /// values are non-null, nine state values, including the KwLayer first row/column info, are
        /// copied into the new tool before it becomes current.
        /// </summary>
        [Category("Drawing")]
        public IDrawingCdAreaBaseViewModel CurrentActiveDrawingCdAreaViewModel
        {
            get => this.currentActiveDrawingCdAreaViewModel;
            set
            {
                if (ReferenceEquals(this.currentActiveDrawingCdAreaViewModel, value))
                {
                    return;
                }

                if (this.currentActiveDrawingCdAreaViewModel != null && value != null)
                {
                    value.CurrentActiveStateData = this.currentActiveDrawingCdAreaViewModel.CurrentActiveStateData;
                    value.CurrentStateFilter = this.currentActiveDrawingCdAreaViewModel.CurrentStateFilter;
                    value.SizeOfDrawingElement = this.currentActiveDrawingCdAreaViewModel.SizeOfDrawingElement;
                    value.WorkingMode = this.currentActiveDrawingCdAreaViewModel.WorkingMode;
                    value.KwLayersOfDrawingElement = this.currentActiveDrawingCdAreaViewModel.KwLayersOfDrawingElement;
                    value.KwLayerMode = this.currentActiveDrawingCdAreaViewModel.KwLayerMode;
                    value.KwLayerFilterSizeOfDrawingElement = this.currentActiveDrawingCdAreaViewModel.KwLayerFilterSizeOfDrawingElement;
                    value.KwLayerInfoOfFirstRowColumnOfDrawingElement = this.currentActiveDrawingCdAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement;
                    value.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = this.currentActiveDrawingCdAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement;
                }

                // The preview event fires after the state copy but before the field changes, so
                // handlers still read the old tool through the property.
                this.previewCurrentDrawingCdAreaViewModelChangedWeakEvent.FireEvent(this, new EventArgs<IDrawingCdAreaBaseViewModel>(value));

                this.currentActiveDrawingCdAreaViewModel = value;
                // Reads the new tool's Drawing right after assignment, so the value given here
                // must be non-null.
                this.currentDrawingCdAreaToolChangedWeakEvent.FireEvent(this, new EventArgs<IDrawing2CdAreaBase>(this.CurrentActiveDrawingCdAreaViewModel.Drawing));
                this.currentDrawingCdAreaToolViewModelChangedWeakEvent.FireEvent(this, new EventArgs<IDrawingCdAreaBaseViewModel>(this.CurrentActiveDrawingCdAreaViewModel));

                base.OnAutoPropertyChanged();
            }
        }

        public event EventHandler<System.EventArgs<IDrawingCdAreaBaseViewModel>> CurrentDrawingCdAreaViewModelChanged
        {
            add => this.currentDrawingCdAreaToolViewModelChangedWeakEvent.Add(value);
            remove => this.currentDrawingCdAreaToolViewModelChangedWeakEvent.Remove(value);
        }

        public event EventHandler<System.EventArgs<IDrawingCdAreaBaseViewModel>> PreviewCurrentDrawingCdAreaViewModelChanged
        {
            add => this.previewCurrentDrawingCdAreaViewModelChangedWeakEvent.Add(value);
            remove => this.previewCurrentDrawingCdAreaViewModelChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// The NdBar area follows the same pattern as Cd, but copies seven values. The KwLayer
        /// first row/column info and its flag are not carried over.
        /// </summary>
        [Category("Drawing")]
        public IDrawingNdBarAreaBaseViewModel CurrentActiveDrawingNdBarAreaViewModel
        {
            get => this.currentActiveDrawingNdBarAreaViewModel;
            set
            {
                if (ReferenceEquals(this.currentActiveDrawingNdBarAreaViewModel, value))
                {
                    return;
                }

                if (this.currentActiveDrawingNdBarAreaViewModel != null && value != null)
                {
                    value.CurrentActiveStateData = this.currentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData;
                    value.CurrentStateFilter = this.currentActiveDrawingNdBarAreaViewModel.CurrentStateFilter;
                    value.SizeOfDrawingElement = this.currentActiveDrawingNdBarAreaViewModel.SizeOfDrawingElement;
                    value.WorkingMode = this.currentActiveDrawingNdBarAreaViewModel.WorkingMode;
                    value.KwLayersOfDrawingElement = this.currentActiveDrawingNdBarAreaViewModel.KwLayersOfDrawingElement;
                    value.KwLayerMode = this.currentActiveDrawingNdBarAreaViewModel.KwLayerMode;
                    value.KwLayerFilterSizeOfDrawingElement = this.currentActiveDrawingNdBarAreaViewModel.KwLayerFilterSizeOfDrawingElement;
                }

                this.previewCurrentDrawingNdBarAreaViewModelChangedWeakEvent.FireEvent(this, new EventArgs<IDrawingNdBarAreaBaseViewModel>(value));

                this.currentActiveDrawingNdBarAreaViewModel = value;
                // Like the Cd setter, the new value is dereferenced immediately for its Drawing.
                this.currentDrawingNdBarAreaToolChangedWeakEvent.FireEvent(this, new EventArgs<IDrawing2NdBarAreaBase>(this.CurrentActiveDrawingNdBarAreaViewModel.Drawing));
                this.currentDrawingNdBarAreaToolViewModelChangedWeakEvent.FireEvent(this, new EventArgs<IDrawingNdBarAreaBaseViewModel>(this.CurrentActiveDrawingNdBarAreaViewModel));

                base.OnAutoPropertyChanged();
            }
        }

        public event EventHandler<System.EventArgs<IDrawingNdBarAreaBaseViewModel>> CurrentDrawingNdBarAreaViewModelChanged
        {
            add => this.currentDrawingNdBarAreaToolViewModelChangedWeakEvent.Add(value);
            remove => this.currentDrawingNdBarAreaToolViewModelChangedWeakEvent.Remove(value);
        }

        public event EventHandler<System.EventArgs<IDrawingNdBarAreaBaseViewModel>> PreviewCurrentDrawingNdBarAreaViewModelChanged
        {
            add => this.previewCurrentDrawingNdBarAreaViewModelChangedWeakEvent.Add(value);
            remove => this.previewCurrentDrawingNdBarAreaViewModelChangedWeakEvent.Remove(value);
        }

        #endregion Drawings

        #region Drawing-Attributes

        [Category("DrawingAttributes")]
        public IDictionaryDrawingAttributes DrawingAttributes => this.drawingAttributes;

        [Category("TableDrawingAttributes")]
        public IDictionaryTableDrawingAttributes TableDrawingAttributes => this.tableDrawingAttributes;

        /// <summary>
        /// True only when a PatternElement entry exists and its value implements
        /// IDrawingAttributePatternElement. An entry of another type counts as false.
        /// </summary>
        public bool IsPatternElementInGlobalStatus => this.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out var patternElement)
                                                      && patternElement is IDrawingAttributePatternElement;

        /// <summary>
        /// Any entry counts, including kinds that do not affect the drawing element size.
        /// </summary>
        public bool IsAnyDrawingAttributeInGlobalStatus => this.DrawingAttributes.Any();

        /// <summary>
        /// Ignores which kind changed and always does the full update. Element size and KwLayer
        /// infos are recomputed inside the Nd tool's init bracket, so the current Nd tool must be
        /// set, and the two computed properties are re-notified.
        /// </summary>
        private void OnDrawingAttributesChanged(object sender, System.EventArgs<DrawingAttributeKind> e)
        {
            this.CurrentActiveDrawingNdAreaViewModel.BeginInit();
            this.UpdateSizeAndKwLayerInfosOfDrawingElement();
            this.CurrentActiveDrawingNdAreaViewModel.EndInit();

            base.OnPropertyChanged(() => this.IsAnyDrawingAttributeInGlobalStatus);
            base.OnPropertyChanged(() => this.IsPatternElementInGlobalStatus);

            // Rebuilds the table mirror from scratch: clear it, reset its specific marker, then
            // copy every entry. Afterwards it matches DrawingAttributes exactly.
            this.TableDrawingAttributes.Clear();
            this.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.None;
            foreach (KeyValuePair<DrawingAttributeKind, object> item in this.DrawingAttributes)
            {
                this.TableDrawingAttributes.Add(item.Key, item.Value);
            }
        }

        private void OnDrawingAttributesChangedForTableGlobalStatus(object sender, System.EventArgs<DrawingAttributeKind, object> e)
        {
            // Unlike the full change handler, this leaves the table holding only the single pair
            // carried by the event.
            this.TableDrawingAttributes.Clear();
            this.TableDrawingAttributes.TableSpecificDrawingAttribute = TableSpecificDrawingAttribute.None;
            this.TableDrawingAttributes.Add(e.FirstArgument, e.SecondArgument);
        }

        private void OnDrawingAttributes_RepetitionElementFactorChanged(object sender, System.EventArgs e)
        {
            // Repetition factor changes affect only the element size. The table mirror is left as
            // it is.
            this.CurrentActiveDrawingNdAreaViewModel.BeginInit();
            this.UpdateSizeAndKwLayerInfosOfDrawingElement();
            this.CurrentActiveDrawingNdAreaViewModel.EndInit();
        }

        /// <summary>
        /// Rotate, scale and suspend-insert tools take only their size and return early, so the
        /// KwLayer infos and the Cd and NdBar areas are not updated while one of them is current.
        /// All other tools get the size and the KwLayer infos from the attributes on every area
        /// that is set.
        /// </summary>
        private void UpdateSizeAndKwLayerInfosOfDrawingElement()
        {
            var drawingElementInfo = this.GetDrawingElementSizeOfDrawingAttributes();
            Dimension<int> drawingElementSize = drawingElementInfo.DrawingElementSize;
            IPatternElementData activePatternElementData = drawingElementInfo.PatternElement;
            Dimension<int> drawingElementSizeWithTransformations = drawingElementInfo.DrawingElementSizeWithTransformations;

            if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateViewModel drawingNdAreaRotateViewModel)
            {
                // A non-null value here means a transformed element exists. Only the transformed
                // size is updated, and the tool's current angle is kept.
                if (activePatternElementData != null)
                {
                    drawingNdAreaRotateViewModel.SizeOfRotatedDrawingElement = drawingElementSizeWithTransformations;
                    return;
                }

                // Without a transformation, the angle goes back to 0 and the base element size is
                // applied.
                drawingNdAreaRotateViewModel.Angle = 0;
                drawingNdAreaRotateViewModel.SizeOfDrawingElement = drawingElementSize;
                return;
            }
            else if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleViewModel drawingNdAreaScaleViewModel)
            {
                if (activePatternElementData != null)
                {
                    drawingNdAreaScaleViewModel.SizeOfScaledDrawingElement = drawingElementSizeWithTransformations;
                    return;
                }

                // Without a transformation, the scale returns to 1.0 on both axes and the base
                // size is used.
                drawingNdAreaScaleViewModel.ScaleXY = new Point(1.0D, 1.0D);
                drawingNdAreaScaleViewModel.SizeOfDrawingElement = drawingElementSize;
                return;
            }
            else if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSuspendInsertViewModel drawingNdAreaSuspendInsertViewModel)
            {
                if (activePatternElementData != null)
                {
                    drawingNdAreaSuspendInsertViewModel.SizeOfDrawingElementWithSuspend = drawingElementSizeWithTransformations;
                    return;
                }

                // Without a suspend result, the additional rows go back to 0 and the base size is
                // used.
                drawingNdAreaSuspendInsertViewModel.AdditionalRowsCount = 0;
                drawingNdAreaSuspendInsertViewModel.SizeOfDrawingElement = drawingElementSize;
                return;
            }
            else if (this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRotateSelectionViewModel || this.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaScaleSelectionViewModel)
            {
                // Clamped to 1x1 here as well, so the selection transform tools always see a
                // single-cell element.
                if (drawingElementSize.Width > 1 || drawingElementSize.Height > 1)
                {
                    drawingElementSize = new Dimension<int>(1, 1);
                }
            }

            (Dimension<int> kwLayerFilterSizeOfComplexElement,
                List<KwLayer?> kwLayersOfComplexElement,
                Position<KwLayer> kwInfoOfFirstRowColumnOfDrawingElement,
                bool hasKwLayerInfoOfFirstRowColumnOfDrawingElement) = this.DrawingAttributes.GetKwInfosOfComplexElement(KwLayerFilterType.All);

            if (this.CurrentActiveDrawingNdAreaViewModel != null)
            {
                // Only the Nd area's updates are wrapped in its Drawing's init bracket. The Cd and
                // NdBar areas receive the same values without one.
                this.CurrentActiveDrawingNdAreaViewModel.Drawing.BeginInit();
                this.CurrentActiveDrawingNdAreaViewModel.SizeOfDrawingElement = drawingElementSize;
                this.CurrentActiveDrawingNdAreaViewModel.KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfComplexElement;
                this.CurrentActiveDrawingNdAreaViewModel.KwLayersOfDrawingElement = kwLayersOfComplexElement;
                this.CurrentActiveDrawingNdAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement = kwInfoOfFirstRowColumnOfDrawingElement;
                this.CurrentActiveDrawingNdAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
                this.CurrentActiveDrawingNdAreaViewModel.Drawing.EndInit();
            }

            if (this.CurrentActiveDrawingCdAreaViewModel != null)
            {
                this.CurrentActiveDrawingCdAreaViewModel.SizeOfDrawingElement = drawingElementSize;
                this.CurrentActiveDrawingCdAreaViewModel.KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfComplexElement;
                this.CurrentActiveDrawingCdAreaViewModel.KwLayersOfDrawingElement = kwLayersOfComplexElement;
                this.CurrentActiveDrawingCdAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement = kwInfoOfFirstRowColumnOfDrawingElement;
                this.CurrentActiveDrawingCdAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
            }

            if (this.CurrentActiveDrawingNdBarAreaViewModel != null)
            {
                this.CurrentActiveDrawingNdBarAreaViewModel.SizeOfDrawingElement = drawingElementSize;
                this.CurrentActiveDrawingNdBarAreaViewModel.KwLayerFilterSizeOfDrawingElement = kwLayerFilterSizeOfComplexElement;
                this.CurrentActiveDrawingNdBarAreaViewModel.KwLayersOfDrawingElement = kwLayersOfComplexElement;
                this.CurrentActiveDrawingNdBarAreaViewModel.KwLayerInfoOfFirstRowColumnOfDrawingElement = kwInfoOfFirstRowColumnOfDrawingElement;
                this.CurrentActiveDrawingNdBarAreaViewModel.HasKwLayerInfoOfFirstRowColumnOfDrawingElement = hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
            }
        }

        /// <summary>
        /// Returns the base element size, the transformed pattern element (not the active one), and
        /// the transformed size. Callers treat a non-null element as meaning a transformation
        /// exists. When there are no attributes or no complex needle data, the result is 1x1, null
        /// and default.
        /// </summary>
        private (Dimension<int> DrawingElementSize, IPatternElementData PatternElement, Dimension<int> DrawingElementSizeWithTransformations) GetDrawingElementSizeOfDrawingAttributes()
        {
            Dimension<int> drawingElementSize = new Dimension<int>(1, 1);
            IPatternElementData activePatternElementData = null;
            Dimension<int> drawingElementSizeWithTransformations = default;

            if (this.drawingAttributes.Any() && this.drawingAttributes.HasComplexNeedleData)
            {
                // PatternElement takes precedence over KnittingElement. A knitting element's size
                // is used only when no pattern element attribute is present.
                if (this.drawingAttributes.TryGetValue(
                        DrawingAttributeKind.PatternElement,
                        out IDrawingAttributePatternElement drawingAttributePatternElement))
                {
                    activePatternElementData = drawingAttributePatternElement?.PatternElementDataWithTransformation;
                    if (activePatternElementData != null)
                    {
                        // Width is the needle count and height the row count. Example: 12 needles
                        // and 8 rows give 12x8.
                        drawingElementSizeWithTransformations = new Dimension<int>(
                            activePatternElementData.StateData.NrOfNeedles, 
                            activePatternElementData.StateData.NrOfRows);
                    }

                    IPatternElementData sourcePatternElementData = drawingAttributePatternElement?.ActivePatternElementData;
                    if (sourcePatternElementData != null)
                    {
                        // The base size comes from ActivePatternElementData in the same
                        // needles-by-rows order, and it replaces the 1x1 default only when that
                        // data exists.
                        drawingElementSize = new Dimension<int>(
                            sourcePatternElementData.StateData.NrOfNeedles, 
                            sourcePatternElementData.StateData.NrOfRows);
                    }
                }
                else if (this.drawingAttributes.TryGetValue(
                             DrawingAttributeKind.KnittingElement,
                             out IDrawingAttributeKnittingElement drawingAttributeKnittingElement))
                {
                    IRegionizedModuleData module = drawingAttributeKnittingElement.ActiveRegionizedDesignModuleData;
                    if (module != null)
                    {
                        // The size comes from the active regionized design module. The extra out
                        // value is discarded, and a null module keeps 1x1.
                        drawingElementSize = module.GetDrawingSizeOfKnittingElementDesign(out System.ValueTuple<int, int> _);
                    }
                }
            }
            else
            {
                drawingElementSize = new Dimension<int>(1, 1);
            }

            return (drawingElementSize, activePatternElementData, drawingElementSizeWithTransformations);
        }

        #endregion Drawing-Attributes

        #region Edging

        public event EventHandler<EventArgs<EdgingType>> CurrentEdgingTypeChanged
        {
            add => this.currentEdgingTypeChangedWeakEvent.Add(value);
            remove => this.currentEdgingTypeChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Starts as Overlaid. The constructor-subscribed handler pushes each change to the Nd
        /// area.
        /// </summary>
        private EdgingType edgingType = EdgingType.Overlaid;

        /// <summary>
        /// Fires only on an actual change, and the new value is passed in the event argument.
        /// </summary>
        public EdgingType CurrentEdgingType
        {
            get => this.edgingType;
            set
            {
                if (this.edgingType != value)
                {
                    this.edgingType = value;
                    this.currentEdgingTypeChangedWeakEvent.FireEvent(this, new EventArgs<EdgingType>(this.edgingType));
                }
            }
        }

        private readonly WeakEvent currentDrawingCdAreaToolChangedWeakEvent = new();

        private readonly WeakEvent currentDrawingCdAreaToolViewModelChangedWeakEvent = new();

        private readonly WeakEvent currentDrawingNdBarAreaToolChangedWeakEvent = new();

        private readonly WeakEvent currentDrawingNdBarAreaToolViewModelChangedWeakEvent = new();

        private readonly WeakEvent currentDrawingToolChangedWeakEvent = new();

        /// <summary>
        /// The only WeakEvent apart from changedWeakEvent that is given a label. It backs
        /// CurrentDrawingToolChangeRequestChanged.
        /// </summary>
        private readonly WeakEvent currentDrawingToolChangeRequestWeakEvent = new("CurrentDrawingTool - Change Request");

        private readonly WeakEvent currentDrawingToolViewModelChangedWeakEvent = new();

        private readonly WeakEvent currentEdgingTypeChangedWeakEvent = new();

        private readonly WeakEvent currentInsertNeedleBedTypeChangedWeakEvent = new();

        private readonly WeakEvent previewCurrentDrawingCdAreaViewModelChangedWeakEvent = new();

        private readonly WeakEvent previewCurrentDrawingNdBarAreaViewModelChangedWeakEvent = new();

        private readonly WeakEvent previewCurrentDrawingToolChangedWeakEvent = new();

        private readonly WeakEvent previewCurrentDrawingToolViewModelChangedWeakEvent = new();

        public event EventHandler<EventArgs<InsertNeedleBedType>> CurrentInsertNeedleBedTypeChanged
        {
            add => this.currentInsertNeedleBedTypeChangedWeakEvent.Add(value);
            remove => this.currentInsertNeedleBedTypeChangedWeakEvent.Remove(value);
        }

        private InsertNeedleBedType insertNeedleBedType;

        /// <summary>
        /// A change fires its own event and then asks the attribute dictionary to raise its change
        /// notification with DrawingAttributeKind.None, so attribute listeners can react to the new
        /// bed type.
        /// </summary>
        public InsertNeedleBedType CurrentInsertNeedleBedType
        {
            get => this.insertNeedleBedType;
            set
            {
                if (this.insertNeedleBedType != value)
                {
                    this.insertNeedleBedType = value;
                    this.currentInsertNeedleBedTypeChangedWeakEvent.FireEvent(this, new EventArgs<InsertNeedleBedType>(this.insertNeedleBedType));
                    this.drawingAttributes.FireChangedEvent(DrawingAttributeKind.None);
                }
            }
        }
        #endregion Edging
    }
}
