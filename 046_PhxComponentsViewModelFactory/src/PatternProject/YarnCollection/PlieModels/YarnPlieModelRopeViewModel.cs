/*
 * Presents one rope-model plie data object to the UI. Each getter reads straight from the data.
 * Each setter ignores a value equal to the current one and otherwise writes the data inside a
 * default-change transaction, passing the write through the parent plie view model's UpdateYarn.
 * Change notification does not come from the setters. The data raises Changed, and
 * OnPlieModelChanged turns that into property notifications, re-raises it to this view model's own
 * listeners and reports it to the parent. The constructor subscribes to the data, so Cleanup must
 * be called to end that subscription.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels
{
    public class YarnPlieModelRopeViewModel : BindingBase, IYarnPlieModelRopeViewModel, ICleanup
    {
        /// <summary>
        /// Listeners of Changed are stored here, not in an ordinary delegate field; the event's add
        /// and remove only forward to it.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The handler attached here stays attached until Cleanup.
        /// </summary>
        public YarnPlieModelRopeViewModel(YarnPlieViewModel parentViewModel, IYarnPlieModelRopeData plieModel)
        {
            ParentViewModel = parentViewModel;
            PlieModel = plieModel;
            PlieModel.Changed += OnPlieModelChanged;
        }

        public IYarnPlieModelRopeData PlieModel { get; }

        public YarnPlieViewModel ParentViewModel { get; }

        public event EventHandler<EventArgs<YarnPlieModelRopeDataProperties>> Changed
        {
            add => changedUiWeakEvent.Add(value);

            remove => changedUiWeakEvent.Remove(value);
        }

        public float FibreThickness
        {
            get
            {
                return PlieModel.FibreThickness;
            }

            set
            {
                // Writing back the current value opens no transaction and touches no data.
                if (!FibreThickness.Equals(value))
                {
                    // The order is transaction first, then the parent's UpdateYarn, then the data
                    // write. PropertyChanged follows only once the data reports the change.
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.DefaultChangeValue, () => UpdateYarn(() => PlieModel.FibreThickness = value));
                }
            }
        }

        public float Radius
        {
            get
            {
                return PlieModel.Radius;
            }

            set
            {
                if (!Radius.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.DefaultChangeValue, () => UpdateYarn(() => PlieModel.Radius = value));
                }
            }
        }

        /// <summary>
        /// Percent view of the stored radius: a stored 0.25 reads as 25, and setting 40 stores 0.4.
        /// </summary>
        public float RadiusInPercent
        {
            get
            {
                return PlieModel.Radius * 100.0f;
            }

            set
            {
                if (!RadiusInPercent.Equals(value))
                {
                    var newValue = value / 100.0f;
                    // Going through the Radius setter gives the write the same transaction and
                    // UpdateYarn path, plus a second equality check on the fractional value.
                    Radius = newValue;
                }
            }
        }

        public int FibreRotationPerTotalTexture
        {
            get
            {
                return PlieModel.FibreRotationPerTotalTexture;
            }

            set
            {
                if (FibreRotationPerTotalTexture != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.DefaultChangeValue,
                        () => UpdateYarn(() => PlieModel.FibreRotationPerTotalTexture = value));
                }
            }
        }

        public bool InvertRotationDirection
        {
            get
            {
                return PlieModel.InvertRotationDirection;
            }

            set
            {
                if (InvertRotationDirection != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.DefaultChangeValue,
                        () => UpdateYarn(() => PlieModel.InvertRotationDirection = value));
                }
            }
        }

        public ushort NumberOfLines
        {
            get
            {
                return PlieModel.NumberOfLines;
            }

            set
            {
                if (NumberOfLines != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.DefaultChangeValue, () => UpdateYarn(() => PlieModel.NumberOfLines = value));
                }
            }
        }

        public float CenterDistance
        {
            get
            {
                return PlieModel.CenterDistance;
            }

            set
            {
                if (!CenterDistance.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.DefaultChangeValue,
                        () => UpdateYarn(() => PlieModel.CenterDistance = value));
                }
            }
        }

        public void Cleanup()
        {
            // Without this, the data would keep calling this view model after it has been
            // discarded.
            PlieModel.Changed -= OnPlieModelChanged;
        }

        private void UpdateYarn(Action action)
        {
            // Every setter's data write reaches the data only through this call.
            ParentViewModel.UpdateYarn(action);
        }

        private void OnPlieModelChanged(object sender, EventArgs<YarnPlieModelRopeDataProperties> e)
        {
            switch (e.Argument)
            {
                case YarnPlieModelRopeDataProperties.FibreThickness:
                    OnPropertyChanged(() => FibreThickness);
                    break;
                case YarnPlieModelRopeDataProperties.FibreRotationPerTotalTexture:
                    OnPropertyChanged(() => FibreRotationPerTotalTexture);
                    break;
                case YarnPlieModelRopeDataProperties.NumberOfLines:
                    OnPropertyChanged(() => NumberOfLines);
                    break;
                case YarnPlieModelRopeDataProperties.CenterDistance:
                    OnPropertyChanged(() => CenterDistance);
                    break;
                case YarnPlieModelRopeDataProperties.Radius:
                    // RadiusInPercent is derived from Radius, so both bindings are refreshed
                    // together.
                    OnPropertyChanged(() => Radius);
                    OnPropertyChanged(() => RadiusInPercent);
                    break;
                case YarnPlieModelRopeDataProperties.InvertRotationDirection:
                    OnPropertyChanged(() => InvertRotationDirection);
                    break;
            }

            // This fires for every argument, including values that match no case above.
            changedUiWeakEvent.FireEvent(this, new EventArgs<YarnPlieModelRopeDataProperties>(e.Argument));
            // The parent learns of the change last, after local bindings and listeners.
            ParentViewModel.PlieModelChanged(e.Argument);
        }
    }
}
