/*
 * Creates, finds and registers the tool-window view models of the main window. The per-pattern
 * form-mark and form-border-color windows are resolved in a fixed order. An open design view for
 * the pattern comes first, then a window in ToolWindowItems bound to the same table view model,
 * and a new window is built only when neither is found; its SerializationId is derived from the
 * pattern's id. Each project-wide Init method builds one tool window, stores it in its dedicated
 * property and appends it to ToolWindowItems. Content view models are passed as factory lambdas,
 * so they are built when the tool window calls the factory and read the captured values at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ColorArrangementList;
using Phx.Components.UI.VmControls.Common.ColorCombination;
using Phx.Components.UI.VmControls.Common.DebuggingTreeView;
using Phx.Components.UI.VmControls.Common.GlobalStatusMonitor;
using Phx.Components.UI.VmControls.Common.ImportReport;
using Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter;
using Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;
using Phx.Components.UI.VmControls.Common.Tables.FormMarks;
using Phx.Components.UI.VmControls.Common.Tables.Jacquard;
using Phx.Components.UI.VmControls.Common.Tables.KnittingRange;
using Phx.Components.UI.VmControls.Pattern.Comment;
using Phx.Components.UI.VmControls.Pattern.Configuration;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
    {
    /// <inheritdoc cref="IToolWindowManagerService" />
    /// <inheritdoc cref="IEventAggregatorConsumer{ActivateHelpMessage}" />
    /// <inheritdoc cref="IHotkeyConfigurationMainWindowViewModel" />
    /// <inheritdoc cref="IHotKeyMouseOverService" />
    public abstract partial class MainWindowViewModelBase : ViewModelBase, IToolWindowManagerService, IEventAggregatorConsumer<ActivateHelpMessage>, IHotkeyConfigurationMainWindowViewModel, IHotKeyMouseOverService, IEventAggregatorConsumer<EvidenceMessageOutput>
        {
        public IToolWindowStitchLengthViewModel ToolWindowStitchLengthViewModel
            {
            get;
            protected set;
            }

        public IToolWindowSetupDataViewModel ToolWindowSetupEditorViewModel
            {
            get;
            protected set;
            }

        /// <summary>
        /// Unlike the two properties above, this one has a public setter, so code outside the class
        /// hierarchy can replace it.
        /// </summary>
        public IToolWindowOutputMessagesViewModel ToolWindowOutputMessagesViewModel
            {
            get;
            set;
            }

        /// <summary>
        /// A pattern element counts as open only when a matching window exists and its IsOpen is
        /// true; with no matching window the result is false.
        /// </summary>
        public bool IsToolWindowFormMarksViewModelOpen(IPatternElementLocalViewModel patternElementLocalViewModel)
            {
            // Matching is by reference to the element's TableFormMarksViewModel instance;
            // FirstOrDefault yields the first such window, or null when none shares it.
            var toolWindowFormMarksViewModel = ToolWindowItems.OfType<ToolWindowFormMarksViewModel>().FirstOrDefault(itm =>itm.ToolWindowContentViewModel.TableBaseViewModel == patternElementLocalViewModel.TableFormMarksViewModel);

            return toolWindowFormMarksViewModel != null && toolWindowFormMarksViewModel.IsOpen;
            }

        /// <summary>
        /// Either reuses a window for the pattern element and refreshes its title, or builds a new
        /// floating window bound to the element's form-marks table. The result is null when neither
        /// a window nor a TableFormMarksViewModel exists.
        /// </summary>
        public IToolWindowFormMarksViewModel GetOrCreateToolWindowFormMarksViewModel(IPatternElementLocalViewModel patternElementLocalViewModel)
            {
            // The lookup is keyed on the element's PatternElementData, not on its table view model
            // as in IsToolWindowFormMarksViewModelOpen.
            var toolWindowFormMarksViewModel = GetToolWindowFormMarksViewModel(patternElementLocalViewModel.PatternElementData);

            if (toolWindowFormMarksViewModel != null)
                {
                // Titel des ToolWindows auf den Namen der Pattern setzen,
                // falls das Fenster schon existiert. Denn als Titel war ggf.
                // noch der generische Name eingestellt.
                toolWindowFormMarksViewModel.Title = this.Translation["FormMarks_ToolWindowTitle"].ToString() + " - " + patternElementLocalViewModel.Name;
                }
            else if (patternElementLocalViewModel.TableFormMarksViewModel != null)
                {
                // The serialization id is derived from the element's Id by replacing the last four
                // characters of its string form. With a 36-character GUID string, …-123456789abc
                // becomes …-123456780002, which is again a valid GUID. The same Id therefore
                // always yields the same result. If the modified string does not parse, new Guid
                // throws FormatException.
                string simid = patternElementLocalViewModel.Id.ToString();
                simid = simid.Substring(0, simid.Length - 4);
                simid = simid + "0002"; // Goldener Endkringel, das ist unser Shape-ID-Marker.
                Guid simId = new Guid(simid);

                // The content factory passes null as the pattern argument and the element as the
                // third argument, the reverse of the single-pattern overload. WindowGroupName uses
                // the unmodified Id string, so windows of one element share a group. Floating
                // position and size are set unconditionally here, since this overload has no
                // loadingLayout flag.
                toolWindowFormMarksViewModel = new ToolWindowFormMarksViewModel(this, () => new TableFormMarksControlViewModel(patternElementLocalViewModel.TableFormMarksViewModel, null, patternElementLocalViewModel))
                    {
                    Icon16 = "ShapeMarkings16",
                    DataContract = patternElementLocalViewModel.TableFormMarksViewModel.DataTable,
                    SerializationId = simId,
                    OpenFloating = true,
                    InitialFloatingSize = new System.Windows.Size(825, 496),
                    InitialFloatingPoint = new System.Windows.Point(611, 351),
                    WindowGroupName = patternElementLocalViewModel.Id.ToString(),
                    };
                // Only a newly created window is appended here; the reuse branch above leaves
                // ToolWindowItems unchanged.
                ToolWindowItems.Add((ToolWindowFormMarksViewModel)toolWindowFormMarksViewModel);
                }

            // This is null when no window was found and the element has no form-marks table, so
            // callers must handle a null result.
            return toolWindowFormMarksViewModel;
            }

        /// <summary>
        /// Resolves the border-color window for a pattern. An open design view for it takes
        /// priority. After that, a window in ToolWindowItems bound to the same table view model is
        /// reused. Only when neither exists is a new window created, and a missing table view model
        /// leaves the result null.
        /// </summary>
        public IToolWindowFormBorderColorViewModel GetOrCreateToolWindowFormBorderColorViewModel(ISinglePatternDataViewModel singlePatternDataViewModel, bool loadingLayout)
            {
            //falls vorhanden direkt ein dazugehöriges aktuelles Logoview übergeben
            var logoView = DocumentWindowItems.OfType<DocumentWindowDesignViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == singlePatternDataViewModel);
            // When a design view for the same pattern is open, its own window is returned as is.
            // No ToolWindowItems lookup, title refresh or creation takes place in that case.
            if (logoView != null)
                {
                // The design view's property is returned unchanged, whatever it currently holds.
                return logoView.ToolWindowFormBorderColorViewModel;
                }

            // Matching is by reference to the pattern's TableFormBorderColorViewModel instance,
            // the same rule the form-marks lookups use.
            var toolWindowFormBorderColorViewModel = ToolWindowItems.OfType<ToolWindowFormBorderColorViewModel>().FirstOrDefault(itm => itm.ToolWindowContentViewModel.TableBaseViewModel == singlePatternDataViewModel.TableFormBorderColorViewModel);

            if (toolWindowFormBorderColorViewModel == null && singlePatternDataViewModel!=null && singlePatternDataViewModel.TableFormBorderColorViewModel != null)
                {
                // The id is derived the same way as for form marks, but with the suffix 0001. One
                // DesignState.Id therefore yields distinct serialization ids for its border-color
                // window (…0001) and its form-marks window (…0002).
                string simid = singlePatternDataViewModel.DesignState.Id.ToString();
                simid = simid.Substring(0, simid.Length - 4);
                simid = simid + "0001"; // Goldener Endkringel, das ist unser Shape-ID-Marker.
                Guid simId = new Guid(simid);

                toolWindowFormBorderColorViewModel = new ToolWindowFormBorderColorViewModel(this, () => new TableFormBorderColorControlViewModel(singlePatternDataViewModel.TableFormBorderColorViewModel, singlePatternDataViewModel, null))
                    {
                    Icon16 = "FormBorderColors16",
                    DataContract = singlePatternDataViewModel.TableFormBorderColorViewModel.DataTable,
                    SerializationId = simId,
                    WindowGroupName = singlePatternDataViewModel.DesignState.Id.ToString()
                    };
                // With loadingLayout true, OpenFloating is left at its initial value. Unlike the
                // form-marks overload, no floating position or size is set in either case.
                if (!loadingLayout)
                    {
                    toolWindowFormBorderColorViewModel.OpenFloating = true;
                    }
                // The window joins ToolWindowItems, so the lookup above finds it on the next call
                // for the same pattern.
                ToolWindowItems.Add(toolWindowFormBorderColorViewModel);
                }
            else if (toolWindowFormBorderColorViewModel != null)
                {
                // Only a reused window gets its title refreshed. It combines the translated base
                // title with the pattern name, for example "<FormMarks title> - PatternA"; a newly
                // created window keeps its initial title.
                toolWindowFormBorderColorViewModel.Title = this.Translation["FormBorderColor_ToolWindowTitle"].ToString() + " - " + singlePatternDataViewModel.Name;
                }
            // The result is null when no window was found and the pattern has no border-color
            // table.
            return toolWindowFormBorderColorViewModel;
            }

        /// <summary>
        /// Erzeugt ein FormMarks-Toolwindows oder liefert das bestehende zurück.
        /// </summary>
        /// <param name="singlePatternDataViewModel"> Pattern-ViewModel</param>
        /// <param name="loadingLayout">Legt fest, dass das TW nicht für die Anzeige bereit gestellt wird.</param>
        /// <returns>FormMarks-Toolwindow</returns>
        public IToolWindowFormMarksViewModel GetOrCreateToolWindowFormMarksViewModel(ISinglePatternDataViewModel singlePatternDataViewModel, bool loadingLayout)
            {
            //falls vorhanden direkt ein dazugehöriges aktuelles Logoview übergeben
            var logoView = DocumentWindowItems.OfType<DocumentWindowDesignViewViewModel>().FirstOrDefault(itm => itm.SinglePatternDataViewModel == singlePatternDataViewModel);

            // The design view short-circuit works as in the border-color overload: its window is
            // returned without a title refresh.
            if (logoView != null)
                {
                return logoView.ToolWindowFormMarksViewModel;
                }

            // The existing window is looked up by reference equality with the pattern's
            // TableFormMarksViewModel.
            var toolWindowFormMarksViewModel = ToolWindowItems.OfType<ToolWindowFormMarksViewModel>().FirstOrDefault(itm =>itm.ToolWindowContentViewModel.TableBaseViewModel == singlePatternDataViewModel.TableFormMarksViewModel);

            if (toolWindowFormMarksViewModel == null && singlePatternDataViewModel != null && singlePatternDataViewModel.TableFormMarksViewModel != null)
                {
                // The suffix 0002 matches the pattern-element overload, so both overloads derive
                // their ids with the same rule.
                string simid = singlePatternDataViewModel.DesignState.Id.ToString();
                simid = simid.Substring(0, simid.Length - 4);
                simid = simid + "0002"; // Goldener Endkringel, das ist unser Shape-ID-Marker.
                Guid simId = new Guid(simid);

                // Here the pattern is passed as the second constructor argument and the pattern
                // element is null, mirroring the pattern-element overload.
                toolWindowFormMarksViewModel = new ToolWindowFormMarksViewModel(this, () => new TableFormMarksControlViewModel(singlePatternDataViewModel.TableFormMarksViewModel, singlePatternDataViewModel, null))
                    {
                    Icon16 = "ShapeMarkings16",
                    DataContract = singlePatternDataViewModel.TableFormMarksViewModel.DataTable,
                    SerializationId = simId,
                    WindowGroupName = singlePatternDataViewModel.DesignState.Id.ToString()
                    };
                // The initial position and size are applied only outside layout loading. They are
                // the same values the pattern-element overload sets unconditionally.
                if (!loadingLayout)
                    {
                    toolWindowFormMarksViewModel.InitialFloatingPoint = new System.Windows.Point(611, 351);
                    toolWindowFormMarksViewModel.InitialFloatingSize = new System.Windows.Size(825, 496);
                    toolWindowFormMarksViewModel.OpenFloating = true;
                    }
                // Once added, the window is found by the lookup above on later calls with the same
                // table view model.
                ToolWindowItems.Add(toolWindowFormMarksViewModel);
                }
            else if (toolWindowFormMarksViewModel != null)
                {
                // The title is refreshed only on reuse, with the same format as the
                // pattern-element overload.
                toolWindowFormMarksViewModel.Title = this.Translation["FormMarks_ToolWindowTitle"].ToString() + " - " + singlePatternDataViewModel.Name;
                }
            return toolWindowFormMarksViewModel;
            }

        /// <summary>
        /// Returns null when no document window is active or the active one is not a
        /// DocumentWindowViewModelBase. Returns an empty list when the active window holds no shape
        /// table tool windows.
        /// </summary>
        public List<ToolWindowSingleShapeShapeTableViewModel> GetToolWindowShapeLineTableViewModels()
            {
            // If several document windows report IsActive, FirstOrDefault takes the first in
            // DocumentWindowItems order.
            var documentWindowViewModel =
                this.DocumentWindowItems.FirstOrDefault(x => x.IsActive) as DocumentWindowViewModelBase;

            //ermittle alle ToolWindowSingleShapeShapeTableViewModel im aktiven Dokumentfenster

            return documentWindowViewModel?.InnerToolWindowViewModelsInternal.OfType<ToolWindowSingleShapeShapeTableViewModel>().ToList();
            }

        #region Tables.CarriageSpeed Methods

        /// <summary>
        /// Builds the carriage-speed window over the given table; unlike the Jacquard window, it
        /// sets no DataContract.
        /// </summary>
        protected void InitToolWindowCarriageSpeedViewModel(ITableCarriageSpeedViewModel dataSource)
            {
            // A null table yields no window: the property keeps its previous value and
            // ToolWindowItems stays unchanged.
            if (dataSource == null)
                {
                return;
                }

            // The SerializationId is a fixed GUID, identical on every call, as in most of the Init
            // methods below.
            var toolWindowCarriageSpeedViewModel = new ToolWindowCarriageSpeedViewModel(this, () => new TableCarriageSpeedControlViewModel(dataSource))
                {
                Icon16 = "CarriageSpeed16",
                TitleTranslationKey = "MSECTableTitle",
                SerializationId = new Guid("B2865687-B5E3-48E5-899B-69244C25357F"),
                };
            // The property and the list are updated together. Calling the method again adds a
            // second window to ToolWindowItems, and the property then refers only to the newest
            // one.
            this.ToolWindowCarriageSpeedViewModel = toolWindowCarriageSpeedViewModel;
            this.ToolWindowItems.Add(toolWindowCarriageSpeedViewModel);
            }

        #endregion Tables.CarriageSpeed Methods

        #region Color Arrangement Methods

        protected void InitToolWindowCaViewModel()
            {
            // The factory reads PatternProjectDataViewModel when it is invoked, while DataContract
            // reads it right away. A later change of that property therefore affects the content
            // but not DataContract.
            var toolWindowCaViewModel = new ToolWindowCaViewModel(this, () => new ColorArrangementListViewModel(PatternProjectDataViewModel))
                {
                Icon16 = "CaCdSubContextRowBar16",
                TitleTranslationKey = "Toolwindow_CA_Title",
                SerializationId = new Guid("EF730F72E84E4B3EB33747C0B2D90967"),
                DataContract = PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection,
                };
            this.ToolWindowCaViewModel = toolWindowCaViewModel;
            this.ToolWindowItems.Add(toolWindowCaViewModel);
            }

        #endregion Color Arrangement Methods
        #region Color Combination

        protected void InitToolWindowColorCombinationViewModel()
            {
            // This window sets no DataContract, and its content factory reads
            // PatternProjectDataViewModel only when it is invoked.
            var toolWindowColorCombinationViewModel = new ToolWindowColorCombinationViewModel(this, () => new ColorCombinationControlViewModel(PatternProjectDataViewModel))
                {
                Icon16 = "YarnColorScheme3_16",
                TitleTranslationKey = "ToolWindowColorCombinationTitle",
                SerializationId = new Guid("8111B7C25B4B4266887657FD0A421B10"),
                };

            this.ToolWindowColorCombinationViewModel = toolWindowColorCombinationViewModel;
            this.ToolWindowItems.Add(toolWindowColorCombinationViewModel);
            }

        #endregion Color Combination

        #region Tables.ColorParameter Methods

        /// <summary>
        /// The argument and its TableColorParameterViewModel must be non-null, because DataContract
        /// dereferences them immediately rather than inside the factory.
        /// </summary>
        protected void InitToolWindowColorParameterViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
            {
            var toolWindowColorParameterViewModel = new ToolWindowColorParameterViewModel(this, () => new TableColorParameterControlViewModel(patternProjectDataViewModel.TableColorParameterViewModel))
                {
                Icon16 = "ColorParameter16",
                TitleTranslationKey = "ColorParameterToolWindowTitle",
                SerializationId = new Guid("B170AC7B86154593801CC38B8D82DA8A"),
                DataContract = patternProjectDataViewModel.TableColorParameterViewModel.DataTable,
                };
            this.ToolWindowColorParameterViewModel = toolWindowColorParameterViewModel;
            this.ToolWindowItems.Add(toolWindowColorParameterViewModel);
            }

        #endregion Tables.ColorParameter Methods
        #region Tables.Color Methods

        /// <summary>
        /// This is the only Init method here that sets no SerializationId. dataSource must be
        /// non-null because DataTable is read at once.
        /// </summary>
        protected void InitToolWindowColorViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef.ITableColorViewModel dataSource)
            {
            var toolWindowColorViewModel = new ToolWindowColorViewModel(this, () => new Phx.Components.UI.VmControls.Common.Tables.TableColorControlViewModel(dataSource))
                {
                Icon16 = "Dummy16",
                TitleTranslationKey = "PatternColor_TitleColorTool",
                DataContract = dataSource.DataTable,
                };
            this.ToolWindowColorViewModel = toolWindowColorViewModel;
            this.ToolWindowItems.Add(toolWindowColorViewModel);
            }

        #endregion Tables.Color Methods

        #region Comment Methods

        /// <summary>Initialisiert Werkzeugfenster "Kommentar".</summary>
        protected void InitToolWindowCommentViewModel()
            {
            // CanBecomeDocument = false is set only on this window.
            var toolWindowCommentViewModel = new ToolWindowCommentViewModel(this, () => new CommentControlViewModel(PatternProjectDataViewModel))
                {
                Icon16 = "ShowComments16",
                TitleTranslationKey = "CommentDiaTitle",
                CanBecomeDocument = false,
                SerializationId = new Guid("0752D47D1BD24D039578F790B0B4C089"),
                };
            this.ToolWindowCommentViewModel = toolWindowCommentViewModel;
            this.ToolWindowItems.Add(toolWindowCommentViewModel);
            }

        #endregion Comment Methods

        #region Configuration Methods

        protected void InitToolWindowConfigurationViewModel(IPatternCollectionViewModel patternCollectionViewModel)
            {
            // The ?. leaves DataContract null when the collection view model has no
            // PatternCollection; patternCollectionViewModel itself must still be non-null.
            var toolWindowConfigurationViewModel = new ToolWindowConfigurationViewModel(this, () => new ConfigurationViewModel(patternCollectionViewModel))
                {
                Icon16 = "Configuration16",
                TitleTranslationKey = "MainWindow_ToolwindowConfiguration_Title",
                SerializationId = new Guid("700DB976D60244CEACE3DB77404107A6"),
                DataContract = patternCollectionViewModel.PatternCollection?.PatternConfiguration,
                };
            this.ToolWindowConfigurationViewModel = toolWindowConfigurationViewModel;
            this.ToolWindowItems.Add(toolWindowConfigurationViewModel);
            }

        #endregion Configuration Methods

        #region Debugging Methods

        /// <summary>Initialisiert Debugging-Toolwindow.</summary>
        protected void InitToolWindowDebuggingViewModel()
            {
            // The title is a literal string here rather than a TitleTranslationKey, so it is not
            // translated like the other windows.
            var toolWindowDebuggingViewModel = new ToolWindowDebuggingViewModel(this, () => new DebuggingTreeViewControlViewModel(PatternProjectDataViewModel))
                {
                Icon16 = "Help16",
                Title = "Used Flag Ansicht",
                SerializationId = new Guid("702303FC586D45A3A547476B2BD1D3C0"),
                };
            ToolWindowDebuggingViewModel = toolWindowDebuggingViewModel;
            this.ToolWindowItems.Add(toolWindowDebuggingViewModel);
            }

        #endregion Debugging Methods
        #region File Import Including Report Methods

        protected void InitToolWindowFileReportViewModel()
            {
            // This window and the global status window set no Icon16, and their content view
            // models take no project data.
            var toolWindowFileReportViewModel = new ToolWindowFileReportViewModel(this, () => new ImportReportViewModel())
                {
                TitleTranslationKey = "ImportReport_ToolWindowTitle",
                SerializationId = new Guid("99A3F7C7DA624877A330040B9ACF0C22"),
                };
            this.ToolWindowFileReportViewModel = toolWindowFileReportViewModel;
            this.ToolWindowItems.Add(toolWindowFileReportViewModel);
            }

        #endregion File Import Including Report Methods
        #region Global Status Methods

        protected void InitToolWindowGlobalStatusMonitorViewModel()
            {
            // The content factory creates a new GlobalStatusMonitorViewModel each time it is
            // called, with no captured arguments.
            var toolWindowGlobalStatusMonitorViewModel = new ToolWindowGlobalStatusMonitorViewModel(this, () => new GlobalStatusMonitorViewModel())
                {
                TitleTranslationKey = "GlobalStatus",
                SerializationId = new Guid("C81D4CF259E54FCBA2CB5A83743142B1"),
                };
            this.ToolWindowGlobalStatusMonitorViewModel = toolWindowGlobalStatusMonitorViewModel;
            this.ToolWindowItems.Add(toolWindowGlobalStatusMonitorViewModel);
            }
        #endregion Global Status Methods

        #region Help Methods

        protected void InitToolWindowHelpViewModel()
            {
            // The help window receives no content factory, unlike every other window built in this
            // class.
            var toolWindowHelpViewModel = new ToolWindowHelpViewModel(this)

                {
                Icon16 = "Help16",
                TitleTranslationKey = "HelpMenuCategoryKEX",
                SerializationId = new Guid("706303EC586D4553A547476B2BD1D3C0"),
                };
            this.ToolWindowHelpViewModel = toolWindowHelpViewModel;
            this.ToolWindowItems.Add(toolWindowHelpViewModel);
            }

        #endregion Help Methods

        #region Tables.Jacquard Methods

        /// <summary>
        /// Like the carriage-speed method, a null dataSource returns before anything is created or
        /// registered.
        /// </summary>
        protected void InitToolWindowJacquardViewModel(ITableJacquardViewModel dataSource)
            {
            if (dataSource == null)
                {
                return;
                }

            // DataContract reads dataSource.DataTable immediately; that is safe only because of
            // the null guard above.
            var toolWindowJacquardViewModel = new ToolWindowJacquardViewModel(this, () => new TableJacquardControlViewModel(dataSource))
                {
                Icon16 = "Jacquard16",
                TitleTranslationKey = "JacquardTable_ToolWindow_Title",
                SerializationId = new Guid("D38F9F566D824D3DA415B239FA79754D"),
                DataContract = dataSource.DataTable,
                };
            this.ToolWindowJacquardViewModel = toolWindowJacquardViewModel;
            this.ToolWindowItems.Add(toolWindowJacquardViewModel);
            }

        #endregion Tables.Jacquard Methods

        #region KnittingElementViewModel Methods

        protected void InitToolWindowKnittingElementViewModel()
            {
            // The factory returns the existing KnittingElementOverViewModel, read when the factory
            // is invoked, instead of constructing a new content view model. DataContract is the
            // same module collection that the color arrangement window uses.
            var toolWindowKnittingElementViewModel = new ToolWindowKnittingElementViewModel(this, () => KnittingElementOverViewModel)
                {
                Icon16 = "Module16",
                TitleTranslationKey = "KnittingElementToolwindowTitle",
                SerializationId = new Guid("AA0B4100FFC44308B28E94E767F600DE"),
                DataContract = PatternProjectDataViewModel.ModuleCollectionViewModel.ModuleCollection,
                };
            this.ToolWindowKnittingElementViewModel = toolWindowKnittingElementViewModel;
            this.ToolWindowItems.Add(toolWindowKnittingElementViewModel);
            }

        #endregion KnittingElementViewModel Methods
        #region Tables.KnittingRange Methods

        protected void InitToolWindowKnittingRangeViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
            {
            // shapeCollectionViewModel must be non-null because DataContract reads its
            // ShapeCollection at once, while the content is built from it later through the
            // factory.
            var toolWindowKnittingRangeViewModel = new ToolWindowKnittingRangeViewModel(this, () => new TableKnittingRangeControlViewModel(shapeCollectionViewModel))
                {
                Icon16 = "ShowKnittingKindTable16",
                TitleTranslationKey = "Tables_ShapeMeasureKnittingKindTable_ToolwindowName",
                SerializationId = new Guid("EB16E5D98EEB46F8B72D5A633AFEE6C8"),
                DataContract = shapeCollectionViewModel.ShapeCollection,
                };
            this.ToolWindowKnittingRangeViewModel = toolWindowKnittingRangeViewModel;
            // As with the other Init methods, a repeated call appends another window, and the
            // property then refers to the newest one.
            this.ToolWindowItems.Add(toolWindowKnittingRangeViewModel);
            }

        #endregion Tables.KnittingRange Methods
        }
    }
