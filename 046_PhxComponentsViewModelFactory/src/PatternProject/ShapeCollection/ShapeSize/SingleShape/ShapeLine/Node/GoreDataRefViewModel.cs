/*
 * Wraps a gore data reference for binding. Each of the four properties reads straight from the
 * wrapped data, and each setter writes back inside an edit-model-value transaction only when the
 * value differs. Notifications run the other way: the data's Changed event is turned into
 * PropertyChanged for the matching property and then passed on to ItemChanged subscribers. The
 * subscription made in the constructor lasts until Cleanup is called.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node {
    public class GoreDataRefViewModel : BindingBase, IGoreDataRefViewModel {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();


        /// <summary>
        /// Subscribes at once, so goreDataRef must not be null. The handler delegate held by the
        /// data keeps this view model reachable until Cleanup.
        /// </summary>
        public GoreDataRefViewModel(IGoreDataRef goreDataRef)
        {
            GoreData = goreDataRef;
            GoreData.Changed += OnGoreChanged;
        }


        public IGoreDataRef GoreData { get; }

        public bool IsAlignNumberOfRows {
            get => GoreData.IsAlignNumberOfRows;
            // The equality check means a no-op assignment, such as true onto true, opens no
            // transaction. The setter raises no PropertyChanged itself; any notice arrives only
            // through OnGoreChanged.
            set {
                if (IsAlignNumberOfRows != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => GoreData.IsAlignNumberOfRows = value);
            }
        }

        public bool IsBindOff {
            get => GoreData.IsBindOff;
            set {
                if (IsBindOff != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => GoreData.IsBindOff = value);
            }
        }

        public short NumberOfRowsAdditional {
            get => GoreData.NumberOfRowsAdditional;
            set {
                if (NumberOfRowsAdditional != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => GoreData.NumberOfRowsAdditional = value);
            }
        }

        public short NumberOfRowsInGore {
            get => GoreData.NumberOfRowsInGore;
            set {
                if (NumberOfRowsInGore != value)
                    TransactionManagerHelper.UseTransaction(TransactionId.TransEditModelValue, () => GoreData.NumberOfRowsInGore = value);
            }
        }

        /// <summary>
        /// Undoes the constructor's subscription and drops every ItemChanged handler, so later data
        /// changes reach neither bindings nor listeners.
        /// </summary>
        public void Cleanup()
        {
            GoreData.Changed -= OnGoreChanged;
            itemChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<GoreDataRefProperties>> ItemChanged {
            add { itemChangedUiWeakEvent.Add(value); }
            remove { itemChangedUiWeakEvent.Remove(value); }
        }

        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// A property value not named in the switch raises no PropertyChanged. Every change, listed
        /// or not, is still forwarded with the same arguments to ItemChanged, after any property
        /// notice.
        /// </summary>
        private void OnGoreChanged(object sender, EventArgs<GoreDataRefProperties> e)
        {
            switch (e.Argument) {
            case GoreDataRefProperties.IsBindOff:
                OnPropertyChanged(() => IsBindOff);
                break;
            case GoreDataRefProperties.IsAlignNumberOfRows:
                OnPropertyChanged(() => IsAlignNumberOfRows);
                break;
            case GoreDataRefProperties.NumberOfRowsInGore:
                OnPropertyChanged(() => NumberOfRowsInGore);
                break;
            case GoreDataRefProperties.NumberOfRowsAdditional:
                OnPropertyChanged(() => NumberOfRowsAdditional);
                break;
            }
            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
