/*
 * Binds one start parameter of a plie (its index, start angle and center distance) to the data it
 * wraps. Edits go through transactions. The data's Changed event is turned into property-changed
 * notices, a forwarded Changed event, and a PlieStartChanged call on the parent that passes this
 * instance. Cleanup removes the data subscription.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieParameter
{
    public class PlieStartParameterViewModel : BindingBase, IPlieStartParameterViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
    {

        /// <summary>
        /// Listeners of Changed, fired from OnPlieStartParameterChanged with the data's argument.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

        public PlieStartParameterViewModel(
          YarnPlieViewModel parentViewModel,
          IPlieStartParameterData plieStartParameter)
        {
            this.ParentViewModel = parentViewModel;
            this.PlieStartParameter = plieStartParameter;
            // Removed again in Cleanup using an equal delegate.
            this.PlieStartParameter.Changed += (EventHandler<EventArgs<PlieStartParameterDataProperties>>)this.OnPlieStartParameterChanged;
        }

        private void OnPlieStartParameterChanged(
          object sender,
          EventArgs<PlieStartParameterDataProperties> e)
        {
            // Only StartAngle and CenterDistance get property notices; the event and parent call
            // below run for any argument.
            switch (e.Argument)
            {
                case PlieStartParameterDataProperties.StartAngle:
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.StartAngle));
                    break;
                case PlieStartParameterDataProperties.CenterDistance:
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.CenterDistance));
                    break;
            }
            this.changedUiWeakEvent.FireEvent(new object[2]
            {
                this,
                new EventArgs<PlieStartParameterDataProperties>(e.Argument)
            });
            // Called last, after bound properties and Changed listeners have been notified.
            this.ParentViewModel.PlieStartChanged(this, e.Argument);
        }

        public IPlieStartParameterData PlieStartParameter { get; }

        /// <summary>
        /// Read from the data on each access, so it follows any change in the data.
        /// </summary>
        public int Index => PlieStartParameter.Index;

        public YarnPlieViewModel ParentViewModel { get; }

        public IYarnPlieViewModel YarnPlieViewModel => ParentViewModel;

        /// <summary>
        /// Both values are written in one transaction, under ChangeModelCenterDistance, and inside
        /// a single UpdateYarn call, so they form one step.
        /// </summary>
        public void SetCenterDistanceAndStartAngle(float centerDistance, float startAngle)
        {
            TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelCenterDistance,
                () => UpdateYarn(() =>
                    {
                        PlieStartParameter.CenterDistance = centerDistance;
                        PlieStartParameter.StartAngle = startAngle;
                    }));
        }

        public event EventHandler<EventArgs<PlieStartParameterDataProperties>> Changed
        {
            add
            {
                this.changedUiWeakEvent.Add((Delegate)value);
            }
            remove
            {
                this.changedUiWeakEvent.Remove((Delegate)value);
            }
        }

        public float StartAngle
        {
            get
            {
                return PlieStartParameter.StartAngle;
            }
            set
            {
                // Exact float comparison; an equal value opens no transaction.
                if (!StartAngle.Equals(value))
                {
                    // Writes the data directly inside a ChangeModelStartAngle transaction.
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelStartAngle,
                        () => PlieStartParameter.StartAngle = value);
                }
            }
        }

        public float CenterDistance
        {
            get
            {
                return PlieStartParameter.CenterDistance;
            }
            set
            {
                if (!CenterDistance.Equals(value))
                {
                    // Uses the same ChangeModelCenterDistance id as
                    // SetCenterDistanceAndStartAngle.
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelCenterDistance,
                        () => PlieStartParameter.CenterDistance = value);
                }
            }
        }

        private void UpdateYarn(Action action)
        {
            ParentViewModel.UpdateYarn(action);
        }

        /// <summary>
        /// Until this runs, the data holds a delegate to this instance through its Changed event.
        /// </summary>
        public void Cleanup()
        {
            PlieStartParameter.Changed -= (EventHandler<EventArgs<PlieStartParameterDataProperties>>)OnPlieStartParameterChanged;
        }
    }
}
