/*
 * Sets up a Jacquard raster view model. On construction it rewrites the comma and minus
 * symbol-view tooltip configurations so that each gets a single new item showing the needle-data
 * symbol. It expects Jacquard view options: InitViewOptionsViewModel wraps them in a
 * JacquardViewOptionsViewModel before base initialization, and the typed properties read the same
 * base-held options back. It also exposes a ribbon command for creating a McJacquard from the
 * current selection, which is enabled only while state data exists and is selected.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Phx.Components.Business.Importers;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.UI.RasterViews;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.Views;
using Phx.Components.UI.RasterViews.ViewModels;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.ViewModels
{
    public class JacquardViewViewModel : PatternElementViewViewModelBase, IHotkeyConfigurationMcJacqardDrawingView
    {
        /// <summary>
        /// Existing tooltip items are removed before the new one is added, so the symbol item is
        /// not appended after earlier entries.
        /// </summary>
        public JacquardViewViewModel(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfJacquardViewOptionsViewModel vmfPatternElementViewBaseOptionViewModel) : base(patternElementStateDataViewModel, vmfPatternElementViewBaseOptionViewModel)
        {
            // initializes the ToolTip settings for the Jacquard Views
            IToolTipConfigurationViewModel commaConfigurationViewModel = ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CommaConfigurationViewModel;
            // The loop iterates a ToList snapshot, so RemoveItem does not change the sequence
            // being enumerated.
            foreach (IToolTipConfigurationItemViewModel configurationItemViewModel in commaConfigurationViewModel.ToolTipConfigurationCollection.ToList())
            {
                commaConfigurationViewModel.RemoveItem(configurationItemViewModel);
            }
            IToolTipConfigurationItemViewModel newMcKapConfigItemViewModel = commaConfigurationViewModel.CreateItem();
            // Category and type are set before AddItem, so the item enters the collection already
            // configured.
            newMcKapConfigItemViewModel.Category = ToolTipConfigurationCategory.NeedleData;
            newMcKapConfigItemViewModel.Type = ToolTipConfigurationNeedleKind.Symbol;
            commaConfigurationViewModel.AddItem(newMcKapConfigItemViewModel);

            // The minus configuration gets the same clear-then-add steps, reusing the item
            // variable.
            IToolTipConfigurationViewModel minusConfigurationViewModel = ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.MinusConfigurationViewModel;
            foreach (IToolTipConfigurationItemViewModel configurationItemViewModel in minusConfigurationViewModel.ToolTipConfigurationCollection.ToList())
            {
                minusConfigurationViewModel.RemoveItem(configurationItemViewModel);
            }
            newMcKapConfigItemViewModel = minusConfigurationViewModel.CreateItem();
            newMcKapConfigItemViewModel.Category = ToolTipConfigurationCategory.NeedleData;
            newMcKapConfigItemViewModel.Type = ToolTipConfigurationNeedleKind.Symbol;
            minusConfigurationViewModel.AddItem(newMcKapConfigItemViewModel);
        }


        public JacquardViewOptionsViewModel JacquardViewOptionsViewModel
        {
            // The as cast yields null when the base holds options of another type. The setter
            // writes the same base property that the getter reads.
            get { return RasterViewOptionsViewModelBase as JacquardViewOptionsViewModel; }
            set { RasterViewOptionsViewModelBase = value; }
        }

        /// <summary>
        /// Command which creates a McJacquard from the current selection. With this command a new McJacquard
        /// which is based on the selection will be opened in a separate application.
        /// </summary>
        public ActionRibbonCommand OpenNewMcJacquardDialogFromSelectionCommand =>
            new ActionRibbonCommand(() => OnCreateMcJacquardFromSelectionCommandExecute(), (o) => OnOpenCreateMcJacquardDialogCanExecute(), true)
            {
                LabelTranslationKey = "SymbolView_ContextMenu_CreateMcJacquardFromSelection",
                HelpTopic = HelpTopicId.Ribbon_Shape_McJarq_New
            };

        public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        {
            // Only Jacquard option view models are wrapped here. Any other type skips the wrapping
            // and goes straight to base initialization.
            if (vmfRasterViewBaseOptionsViewModel is IVmfJacquardViewOptionsViewModel vmfJacquardViewOptionsViewModel)
            {
                JacquardViewOptionsViewModel = new JacquardViewOptionsViewModel(this, vmfJacquardViewOptionsViewModel);
            }

            base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
        }

        /// <summary>
        /// This hides the base property with a direct cast, so a non-Jacquard value throws
        /// InvalidCastException while null stays null.
        /// </summary>
        public new IVmfJacquardViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => (IVmfJacquardViewOptionsViewModel)base.VmfRasterViewOptionsBaseViewModel;

        protected void OnCreateMcJacquardFromSelectionCommandExecute()
        {
            if (false /* StateData.StateKind == StateKind.Preview (other version) */ || false /* StateData.StateKind == StateKind.Modular (other version) */)
            {
                (IPatternElementData mcJacquard, _) = CreatePatternElementFromSelection(false);
                if (mcJacquard != null)
                {
                    DependencyInjectionFactory.GetInstance<IStorageSchema>().LoadLatestSchema();
                    string accessDatabasePath = ApplicationSettings.Directories.TempDirectory + "NewMcJacFromSelection_Temp.jac";
                    if (DependencyInjectionFactory.GetInstance<IMcJacImportExport>().ExportMcJac(mcJacquard.StateData, accessDatabasePath, false))
                    {
                        ProcessStarter.StartPhxApp("-" + StartOptions.MCJAC + " " + accessDatabasePath);
                    }
                }
            }
        }

        /// <summary>
        /// Disabled when there is no state data, since the execute method dereferences
        /// StateData.
        /// </summary>
        protected bool OnOpenCreateMcJacquardDialogCanExecute()
        {
            // Short-circuit evaluation keeps IsSelected from being read on null. Loaded state data
            // with nothing selected returns false and disables the command.
            return StateData != null && StateData.IsSelected;
        }
    }
}
