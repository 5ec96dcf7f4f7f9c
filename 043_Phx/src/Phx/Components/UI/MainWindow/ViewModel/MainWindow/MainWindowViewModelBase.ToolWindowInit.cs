/*
 * Builds the main window's dockable tool windows for stitch, yarn, yarn carrier and setup-data
 * tables, and opens or closes them on request. Each Init method creates one tool window view model
 * from this main window view model and a lambda that builds the window's content view model. It
 * sets an icon key, a title translation key and a fixed serialization Guid, then stores the window
 * in a matching property and adds it to ToolWindowItems. Some methods also set DataContract to the
 * underlying data object, and several return without doing anything when their data source is
 * null. Toggle later flips a registered window between open and closed.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Custom;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.ComponentsAndElements;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.YarnElementList;
using Phx.Components.UI.VmControls.Common.Images;
using Phx.Components.UI.VmControls.Common.Tables.Ash;
using Phx.Components.UI.VmControls.Common.Tables.Ish;
using Phx.Components.UI.VmControls.Common.Tables.ItemColor;
using Phx.Components.UI.VmControls.Common.Tables.ItemSize;
using Phx.Components.UI.VmControls.Common.Tables.Ora;
using Phx.Components.UI.VmControls.Common.Tables.OraList;
using Phx.Components.UI.VmControls.Common.Tables.PE;
using Phx.Components.UI.VmControls.Common.Tables.PEConfiguration;
using Phx.Components.UI.VmControls.Common.Tables.ProductGroup;
using Phx.Components.UI.VmControls.Common.Tables.StitchDensity;
using Phx.Components.UI.VmControls.Common.Tables.StitchLength;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup;
using Phx.Components.UI.VmControls.Common.Tables.Yarn;
using Phx.Components.UI.VmControls.Common.Tables.YarnToColorAssignmentRef;
using Phx.Components.UI.VmControls.Common.Tables.Yc;
using Phx.Components.UI.VmControls.Common.Tables.Yci;
using Phx.Components.UI.VmControls.Common.Tables.YcWidth;
using Phx.Components.UI.VmControls.Common.Tables.YDC;
using Phx.Components.UI.VmControls.Common.Tables.Ydi;
using Phx.Components.UI.VmControls.Common.Tables.YPC;
using Phx.Components.UI.VmControls.Common.Tables.Ypi;
using Phx.Components.UI.VmControls.Order.Ora;
using Phx.Components.UI.VmControls.Order.OraList;
using Phx.Components.UI.VmControls.Pattern.Export;
using Phx.Components.UI.VmControls.Pattern.ImportExport;
using Phx.Components.UI.VmControls.Pattern.ShapeShared;
using Phx.Components.UI.VmControls.Pattern.StitchLengthConfiguration;
using Phx.Components.UI.VmControls.Pattern.TakeDownConfiguration;
using Phx.Components.UI.VmControls.Pattern.TechnicalProcessing;
using Phx.Components.UI.VmControls.Pattern.YarnCarrierConfiguration;
using Phx.Components.UI.VmControls.RasterView.YCI;
using Phx.Components.UI.VmControls.RasterView.YDI;
using Phx.Components.UI.VmControls.RasterView.YPI;
using Phx.Components.UI.VmControls.Shape.YarnConsumption;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.AshRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.IshRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ItemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ItemSizeRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.OraListRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.OraRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PpcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ProductGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YcWidthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using System;
using System.Linq;
using Phx.Components.PatternEngine.Checking;

namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
{
    /// <summary>
    /// Viewmodel des Hauptfensters.
    /// Konfiguriert diverse Aufgaben z.B. Tabellen und Rasteransichten
    /// </summary>
    public abstract partial class MainWindowViewModelBase: ViewModelBase, 
        IToolWindowManagerService, 
        IEventAggregatorConsumer<ActivateHelpMessage>, 
        IHotkeyConfigurationMainWindowViewModel, 
        IHotKeyMouseOverService, 
        IEventAggregatorConsumer<EvidenceMessageOutput>
    {
        /// <summary>
        /// Unlike the other Init methods, the caller supplies the title key here.
        /// shapeCollectionViewModel must not be null, because its ShapeCollection is read at once
        /// for DataContract and a null argument throws NullReferenceException during this call.
        /// </summary>
        protected void InitToolWindowStitchDensity(IShapeCollectionViewModel shapeCollectionViewModel, string titleTranslationKey)
        {
            // The content view model is not built by this method; the lambda keeps a reference to
            // the argument and builds the table view model only when it is invoked.
            ToolWindowStitchDensityViewModel = new ToolWindowStitchDensityViewModel(this, () =>
            new TableStitchDensityControlViewModel(shapeCollectionViewModel))
            {
                Icon16 = "ShowMeasureTable16",
                TitleTranslationKey = titleTranslationKey,
                SerializationId = new Guid("BD86F8B0CF4248FDB57441ABD60CCAD3"),
                DataContract = shapeCollectionViewModel.ShapeCollection
            };

            // The explicit cast requires the stored window to derive from ToolWindowViewModelBase;
            // otherwise it throws InvalidCastException, before anything is added.
            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowStitchDensityViewModel);
        }
        protected void InitToolWindowStitchLengthConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // With no project data nothing is built: the property keeps whatever value it held
            // before, and ToolWindowItems is left unchanged.
            if (patternProjectDataViewModel == null)
            {
                return;
            }

            // The project data view model is captured by the lambda, so the configuration content
            // is built from the same object that was passed in here.
            ToolWindowStitchLengthConfigurationViewModel = new ToolWindowStitchLengthConfigurationViewModel(this, () =>
            new StitchLengthConfigurationViewModel(patternProjectDataViewModel))
            {
                Icon16 = "StitchLength16",
                TitleTranslationKey = "SetupData_StitchLengthContainer",
                SerializationId = new Guid("DFC2FE7A4C604247AABE310BC58A44A8")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowStitchLengthConfigurationViewModel);
        }
        /// <summary>
        /// There is no null check here; the initializer reads
        /// TableStitchLengthGroupViewModel.IconResource at once, so a null argument throws
        /// NullReferenceException during this call.
        /// </summary>
        protected void InitToolWindowStitchLengthGroupViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // The content receives only the group table view model, not the whole project, and the
            // icon comes from that table's IconResource rather than from a fixed key.
            ToolWindowStitchLengthGroupViewModel = new ToolWindowStitchLengthGroupViewModel(this, () =>
              new TableStitchLengthGroupControlViewModel(patternProjectDataViewModel.TableStitchLengthGroupViewModel))
            {
                Icon16 = patternProjectDataViewModel.TableStitchLengthGroupViewModel.IconResource,
                TitleTranslationKey = "TableStitchLength_StitchLengthGroupAssignee",
                SerializationId = new Guid("7EC5383F5D7E43E48E038BCDDF7D82EC")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowStitchLengthGroupViewModel);
        }
        /// <summary>
        /// Follows the same pattern as the group window, with no null guard;
        /// TableStitchLengthViewModel is read immediately for its icon.
        /// </summary>
        protected void InitToolWindowStitchLengthViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            ToolWindowStitchLengthViewModel = new ToolWindowStitchLengthViewModel(this, () =>
              new TableStitchLengthControlViewModel(patternProjectDataViewModel.TableStitchLengthViewModel))
            {
                Icon16 = patternProjectDataViewModel.TableStitchLengthViewModel.IconResource,
                TitleTranslationKey = "NPTableTitle",
                SerializationId = new Guid("C0018EFE-9603-4B4E-B275-BDE2D2B2537F")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowStitchLengthViewModel);
        }
        protected void InitToolWindowTableYarnDefinitionViewModel(ITableYarnViewModel dataSource)
        {
            // A missing yarn table leaves ToolWindowTableYarnViewModel as it was and registers no
            // window.
            if (dataSource == null)
            {
                return;
            }

            // DataContract is set to the yarn table's DataTable when the window is created,
            // independent of when the lambda builds the content.
            ToolWindowTableYarnViewModel = new ToolWindowTableYarnViewModel(this, () =>
            new TableYarnControlViewModel(dataSource))
            {
                Icon16 = "ShowYarnTable16",
                TitleTranslationKey = "Tables_YarnDefinition_Title",
                SerializationId = new Guid("21342BB9C5074586BFC624F3D7E9BB4E"),
                DataContract = dataSource.DataTable
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowTableYarnViewModel);
        }
        protected void InitToolWindowTakeDownConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            if (patternProjectDataViewModel == null)
            {
                return;
            }

            // This window uses the same icon key as the yarn carrier configuration window and the
            // Yci window.
            ToolWindowTakeDownConfigurationViewModel = new ToolWindowTakeDownConfigurationViewModel(this, () =>
            new TakeDownConfigurationViewModel(patternProjectDataViewModel))
            {
                Icon16 = "YarnCarrierCorrectionYCI16",
                TitleTranslationKey = "SetupData_TakeDownContainer",
                SerializationId = new Guid("88E8EFB7A5FF4B9AAC10F51A0D118648")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowTakeDownConfigurationViewModel);
        }
        /// <summary>
        /// There is no parameter. The lambda reads the PatternProjectDataViewModel property when it
        /// runs, so the content uses whatever value the property holds then, not the value it had
        /// during this call.
        /// </summary>
        protected void InitToolWindowTechnicalProcessingViewModel()
        {
            // The window is kept in a local variable so that its docking flags can be set before
            // it is published through the property and the list.
            var toolWindowTechnicalProcessingViewModel = new ToolWindowTechnicalProcessingViewModel(this, () =>
             new TechnicalProcessingControlViewModel(PatternProjectDataViewModel))
            {
                Icon16 = "StartProcessing16",
                TitleTranslationKey = "ProcessTechnicDiaTitle",
                SerializationId = new Guid("0C83368269E04C62994C13BB67525800")
            };

            // When the current Windows user name, lowercased, equals one fixed name, all three
            // flags are cleared and the window can only float. For any other user the flags keep
            // their default values. Lowercasing first means that, for example, an all-capitals
            // spelling of that name also matches the ordinal comparison.
            if ("mustermx".Equals(Environment.UserName.ToLower(), StringComparison.Ordinal))
            {
                // Undockable & FloatingOnly
                toolWindowTechnicalProcessingViewModel.CanDock = false;
                toolWindowTechnicalProcessingViewModel.CanAttach = false;
                toolWindowTechnicalProcessingViewModel.CanBecomeDocument = false;
            }

            // The property is assigned only after the flags are final, so anything that reads it
            // sees the finished configuration.
            ToolWindowTechnicalProcessingViewModel = toolWindowTechnicalProcessingViewModel;
            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowTechnicalProcessingViewModel);
        }
        protected void InitToolWindowYarnCarrierConfigurationViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            if (patternProjectDataViewModel == null)
            {
                return;
            }

            // The icon key is shared with the take-down and Yci windows; the title key is the one
            // that identifies this window.
            ToolWindowYarnCarrierConfigurationViewModel = new ToolWindowYarnCarrierConfigurationViewModel(this, () =>
            new YarnCarrierConfigurationViewModel(patternProjectDataViewModel))
            {
                Icon16 = "YarnCarrierCorrectionYCI16",
                TitleTranslationKey = "SetupData_YarnCarrierContainer",
                SerializationId = new Guid("D0A7EFE146DC408CB12D810A8AFC4671")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYarnCarrierConfigurationViewModel);
        }
        /// <summary>
        /// The shape collection is used only inside the lambda. No DataContract is set, and there
        /// is no null check before the window is registered.
        /// </summary>
        protected void InitToolWindowYarnConsumptionViewModel(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            ToolWindowYarnConsumptionViewModel = new ToolWindowYarnConsumptionViewModel(this, () =>
            new YarnConsumptionControlViewModel(shapeCollectionViewModel))
            {
                Icon16 = "PlatingColorBase16",
                TitleTranslationKey = "ToolWindow_YarnConsumption_ToolWindowName",
                SerializationId = new Guid("564EF29BFBC34159B0C05890520719EE")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYarnConsumptionViewModel);
        }
        protected void InitToolWindowYarnElementViewModel(IYarnElementCollectionViewModel dataSource)
        {
            // Without a yarn element collection, no window is created or registered.
            if (dataSource == null)
            {
                return;
            }
            // DataContract is set to dataSource.YarnElementCollection, which is read immediately,
            // while the list view model is still built lazily from the same source.
            ToolWindowYarnElementViewModel = new ToolWindowYarnElementViewModel(this, () =>
            new YarnElementListViewModel(dataSource))
            {
                Icon16 = "Yarn16",
                TitleTranslationKey = "MainWindow_ToolWindowYarnElements_Title",
                SerializationId = new Guid("AE16E32DD46B43D58C6330E3E2F97213"),
                DataContract = dataSource.YarnElementCollection
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYarnElementViewModel);
        }

        /// <summary>
        /// tableYarnToColorAssignmentViewModel must not be null: its DataTable is read at once for
        /// DataContract.
        /// </summary>
        protected void InitToolWindowYarnToColorAssignmentViewModel(ITableYarnToColorAssignmentViewModel tableYarnToColorAssignmentViewModel)
        {
            ToolWindowYarnToColorAssignmentViewModel = new ToolWindowYarnToColorAssignmentViewModel(this, () =>
            new TableYarnToColorAssignmentControlViewModel(tableYarnToColorAssignmentViewModel))
            {
                Icon16 = "ShowYarnToColorTable16",
                TitleTranslationKey = "Tables_YarnToColorAssignment_Title",
                SerializationId = new Guid("C50E652B83754BFF80C3063FF081E67E"),
                DataContract = tableYarnToColorAssignmentViewModel.DataTable
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYarnToColorAssignmentViewModel);
        }
        protected void InitToolWindowYciViewModel(ITableYciViewModel viewModel)
        {
            // The Yci table view model is only captured here; it is first used when the lambda
            // builds the content.
            ToolWindowYciViewModel = new ToolWindowYciViewModel(this, () =>
            new TableYciControlViewModel(viewModel))
            {
                Icon16 = "YarnCarrierCorrectionYCI16",
                TitleTranslationKey = "YcYciTableTitle",
                SerializationId = new Guid("1BDAB3333ECE4404A75DFD6182F7D416")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYciViewModel);
        }
        protected void InitToolWindowYcViewModel()
        {
            // The first order is resolved now. It is null when PatternCollectionViewModel is null
            // (the null-conditional operator stops there) or when OrderCollection is empty.
            // PatternProjectDataViewModel itself is not null-checked.
            var firstOrder = PatternProjectDataViewModel.PatternCollectionViewModel?.OrderCollection.FirstOrDefault();

            // The lambda captures firstOrder as computed above but reads
            // PatternProjectDataViewModel when it runs. An order added after this call is
            // therefore not used. For example, if the collection was empty at init, the content
            // gets a null order.
            ToolWindowYcViewModel = new ToolWindowYcViewModel(this, () => new TableYcControlViewModel(PatternProjectDataViewModel, firstOrder))
            {
                Icon16 = "Dummy16",
                TitleTranslationKey = "SetupData_YarnCarrierContainer_Yua",
                SerializationId = new Guid("C20CDF5F203248989F4A529B08A4849D"),
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYcViewModel);
        }

        protected void InitToolWindowYcWidthViewModel()
        {
            // The first order is resolved the same way as for the Yc window, at init time rather
            // than when the content is built.
            var firstOrder = PatternProjectDataViewModel.PatternCollectionViewModel?.OrderCollection.FirstOrDefault();

            // Only the first order's TableYcViewModel is passed on. With no order, firstOrder?.
            // yields null, so the width table receives a null Yc table instead of throwing.
            ToolWindowYcWidthViewModel = new ToolWindowYcWidthViewModel(this, () => new TableYcWidthControlViewModel(PatternProjectDataViewModel, firstOrder?.TableYcViewModel))
            {
                Icon16 = "Dummy16",
                TitleTranslationKey = "SetupData_YarnCarrierContainer_YcWidth",
                SerializationId = new Guid("B56C606D8E8A4720810EDB61E213E63E"),
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYcWidthViewModel);
        }

        protected void InitToolWindowYdiViewModel(ITableYdiViewModel tableYdiViewModel)
        {
            // The Ydi table view model is passed through unchanged and is first used when the
            // lambda runs; this window and the Ypi window share an icon key.
            ToolWindowYdiViewModel = new ToolWindowYdiViewModel(this, () =>
            new TableYdiControlViewModel(tableYdiViewModel))
            {
                Icon16 = "YarnCarrierStaggeringYDI16",
                TitleTranslationKey = "YdYdiTableTitle",
                SerializationId = new Guid("AA8CACCA4EDD445EB97084C1036F964A")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYdiViewModel);
        }
        protected void InitToolWindowYpiViewModel(ITableYpiViewModel dataSource)
        {
            // A null Ypi table skips creation and registration, and ToolWindowYpiViewModel keeps
            // its previous value.
            if (dataSource == null)
            {
                return;
            }

            ToolWindowYpiViewModel = new ToolWindowYpiViewModel(this, () =>
            new TableYpiControlViewModel(dataSource))
            {
                Icon16 = "YarnCarrierStaggeringYDI16",
                TitleTranslationKey = "YpiTableTitle",
                SerializationId = new Guid("885B45A0B1F846CEB473EA461378A7A2")
            };

            ToolWindowItems.Add((ToolWindowViewModelBase)ToolWindowYpiViewModel);
        }

        /// <summary>
        /// Opens a closed tool window or closes an open one. Only windows derived from
        /// ToolWindowViewModelBase can be toggled.
        /// </summary>
        internal void Toggle(IToolWindowViewModel toolWindowItemViewModel)
        {
            // The type pattern fails for null as well as for other IToolWindowViewModel
            // implementations, so both are ignored silently.
            if (toolWindowItemViewModel is not ToolWindowViewModelBase toolWindowViewModelBase)
            {
                return;
            }

            // Example: a closed window becomes open and is then activated below; an open window
            // becomes closed.
            toolWindowViewModelBase.IsOpen = !toolWindowViewModelBase.IsOpen;

            if (toolWindowViewModelBase.IsOpen)
            {
                // Only opening sets IsActive; closing leaves IsActive unchanged.
                toolWindowViewModelBase.IsActive = true;
            }
        }
    }
}
