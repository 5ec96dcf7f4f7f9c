/*
 * Wraps an IGradingPropertiesData object so the UI can bind to grading settings. Each settable
 * property reads straight from the data object and writes back only when the value differs, inside
 * a Modify transaction. The view model does not raise its own notifications from the setters.
 * Instead it listens to the data object's Changed event, turns each changed property into binding
 * notifications (including dependent ones such as IsInputInCm), and then re-raises the same event
 * through ItemChanged. Cleanup has to be called to detach from the data event, clean up the lazily
 * created shape-line defaults view model and drop all ItemChanged subscribers.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeInputUnit;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading
{
    public class GradingPropertiesDataViewModel : BindingBase, IGradingPropertiesDataViewModel
    {
        /// <summary>
        /// Holds the ItemChanged subscribers in a UiWeakEvent instead of a plain delegate field. It
        /// is fired at the end of OnGradingPropertiesDataChanged and cleared in Cleanup.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent("GradingProperties - ChangeItem");

        public GradingPropertiesDataViewModel(
            GradingDataViewModel parentViewModel,
            IGradingPropertiesData gradingPropertiesData)
        {
            ParentViewModel = parentViewModel;
            GradingPropertiesData = gradingPropertiesData;

            // The subscription only happens when a data object was passed, so with null no change
            // notifications ever reach the bindings.
            if (GradingPropertiesData != null)
            {
                GradingPropertiesData.Changed +=
                    OnGradingPropertiesDataChanged;
            }
        }

        public IDefaultShapeLineValueData DefaultShapeLineValues =>
            GradingPropertiesData.DefaultShapeLineValues;

        public IDefaultShapeLineValuesViewModel DefaultShapeLineValuesViewModel
        {
            get
            {
                // Created on first access and cached, so every later read returns the same
                // instance. It gets this view model as parent and the DefaultShapeLineValues
                // present at creation time.
                if (defaultShapeLineValuesViewModel == null)
                {
                    defaultShapeLineValuesViewModel = new DefaultShapeLineValuesViewModel(
                        this,
                        DefaultShapeLineValues
                    );
                }

                return defaultShapeLineValuesViewModel;
            }
        }

        /// <summary>
        /// Stays null until DefaultShapeLineValuesViewModel is first read, which is why Cleanup
        /// uses a null-conditional call on it.
        /// </summary>
        private DefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel;

        public DeviationMeasuringUnitMonitoring DeviationMeasuringUnitMonitoring
        {
            get => GradingPropertiesData.DeviationMeasuringUnitMonitoring;
            set
            {
                // Skips the transaction when nothing changes. Bindings are notified later through
                // OnGradingPropertiesDataChanged once the data object raises Changed, not by this
                // setter.
                if (DeviationMeasuringUnitMonitoring != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.DeviationMeasuringUnitMonitoring = value
                    );
                }
            }
        }

        public ShapeSizeType SizeType
        {
            get => GradingPropertiesData.SizeType;
            set
            {
                if (SizeType != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.SizeType = value
                    );
                }
            }
        }

        public IGradingDataViewModel GradingDataViewModel => ParentViewModel;

        public IGradingPropertiesData GradingPropertiesData { get; }

        public bool IsHandKnittingMethod
        {
            get => GradingPropertiesData.IsHandKnittingMethod;
            set
            {
                if (IsHandKnittingMethod != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.IsHandKnittingMethod = value
                    );
                }
            }
        }

        /// <summary>
        /// Derived from UserInputUnit and has no setter of its own. Its change notification is
        /// raised by the UserInputUnit case in OnGradingPropertiesDataChanged.
        /// </summary>
        public bool IsInputInCm => UserInputUnit == ShapeInputUnit.cm;

        public double MaximumDeviationLength
        {
            get => GradingPropertiesData.MaximumDeviationLength;
            set
            {
                // Uses Equals rather than != so that NaN counts as equal to NaN. Writing NaN over
                // a stored NaN therefore opens no transaction.
                if (!MaximumDeviationLength.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.MaximumDeviationLength = value
                    );
                }
            }
        }

        public double MaximumDeviationWidth
        {
            get => GradingPropertiesData.MaximumDeviationWidth;
            set
            {
                if (!MaximumDeviationWidth.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.MaximumDeviationWidth = value
                    );
                }
            }
        }

        public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic
        {
            get => GradingPropertiesData.FirstWideningAfterStartSteppingLogic;
            set
            {
                if (FirstWideningAfterStartSteppingLogic != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.FirstWideningAfterStartSteppingLogic = value
                    );
                }
            }
        }

        public double StitchDensityTo
        {
            get => GradingPropertiesData.StitchDensityTo;
            set
            {
                if (!StitchDensityTo.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.StitchDensityTo = value
                    );
                }
            }
        }

        public ShapeInputUnit UserInputUnit
        {
            get => GradingPropertiesData.UserInputUnit;
            set
            {
                if (UserInputUnit != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => GradingPropertiesData.UserInputUnit = value
                    );
                }
            }
        }

        /// <summary>
        /// Fetched from the factory on every access rather than kept in a field.
        /// </summary>
        public IShapeInputUnitViewModel ShapeInputUnitViewModel =>
            ViewModel.Factory.GetShapeInputUnitViewModel();

        public IShapeInputUnitItemViewModel SelectedUserInputUnitItemViewModel
        {
            // Maps the stored unit to the matching list item. It yields null when no item in
            // ShapeInputUnitViewModel.Items has that Value.
            get => ShapeInputUnitViewModel.Items.FirstOrDefault(itm => itm.Value == UserInputUnit);
            set
            {
                // A null selection is ignored, so clearing the list selection never changes the
                // stored unit. Real changes go through UserInputUnit, so the transaction and
                // change check apply.
                if (value != null && value.Value != UserInputUnit)
                {
                    UserInputUnit = value.Value;
                }
            }
        }

        internal GradingDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Detaches from the data event first so no further notifications arrive, then cleans the
        /// child view model if it was ever created, then drops ItemChanged subscribers.
        /// </summary>
        public void Cleanup()
        {
            GradingPropertiesData.Changed -= OnGradingPropertiesDataChanged;
            defaultShapeLineValuesViewModel?.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<GradingPropertiesDataProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Only Translation is re-announced on a language switch. None of the grading values depend
        /// on the language here.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        private void OnGradingPropertiesDataChanged(
            object sender,
            EventArgs<GradingPropertiesDataProperties> e
        )
        {
            // Argument values not listed below raise no property notification but are still
            // forwarded to ItemChanged after the switch.
            switch (e.Argument)
            {
                // A unit change affects three bindings: the raw unit, the cm flag derived from it,
                // and the selected list item looked up from it.
                case GradingPropertiesDataProperties.UserInputUnit:
                    OnPropertyChanged(() => UserInputUnit);
                    OnPropertyChanged(() => IsInputInCm);
                    OnPropertyChanged(() => SelectedUserInputUnitItemViewModel);
                    break;
                case GradingPropertiesDataProperties.StitchDensityTo:
                    OnPropertyChanged(() => StitchDensityTo);
                    break;
                case GradingPropertiesDataProperties.IsHandKnittingMethod:
                    OnPropertyChanged(() => IsHandKnittingMethod);
                    break;
                case GradingPropertiesDataProperties.FirstWideningAfterStartSteppingLogic:
                    OnPropertyChanged(() => FirstWideningAfterStartSteppingLogic);
                    break;
                case GradingPropertiesDataProperties.DeviationMeasuringUnitMonitoring:
                    OnPropertyChanged(() => DeviationMeasuringUnitMonitoring);
                    break;
                case GradingPropertiesDataProperties.MaximumDeviationLength:
                    OnPropertyChanged(() => MaximumDeviationLength);
                    break;
                case GradingPropertiesDataProperties.MaximumDeviationWidth:
                    OnPropertyChanged(() => MaximumDeviationWidth);
                    break;
                case GradingPropertiesDataProperties.SizeType:
                    OnPropertyChanged(() => SizeType);
                    break;
            }

            // Forwards the original event args unchanged, with this view model as sender, after
            // the binding notifications are raised.
            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
