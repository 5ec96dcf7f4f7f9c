/*
 * Wraps a stepping preset reference model so its four step values can be bound in the UI. Setters
 * write to the model inside a transaction, and the model's Changed event is turned into property
 * change notifications and passed on to ItemChanged subscribers. The constructor subscribes to the
 * model, and Cleanup must be called to detach that handler and drop all subscribers.
 */
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    using System;
    using Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory.Base;

    public class SteppingPresetRefViewModel : BindingBase, ISteppingPresetRefViewModel, IRepositoryBindingBase
    {
        /// <summary>
        /// Holds the ItemChanged subscribers, so the add and remove accessors below only forward to
        /// it.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// The handler is attached at once, so model changes reach this view model from
        /// construction until Cleanup runs.
        /// </summary>
        public SteppingPresetRefViewModel(ISteppingPresetRef steppingPresetRef)
        {
            this.SteppingPresetRef = steppingPresetRef;
            this.SteppingPresetRef.Changed += this.OnSteppingPresetChanged;
        }

        public ISteppingPresetRef SteppingPresetRef { get; set; }

        /// <summary>
        /// Without this call the model keeps a reference to this view model through its Changed
        /// handler.
        /// </summary>
        public void Cleanup()
        {
            this.SteppingPresetRef.Changed -= this.OnSteppingPresetChanged;
            this.itemChangedUiWeakEvent.Clear();
        }

        public event EventHandler<EventArgs<SteppingPresetRefProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        public int StepHeightNarrowing
        {
            get => this.SteppingPresetRef.StepHeightNarrowing;
            set
            {
                // Writing an equal value is skipped, so no transaction is opened for a no-op.
                if (this.StepHeightNarrowing != value)
                {
                    // The setter raises no notification itself; bindings update only when the
                    // model raises Changed and OnSteppingPresetChanged maps it back.
                    TransactionManagerHelper.UseTransaction(TransactionId.SteppingLengthSingleShapeChange, () => this.SteppingPresetRef.StepHeightNarrowing = value);
                }
            }
        }

        public int StepHeightWidening
        {
            get => this.SteppingPresetRef.StepHeightWidening;
            set
            {
                if (this.StepHeightWidening != value)
                {
                    // Shares the same transaction id as the other three setters, so all four step
                    // edits are grouped under one kind of change.
                    TransactionManagerHelper.UseTransaction(TransactionId.SteppingLengthSingleShapeChange, () => this.SteppingPresetRef.StepHeightWidening = value);
                }
            }
        }

        public int StepWidthNarrowing
        {
            get => this.SteppingPresetRef.StepWidthNarrowing;
            set
            {
                if (this.StepWidthNarrowing != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SteppingLengthSingleShapeChange, () => this.SteppingPresetRef.StepWidthNarrowing = value);
                }
            }
        }

        public int StepWidthWidening
        {
            get => this.SteppingPresetRef.StepWidthWidening;
            set
            {
                if (this.StepWidthWidening != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SteppingLengthSingleShapeChange, () => this.SteppingPresetRef.StepWidthWidening = value);
                }
            }
        }

        public void ChangeLanguage()
        {
            // Lets bindings re-read Translation after the UI language switches.
            this.OnPropertyChanged(() => this.Translation);
        }

        /// <summary>
        /// Each model property maps to the view model property of the same name; a value with no
        /// matching case raises no property notification.
        /// </summary>
        private void OnSteppingPresetChanged(object sender, EventArgs<SteppingPresetRefProperties> e)
        {
            switch (e.Argument)
            {
                case SteppingPresetRefProperties.StepWidthNarrowing:
                    this.OnPropertyChanged(() => this.StepWidthNarrowing);
                    break;
                case SteppingPresetRefProperties.StepHeightNarrowing:
                    this.OnPropertyChanged(() => this.StepHeightNarrowing);
                    break;
                case SteppingPresetRefProperties.StepWidthWidening:
                    this.OnPropertyChanged(() => this.StepWidthWidening);
                    break;
                case SteppingPresetRefProperties.StepHeightWidening:
                    this.OnPropertyChanged(() => this.StepHeightWidening);
                    break;
            }

            // Runs after the switch for every argument value, so ItemChanged subscribers see each
            // model change, including unmatched ones.
            this.itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
