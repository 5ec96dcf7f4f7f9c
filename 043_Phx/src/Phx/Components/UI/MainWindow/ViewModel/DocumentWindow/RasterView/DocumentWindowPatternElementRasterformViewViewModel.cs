/*
 * Hosts the editor window for one pattern element shown as a raster form, working on an edit-mode
 * copy of the element. The constructor builds the drawing view from the copy's state and the
 * raster view options. It also creates two inner tool windows, form border colours and form marks,
 * and seeds a default dock layout when the options hold none. Activation and deactivation refresh
 * ribbon commands and status. Closing asks whether to apply unsaved edits to the stored element,
 * then drops the edit-mode copy. The drawing view is built and torn down on demand through
 * SetActiveAndCreateContent and SetInactiveAndCleanContent, guarded by IsViewInitialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.InterAppComm.EventMessages.Pe;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;
using Phx.Components.UI.VmControls.Common.Tables.FormMarks;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Extensions;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    /// <summary>
    /// The base class is bound to the element view model from the open parameter, while
    /// PatternElementLocalInEditModeViewModel is the copy that the drawing view and the tool
    /// windows edit.
    /// </summary>
    public class DocumentWindowPatternElementRasterformViewViewModel : DocumentWindowKnittingActionItemViewViewModelBase<IPatternElementLocalViewModel>, IDocumentWindowPatternElementRasterformViewViewModel
    {
        /// <summary>
        /// Fetched once in the constructor and passed to every drawing view built later, so rebuilt
        /// views share one options object; it also stores the dock layout read by GetDockSiteLayout
        /// and written by SetLayout.
        /// </summary>
        private readonly IVmfPatternElementRasterformViewOptionsViewModel viewOptionBackup;

        /// <summary>
        /// Backs the RequestSaveLayout and RequestReloadLayout events below: their add and remove
        /// accessors route handlers here, and SaveLayout fires the save one.
        /// </summary>
        private readonly UiWeakEvent requestSaveLayoutWeakEvent = new UiWeakEvent("RequestSaveLayoutEvent");
        private readonly UiWeakEvent requestReloadLayoutWeakEvent = new UiWeakEvent("RequestReloadLayoutEvent");

        /// <summary>
        /// Order matters here: the edit-mode copy must be assigned before the drawing view and both
        /// tool windows are created, since they read its state, tables and Id. Both tool windows
        /// must exist before GetToolWindowLayoutConfig, which reads their serialization ids.
        /// </summary>
        public DocumentWindowPatternElementRasterformViewViewModel(MainWindowViewModelBase mainWindowViewModel, [NotNull] OpenRasterViewPatternElementRasterformParameter openRasterViewPatternElementRasterformParameter, IPatternElementLocalViewModel patternElementLocalTemporaryViewModel)
            : base(mainWindowViewModel, DocumentWindowType.PatternElementView, openRasterViewPatternElementRasterformParameter.StateData, openRasterViewPatternElementRasterformParameter.PatternElementLocalViewModel)
        {
            Icon16 = "FormBorderColors16";

            OpenViewParameter = openRasterViewPatternElementRasterformParameter;
            // The options are looked up from the open parameter itself, which is why
            // OpenViewParameter can be set just before without affecting the lookup.
            IVmfPatternElementRasterformViewOptionsViewModel optionsViewModel = MainWindowViewModel.FileOptionViewModel.GetRasterViewPatternElementRasterformOptionViewModel(openRasterViewPatternElementRasterformParameter);
            viewOptionBackup = optionsViewModel;
            PatternElementLocalInEditModeViewModel = patternElementLocalTemporaryViewModel;
            // Goes through the property setter, which also initializes the knitting element
            // symbols view model.
            PatternElementRasterformViewViewModel = new PatternElementRasterFormViewViewModel(PatternElementLocalInEditModeViewModel.StateViewModel, viewOptionBackup);

            InitialFloatingSize = optionsViewModel.InitialFloatingSize;

            InitToolWindowFormBorder();
            InitToolWindowFormMarks();

            // Runs after both tool windows were added, so each of the two has its open state
            // reset.
            InnerToolWindowViewModelsInternal.ForEach(itm => { itm.ResetIsOpen(); });

            // Removed again in Cleanup, so the handler does not outlive the view model.
            OnWindowsClosing += OnOnWindowsClosing;

            // A stored layout is kept as is; only when none exists is one built, with open states
            // taken from InterProcessData because initial is true.
            if (viewOptionBackup.Layout == null)
            {
                List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> layoutConfig = GetToolWindowLayoutConfig(true);
                viewOptionBackup.Layout = InnerToolwindowDefaultLayoutBuilder.CreateNewLayout(layoutConfig);
            }
        }

        public ToolWindowFormMarksViewModel ToolWindowFormMarksViewModel { get; private set; }

        public ToolWindowFormBorderColorViewModel ToolWindowFormBorderColorViewModel { get; private set; }

        public bool IsSymbolsControlExpanded { get; set; }

        [CanBeNull]
        public PatternElementRasterFormViewViewModel PatternElementRasterformViewViewModel
        {
            // Null whenever the base drawing view is unset or of another type, hence CanBeNull.
            get => DrawingViewViewModelBase as PatternElementRasterFormViewViewModel;
            // Every assignment re-initializes the symbols view model, so the constructor and
            // SetActiveAndCreateContent both refresh symbols by assigning here.
            set
            {
                DrawingViewViewModelBase = value;
                InitKnittingElementSymbolsViewModel();
            }
        }

        public event EventHandler RequestSaveLayout
        {
            add => requestSaveLayoutWeakEvent.Add(value);
            remove => requestSaveLayoutWeakEvent.Remove(value);
        }

        public event EventHandler RequestReloadLayout
        {
            add => requestReloadLayoutWeakEvent.Add(value);
            remove => requestReloadLayoutWeakEvent.Remove(value);
        }

        public IPatternElementLocalViewModel PatternElementLocalViewModel => KnittingActionViewModelBase;

        /// <summary>
        /// Hard cast of the base state: a null state stays null, but a state of another type throws
        /// InvalidCastException.
        /// </summary>
        public new IPatternElementStateData StateData => (IPatternElementStateData)base.StateData;

        /// <summary>
        /// Null when no matching drawing view is set, for example after the content was cleaned and
        /// before it is rebuilt.
        /// </summary>
        public IVmfPatternElementRasterformViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => PatternElementRasterformViewViewModel?.VmfRasterViewOptionsBaseViewModel;
        public new OpenRasterViewPatternElementRasterformParameter OpenViewParameter
        {
            get => (OpenRasterViewPatternElementRasterformParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        public IPatternElementLocalViewModel PatternElementLocalInEditModeViewModel { get; }

        /// <summary>
        /// Handlers of RequestSaveLayout run before the base save, with this view model as sender.
        /// </summary>
        public override void SaveLayout()
        {
            requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);
            base.SaveLayout();
        }

        public XmlDockSiteLayout GetDockSiteLayout()
        {
            // Returns null if no options object is held; otherwise the layout seeded in the
            // constructor or set through SetLayout.
            return viewOptionBackup?.Layout;
        }

        public void SetLayout(XmlDockSiteLayout layout)
        {
            // Without an options object the layout is silently dropped.
            if (viewOptionBackup == null)
                return;

            viewOptionBackup.Layout = layout;
        }

        /// <summary>
        /// Inner tool windows are cleaned first, then the closing handler is detached, before the
        /// base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            InnerToolWindowViewModelsInternal.ForEach(x => x.Cleanup());

            OnWindowsClosing -= OnOnWindowsClosing;

            base.Cleanup();
        }

        public override void OnActivated()
        {
            // Ribbon labels and status are only touched when a state is present; the base
            // activation runs in every case.
            if (StateData != null)
            {
                MainWindowViewModel.RibbonViewModel.UpdateLabelFormBorderAndFormMarkCommands();
                MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
                MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementActive(PatternElementLocalInEditModeViewModel.PatternElementData);
            }

            base.OnActivated();
        }

        public override void OnClosed()
        {
            // No null check: it relies on the edit-mode copy and its element data existing
            // whenever the window closes.
            MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel.SetPatternElementInactive(PatternElementLocalInEditModeViewModel.PatternElementData);
            base.OnClosed();
        }

        public override void OnDeactivated()
        {
            // Unlike OnActivated, the ribbon refresh here is not guarded by StateData.
            MainWindowViewModel.RibbonViewModel.UpdateLabelFormBorderAndFormMarkCommands();
            MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
            base.OnDeactivated();
        }

        /// <summary>
        /// On window closing, the last active and container layouts are recorded, and the expanded
        /// state of the symbols control is stored in InterProcessData.
        /// </summary>
        private void OnOnWindowsClosing(object sender, EventArgs e)
        {
            DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
            DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();

            InterProcessData.SetPeViewSymbolsControlExpanded(IsSymbolsControlExpanded);
        }

        /// <summary>
        /// Returns whether the window may close; true means the edit-mode copy has been removed
        /// from the edit-mode collection and cleaned up. Without a state or element there is
        /// nothing to save, so closing is allowed at once.
        /// </summary>
        protected override bool CanCloseInstance()
        {
            if (StateData?.PatternElement == null)
                return true;

            IPatternElementData peToClose = StateData.PatternElement;
            if (false /* other version: peToClose.MetaData.Source == PatternElementSource.Depot (no such source here) */)
                return true;

            bool closeIt = true;
            // The prompt appears only when the edit-mode copy differs from its stored state;
            // unchanged elements fall straight to removal below.
            if (peToClose.PatternProject.PatternElementCollectionInEditMode.CompareStateInEditMode(peToClose.Key).IsChanged)
            {
                string message = Translation["MainWindowPatternView_MessageBoxDescription_ApplyChangesInPatternElement"].ToString();
                // The caption ends with the element name, so several open elements can be told
                // apart in the dialog.
                string caption = Translation["MainWindowPatternView_MessageBoxCaption_ChangesInPatternElement"] + " - " + peToClose.MetaData.Name;

                // The dialog offers Yes, No and Cancel; the result decides between saving,
                // discarding and staying open.
                var res = PhxMessageBox.Show(message, caption, System.Windows.MessageBoxButton.YesNoCancel);

                switch (res)
                {
                    // Apply path: the changes are written back to the element's collection, and
                    // the window then closes.
                    case System.Windows.MessageBoxResult.OK:
                    case System.Windows.MessageBoxResult.Yes:
                        {
                            var patternElementCollectionToSave = peToClose.Collection;

                            // The transaction manager's active data contract must be set to the
                            // target collection before the transaction unit opens, so the
                            // following changes are recorded against it.
                            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = patternElementCollectionToSave;
                            using (new TransactionUnit(TransactionId.UnNamed))
                            {
                                if (peToClose.MetaData.IsFirmware)
                                {
                                    // Firmware elements are saved as individual elements,
                                    // with a new key, and not at the original position!
                                    peToClose.ChangeIdentity(true);
                                }

                                // Replaces the stored element with the edited one inside the same
                                // transaction.
                                patternElementCollectionToSave.ReplacePatternElement(peToClose, false);

                                // very important to refresh because of PK checks
                                var pe = patternElementCollectionToSave.GetPatternElement(peToClose.Key);
                                // The check runs on the instance fetched back from the collection
                                // by key, not on the edit-mode object.
                                var peCheck = DependencyInjectionFactory.GetInstance<IPECheck>();
                                peCheck.PatternElement = pe;
                                peCheck.Check();

                                // Only projects with a shape collection have knitting ranges to
                                // update.
                                if (patternElementCollectionToSave.PatternProject.ShapeCollection != null)
                                {
                                    // Update dependencies
                                    IShapingBase shApplService = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase;
                                    // Each knitting range whose fill reference equals the
                                    // element's key is updated for that property. The key is read
                                    // after any ChangeIdentity call, so a firmware element matches
                                    // by its new key.
                                    foreach (var vmKnittingRange in MainWindowViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items)
                                    {
                                        if (vmKnittingRange.FillPatternElementKeyOrId.Equals(new UnionKeyOrId(peToClose.Key)))
                                            shApplService.KnittingRangeBusiness.UpdateKnittingRange(vmKnittingRange, TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId /* other version: ZeroRowConfigSelectedStartRow | ZeroRowConfigSizingRows | FillPatternElement | FillStartRow | FillEndlessRows | FillBottomSizingRows | FillSizingRows | FillTopSizingRows */);
                                    }
                                }
                            }

                            // Remove tasks of unsaved PE view in transaction manager.
                            if (DrawingViewViewModelBase != null)
                                TransactionManagerInstance.RemoveTaskOfGroup(DrawingViewViewModelBase.TransactionGroupId);

                            // The transaction tasks of the drawing view's group are dropped after
                            // the save, since the edit-mode view is going away.
                            break;
                        }

                    // Cancelling leaves the edit-mode copy in place and keeps the window open.
                    case System.Windows.MessageBoxResult.Cancel:
                        {
                            // Because closeIt is false, the removal and cleanup after the switch
                            // are skipped.
                            closeIt = false;
                            break;
                        }

                    // Discard path: nothing is written back, and the copy is removed below like on
                    // the apply path.
                    case System.Windows.MessageBoxResult.None:
                    case System.Windows.MessageBoxResult.No:
                        {
                            ICreateDesignJacquard applFabDesignService = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                            if (false /* other version: peToClose.PatternProject.ProjectKind == PatternProjectKind.KnitJacquard || peToClose.PatternProject.ProjectKind == PatternProjectKind.WovenData (no such project kinds here) */)
                            {
                                // Remove unused jacquards
                                var statesToCheck = new HashSet<IStateDataBase>();
                                peToClose.PatternProject.PatternCollection.Orders.SelectMany(d => d.SinglePatterns.Select(_2 => _2.DesignState))
                                    .ForEach(d => statesToCheck.Add(d));

                                peToClose.PatternProject.PatternElementCollection.PatternElements.Select(d => d.StateData)
                                    .ForEach(d => statesToCheck.Add(d));

                                // Maybe there a PE (or SCA e.g.) exists open.
                                // Take care to add its StateData into the statesToCheck.
                                DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetAllViews()
                                    .OfType<IDocumentWindowStateDataViewModelBase>()
                                    .Where(d => d.StateData?.StateKind == StateKind.KnittingElement)
                                    .ForEach(d => statesToCheck.Add(d.StateData));

                                if (statesToCheck.Contains(StateData))
                                    statesToCheck.Remove(StateData); // because PE is still in the collection to check

                                var jacquardToRemove = new List<ITableItemRefJacquard>();
                                foreach (var jacquard in peToClose.PatternProject.TableJacquard)
                                {
                                    applFabDesignService.UpdateUserAddedInfoOfJacquardColors(jacquard, statesToCheck.ToArray());
                                    if (jacquard.ColorSequence1Items.All(d => d.IsColorAddedByUser))
                                        jacquardToRemove.Add(jacquard);
                                }

                                foreach (var jacquard in jacquardToRemove)
                                    peToClose.PatternProject.TableJacquard.Remove(jacquard.Key);
                            }

                            break;
                        }
                }
            }

            // Reached for Yes, No and unchanged elements alike; only Cancel keeps the copy. The
            // copy is removed by key before it is cleaned up.
            if (closeIt)
            {
                peToClose.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(peToClose.Key);
                peToClose.Cleanup();
            }

            return closeIt;
        }

        /// <summary>
        /// Builds the drawing view lazily: it does nothing if the view is already built or no state
        /// is present, so repeated calls are harmless.
        /// </summary>
        internal override void SetActiveAndCreateContent()
        {
            if (IsViewInitialized)
                return;

            if (StateData == null)
                return;

            // A fresh drawing view is built from the edit-mode copy's state, like the
            // constructor.
            PatternElementRasterformViewViewModel = new PatternElementRasterFormViewViewModel(PatternElementLocalInEditModeViewModel?.StateViewModel, viewOptionBackup);

            // Marking the view initialized lets SetInactiveAndCleanContent tear it down later, and
            // CanClose turns the close prompt back on.
            IsViewInitialized = true;
            CanClose = true;
        }

        /// <summary>
        /// Reverse of SetActiveAndCreateContent; it is a no-op unless the view was built.
        /// </summary>
        internal override void SetInactiveAndCleanContent()
        {
            if (!IsViewInitialized)
                return;

            // The layout is saved first, while the drawing view and the form tool windows still
            // exist.
            SaveLayout();

            // Clearing the flag lets the next SetActiveAndCreateContent rebuild a fresh drawing
            // view.
            IsViewInitialized = false;
            CanClose = false; // to avoid asking on re-open
            PatternElementRasterformViewViewModel?.Cleanup();

            // The form tool windows are closed last, after the drawing view is cleaned.
            CloseFormToolWindows();
        }

        /// <summary>
        /// Only for elements that are not stand-alone, each of the two form tool windows is removed
        /// if its selected element Id equals the edit-mode copy's Id. FirstOrDefault means at most
        /// one of each is cleaned up and dropped from the inner list.
        /// </summary>
        private void CloseFormToolWindows()
        {
            if (!OpenViewParameter.StateData.PatternElement.IsStandAlone)
            {
                ToolWindowFormBorderColorViewModel toolWindowFormBorderViewModel = InnerToolWindowViewModelsInternal.OfType<ToolWindowFormBorderColorViewModel>().FirstOrDefault(itm =>
                    itm.ToolWindowContentViewModel.SelectedPatternElementLocalViewModel?.PatternElementData.Id == PatternElementLocalInEditModeViewModel.PatternElementData.Id);
                if (toolWindowFormBorderViewModel != null)
                {
                    toolWindowFormBorderViewModel.Cleanup();
                    InnerToolWindowViewModelsInternal.Remove(toolWindowFormBorderViewModel);
                }

                ToolWindowFormMarksViewModel toolWindowFormMarksViewModel = InnerToolWindowViewModelsInternal.OfType<ToolWindowFormMarksViewModel>().FirstOrDefault(itm =>
                    itm.ToolWindowContentViewModel.SelectedPatternElementLocalViewModel?.PatternElementData.Id == PatternElementLocalInEditModeViewModel.PatternElementData.Id);
                if (toolWindowFormMarksViewModel != null)
                {
                    toolWindowFormMarksViewModel.Cleanup();
                    InnerToolWindowViewModelsInternal.Remove(toolWindowFormMarksViewModel);
                }
            }
        }

        /// <summary>
        /// Derives the tool window's serialization id from the element Id by swapping its last four
        /// hex digits for 0002. For example, an Id whose text ends in abcd yields the same GUID
        /// ending in 0002, so the id is stable across sessions for the same element and differs
        /// from the form border window's 0001.
        /// </summary>
        private void InitToolWindowFormMarks()
        {
            string strSerializationId = PatternElementLocalInEditModeViewModel.PatternElementData.Id.ToString();
            strSerializationId = strSerializationId.Substring(0, strSerializationId.Length - 4);
            strSerializationId = strSerializationId + "0002";
            var toolWindowSerializationId = new Guid(strSerializationId);

            // The content view model is passed as a factory, so the form marks table control is
            // created only when the tool window asks for it, always bound to the edit-mode copy's
            // table.
            var tbw = new ToolWindowFormMarksViewModel(MainWindowViewModel, () =>
                new TableFormMarksControlViewModel(PatternElementLocalInEditModeViewModel.TableFormMarksViewModel, null,
                    PatternElementLocalInEditModeViewModel))
            {
                Icon16 = "ShapeMarkings16",
                DataContract = PatternElementLocalInEditModeViewModel.TableFormMarksViewModel.DataTable,
                SerializationId = toolWindowSerializationId
            };

            ToolWindowFormMarksViewModel = tbw;

            // Added to the inner tool windows, which Cleanup, ResetIsOpen and CloseFormToolWindows
            // all iterate.
            InnerToolWindowViewModelsInternal.Add(ToolWindowFormMarksViewModel);
        }

        /// <summary>
        /// Same scheme as InitToolWindowFormMarks but with the suffix 0001. The two ids differ only
        /// in their last four digits, so the form border and form marks windows never collide.
        /// </summary>
        private void InitToolWindowFormBorder()
        {
            string strSerializationId = PatternElementLocalInEditModeViewModel.PatternElementData.Id.ToString();
            strSerializationId = strSerializationId.Substring(0, strSerializationId.Length - 4);
            strSerializationId = strSerializationId + "0001";
            var toolWindowSerializationId = new Guid(strSerializationId);

            var tbw = new ToolWindowFormBorderColorViewModel(MainWindowViewModel, () =>
                new TableFormBorderColorControlViewModel(
                    PatternElementLocalInEditModeViewModel.TableFormBorderColorViewModel, null,
                    PatternElementLocalInEditModeViewModel))
            {
                Icon16 = "FormBorderColors16",
                DataContract = PatternElementLocalInEditModeViewModel.TableFormBorderColorViewModel.DataTable,
                SerializationId = toolWindowSerializationId
            };

            ToolWindowFormBorderColorViewModel = tbw;
            InnerToolWindowViewModelsInternal.Add(ToolWindowFormBorderColorViewModel);
        }

        /// <summary>
        /// Builds one layout entry per form tool window, border colours first and marks second,
        /// each with a fresh UniqueId on every call.
        /// </summary>
        private List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> GetToolWindowLayoutConfig(bool initial)
        {
            var layoutConfig = new List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig>
            {
                new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig
                {
                    UniqueId = Guid.NewGuid(),
                    SerializationId = ToolWindowFormBorderColorViewModel.SerializationId,
                    DefaultDockSide = ToolWindowFormBorderColorViewModel.DefaultDockSide,
                    IsOpenInitially = InterProcessData.GetOpenTableFormBorderColorInitially(),
                    OpenFloating = ToolWindowFormBorderColorViewModel.OpenFloating,
                    FloatingSize = ToolWindowFormBorderColorViewModel.InitialFloatingSize,
                    FloatingPoint = ToolWindowFormBorderColorViewModel.InitialFloatingPoint
                },
                new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig
                {
                    UniqueId = Guid.NewGuid(),
                    SerializationId = ToolWindowFormMarksViewModel.SerializationId,
                    DefaultDockSide = ToolWindowFormMarksViewModel.DefaultDockSide,
                    IsOpenInitially = InterProcessData.GetOpenTableFormMarksInitially(),
                    OpenFloating = ToolWindowFormMarksViewModel.OpenFloating,
                    FloatingSize = ToolWindowFormMarksViewModel.InitialFloatingSize,
                    FloatingPoint = ToolWindowFormMarksViewModel.InitialFloatingPoint
                },
            };

            // With initial false, both windows start closed regardless of InterProcessData; the
            // constructor only passes true.
            if (!initial)
                layoutConfig.ForEach(itm => { itm.IsOpenInitially = false; });

            return layoutConfig;
        }
    }
}
