/*
 * Presents a machine band take-down attribute to the UI and keeps the take-down icons and titles
 * in step with its IsEnabled flag. The constructor subscribes to the attribute's DataChanged event
 * and builds the icons once. Each later change is relayed as a property notification and as an
 * AttributeChanged event. Writes to IsEnabled go through a transaction; the setter itself raises
 * nothing, so the view is refreshed only from DataChanged. UpdateMachineData moves the
 * subscription to a new attribute instance, and Cleanup removes it, because the attribute's event
 * keeps a reference to this object through the handler.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.ControlKind;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Machine.Attribute
{
    public class MachineBandTakeDownViewModel : BindingBase, IMachineBandTakeDownViewModel
    {
        /// <summary>
        /// Backing store for the AttributeChanged subscribers; Cleanup empties it.
        /// </summary>
        private readonly UiWeakEvent _attributeChangedUiWeakEvent = new UiWeakEvent();

        public MachineBandTakeDownViewModel(MachineDataViewModel parentViewModel, IMcAttribBandTakeDown dataAttribute)
        {
            // ParentViewModel must be set before the icon update below, because
            // UpdateTakeDownIconsAndText walks three levels up from it to reach the table view
            // model.
            ParentViewModel = parentViewModel;
            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;

            // Builds icons and text from the initial IsEnabled value, because the handler
            // subscribed above only runs on later changes.
            UpdateTakeDownIconsAndText();
        }

        public MachineDataViewModel ParentViewModel { get; }

        public void Cleanup()
        {
            // Unsubscribing stops the attribute from calling back into a view model that is being
            // discarded, and stops the attribute from keeping it alive.
            DataAttribute.DataChanged -= OnDataAttributeChanged;
            _attributeChangedUiWeakEvent.Clear();
        }

        #region IMcAttribBandTakeDown Members

        /// <summary>
        /// Gets the data attribute interface.
        /// </summary>
        public IMcAttribBandTakeDown DataAttribute { get; private set; }

        /// <summary>
        /// returns if is available (value from machine section)
        /// </summary>
        public bool IsAvailable
        {
            get { return DataAttribute.IsAvailable; }
        }

        /// <summary>
        /// If true, take down mode is enabled
        /// </summary>
        public bool IsEnabled
        {
            get 
            { 
                return DataAttribute.IsEnabled; 
            }
            set
            {
                // Equal values skip the transaction, so rebinding the current value records no
                // modification.
                if (IsEnabled != value)
                {
                    // No PropertyChanged is raised here; the notification and the icon refresh
                    // come from OnDataAttributeChanged once the attribute reports IsEnabled.
                    TransactionManagerHelper.UseTransaction(TransactionId.MachineDataModification,
                        () => DataAttribute.IsEnabled = value);
                }
            }
        }

        public int TypeId => DataAttribute.TypeId;
        #endregion

        #region System.ComponentModel.INotifyPropertyChanged Members

        public event EventHandler<EventArgs<BandTakeDownProperties>> AttributeChanged
        {
            add { _attributeChangedUiWeakEvent.Add(value); }
            remove { _attributeChangedUiWeakEvent.Remove(value); }
        }

        /// <summary>
        /// Chooses resource keys by IsEnabled. True gives "BandTakeDown16", "BandTakeDown16_White"
        /// and the WBF title key; false gives the MainTakeDown16 pair and the WMF title key. The
        /// same keys are then pushed to a tooltip item, a raster image item and the table take-down
        /// view model, each only when it is found.
        /// </summary>
        internal void UpdateTakeDownIconsAndText()
        {
            IRasterImageControlDataKindViewModel rasterImageControlDataKindViewModel =
                ViewModel.Factory.GetRasterImageControlDataKindViewModel();

            IToolTipConfigurationControlKindViewModel toolTipConfigurationControlKindViewModel =
                ViewModel.Factory.GetToolTipConfigurationControlKindViewModel();

            string wbfImageKey = (IsEnabled) ? "BandTakeDown16" : "MainTakeDown16";
            string wbfLightImageKey = (IsEnabled) ? "BandTakeDown16_White" : "MainTakeDown16_White";

            string symbolViewToolTipWbfTitleKey = (IsEnabled) ? "SymbolView_Tooltip_TitleWazTypeWBF" : "SymbolView_Tooltip_TitleWazTypeWMF";

            ToolTipConfigurationControlKindItemViewModel toolTipItem = toolTipConfigurationControlKindViewModel.Items.FirstOrDefault(itm => false /* itm.Value == ToolTipConfigurationControlKind.TakeDown_Miete170xWBFWMF: other version */) as ToolTipConfigurationControlKindItemViewModel;

            if (toolTipItem != null)
            {
                toolTipItem.SetIconResource(wbfImageKey, wbfLightImageKey);
                toolTipItem.SetDisplayNameResource(symbolViewToolTipWbfTitleKey);
                toolTipItem.SetShortDisplayText(IsEnabled ? "WBF" : "WMF");
            }

            RasterImageControlDataKindItemViewModel rasterImageControlDataKindItem =
                rasterImageControlDataKindViewModel.Items.FirstOrDefault(itm => false /* itm.Value == RasterImageControlDataKind.Miete163x60: other version */) as RasterImageControlDataKindItemViewModel;

            if (rasterImageControlDataKindItem != null)
            {
                rasterImageControlDataKindItem.SetIconResource(wbfImageKey, wbfLightImageKey);
                rasterImageControlDataKindItem.SetDisplayNameResource(symbolViewToolTipWbfTitleKey);
            }

            // Update image in table

            TableTakeDownMainViewModel teableTakedown =
                ParentViewModel.ParentViewModel.ParentViewModel.TableTakeDownMainViewModel as TableTakeDownMainViewModel;

            // The as cast yields null when the table view model is another implementation, and the
            // table is then left unchanged.
            if (teableTakedown != null)
            {
                teableTakedown.SetIconResource(wbfImageKey, wbfLightImageKey);
                teableTakedown.SetDisplayNameResource(symbolViewToolTipWbfTitleKey);
            }
        }

        private void OnDataAttributeChanged(object sender, EventArgs<BandTakeDownProperties> e)
        {
            // Only IsEnabled affects the icons and text; other properties are just relayed below.
            if (e.Argument == BandTakeDownProperties.IsEnabled)
            {
                OnPropertyChanged(() => IsEnabled);
                UpdateTakeDownIconsAndText();
            }
            // Forwards every property change, IsEnabled included, with this view model as sender,
            // so listeners receive the wrapper rather than the data attribute.
            _attributeChangedUiWeakEvent.FireEvent(this, new EventArgs<BandTakeDownProperties>(e.Argument));
        }

        #endregion

        /// <summary>
        /// Updates the using data attribute instance.
        /// </summary>
        /// <param name="dataAttribute">Data attribute.</param>
        public void UpdateMachineData(IMcAttribBandTakeDown dataAttribute)
        {
            // Detaches from the old attribute first; otherwise its changes would still reach this
            // view model and keep it alive.
            DataAttribute.DataChanged -= OnDataAttributeChanged;

            DataAttribute = dataAttribute;

            DataAttribute.DataChanged += OnDataAttributeChanged;

            // Every getter now reads the new attribute, so all properties are re-notified. No
            // AttributeChanged event is fired for the swap.
            OnAllPropertiesChanged();

            // Rebuilds the icons because the new attribute's IsEnabled may differ, and swapping
            // instances raises no DataChanged.
            UpdateTakeDownIconsAndText();
        }
    }
}
