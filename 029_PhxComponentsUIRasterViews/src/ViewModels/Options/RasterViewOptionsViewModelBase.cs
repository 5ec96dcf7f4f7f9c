/*
 * Serves as the shared base for raster view option view models. It links a raster view to the
 * objects that hold its settings, works out which optional rear bars the view can show, and
 * exposes ribbon commands to reset, load and save user view settings. The constructor builds the
 * display parameter view model, fetches the option management view model from the factory and sets
 * the bar availability flags once. Derived classes supply the load, save, reset and cleanup
 * behaviour through the abstract members.
 */
using System.Windows;
using System.Windows.Forms;
using Phx.Components.UI.RasterViews.ViewModels.Options.DisplayParameter;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.Data.ControlData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.DataGridView.ViewModels;
using Phx.Components.UI.ImageDisplay;
using Phx.Components.UI.ImageDisplay.Basic;
using Phx.Components.UI.ImageDisplay.Plugins;
using Phx.Components.UI.ImageDisplay.Plugins.EditorPlugins;
using Phx.Components.UI.ImageDisplay.Plugins.ToolTipPlugins;
using Phx.Components.UI.ImageDisplay.Plugins.ToolTipPlugins.SymbolToolTipPlugin;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ShapeControl.Plugins;
using Phx.Components.UI.ShapeControl.Sketches;
using Phx.Components.UI.ShapeControl.Sketches.Properties;
using Phx.Components.UI.ShapeControl.Sketches.Shapes;
using Phx.Components.UI.BasicControls.ActionCommands.Base;
using Phx.Components.Utils.Infrastructure;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Framework;
using Rectangle = System.Drawing.Rectangle;

namespace Phx.Components.UI.RasterViews.ViewModels.Options
{
    public abstract class RasterViewOptionsViewModelBase : BindingBase, ICleanup
    {
        public DisplayParameterControlViewModel DisplayParameterControlViewModel { get; }

        public RasterViewViewModel RasterViewViewModel { get; }

        public IGeneralOptionViewModel GeneralOptionViewModel { get; }

        private bool isSecondStitchLengthBarAvailable;
        /// <summary>
        /// Bindable flag for the second stitch length bar. The setter returns early on an unchanged
        /// value, so OnAutoPropertyChanged fires only on a real change; for example, setting false
        /// while it is already false raises nothing.
        /// </summary>
        public bool IsSecondStitchLengthBarAvailable
        {
            get { return isSecondStitchLengthBarAvailable; }
            set
            {
                if (IsSecondStitchLengthBarAvailable == value)
                {
                    return;
                }
                isSecondStitchLengthBarAvailable = value;
                OnAutoPropertyChanged();
            }
        }
        
        private bool warpNeedleBarAvailable;

        /// <summary>
        /// Follows the same compare-then-notify pattern as IsSecondStitchLengthBarAvailable and is
        /// decided in the constructor.
        /// </summary>
        public bool IsWarpNeedleBarAvailable
        {
            get { return warpNeedleBarAvailable; }
            set
            {
                if (warpNeedleBarAvailable == value)
                {
                    return;
                }
                warpNeedleBarAvailable = value;
                OnAutoPropertyChanged();
            }
        }

        public IOptionManagementViewModel OptionManagementViewModel { get; }

        /// <summary>
        /// The protected setter lets derived classes replace the options object after construction;
        /// the constructor first assigns it from its argument.
        /// </summary>
        public IVmfRasterViewBaseOptionsViewModel VmfRasterViewBaseOptionsViewModel { get; protected set; }

        private ActionRibbonCommand resetUserViewSettingsCommand;

        /// <summary>
        /// Created on first read and then cached, so every binding shares one instance; executing
        /// it runs the derived class's OnResetUserViewSettingsCommandExecute.
        /// </summary>
        public ActionRibbonCommand ResetUserViewSettingsCommand
        {
            get
            {
                if (resetUserViewSettingsCommand == null)
                {
                    resetUserViewSettingsCommand = new ActionRibbonCommand(OnResetUserViewSettingsCommandExecute) { LabelTranslationKey = "ViewOptionsCommand_Reset" };
                }
                return resetUserViewSettingsCommand;
            }
        }

        private ActionRibbonCommand restoreUserViewSettingsCommand;

        /// <summary>
        /// Built lazily like the reset command, but it uses the load label key and runs
        /// OnLoadUserViewSettingsCommandExecute.
        /// </summary>
        public ActionRibbonCommand RestoreUserViewSettingsCommand
        {
            get
            {
                if (restoreUserViewSettingsCommand == null)
                {
                    restoreUserViewSettingsCommand = new ActionRibbonCommand(OnLoadUserViewSettingsCommandExecute) { LabelTranslationKey = "ViewOptionsCommand_Load" };
                }
                return restoreUserViewSettingsCommand;
            }
        }

        private ActionRibbonCommand saveUserViewSettingsCommand;

