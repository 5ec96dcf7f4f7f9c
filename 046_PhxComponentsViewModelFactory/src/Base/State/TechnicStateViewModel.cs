/*
 * Exposes the fields of one technic state data object as bindable view-model properties. Each
 * getter reads straight through TechnicState. Each setter writes back only when the value differs,
 * and does the write inside a view-model transaction. Change notifications travel the other way:
 * when the data reports a changed property name, OnStateDataPropertyChanged maps it to the
 * matching property here and raises the notification. No field values are held in this class
 * itself.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ycs;

namespace Phx.Components.ViewModelFactory.Base.State
{
    /// <summary>
    /// ViewModel for a State in a Technic - this class does not contain observed state data for a technic but contains a link to a technic state (<see cref="ITechnicStateData"/>).
    /// </summary>
    public class TechnicStateViewModel : SinglePatternStateViewModelBase, ITechnicStateViewModel
    {
        public TechnicStateViewModel(SinglePatternDataViewModel parentViewModel, [NotNull] ITechnicStateData stateData) : base(parentViewModel, stateData)
        {
        }

        /// <summary>
        /// Each call builds a new tooltip view model bound to this state view model and the given
        /// row. Nothing is cached, so a caller that needs the same instance again must keep it.
        /// </summary>
        public IControlDataYcsToolTipViewModel GetYcsToolTipViewModel(IRowData rowData)
        {
            return new ControlDataYcsToolTipViewModel(this, rowData);
        }

        public Int32 FirstNeedle
        {
            get { return TechnicState.FirstNeedle; }
            set
            {
                // Comparing with the current value first means an unchanged assignment opens no
                // transaction. This setter, like the others below, raises no notification itself;
                // that happens in OnStateDataPropertyChanged once the data reports the change.
                if (FirstNeedle != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.FirstNeedle = value);
                }
            }
        }

        public Boolean IsCompleteAndValid
        {
            get { return TechnicState.IsCompleteAndValid; }
            set
            {
                if (IsCompleteAndValid != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.IsCompleteAndValid = value);
                }
            }
        }

        public Boolean IsError
        {
            get { return TechnicState.IsError; }
            set
            {
                if (IsError != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.IsError = value);
                }
            }
        }

        public Boolean IsModifiedByUser
        {
            get { return TechnicState.IsModifiedByUser; }
            set
            {
                if (IsModifiedByUser != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.IsModifiedByUser = value);
                }
            }
        }

        public Boolean IsOutOfDate
        {
            get { return TechnicState.IsOutOfDate; }
            set
            {
                if (IsOutOfDate != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.IsOutOfDate = value);
                }
            }
        }

        /// <summary>
        /// Gets the state entity . This is a convenience property to prevent extensive casts.
        /// </summary>
        /// <value>
        /// The state entity.
        /// </value>
        public ITechnicStateData TechnicState
        {
            // The as cast yields null instead of throwing when State is not an ITechnicStateData.
            // Every getter and setter in this class dereferences the result without a check.
            get { return State as ITechnicStateData; }
        }

        public Key16[] UsedYarnCarriers
        {
            get { return TechnicState.UsedYarnCarriers; }
            set
            {
                // For this array property != compares references, not contents. Assigning a
                // different array that holds the same carriers therefore still writes through a
                // transaction.
                if (UsedYarnCarriers != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.UsedYarnCarriers = value);
                }
            }
        }

        public Int32 WidthReducedCombHook
        {
            get { return TechnicState.WidthReducedCombHook; }
            set 
            { 
                if (WidthReducedCombHook != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.Viewmodel, () => TechnicState.WidthReducedCombHook = value);
                }
            }
        }

        protected override void OnStateDataPropertyChanged(Object sender, EventArgs<String> e)
        {
            // The base handler runs first, so it sees every change, including names this class
            // does not map.
            base.OnStateDataPropertyChanged(sender, e);
            // e.Argument is parsed as a TechnicStateDataProperties member name. A string that
            // names no member ends the handler here, so only the base handler will have reacted.
            if (!Enum.TryParse(e.Argument, out TechnicStateDataProperties propertyName))
            {
                return;
            }
            // Each case raises the notification for the view-model property of the same name. For
            // example, a data change reported as "FirstNeedle" parses to FirstNeedle and raises it
            // for the FirstNeedle property. Enum members without a case raise nothing here.
            switch (propertyName)
            {
                case TechnicStateDataProperties.IsCompleteAndValid:
                    OnPropertyChanged(() => IsCompleteAndValid);
                    return;
                case TechnicStateDataProperties.IsError:
                    OnPropertyChanged(() => IsError);
                    return;
                case TechnicStateDataProperties.IsModifiedByUser:
                    OnPropertyChanged(() => IsModifiedByUser);
                    return;
                case TechnicStateDataProperties.IsOutOfDate:
                    OnPropertyChanged(() => IsOutOfDate);
                    return;
                case TechnicStateDataProperties.UsedYarnCarriers:
                    OnPropertyChanged(() => UsedYarnCarriers);
                    return;
                case TechnicStateDataProperties.WidthReducedCombHook:
                    OnPropertyChanged(() => WidthReducedCombHook);
                    return;
                case TechnicStateDataProperties.FirstNeedle:
                    OnPropertyChanged(() => FirstNeedle);
                    return;
                // Watermark, the stitch density properties, Id and EvidenceMessages are not
                // declared in this class. Their notifications are still raised here because their
                // changes arrive under TechnicStateDataProperties names.
                case TechnicStateDataProperties.Watermark:
                    OnPropertyChanged(() => Watermark);
                    return;
                case TechnicStateDataProperties.StitchDensityNeedles:
                    OnPropertyChanged(() => StitchDensityNeedles);
                    return;
                case TechnicStateDataProperties.StitchDensityRows:
                    OnPropertyChanged(() => StitchDensityRows);
                    return;
                case TechnicStateDataProperties.IsStitchDensityInInch:
                    OnPropertyChanged(() => IsStitchDensityInInch);
                    return;
                // case TechnicStateDataProperties.MultiFabricPieceCount: (other version)
                //     OnPropertyChanged(() => MultiFabricPieceCount);
                //     return;
                case TechnicStateDataProperties.Id:
                    OnPropertyChanged(() => Id);
                    return;
                case TechnicStateDataProperties.EvidenceMessages:
                    OnPropertyChanged(() => EvidenceMessages);
                    return;
                // case TechnicStateDataProperties.SerializedComments: (other version)
                //     // A comment change raises no property notification; only the comment view
                //     // models recalculate.
                //     UpdateCalculatedPropertiesOfComments();
                //     return;
            }
        }

        private void UpdateCalculatedPropertiesOfComments()
        {
            // Comments are recalculated only once the technic state reports its content as loaded;
            // before that the call does nothing.
            if(TechnicState.IsContentLoaded)
            {
                // Every item in CommentsCollection recalculates its own derived properties in
                // turn.
                foreach (ICommentItemBaseViewModel commentItemViewModel in CommentsCollection)
                {
                    commentItemViewModel.UpdateCalculatedProperties();
                }
            }
        }
    }
}
