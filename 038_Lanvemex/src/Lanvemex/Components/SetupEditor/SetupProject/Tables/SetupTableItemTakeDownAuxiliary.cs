/*
 * Models a setup-table row with an optional open instruction and three optional byte settings.
 * Each is set through the change-guard pattern, which marks the item modified and raises the typed
 * Changed event and binding notification only on a real change.
 * TakeDownAuxiliaryOpenInstructionItems builds the choice list for the open instruction from a
 * repository obtained through Factory, with an entry whose Value is null placed first. Changes
 * raised by the base class are forwarded to the same Changed event by enum cast.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.StaticRepositories.TakeDownAuxiliaryOpenInstruction;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemTakeDownAuxiliary : SetupTableItemBase
    {
        #region Private Member Variables

        /// <summary>
        /// Holds the subscribers of Changed. Only the private FireChangedEvent raises them.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        private TakeDownAuxiliaryOpenInstruction? takeDownAuxiliaryOpenInstruction;
        private byte? rotationSpeed;
        private byte? pressure;
        private byte? systemNumber;

        #endregion Private Member Variables

        #region Public Member Variables

        public event EventHandler<EventArgs<SetupTableItemTakeDownAuxiliaryProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }
        public TakeDownAuxiliaryOpenInstruction? TakeDownAuxiliaryOpenInstruction
        {
            get => this.takeDownAuxiliaryOpenInstruction;
            set
            {
                // Nullable enum comparison: null against null is no change, while null against any
                // member is a change.
                if (this.takeDownAuxiliaryOpenInstruction != value)
                {
                    this.takeDownAuxiliaryOpenInstruction = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemTakeDownAuxiliaryProperties.TakeDownAuxiliaryOpenInstruction);
                    this.OnAutoPropertyChanged(nameof(TakeDownAuxiliaryOpenInstruction));
                }
            }
        }

        /// <summary>
        /// Gets or sets the RotationSpeed.
        /// </summary>
        /// <value>
        /// RotationSpeed.
        /// </value>
        public byte? RotationSpeed
        {
            get => this.rotationSpeed;
            set
            {
                // byte? bounds the value to 0 to 255 by its type, and nothing else is checked;
                // Pressure and SystemNumber below work the same way.
                if (this.rotationSpeed != value)
                {
                    this.rotationSpeed = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemTakeDownAuxiliaryProperties.RotationSpeed);
                    this.OnAutoPropertyChanged(nameof(RotationSpeed));
                }
            }
        }

        /// <summary>
        /// Gets or sets the Pressure.
        /// </summary>
        /// <value>
        /// Pressure.
        /// </value>
        public byte? Pressure
        {
            get => this.pressure;
            set
            {
                if (this.pressure != value)
                {
                    this.pressure = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemTakeDownAuxiliaryProperties.Pressure);
                    this.OnAutoPropertyChanged(nameof(Pressure));
                }
            }
        }

        /// <summary>
        /// Gets or sets the SystemNumber.
        /// </summary>
        /// <value>
        /// SystemNumber.
        /// </value>
        public byte? SystemNumber
        {
            get => this.systemNumber;
            set
            {
                if (this.systemNumber != value)
                {
                    this.systemNumber = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemTakeDownAuxiliaryProperties.SystemNumber);
                    this.OnAutoPropertyChanged(nameof(SystemNumber));
                }
            }
        }
        #endregion Public Member Variables

        #region Public Methods
        /// <summary>
        /// Raises Changed with this item as sender and the property wrapped in EventArgs.
        /// </summary>
        private void FireChangedEvent(SetupTableItemTakeDownAuxiliaryProperties property) => this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemTakeDownAuxiliaryProperties>(property));

        #region UI Properties

        // ReSharper disable once InconsistentNaming
        public IEnumerable<ITakeDownAuxiliaryOpenInstructionItemViewModel> TakeDownAuxiliaryOpenInstructionItems
        {
            get
            {
                // Fetched on every read, and a fresh list is built each time.
                var vm = Factory.GetTakeDownAuxiliaryOpenInstructionViewModel();
                var items = new List<ITakeDownAuxiliaryOpenInstructionItemViewModel>();
                // The leading entry has empty texts and Value null, so the list holds one more
                // item than the repository and includes an entry whose Value matches a null
                // TakeDownAuxiliaryOpenInstruction.
                items.Add(new DefaultTakeDownAuxiliaryOpenInstructionItemViewModel
                {
                    DisplayText = string.Empty,
                    IndicatorText = string.Empty,
                    Value = null
                });
                // The cast throws InvalidCastException if the returned view model does not
                // implement IRepository of this item type.
                items.AddRange(((IRepository<ITakeDownAuxiliaryOpenInstructionItemViewModel>)vm).Items);
                return items;
            }
        }

        #endregion UI Properties

        #endregion Public Methods

        /// <summary>
        /// The enum cast keeps the numeric value, so base properties surface on Changed as the
        /// member of this enum with the same number.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemTakeDownAuxiliaryProperties)property);
    }
}
