/*
 * Holds the editable values of one SFO setup table row: a non-nullable group number, three
 * nullable corrections, an optional operation mode and two optional integer values, each except
 * the group number paired with a separate Boolean empty flag. Each setter stores the value only
 * when it differs, then calls SetModified, raises the typed Changed event with the matching
 * SetupTableItemSfoProperties value, and calls OnAutoPropertyChanged by name. Base-class change
 * reports reach the same event through the overridden FireChangedEvent. Values and their empty
 * flags are set independently, and nothing here keeps a pair in step. IsNotAtc and OperatingModes
 * stand outside this notification scheme.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
using Phx.Components.ViewModelFactory.StaticRepositories.OperationMode;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    #region Changed Events

    public class SetupTableItemSfo : SetupTableItemBase
    {
        #region create and fire events

        /// <summary>
        /// Subscriber list behind Changed, reached only through the add and remove accessors and
        /// FireChangedEvent.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        public event EventHandler<EventArgs<SetupTableItemSfoProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        private void FireChangedEvent( SetupTableItemSfoProperties property )
        {
            this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemSfoProperties>(property));
        }

        /// <summary>
        /// Routes base-class change reports into this class's typed event by casting the base
        /// identifier to SetupTableItemSfoProperties.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property)
        {
            FireChangedEvent((SetupTableItemSfoProperties)property);
        }

        #endregion

        #region members

        /// <summary>
        /// Unsigned 16-bit group number, 0 to 65535; it is not nullable and has no empty flag, so
        /// it starts at 0.
        /// </summary>
        private UInt16 fournisseurGroup;
        /// <summary>
        /// Each optional value below is followed by its own empty flag; the flag is separately
        /// stored state, not derived from whether the value is null.
        /// </summary>
        private Double? workingCorrection;
        private Boolean isWorkingCorrectionEmpty;
        private Double? loweringCorrection;
        private Boolean isLoweringCorrectionEmpty;
        private Double? commuteCorrection;
        private Boolean isCommuteCorrectionEmpty;
        /// <summary>
        /// Nullable so that no mode can be recorded; null compared with any mode counts as a
        /// change.
        /// </summary>
        private OperationModeSfo? operationMode;
        private Boolean isOperationModeEmpty;
        /// <summary>
        /// REC is a signed 16-bit value (-32768 to 32767) and PREC an unsigned byte (0 to 255),
        /// both nullable.
        /// </summary>
        private Int16? rEC;
        private Boolean isRECEmpty;
        private Byte? pREC;
        private Boolean isPRECEmpty;

        #endregion

        #region Properties

        public UInt16 FournisseurGroup
        {
            get { return this.fournisseurGroup; }
            set
            {
                if (this.fournisseurGroup != value)
                {
                    this.fournisseurGroup = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.FournisseurGroup);
                    this.OnAutoPropertyChanged("FournisseurGroup");
                }
            }
        }

        public Double? WorkingCorrection
        {
            get { return this.workingCorrection; }
            set
            {
                // Lifted double comparison: null versus 0.0 counts as a change and null versus
                // null does not, while NaN never equals itself, so reassigning NaN notifies again.
                if (this.workingCorrection != value)
                {
                    this.workingCorrection = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.WorkingCorrection);
                    this.OnAutoPropertyChanged("WorkingCorrection");
                }
            }
        }

        /// <summary>
        /// Changing this flag does not touch WorkingCorrection, and setting WorkingCorrection to
        /// null does not set this flag; after WorkingCorrection = null the flag still holds its
        /// previous value.
        /// </summary>
        public Boolean IsWorkingCorrectionEmpty
        {
            get { return this.isWorkingCorrectionEmpty; }
            set
            {
                if (this.isWorkingCorrectionEmpty != value)
                {
                    this.isWorkingCorrectionEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.IsWorkingCorrectionEmpty);
                    this.OnAutoPropertyChanged("IsWorkingCorrectionEmpty");
                }
            }
        }

        public Double? LoweringCorrection
        {
            get { return this.loweringCorrection; }
            set
            {
                if (this.loweringCorrection != value)
                {
                    this.loweringCorrection = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.LoweringCorrection);
                    this.OnAutoPropertyChanged("LoweringCorrection");
                }
            }
        }

        public Boolean IsLoweringCorrectionEmpty
        {
            get { return this.isLoweringCorrectionEmpty; }
            set
            {
                if (this.isLoweringCorrectionEmpty != value)
                {
                    this.isLoweringCorrectionEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.IsLoweringCorrectionEmpty);
                    this.OnAutoPropertyChanged("IsLoweringCorrectionEmpty");
                }
            }
        }

        public Double? CommuteCorrection
        {
            get { return this.commuteCorrection; }
            set
            {
                if (this.commuteCorrection != value)
                {
                    this.commuteCorrection = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.CommuteCorrection);
                    this.OnAutoPropertyChanged("CommuteCorrection");
                }
            }
        }

        public Boolean IsCommuteCorrectionEmpty
        {
            get { return this.isCommuteCorrectionEmpty; }
            set
            {
                if (this.isCommuteCorrectionEmpty != value)
                {
                    this.isCommuteCorrectionEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.IsCommuteCorrectionEmpty);
                    this.OnAutoPropertyChanged("IsCommuteCorrectionEmpty");
                }
            }
        }
        
        /// <summary>
        /// The choices for this property come from OperatingModes, but the setter accepts any
        /// OperationModeSfo value or null without checking it against that list.
        /// </summary>
        public OperationModeSfo? OperationMode
        {
            get { return this.operationMode; }
            set
            {
                if (this.operationMode != value)
                {
                    this.operationMode = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.OperationMode);
                    this.OnAutoPropertyChanged("OperationMode");
                }
            }
        }

        public Boolean IsOperationModeEmpty
        {
            get { return this.isOperationModeEmpty; }
            set
            {
                if (this.isOperationModeEmpty != value)
                {
                    this.isOperationModeEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.IsOperationModeEmpty);
                    this.OnAutoPropertyChanged("IsOperationModeEmpty");
                }
            }
        }

        public Int16? REC
        {
            get { return this.rEC; }
            set
            {
                if (this.rEC != value)
                {
                    this.rEC = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.REC);
                    this.OnAutoPropertyChanged("REC");
                }
            }
        }

        public Boolean IsRECEmpty
        {
            get { return this.isRECEmpty; }
            set
            {
                if (this.isRECEmpty != value)
                {
                    this.isRECEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.IsRECEmpty);
                    this.OnAutoPropertyChanged("IsRECEmpty");
                }
            }
        }

        public Byte? PREC
        {
            get { return this.pREC; }
            set
            {
                if (this.pREC != value)
                {
                    this.pREC = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.PREC);
                    this.OnAutoPropertyChanged("PREC");
                }
            }
        }

        public Boolean IsPRECEmpty
        {
            get { return this.isPRECEmpty; }
            set
            {
                if (this.isPRECEmpty != value)
                {
                    this.isPRECEmpty = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemSfoProperties.IsPRECEmpty);
                    this.OnAutoPropertyChanged("IsPRECEmpty");
                }
            }
        }

        /// <summary>
        /// Read from the factory's operation-mode view model on every access; nothing is cached and
        /// no change notification is raised for it.
        /// </summary>
        public IList<IOperationModeItemViewModel> OperatingModes
        {
            get { return Factory.GetOperationModeViewModel().Items; }
        }

        /// <summary>
        /// Auto-property: setting it neither calls SetModified nor raises Changed or a
        /// property-changed notification, so its changes are invisible to subscribers of this item.
        /// </summary>
        public Boolean IsNotAtc { get; set; }

        #endregion
    }

    #endregion
}