        /// <summary>
        /// Built lazily and cached; it runs the derived class's
        /// OnSaveUserViewSettingsCommandExecute.
        /// </summary>
        public ActionRibbonCommand SaveUserViewSettingsCommand
        {
            get
            {
                if (saveUserViewSettingsCommand == null)
                {
                    saveUserViewSettingsCommand = new ActionRibbonCommand(OnSaveUserViewSettingsCommandExecute) { LabelTranslationKey = "ViewOptionsCommand_Save" };
                }
                return saveUserViewSettingsCommand;
            }
        }
        
        protected RasterViewOptionsViewModelBase(RasterViewViewModel rasterViewViewModel, IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
        {
            RasterViewViewModel = rasterViewViewModel;
            VmfRasterViewBaseOptionsViewModel = vmfRasterViewBaseOptionsViewModel;

            // This receives this while OptionManagementViewModel and GeneralOptionViewModel are
            // still unset, so anything it reads from them during its own construction sees null.
            DisplayParameterControlViewModel = new DisplayParameterControlViewModel(this);
            
            OptionManagementViewModel = Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel();
            // GeneralOptionViewModel is taken from the factory-provided option management view
            // model, so both refer to the same general options.
            GeneralOptionViewModel = OptionManagementViewModel.GeneralOptionViewModel;

            if (false /* (RasterViewViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null) && RasterViewViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.IsControlDataAvailable(ControlDataKind.RearBarWarpNeedleHeight) (other version) */)
            {
                IsWarpNeedleBarAvailable = true;
            }
            else
            {
                IsWarpNeedleBarAvailable = false;
            }

            // The as cast gives null for any other view type, and the null check rules that case
            // out. Warp becomes available only for a CaViewViewModel, with the Warp feature
            // enabled, whose ColorArrangeElementData supports warp.
            var caViewViewModel = RasterViewViewModel as CaViewViewModel;

            if (caViewViewModel != null && Framework.Features.IsFeatureEnabled(FeatureKind.Warp) && caViewViewModel.ColorArrangeElementData.IsWarpSupported)
            {
                IsWarpNeedleBarAvailable = true;
            }

            // A CaMaKeViewViewModel gets the second stitch length bar; for any other view the flag
            // ends up false.
            if (RasterViewViewModel is CaMaKeViewViewModel)
            {
                IsSecondStitchLengthBarAvailable = true;
            }
            else if(false /* (RasterViewViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null) && RasterViewViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.IsControlDataAvailable(ControlDataKind.SecondStitchLengthUpperExcess) (other version) */)
            {
                IsSecondStitchLengthBarAvailable = true;
            }
            else
            {
                IsSecondStitchLengthBarAvailable = false;
            }
            
        }
        
        /// <summary>
        /// Abstract, so each derived class defines how it releases what it holds.
        /// </summary>
        public abstract void Cleanup();
        
        /// <summary>
        /// Virtual so that derived classes can close further popups; the base only hides the
        /// display parameter editor.
        /// </summary>
        public virtual void ClosePopups()
        {
            DisplayParameterControlViewModel.IsDisplayParameterEditorVisible = false;
        }

        public void HandleHotKey(HotkeyActions action)
        {
            switch (action)
            {
                // (other version: ToolTipConfigurationType holds no Detailed, DetailedDriving or Simple)
                // case HotkeyActions.DetailedToolTip:
                    // SetToolTip(ToolTipConfigurationType.Detailed);
                    // break;
                // case HotkeyActions.DetailedDrivingToolTip:
                    // SetToolTip(ToolTipConfigurationType.DetailedDriving);
                    // break;
                // case HotkeyActions.SimpleToolTip:
                    // SetToolTip(ToolTipConfigurationType.Simple);
                    // break;
            }

        }

        /// <summary>
        /// Toggles the symbol view tooltip per configuration type. If it is active with another
        /// type, only the type changes. If it is active with the same type, it is turned off. If it
        /// is inactive, the type is set before activation, so the tooltip turns on already using
        /// that type.
        /// </summary>
        private void SetToolTip(ToolTipConfigurationType type)
        {
            ISymbolViewToolTipOptionViewModel optionViewModel = GeneralOptionViewModel.SymbolViewToolTipOptionViewModel;
            if (optionViewModel.IsSymbolViewToolTipActive)
            {
                if (optionViewModel.CurrentConfigurationType != type)
                {
                    optionViewModel.CurrentConfigurationType = type;
                    return;
                }

                optionViewModel.IsSymbolViewToolTipActive = false;
                return;
            }

            optionViewModel.CurrentConfigurationType = type;
            optionViewModel.IsSymbolViewToolTipActive = true;
        }

        /// <summary>
        /// Derived classes push the stored option values onto the raster view here.
        /// </summary>
        public abstract void LoadOptions();
        protected abstract void OnLoadUserViewSettingsCommandExecute();
        protected abstract void OnResetUserViewSettingsCommandExecute();
        protected abstract void OnSaveUserViewSettingsCommandExecute();
    }
}
