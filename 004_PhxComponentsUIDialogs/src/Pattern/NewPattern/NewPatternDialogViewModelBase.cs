using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.StartConfig;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern
{
    /// <summary>
    /// Base of the "New Pattern" dialogs: the size, fabric type, knitting technology, yarn colour
    /// and fill of the new single pattern, its start and comb/clamp setup, the setup and
    /// configuration templates, all on a temporary pattern collection that the derived dialog
    /// creates. <see cref="CreatePattern"/> makes the collection's first order with the new single
    /// pattern from them (as the order management creates every new pattern).
    /// </summary>
    public abstract class NewPatternDialogViewModelBase : DialogViewModelBase
    {
        /// <summary>
        /// The element of the saved dialog settings that holds the base properties.
        /// </summary>
        protected const string BaseElementName = "Base";

        private int patternHeightInRows = 100;
        private int patternWidthInNeedles = 100;
        private FabricType fabricType;
        private KnittingTechnology knittingTechnology;
        private bool unevenNeedleCount;
        private bool isFullyFashionFocused;
        private bool isEqualDalranixMachine;
        private bool isClientMachine;
        private string setupTemplateDirectory = string.Empty;
        private string setupTemplateFileName = string.Empty;
        private string machineConfigurationPath = string.Empty;
        private string configurationFileName = string.Empty;
        private IPatternElementData patternElementForImageToPattern;

        protected static IFactory Factory => ViewModelFactory.ViewModel.Factory;

        /// <summary>
        /// The temporary pattern collection the new pattern is created in.
        /// </summary>
        public IPatternCollection TempPatternCollection { get; protected set; }

        public IPatternProjectDataViewModel TempPatternProjectDataViewModel { get; protected set; }

        public StartConfigRefControlViewModel StartConfigRefControlViewModel { get; private set; }

        /// <summary>
        /// The knitting element or needle action the new pattern is filled with.
        /// </summary>
        public KnittingActionSelectorViewModel FillKnittingActionSelectorViewModel { get; private set; }

        /// <summary>
        /// The yarn colour the new pattern is filled with.
        /// </summary>
        public ColorSelectionViewModel ColorSelectionViewModel { get; private set; }

        /// <summary>
        /// The colours of the temporary project's colour table, in key order.
        /// </summary>
        public IEnumerable<ITableItemRefColor> ColorPatches =>
            TempPatternCollection.PatternProject.TableColor.OrderBy(item => item.Key.Key);

        public int PatternHeightInRows
        {
            get => patternHeightInRows;
            set { if (patternHeightInRows != value) { patternHeightInRows = value; OnAutoPropertyChanged(); } }
        }

        public int PatternWidthInNeedles
        {
            get => patternWidthInNeedles;
            set { if (patternWidthInNeedles != value) { patternWidthInNeedles = value; OnAutoPropertyChanged(); } }
        }

        public FabricType FabricType
        {
            get => fabricType;
            set { if (fabricType != value) { fabricType = value; OnAutoPropertyChanged(); } }
        }

        public KnittingTechnology KnittingTechnology
        {
            get => knittingTechnology;
            set
            {
                if (knittingTechnology != value)
                {
                    knittingTechnology = value;
                    if (StartConfigRefControlViewModel != null)
                    {
                        StartConfigRefControlViewModel.KnittingTechnology = value;
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool UnevenNeedleCount
        {
            get => unevenNeedleCount;
            set { if (unevenNeedleCount != value) { unevenNeedleCount = value; OnAutoPropertyChanged(); } }
        }

        /// <summary>
        /// True when the fully fashion settings have the focus (after a machine was chosen).
        /// </summary>
        public bool IsFullyFashionFocused
        {
            get => isFullyFashionFocused;
            set { if (isFullyFashionFocused != value) { isFullyFashionFocused = value; OnAutoPropertyChanged(); } }
        }

        public bool IsEqualDalranixMachine
        {
            get => isEqualDalranixMachine;
            set { if (isEqualDalranixMachine != value) { isEqualDalranixMachine = value; OnAutoPropertyChanged(); } }
        }

        public bool IsClientMachine
        {
            get => isClientMachine;
            set { if (isClientMachine != value) { isClientMachine = value; OnAutoPropertyChanged(); } }
        }

        public string SetupTemplateDirectory
        {
            get => setupTemplateDirectory;
            set { if (setupTemplateDirectory != value) { setupTemplateDirectory = value ?? string.Empty; OnAutoPropertyChanged(); } }
        }

        public string SetupTemplateFileName
        {
            get => setupTemplateFileName;
            set { if (setupTemplateFileName != value) { setupTemplateFileName = value ?? string.Empty; OnAutoPropertyChanged(); } }
        }

        public string MachineConfigurationPath
        {
            get => machineConfigurationPath;
            set { if (machineConfigurationPath != value) { machineConfigurationPath = value ?? string.Empty; OnAutoPropertyChanged(); } }
        }

        public string ConfigurationFileName
        {
            get => configurationFileName;
            set { if (configurationFileName != value) { configurationFileName = value ?? string.Empty; OnAutoPropertyChanged(); } }
        }

        /// <summary>
        /// Picks the folder and file of the setup template.
        /// </summary>
        public ActionCommand ChangeSetupTemplateFolderCommand { get; protected set; }

        /// <summary>
        /// Picks the folder and file of the configuration template.
        /// </summary>
        public ActionCommand ChangeConfigTemplateFolderCommand { get; protected set; }

        /// <summary>
        /// Drops the chosen configuration template.
        /// </summary>
        public ActionCommand RemoveConfigFileCommand { get; protected set; }

        /// <summary>
        /// Drops the chosen setup template.
        /// </summary>
        public ActionCommand RemoveSetupFileCommand { get; protected set; }

        /// <summary>
        /// Restores the settings of the last new pattern from the inter-process data.
        /// </summary>
        public virtual void LoadIpcSettings()
        {
        }

        /// <summary>
        /// The new pattern is made for the image of the pattern element: its size is the element's.
        /// </summary>
        public void PrepareForImageToPattern(IPatternElementData patternElementData)
        {
            patternElementForImageToPattern = patternElementData;
            var state = patternElementData?.StateData;
            if (state != null)
            {
                PatternWidthInNeedles = state.NrOfNeedles;
                PatternHeightInRows = state.Rows.Count();
            }
        }

        public IPatternElementData GetPatternElementForImageToPattern() => patternElementForImageToPattern;

        public override void Cleanup()
        {
            StartConfigRefControlViewModel?.Cleanup();
            FillKnittingActionSelectorViewModel?.Cleanup();
            ColorSelectionViewModel?.Cleanup();
            base.Cleanup();
        }

        /// <summary>
        /// Makes the selectors of the dialog over the temporary project: the start setup (start,
        /// doubling, comb and clamp), the fill and the yarn colour.
        /// </summary>
        protected void Init(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            var startData = DependencyInjectionFactory.GetInstance<IStartData>();
            StartConfigRefControlViewModel = new StartConfigRefControlViewModel(patternProjectDataViewModel, startData)
            {
                KnittingTechnology = KnittingTechnology
            };
            FillKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(patternProjectDataViewModel)
            {
                ShowPatternElements = true,
                ShowEmptyEntry = false
            };
            ColorSelectionViewModel = new ColorSelectionViewModel();
            ColorSelectionViewModel.Init(patternProjectDataViewModel);
        }

        /// <summary>
        /// Creates the first order of the temporary collection with the new single pattern; false
        /// (after a message) when the order management refuses it.
        /// </summary>
        protected bool CreatePattern()
        {
            var orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();
            var initInfo = new PatternDataInitInfo
            {
                SelectedFabricType = FabricType,
                IncreasedNextPatternNumber = InterProcessData.GetIncreasedNextPatternNumber()
            };
            orderManagement.InitNewPatternData(TempPatternCollection, ref initInfo);

            var combAndClamp = StartConfigRefControlViewModel.CombAndClampSettingsViewModel;
            var startData = StartConfigRefControlViewModel.StartData;
            var creatingInfo = new SinglePatternCreatingInfo
            {
                NrOfRows = PatternHeightInRows,
                NrOfNeedles = PatternWidthInNeedles,
                CombUsage = combAndClamp.CombUsage,
                UseClamp = combAndClamp.UseClamp,
                UsePickupAfterPressOff = combAndClamp.UsePickupAfterPressOff,
                PickupAfterPressOffKnittingElement = combAndClamp.PickupAfterPressOffKnittingElement,
                IsCombThreadModule = combAndClamp.IsCombThreadModule,
                IsClampingAtCastOff = combAndClamp.IsClampingAtCastOff,
                UnevenNeedleCount = UnevenNeedleCount,
                StartData = startData,
                UseStart = !startData.StartElementKeyOrId.IsEmpty,
                RowRangeMarkKeys = startData.StartRowRangeMarkKeys,
                SelectedKnittingTechnology = KnittingTechnology,
                SelectedFabricType = FabricType,
                SetupTemplateFileName = string.IsNullOrEmpty(SetupTemplateFileName) ? null : System.IO.Path.Combine(SetupTemplateDirectory, SetupTemplateFileName),
                ConfigurationTemplateFileName = string.IsNullOrEmpty(ConfigurationFileName) ? null : System.IO.Path.Combine(MachineConfigurationPath, ConfigurationFileName)
            };
            creatingInfo.SinglePatternFilling.DefaultColorIndex = ColorSelectionViewModel.SelectedKey;
            creatingInfo.SinglePatternFilling.DefaultNeedleData = FillKnittingActionSelectorViewModel.KeyOrId;

            if (orderManagement.CreateFirstOrderWithNewSinglePattern(TempPatternCollection, ref creatingInfo, out _) != OrderErrorCode.Ok)
            {
                PhxMessageBox.Show(Translation["Error"].ToString(), Translation["Error"].ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }
    }
}
