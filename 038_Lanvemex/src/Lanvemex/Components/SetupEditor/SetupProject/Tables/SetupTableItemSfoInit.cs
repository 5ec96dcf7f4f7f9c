/*
 * Holds one editable setup-table row: several nullable values, each paired with its own boolean
 * empty flag, and it reports every change in two ways. Each setter compares the new value with the
 * stored one and acts only when they differ. It then marks the item modified through SetModified,
 * raises the typed Changed event naming the property, and raises the base class's property-changed
 * notification for bindings. Changes raised by the base class reach the same Changed event through
 * the override at the end. OperatingModes and IsNotAtc take no part in that flow.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    /// <summary>
    /// Derives from SetupTableItemBase, which supplies SetModified, OnAutoPropertyChanged and the
    /// FireChangedEvent that is overridden at the end of this class.
    /// </summary>
    public class SetupTableItemSfoInit : SetupTableItemBase
    {

        #region Private Member Variables

        /// <summary>
        /// Holds the Changed subscribers, and it is the single dispatch point for the typed event.
        /// The Changed accessors and the private FireChangedEvent go through this instance only.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Value and empty flag are stored apart, and no setter here links them. Changing
        /// WorkingCorrection leaves isWorkingCorrectionEmpty as it was, and the reverse is also
        /// true; the same holds for every pair below.
        /// </summary>
        private double? workingCorrection;
        private bool   isWorkingCorrectionEmpty;

        private double? loweringCorrection;
        private bool   isLoweringCorrectionEmpty;

        private double? commuteCorrection;
        private bool isCommuteCorrectionEmpty;

        private OperationModeSfo? operationMode;
        private bool              isOperationModeEmpty;
        private byte? windings;
        private bool  isWindingsEmpty;

        private short? rEC;
        private bool  isRECEmpty;

        private byte? pREC;
        private bool  isPRECEmpty;

        #endregion Private Member Variables

        #region Public Member Variables

        /// <summary>
        /// Custom accessors route subscribe and unsubscribe to changedEvent instead of a
        /// compiler-generated delegate field, so handlers are raised only through FireChangedEvent.
        /// </summary>
        public event EventHandler<EventArgs<SetupTableItemSfoInitProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        public double? WorkingCorrection
        {
            get => this.workingCorrection;
            set
            {
                // Lifted nullable comparison: null against null counts as equal and does nothing,
                // while null against 0.0 counts as a change. Re-assigning the same value therefore
                // raises no events and skips SetModified.
                if (this.workingCorrection != value)
                {
                    this.workingCorrection = value;
                    // SetModified runs before either notification, so Changed handlers and binding
                    // listeners both run after it.
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.WorkingCorrection);
                    this.OnAutoPropertyChanged(nameof(WorkingCorrection));
                }
            }
        }

        public bool IsWorkingCorrectionEmpty
        {
            get => this.isWorkingCorrectionEmpty;
            set
            {
                // Same change guard and three-step notification as WorkingCorrection. Setting the
                // flag does not touch LoweringCorrection, WorkingCorrection or any other value.
                if (this.isWorkingCorrectionEmpty != value)
                {
                    this.isWorkingCorrectionEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsWorkingCorrectionEmpty);
                    this.OnAutoPropertyChanged(nameof(IsWorkingCorrectionEmpty));
                }
            }
        }

        public double? LoweringCorrection
        {
            get => this.loweringCorrection;
            set
            {
                if (this.loweringCorrection != value)
                {
                    this.loweringCorrection = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.LoweringCorrection);
                    this.OnAutoPropertyChanged(nameof(LoweringCorrection));
                }
            }
        }

        public bool IsLoweringCorrectionEmpty
        {
            get => this.isLoweringCorrectionEmpty;
            set
            {
                if (this.isLoweringCorrectionEmpty != value)
                {
                    this.isLoweringCorrectionEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsLoweringCorrectionEmpty);
                    this.OnAutoPropertyChanged(nameof(IsLoweringCorrectionEmpty));
                }
            }
        }
        public double? CommuteCorrection
        {
            get => this.commuteCorrection;
            set
            {
                if (this.commuteCorrection != value)
                {
                    this.commuteCorrection = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.CommuteCorrection);
                    this.OnAutoPropertyChanged(nameof(CommuteCorrection));
                }
            }
        }

        public bool IsCommuteCorrectionEmpty
        {
            get => this.isCommuteCorrectionEmpty;
            set
            {
                if (this.isCommuteCorrectionEmpty != value)
                {
                    this.isCommuteCorrectionEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsCommuteCorrectionEmpty);
                    this.OnAutoPropertyChanged(nameof(IsCommuteCorrectionEmpty));
                }
            }
        }
        public OperationModeSfo? OperationMode
        {
            get => this.operationMode;
            set
            {
                // OperationModeSfo? is a nullable enum, so != compares the underlying values and
                // treats two nulls as equal.
                if (this.operationMode != value)
                {
                    this.operationMode = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.OperationMode);
                    this.OnAutoPropertyChanged(nameof(OperationMode));
                }
            }
        }

        public bool IsOperationModeEmpty
        {
            get => this.isOperationModeEmpty;
            set
            {
                if (this.isOperationModeEmpty != value)
                {
                    this.isOperationModeEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsOperationModeEmpty);
                    this.OnAutoPropertyChanged(nameof(IsOperationModeEmpty));
                }
            }
        }

        /// <summary>
        /// Gets or sets the windings.
        /// </summary>
        /// <value>
        /// The windings.
        /// </value>
        public byte? Windings
        {
            get => this.windings;
            set
            {
                // byte? limits the value to 0 to 255 by its type. No further range check is made
                // before storing.
                if (this.windings != value)
                {
                    this.windings = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.Windings);
                    this.OnAutoPropertyChanged(nameof(Windings));
                }
            }
        }

        public bool IsWindingsEmpty
        {
            get => this.isWindingsEmpty;
            set
            {
                if (this.isWindingsEmpty != value)
                {
                    this.isWindingsEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsWindingsEmpty);
                    this.OnAutoPropertyChanged(nameof(IsWindingsEmpty));
                }
            }
        }
        public short? REC
        {
            get => this.rEC;
            set
            {
                // short? accepts -32768 to 32767, and any value in that range is stored as given.
                if (this.rEC != value)
                {
                    this.rEC = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.REC);
                    this.OnAutoPropertyChanged(nameof(REC));
                }
            }
        }

        public bool IsRECEmpty
        {
            get => this.isRECEmpty;
            set
            {
                if (this.isRECEmpty != value)
                {
                    this.isRECEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsRECEmpty);
                    this.OnAutoPropertyChanged(nameof(IsRECEmpty));
                }
            }
        }

        public byte? PREC
        {
            get => this.pREC;
            set
            {
                if (this.pREC != value)
                {
                    // Like the other properties, PREC and its flag IsPRECEmpty are independent.
                    // Clearing PREC to null does not set IsPRECEmpty.
                    this.pREC = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.PREC);
                    this.OnAutoPropertyChanged(nameof(PREC));
                }
            }
        }

        public bool IsPRECEmpty
        {
            get => this.isPRECEmpty;
            set
            {
                if (this.isPRECEmpty != value)
                {
                    this.isPRECEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoInitProperties.IsPRECEmpty);
                    this.OnAutoPropertyChanged(nameof(IsPRECEmpty));
                }
            }
        }

        #endregion Public Member Variables
        #region Private Methods

        /// <summary>
        /// Wraps the enum member in EventArgs and raises it with this item as sender. Every setter
        /// above funnels through here.
        /// </summary>
        private void FireChangedEvent(SetupTableItemSfoInitProperties property) => this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemSfoInitProperties>(property));

        #endregion Private Methods
        #region Public Methods

        // ReSharper disable once InconsistentNaming
        public IList<IOperationModeItemViewModel> OperatingModes => ((IRepository<IOperationModeItemViewModel>)Factory.GetOperationModeViewModel()).Items;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is not atc.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is not atc; otherwise, <c>false</c>.
        /// </value>
        public bool IsNotAtc { get; set; }
        #endregion Public Methods

        /// <summary>
        /// Base-class properties are converted to this class's enum by a plain enum cast, which
        /// keeps the numeric value. A base member with value n arrives on Changed as whichever
        /// SetupTableItemSfoInitProperties member has value n.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemSfoInitProperties)property);
    }
}
