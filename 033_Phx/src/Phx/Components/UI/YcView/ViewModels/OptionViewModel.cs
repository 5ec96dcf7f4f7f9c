/*
 * Holds the display options for the yarn carrier view and links ribbon commands, a background
 * editor popup and a background color to that view. It listens to the injected yarn carrier
 * options for changes and, when collapsed pattern rows are switched, asks the view's update
 * service to refresh them. The save, restore and reset commands hand the current options to the
 * shared default view settings. The background editor controller is created on first use, and
 * Cleanup must be called to detach the event handlers.
 */
using System;
using System.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.YcView.ViewModels.Options;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.YcView.ViewModels {
    public class OptionViewModel : BindingBase, ICleanup {
        private BackgroundEditorController backgroundEditorController;
        /// <summary>
        /// Backing field for IsBackgroundEditorVisible; its setter is what opens or closes the
        /// background editor, so write through the property rather than this field.
        /// </summary>
        private bool isBackgroundEditorVisible;
        private Color backgroundColor;

        public OptionViewModel(YcViewViewModel ycViewViewModel, IVmfYcViewOptionsViewModel yarnCarrierVmfRasterViewOptionsViewModel) {
            YcViewViewModel = ycViewViewModel;
            YcOptionViewModel = yarnCarrierVmfRasterViewOptionsViewModel;
            // This subscription is undone in Cleanup; without that call the options object keeps
            // this instance alive and keeps calling it.
            YcOptionViewModel.Changed += OnYcOptionViewModelChanged;
            CloseBackgroundPopupCommand = new ActionCommand(OnCloseBackgroundPopupCommandExecute);
            // The starting background is a mid gray; FromRgb makes it fully opaque.
            backgroundColor = Color.FromRgb(100, 100, 100);
            OptionManagementViewModel = Factory.GetOptionManagementViewModel();
            GeneralOptionViewModel = OptionManagementViewModel.GeneralOptionViewModel;
            ShowToolTipCommand = new ActionRibbonCommand(OnShowToolTipCommandExecute);
            // Reset, restore and save each pass the live YcOptionViewModel to
            // DefaultViewSettingsViewModel, which decides how the stored defaults and the current
            // options are exchanged.
            ResetUserViewSettingsCommand = new ActionRibbonCommand(OnResetUserViewSettingsCommandExecute) {
                LabelTranslationKey = "RasterView_Display_ResetDefaultSetting"
            };
            RestoreUserViewSettingsCommand = new ActionRibbonCommand(OnRestoreUserViewSettingsCommandExecute) {
                LabelTranslationKey = "RasterView_Display_RestoreDefaultSetting"
            };
            SaveUserViewSettingsCommand = new ActionRibbonCommand(OnSaveUserViewSettingsCommandExecute) {
                LabelTranslationKey = "RasterView_Display_SaveAsDefaultSetting"
            };
        }

        public ActionRibbonCommand ShowToolTipCommand { get; }
        public ActionRibbonCommand ResetUserViewSettingsCommand { get; }
        public ActionRibbonCommand RestoreUserViewSettingsCommand { get; }
        public ActionRibbonCommand SaveUserViewSettingsCommand { get; }
        public IVmfYcViewOptionsViewModel YcOptionViewModel { get; }
        public IGeneralOptionViewModel GeneralOptionViewModel { get; }
        public IOptionManagementViewModel OptionManagementViewModel { get; }
        public ActionCommand CloseBackgroundPopupCommand { get; }
        public YcViewViewModel YcViewViewModel { get; }

        public bool IsBackgroundEditorVisible {
            get => isBackgroundEditorVisible;
            set {
                // The equality guard makes a second false, from the close command or the Closed
                // handler while already hidden, a no-op, so Close is not called again and no extra
                // change notification is raised.
                if (IsBackgroundEditorVisible != value) {
                    isBackgroundEditorVisible = value;
                    if (IsBackgroundEditorVisible) {
                        // Reading the property here creates the controller on the first open,
                        // passing this instance to it.
                        BackgroundEditorController.Open(this);
                    } else {
                        BackgroundEditorController.Close();
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public BackgroundEditorController BackgroundEditorController {
            get {
                // Lazy creation keeps the Closed handler attached exactly once, whatever the
                // number of opens.
                if (backgroundEditorController == null) {
                    backgroundEditorController = new BackgroundEditorController();
                    backgroundEditorController.Closed += BackgroundEditorControllerOnClosed;
                }
                return backgroundEditorController;
            }
        }

        public Color BackgroundColor {
            get => backgroundColor;
            set {
                // Color is a value type, so Equals compares the channel values; setting the same
                // color raises no notification.
                if (!BackgroundColor.Equals(value)) {
                    backgroundColor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Cleanup reads the field instead of the property so that it does not create a controller
        /// only to close it.
        /// </summary>
        public void Cleanup() {
            YcOptionViewModel.Changed -= OnYcOptionViewModelChanged;
            if (backgroundEditorController != null) {
                backgroundEditorController.Close();
                // The handler is detached after Close, so any Closed event raised during Close can
                // still reset the visibility flag.
                backgroundEditorController.Closed -= BackgroundEditorControllerOnClosed;
            }
        }


        /// <summary>
        /// Only the knit-outs and yarn carrier colors flags are copied into the native display
        /// parameters.
        /// </summary>
        internal YcViewDisplayParameterCpp GetDisplayParameterCpp() {
            return new YcViewDisplayParameterCpp {
                ShowKnitOuts = YcOptionViewModel.ShowKnitOuts,
                ShowYarnCarrierColors = YcOptionViewModel.ShowYarnCarrierColors
            };
        }

        public void ViewIsReady() {
            // A NaN zoom means no zoom value is set, so the native view keeps its current zoom;
            // otherwise the double is narrowed to float for the native call.
            if (!double.IsNaN(YcOptionViewModel.Zoom)) {
                YcViewViewModel.YcViewCpp.SetZoomFactor((float)YcOptionViewModel.Zoom);
            }
        }

        private void OnSaveUserViewSettingsCommandExecute() {
            OptionManagementViewModel.DefaultViewSettingsViewModel.SetYarnCarrierOptionDefault(YcOptionViewModel);
        }

        private void OnRestoreUserViewSettingsCommandExecute() {
            OptionManagementViewModel.DefaultViewSettingsViewModel.UseYarnCarrierOptionDefault(YcOptionViewModel);
        }

        private void OnResetUserViewSettingsCommandExecute() {
            OptionManagementViewModel.DefaultViewSettingsViewModel.ResetYarnCarrierOptionDefault(YcOptionViewModel);
        }

        private void UpdateDisplayMode() {
            var d = GetDisplayParameterCpp();
            YcViewViewModel.YcViewCpp.UpdateDisplayMode(d);
            YcViewViewModel.DirectXWrapper.InvalidateAll();
            YcViewViewModel.DirectXWrapperOverviewBitmap.InvalidateAll();
            YcViewViewModel.TransformationHandler.InvalidateAll();
        }

        private void OnCloseBackgroundPopupCommandExecute() {
            IsBackgroundEditorVisible = false;
        }

        /// <summary>
        /// When the controller closes on its own, this keeps IsBackgroundEditorVisible in step with
        /// it, so bindings see the popup as hidden.
        /// </summary>
        private void BackgroundEditorControllerOnClosed(object sender, EventArgs e) {
            IsBackgroundEditorVisible = false;
        }

        private void OnShowToolTipCommandExecute() {
            // Each execution flips the flag, so the command works as a toggle.
            YcOptionViewModel.ShowToolTip = !YcOptionViewModel.ShowToolTip;
        }

        private void OnYcOptionViewModelChanged(object sender, EventArgs<RasterViewYarnCarrierOptionProperties> e) {
            // The collapsed rows option refreshes the collapsed rows; any other property is ignored
            // here.
            switch (e.Argument) {
                // (other version: the yarn carrier view options hold no background)
                // case RasterViewYarnCarrierOptionProperties.ShowBackground:
                // case RasterViewYarnCarrierOptionProperties.Background:
                    // UpdateDisplayMode();
                    // return;
                case RasterViewYarnCarrierOptionProperties.ShowCollapsedPatternRows:
                    // The refresh is delegated to the view's update service.
                    YcViewViewModel.UpdateService.UpdateShowCollapsedPatternRows();
                    break;
            }
        }
    }
}
