/*
 * Holds the display options of the debug view and forwards them to the native view object owned by
 * YcDebugViewViewModel. Changing ShowMultisampling or ColorMode rebuilds a display parameter from
 * both values, sends it to native code and invalidates the DirectX wrapper and the transformation
 * handler so the view redraws. Test values are read from native code once the view is ready. They
 * are wrapped as TestValue items that call back into UpdateTestValues on every edit, which pushes
 * the whole list back. IsBackgroundEditorVisible drives a lazily created
 * BackgroundEditorController, whose Closed event resets the flag, so the popup and the property
 * stay in step however the window is closed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Media;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Types;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.YcDebugView.ViewModels.Options;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.UI.VmControls.Helpers.Color;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;

namespace Phx.Components.UI.YcDebugView.ViewModels
{
    /// <summary>
    /// View Model for the OptionViewModel.
    /// </summary>
    public class OptionViewModel : BindingBase, ICleanup
    {
        #region Constructor
        /// <summary>
        /// Only stores the owner here: the owner creates its native view object after this
        /// constructor runs, so nothing in here may call into it yet.
        /// </summary>
        public OptionViewModel(YcDebugViewViewModel fabricViewViewModel)
        {
            this.FabricViewViewModel = fabricViewViewModel;
            this.CloseBackgroundPopupCommand = new ActionCommand(CloseBackgroundPopupCommandExecute);

            this.TestValues = new ObservableCollection<TestValue>();
            // The backing fields are written directly rather than through the setters, so
            // UpdateDisplayMode does not run while the owner's native view object is still unset.
            this.backgroundColor = Colors.Black;
            this.showMultisampling = true;
            // Option view models come from the shared factory. GeneralOptionViewModel is taken
            // from the management view model and kept for the tooltip lookups below and in the
            // owner.
            this.OptionManagementViewModel = ViewModel.Factory.GetOptionManagementViewModel();
            this.GeneralOptionViewModel = this.OptionManagementViewModel.GeneralOptionViewModel;
        }

        /// <summary>
        /// Hands the tooltip the configuration that matches the current configuration type; the
        /// owner calls this once from its constructor. Any type other than Comma, Dot or Minus
        /// returns at once and leaves the tooltip unchanged.
        /// </summary>
        internal void SetToolTipConfiguration(NeedleDataToolTipViewModel needleDataToolTipViewModel)
        {
            switch (this.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CurrentConfigurationType)
            {
                default:
                    return;
                case ToolTipConfigurationType.Comma:
                    var commaConfiguration = this.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.CommaConfigurationViewModel;
                    needleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(commaConfiguration);
                    break;
                case ToolTipConfigurationType.Dot:
                    IToolTipConfigurationViewModel dotConfiguration = this.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.DotConfigurationViewModel;
                    needleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(dotConfiguration);
                    break;
                case ToolTipConfigurationType.Minus:
                    IToolTipConfigurationViewModel minusConfiguration = this.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.MinusConfigurationViewModel;
                    needleDataToolTipViewModel.UpdateToolTipConfigurationViewModel(minusConfiguration);
                    break;
            }
        }

        #endregion Constructor

        #region Properties

        public IGeneralOptionViewModel GeneralOptionViewModel { get; }

        public IOptionManagementViewModel OptionManagementViewModel { get; }

        /// <summary>
        /// Gets the close background popup command.
        /// </summary>
        public ActionCommand CloseBackgroundPopupCommand { get; }

        /// <summary>
        /// Gets the YcDebugView view model.
        /// </summary>
        public YcDebugViewViewModel FabricViewViewModel { get; }

        public ObservableCollection<TestValue> TestValues { get; }

        private bool showMultisampling;

        /// <summary>
        /// Each real change sends both display values to native code and triggers a redraw before
        /// bindings are notified; assigning the current value does nothing.
        /// </summary>
        public bool ShowMultisampling
        {
            get => this.showMultisampling;
            set
            {
                if (ShowMultisampling != value)
                {
                    this.showMultisampling = value;
                    this.UpdateDisplayMode();
                    OnAutoPropertyChanged();
                }
            }
        }

        private ColorModeCpp colorMode;
        
        /// <summary>
        /// Same pattern as ShowMultisampling: a change re-sends the combined display parameter and
        /// redraws.
        /// </summary>
        public ColorModeCpp ColorMode
        {
            get => this.colorMode;
            set
            {
                if (ColorMode != value)
                {
                    this.colorMode = value;
                    this.UpdateDisplayMode();
                    OnAutoPropertyChanged();
                }
            }
        }

        private bool isBackgroundEditorVisible;

        /// <summary>
        /// The field is set before Open or Close runs, which stops re-entry. Example: the user
        /// closes the popup, the controller raises Closed, the handler sets this property to false,
        /// and the setter calls Close. Close then returns early because its window is already null,
        /// and the equality check blocks any further loop.
        /// </summary>
        public bool IsBackgroundEditorVisible
        {
            get => this.isBackgroundEditorVisible;
            set
            {
                if (IsBackgroundEditorVisible != value)
                {
                    this.isBackgroundEditorVisible = value;

                    if (IsBackgroundEditorVisible)
                    {
                        this.BackgroundEditorController.Open(this);
                    }
                    else
                    {
                        this.BackgroundEditorController.Close();
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        private BackgroundEditorController backgroundEditorController;

        /// <summary>
        /// Created on first access and subscribed to Closed exactly once, so repeated reads share
        /// one controller and one handler.
        /// </summary>
        public BackgroundEditorController BackgroundEditorController
        {
            get
            {
                if (this.backgroundEditorController == null)
                {
                    this.backgroundEditorController = new BackgroundEditorController();
                    this.backgroundEditorController.Closed += BackgroundEditorControllerOnClosed;
                }

                return this.backgroundEditorController;
            }
        }

        private Color backgroundColor;

        public Color BackgroundColor
        {
            get => this.backgroundColor;
            set
            {
                // Equals compares the color values, so assigning an equal color raises no
                // notification.
                if (!BackgroundColor.Equals(value))
                {
                    this.backgroundColor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Closes any open popup before unsubscribing. Close raises Closed, which resets
        /// IsBackgroundEditorVisible through the handler, and unsubscribing afterwards leaves no
        /// handler pointing back at this view model. Does nothing if the editor was never created.
        /// </summary>
        public void Cleanup()
        {
            if (this.backgroundEditorController != null)
            {
                this.backgroundEditorController.Close();
                this.backgroundEditorController.Closed -= BackgroundEditorControllerOnClosed;
            }
        }

        /// <summary>
        /// Copies the color into the backing field without raising a property change, so this call
        /// does not notify bindings of the new color.
        /// </summary>
        internal void ApplyOptions(IFabricViewOptionViewModel fabricViewOptionViewModel)
        {
            this.backgroundColor = fabricViewOptionViewModel.BackgroundColor;
        }

        /// <summary>
        /// Both properties are read each time, so native code always receives the full current
        /// display state and not only the changed value. The native update comes first so that the
        /// invalidations that follow redraw with the new mode.
        /// </summary>
        private void UpdateDisplayMode()
        {
            var yclDisplayParameter = new YcDebugViewDisplayParameterCpp
            {
                ShowMultisampling = ShowMultisampling,
                ColorMode = ColorMode
            };
            
            this.FabricViewViewModel.YcDebugViewCpp.UpdateDisplayMode(yclDisplayParameter);
            this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
            this.FabricViewViewModel.TransformationHandler.InvalidateAll();
        }

        /// <summary>
        /// Going through the property rather than the controller keeps the flag and the window in
        /// step.
        /// </summary>
        private void CloseBackgroundPopupCommandExecute()
        {
            this.IsBackgroundEditorVisible = false;
        }

        private void BackgroundEditorControllerOnClosed(object sender, EventArgs e)
        {
            IsBackgroundEditorVisible = false;
        }

        /// <summary>
        /// The owner calls this after DirectX has started, once native code can report its test
        /// values.
        /// </summary>
        public void ViewIsReady()
        {
            this.LoadTestValues();
        }

        /// <summary>
        /// Clears before refilling, so repeated calls replace the entries rather than append to
        /// them. The TestValue constructor writes its fields directly, so building the list does
        /// not trigger UpdateTestValues.
        /// </summary>
        private void LoadTestValues()
        {
            var nativeTestValues = this.FabricViewViewModel.YcDebugViewCpp.GetTestValues();
            this.TestValues.Clear();
            foreach (var nativeTestValue in nativeTestValues)
            {
                this.TestValues.Add(new TestValue(this, nativeTestValue.Value, nativeTestValue.Name, nativeTestValue.MinValue, nativeTestValue.MaxValue, nativeTestValue.LogicInteger));
            }
        }

        /// <summary>
        /// Each TestValue calls this whenever its Value changes, and every entry is sent again as a
        /// fresh native list, not just the changed one. Only the DirectX wrapper is invalidated
        /// afterwards, whereas display mode changes also invalidate the transformation handler.
        /// </summary>
        internal void UpdateTestValues()
        {
            var nativeTestValues = new List<TestValueYcDebugView>();
            foreach (var testValue in this.TestValues)
            {
                nativeTestValues.Add(new TestValueYcDebugView
                {
                    Value = testValue.Value,
                    MinValue = testValue.MinValue,
                    MaxValue = testValue.MaxValue,
                    Name = testValue.Name
                });
            }

            this.FabricViewViewModel.YcDebugViewCpp.SetTestValues(nativeTestValues);
            this.FabricViewViewModel.DirectXWrapper.InvalidateAll();
        }

        #endregion Methods
    }
}
