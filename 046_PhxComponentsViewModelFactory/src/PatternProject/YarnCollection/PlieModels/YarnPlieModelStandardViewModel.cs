/*
 * Exposes one standard plie model's settings for binding and routes every edit back to the data.
 * Each setter compares against the current data value. Only on a change does it open a transaction
 * with its own TransactionId and perform the write inside the parent plie's UpdateYarn. The data
 * then raises Changed, which this class turns into a property-changed notice, its own Changed
 * event with the same argument, and a PlieModelChanged call on the parent, in that order. Cleanup
 * removes the data subscription made in the constructor.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Elements.PlieModels;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.PlieModels
{
    public class YarnPlieModelStandardViewModel : BindingBase, IYarnPlieModelStandardViewModel, IRepositoryBindingBase, INotifyPropertyChanged, ICleanup
    {
        /// <summary>
        /// Listeners of Changed, fired from OnPlieModelChanged with the data's property argument.
        /// </summary>
        private readonly UiWeakEvent changedUiWeakEvent = new UiWeakEvent();

        public YarnPlieModelStandardViewModel(YarnPlieViewModel parentViewModel, IYarnPlieModelStandardData plieModel)
        {
            this.ParentViewModel = parentViewModel;
            this.PlieModel = plieModel;
            // Removed again in Cleanup using an equal delegate.
            this.PlieModel.Changed += (EventHandler<EventArgs<YarnPlieModelStandardDataProperties>>)OnPlieModelChanged;
        }

        public IYarnPlieModelStandardData PlieModel { get; }

        public YarnPlieViewModel ParentViewModel { get; }

        public event EventHandler<EventArgs<YarnPlieModelStandardDataProperties>> Changed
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

        public float FibreThickness
        {
            get
            {
                return PlieModel.FibreThickness;
            }
            set
            {
                // float.Equals compares exactly, and unlike == it treats NaN as equal to NaN, so
                // setting NaN over NaN writes nothing.
                if (!FibreThickness.Equals(value))
                {
                    // The transaction wraps UpdateYarn, so the parent's update and the data write
                    // both run inside it.
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelFibreThickness,
                        () => UpdateYarn(() => PlieModel.FibreThickness = (float)value));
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
                // An unchanged value skips the transaction entirely.
                if (this.FibreRotationPerTotalTexture != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelFibreRotationPerTotalTexture,
                        () => this.UpdateYarn(() => PlieModel.FibreRotationPerTotalTexture = (int)value));
                }
            }
        }

        /// <summary>
        /// Typed ushort, so the count can only range from 0 to 65535.
        /// </summary>
        public ushort NumberOfLines
        {
            get
            {
                return PlieModel.NumberOfLines;
            }
            set
            {
                if (this.NumberOfLines != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelNumberOfLines,
                        () => this.UpdateYarn(() => PlieModel.NumberOfLines = (ushort)value));
                }
            }
        }

        public float RadiusMin
        {
            get
            {
                return PlieModel.RadiusMin;
            }
            set
            {
                // Exact comparison, as for FibreThickness; an equal value opens no transaction.
                if (!RadiusMin.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelMinRadius,
                        () => UpdateYarn(() => PlieModel.RadiusMin = (float)value));
                }
            }
        }

        public float RadiusMax
        {
            get
            {
                return PlieModel.RadiusMax;
            }
            set
            {
                if (!RadiusMax.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelMaxRadius,
                        () => UpdateYarn(() => PlieModel.RadiusMax = (float)value));
                }
            }
        }

        /// <summary>
        /// Percent view of RadiusMax: a stored 0.25 reads as 25.
        /// </summary>
        public float RadiusMaxInPercent
        {
            get
            {
                return PlieModel.RadiusMax * 100.0f;
            }
            set
            {
                // Setting 25 stores 0.25 through the RadiusMax setter, so the write uses the
                // ChangeModelMaxRadius transaction and that setter's own equality check.
                if (!RadiusMaxInPercent.Equals(value))
                {
                    var newValue = value / 100.0f;
                    RadiusMax = newValue;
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
                // A change here writes only this model's CenterDistance, under
                // ChangeModelCenterDistance.
                if (!CenterDistance.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelCenterDistance,
                        () => UpdateYarn(() => PlieModel.CenterDistance = (float)value));
                }
            }
        }

        public float Randomness
        {
            get
            {
                return PlieModel.Randomness;
            }
            set
            {
                if (!Randomness.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelRandomness,
                        () => UpdateYarn(() => PlieModel.Randomness = (float)value));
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
                // Plain bool comparison, so toggling to the current value does nothing.
                if (this.InvertRotationDirection != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ChangeModelIsFibreRotationInverted,
                        () => this.UpdateYarn(() => PlieModel.InvertRotationDirection = (bool)value));
                }
            }
        }

        /// <summary>
        /// Unhooks the data event. Until this runs, the data holds a delegate to this instance.
        /// </summary>
        public void Cleanup()
        {
            this.PlieModel.Changed -= (EventHandler<EventArgs<YarnPlieModelStandardDataProperties>>)OnPlieModelChanged;
        }

        /// <summary>
        /// Hands the write to the parent plie, which performs the action passed in.
        /// </summary>
        private void UpdateYarn(Action action)
        {
            ParentViewModel.UpdateYarn(action);
        }

        private void OnPlieModelChanged(
          object sender,
          EventArgs<YarnPlieModelStandardDataProperties> e)
        {
            // Each data property maps to the bound property of the same name.
            switch (e.Argument)
            {
                case YarnPlieModelStandardDataProperties.FibreThickness:
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.FibreThickness));
                    break;
                case YarnPlieModelStandardDataProperties.FibreRotationPerTotalTexture:
                    this.OnPropertyChanged<int>((System.Linq.Expressions.Expression<Func<int>>)(() => this.FibreRotationPerTotalTexture));
                    break;
                case YarnPlieModelStandardDataProperties.NumberOfLines:
                    this.OnPropertyChanged<ushort>((System.Linq.Expressions.Expression<Func<ushort>>)(() => this.NumberOfLines));
                    break;
                case YarnPlieModelStandardDataProperties.RadiusMin:
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.RadiusMin));
                    break;
                case YarnPlieModelStandardDataProperties.RadiusMax:
                    // RadiusMaxInPercent derives from RadiusMax, so both are announced.
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.RadiusMax));
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.RadiusMaxInPercent));
                    break;
                case YarnPlieModelStandardDataProperties.CenterDistance:
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.CenterDistance));
                    break;
                case YarnPlieModelStandardDataProperties.Randomness:
                    this.OnPropertyChanged<float>((System.Linq.Expressions.Expression<Func<float>>)(() => this.Randomness));
                    break;
                case YarnPlieModelStandardDataProperties.InvertRotationDirection:
                    this.OnPropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.InvertRotationDirection));
                    break;
            }
            // Fired for every argument, including values that have no case above.
            this.changedUiWeakEvent.FireEvent(new object[2]
            {
                this,
                new EventArgs<YarnPlieModelStandardDataProperties>(e.Argument)
            });
            // Called last, after bound properties and this instance's own listeners have been
            // notified.
            this.ParentViewModel.PlieModelChanged(e.Argument);
        }
    }
}
