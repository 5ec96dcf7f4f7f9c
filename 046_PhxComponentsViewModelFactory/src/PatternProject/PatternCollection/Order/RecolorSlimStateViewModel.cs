using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Extensions;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order
{
    /// <summary>
    /// View model of the recolor slim state of an order and its yarn carrier tables.
    /// </summary>
    public class RecolorSlimStateViewModel : BindingBase, IRecolorSlimStateViewModel
    {
        #region Members


        /// <summary>
        /// Needed for out of date check.
        /// Every pattern has a global Watermark, that is transferred to the Design-State(s) to track design changes.
        /// Theses watermarks are copied during State creation, and checked against current pattern data to determine if out of date.
        /// </summary>
        private ulong[] watermarks = default(ulong[]);


        /// <summary>
        /// Hold information, if the current state is out of date and need an update.
        /// </summary>
        private bool isOutOfDate = default(bool);

        /// <summary>
        /// Weak event dispatcher for IsOutOfDate event
        /// </summary>
        private readonly UiWeakEvent isOutOfDateWeakEvent = new UiWeakEvent("RecolorSlimStateViewModel IsOutOfDate Change Event");

        /// <summary>
        /// Weak event dispatcher for the Reload event, fired by UpdateState after the state object
        /// has been replaced.
        /// </summary>
        private readonly UiWeakEvent reloadWeakEvent = new UiWeakEvent("RecolorSlimStateViewModel Reload Change Event");

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="orderDataViewModel"></param>
        /// <param name="recolorSlimStateData"></param>
        public RecolorSlimStateViewModel(OrderDataViewModel orderDataViewModel, IRecolorSlimStateData recolorSlimStateData)
        {
            OrderDataViewModel = orderDataViewModel;
            RecolorSlimState = recolorSlimStateData;

            //Design inspection for out of date check
            watermarks = orderDataViewModel.SinglePatternCollection.Select(itm => itm.DesignState.Watermark).ToArray();
            // Subscribed here and detached in Cleanup; the collection must hold the same patterns
            // then, or a handler stays attached.
            orderDataViewModel.SinglePatternCollection.ForEach(itm => itm.DesignState.PropertyChanged += OnDesignStateChanged);

            // The tables are built once from the initial state; UpdateState does not rebuild them,
            // it only fires Reload.
            TableYcViewModel = new TableYcViewModel(orderDataViewModel, RecolorSlimState.TableYcRecolor);
            TableMultiSystemYarnCarrierViewModel = new TableMultiSystemYarnCarrierViewModel(orderDataViewModel, RecolorSlimState.TableMultiSystemYarnCarrierRecolor);
            TablePlatingYarnCarrierViewModel = new TablePlatingYarnCarrierViewModel(orderDataViewModel, RecolorSlimState.TablePlatingYarnCarrierRecolor);
        }

        #region Interface IRecolorSlimStateViewModel

        #region Interface ICleanup
        /// <inheritdoc/>
        public void Cleanup()
        {
            // Mirrors the subscription in the constructor so the design states no longer reference
            // this view model.
            OrderDataViewModel.SinglePatternCollection.ForEach(itm => itm.DesignState.PropertyChanged -= OnDesignStateChanged);

            ((ICleanup)TableYcViewModel).Cleanup();
            ((ICleanup)TableMultiSystemYarnCarrierViewModel).Cleanup();
            ((ICleanup)TablePlatingYarnCarrierViewModel).Cleanup();


            // Clearing the dispatchers last means no handler runs after the tables are cleaned up.
            isOutOfDateWeakEvent.Clear();
            reloadWeakEvent.Clear();
        }

        #endregion

        #region IOut of date

        /// <inheritdoc/>
        public event EventHandler<EventArgs<bool>> OutOfDateChanged
        {
            add { isOutOfDateWeakEvent.Add(value); }
            remove { isOutOfDateWeakEvent.Remove(value); }
        }

        /// <inheritdoc/>
        public event EventHandler<System.EventArgs> Reload
        {
            add { reloadWeakEvent.Add(value); }
            remove { reloadWeakEvent.Remove(value); }
        }

        /// <inheritdoc/>
        public bool IsOutOfDate
        {
            get { return isOutOfDate; }
            set
            {
                // The event and the property change notification are raised only on a real change,
                // so assigning the same value is silent.
                if (IsOutOfDate != value)
                {
                    isOutOfDate = value;
                    isOutOfDateWeakEvent.FireEvent(this, new EventArgs<bool>(value));
                    OnAutoPropertyChanged();
                }
            }
        }
        #endregion


        /// <inheritdoc/>
        public IOrderDataViewModel OrderDataViewModel { get; }

        /// <inheritdoc/>
        public IRecolorSlimStateData RecolorSlimState { get; private set; }


        /// <inheritdoc/>
        public RecolorSlimStateInformation StateInformation { get { return RecolorSlimState.StateInformation; } }


        /// <inheritdoc/>
        public ITableMultiSystemYarnCarrierViewModel TableMultiSystemYarnCarrierViewModel { get; private set; }

        /// <inheritdoc/>
        public ITablePlatingYarnCarrierViewModel TablePlatingYarnCarrierViewModel { get; private set; }

        /// <inheritdoc/>
        public ITableYcViewModel TableYcViewModel { get; private set; }

        #region Implementation ICanLanguageChange
        /// <inheritdoc/>
        public void ChangeLanguage()
        {
            ((TableYcViewModel)TableYcViewModel).ChangeLanguage();
            ((TableMultiSystemYarnCarrierViewModel)TableMultiSystemYarnCarrierViewModel).ChangeLanguage();
            ((TablePlatingYarnCarrierViewModel)TablePlatingYarnCarrierViewModel).ChangeLanguage();
        }
        #endregion

        #region Out of date support


        /// <inheritdoc/>
        public void ResetOutOfDate()
        {
            //Reset Design signature
            watermarks = OrderDataViewModel.SinglePatternCollection.Select(itm => itm.DesignState.Watermark).ToArray();

            //Clear info
            IsOutOfDate = false;
        }

        private void OnDesignStateChanged(object sender, EventArgs<string> e)
        {
            // Only watermark changes count; other property changes on a design state never mark
            // the order out of date.
            if (e.Argument == nameof(IStateDataBase.Watermark))
            {
                CheckOutOfDate();
            }
        }

        /// <summary>
        /// Change detection. If the Watermarks of the design states differ from the store ones, the state is considered as out of date.
        /// The value changes sets the IsOutOfDate property.
        /// </summary>
        private void CheckOutOfDate()
        {
            // Once out of date the flag stays set until ResetOutOfDate; further watermark changes
            // are ignored, even ones that restore the stored values.
            if (IsOutOfDate == false)
            {
                var currentWatermarks = OrderDataViewModel.SinglePatternCollection.Select(itm => itm.DesignState.Watermark).ToArray();
                // A different pattern count always counts as a change; for example, 3 stored
                // watermarks against 4 current ones gives out of date without comparing values.
                var isChanged = true;
                if (watermarks.Length == currentWatermarks.Length)
                {
                    isChanged = false;
                    for (var index = 0; index < watermarks.Length; index++)
                    {
                        // Stops at the first differing index; with stored {5, 7} and current {5,
                        // 8} the loop breaks at index 1.
                        isChanged = watermarks[index] != currentWatermarks[index];

                        if (isChanged == true)
                        {
                            break;
                        }
                    }
                }

                IsOutOfDate = isChanged;
            }
        }

        #endregion

        /// <summary>
        /// Replaces the old state with the given recolor slim state.
        /// </summary>
        /// <param name="recolorSlimState"></param>
        public void UpdateState(IRecolorSlimStateData recolorSlimState)
        {
            // Watermarks and the out of date flag are left as they are; listeners to Reload are
            // expected to reread the state.
            RecolorSlimState = recolorSlimState;

            reloadWeakEvent.FireEvent(this, new System.EventArgs());
        }

        #endregion
    }
}
