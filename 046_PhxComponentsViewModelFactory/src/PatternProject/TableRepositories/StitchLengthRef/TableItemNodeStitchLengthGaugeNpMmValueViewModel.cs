/*
 * Presents one gauge's stitch length entry of a table node to the UI, turning the stored
 * hundredths into decimal millimetre and Np values and back. Each write runs in a transaction that
 * also clears the owning row's IsOverwritable flag. Model Changed events become property
 * notifications and are forwarded to the table through the parent chain. Validation limits, step
 * size and decimal places are read from the machine data reached through that chain, and fixed
 * ValueRanges limits are used when that data is absent.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef
{
    public class TableItemNodeStitchLengthGaugeNpMmValueViewModel : BindingBase, ITableItemNodeStitchLengthGaugeNpMmValueViewModel
    {
        public TableItemNodeStitchLengthGaugeNpMmValueViewModel(TableItemNodeStitchLengthViewModel parentViewModel,
            IStitchLengthGaugeNpMmValue stitchLengthGaugeNpMmValue)
        {
            ParentViewModel = parentViewModel;
            StitchLengthGaugeNpMmValue = stitchLengthGaugeNpMmValue;
            // Subscribing here keeps this instance reachable from the model and keeps it receiving
            // changes until Cleanup removes the handler.
            StitchLengthGaugeNpMmValue.Changed += OnItemChanged;
        }

        /// <summary>
        /// Resolved again on every read from GaugeDefinitionForOwnModulesAndTemplates using the
        /// stored GaugeId; nothing is cached.
        /// </summary>
        public GaugeElement GaugeElement => GaugeDefinitionForOwnModulesAndTemplates.FindGaugeElement(GaugeId);

        public byte GaugeId => StitchLengthGaugeNpMmValue.GaugeId;

        public double? MmValue
        {
            // The model stores hundredths as an unsigned integer, and the lifted division keeps
            // null as null, so a stored 235 reads as 2.35.
            get => StitchLengthGaugeNpMmValue.MmValue / 100.0;

            set
            {
                // The comparison uses the current decimal value, so assigning an equal value opens
                // no transaction and changes nothing.
                if (MmValue != value)
                {
                    ushort? newValue = null;
                    if (value != null)
                    {
                        // Scales to hundredths and rounds to the nearest integer, e.g. 1.237
                        // becomes 123.7 and is stored as 124, so it reads back as 1.24; null is
                        // written as null.
                        newValue = (ushort?)Math.Round((double)(value * 100.0));
                    }

                    // Clearing IsOverwritable on the row view model and writing the value happen
                    // inside the same transaction.
                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeStitchLengthGaugeNpMmValueViewModel_MmValue, () =>
                    {
                        ParentViewModel.ParentViewModel.IsOverwritable = false;
                        StitchLengthGaugeNpMmValue.MmValue =
                            newValue;
                    });
                }
            }
        }

        /// <summary>
        /// Plain pass-through to MmValue, so reads and writes behave exactly alike, including the
        /// rounding and the transaction.
        /// </summary>
        public double? MmValueWithSinglePatternConfiguration
        {
            get => MmValue;
            set => MmValue = value;
        }


        /// <summary>
        /// Same hundredths conversion as MmValue, with the null case written out; the setter
        /// follows the same compare, round and transaction steps under its own TransactionId.
        /// </summary>
        public double? NpValue
        {
            get
            {
                if (StitchLengthGaugeNpMmValue.NpValue == null)
                {
                    return null;
                }

                return StitchLengthGaugeNpMmValue.NpValue / 100.0;
            }

            set
            {
                if (NpValue != value)
                {
                    ushort? newValue = null;
                    if (value != null)
                    {
                        newValue = (ushort?)Math.Round((double)(value * 100.0));
                    }

                    TransactionManagerHelper.UseTransaction(TransactionId.TableItemNodeStitchLengthGaugeNpMmValueViewModel_NpValue, () =>
                    {
                        ParentViewModel.ParentViewModel.IsOverwritable = false;
                        StitchLengthGaugeNpMmValue.NpValue =
                            newValue;
                    });
                }
            }
        }

        public double? NpValueWithSinglePatternConfiguration
        {
            get => NpValue;
            set => NpValue = value;
        }

        public TableItemNodeStitchLengthViewModel ParentViewModel { get; }
        public ITableItemNodeStitchLengthViewModel TableItemNodeStitchLengthViewModel => ParentViewModel;

        public IStitchLengthGaugeNpMmValue StitchLengthGaugeNpMmValue { get; }

        /// <summary>
        /// Only machines reporting IsMachineSType get one decimal place. Without a pattern
        /// collection the machine counts as not S-type, so two places apply, matching the 0.05 step
        /// in ValidationStepSize.
        /// </summary>
        public int ValidationDecimalPlaces
        {
            get
            {
                var machineIsSType = false;
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null)
                {
                    machineIsSType = ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.IsMachineSType();
                }

                if (!machineIsSType)
                {
                    return 2;
                }

                return 1;
            }
        }

        /// <summary>
        /// Machine limits are used only when both the pattern collection and the machine attributes
        /// exist. MinMaxValues is queried on each read and its hundredths are divided by 100, so a
        /// maximum of 600 gives 6.0; the other three limits follow the same pattern.
        /// </summary>
        public double ValidationMaxMmValue
        {
            get
            {
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null
                    && ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
                        .MachineDataViewModel.MachineData.Attrib != null)
                {
                    return ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
                        .MachineDataViewModel.MachineStitchLengthViewModel.MinMaxValues().Max.MM / 100.0;
                }

                // Fallback when no machine data is available: the fixed table limit from
                // ValueRanges.
                return ValueRanges.Table_StitchLength_Np_MaxValue;
            }
        }

        public double ValidationMaxNpValue
        {
            get
            {
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null
                    && ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
                        .MachineDataViewModel.MachineData.Attrib != null)
                {
                    return ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
                        .MachineDataViewModel.MachineStitchLengthViewModel.MinMaxValues().Max.NP / 100.0;
                }

                return ValueRanges.Table_StitchLength_Np_MaxValue;
            }
        }

        public double ValidationMinMmValue
        {
            get
            {
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null
                    && ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel
                        .MachineDataViewModel.MachineData.Attrib != null)
                {
                    return ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.
                       MachineDataViewModel.MachineStitchLengthViewModel.MinMaxValues().Min.MM / 100.0;
                }

                return ValueRanges.Table_StitchLength_Np_MinValue;
            }
        }

        public double ValidationMinNpValue
        {
            get
            {
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null
                    && ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.
                        MachineDataViewModel.MachineData.Attrib != null)
                {
                    return ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.
                       MachineDataViewModel.MachineStitchLengthViewModel.MinMaxValues().Min.NP / 100.0;
                }

                return ValueRanges.Table_StitchLength_Np_MinValue;
            }
        }

        /// <summary>
        /// Pairs with ValidationDecimalPlaces: 0.05 when two decimals are allowed, 0.1 for the
        /// single decimal of S-type machines.
        /// </summary>
        public double ValidationStepSize
        {
            get
            {
                var machineIsSType = false;
                if (ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel != null)
                {
                    machineIsSType = ParentViewModel.ParentViewModel.ParentViewModel.PatternCollectionViewModel.MachineDataViewModel.IsMachineSType();
                }

                if (!machineIsSType)
                {
                    return 0.05;
                }

                return 0.1;
            }
        }

        /// <summary>
        /// Removes the model handler added in the constructor; after this, model changes no longer
        /// reach this instance or the table.
        /// </summary>
        public void Cleanup()
        {
            StitchLengthGaugeNpMmValue.Changed -= OnItemChanged;
        }

        /// <summary>
        /// Raises notifications for all six validation properties so bindings re-read limits, step
        /// and precision after machine data changes; the values are computed on read, so nothing is
        /// stored here.
        /// </summary>
        internal void UpdateMachineData()
        {
            OnPropertyChanged(() => ValidationMinMmValue);
            OnPropertyChanged(() => ValidationMinNpValue);
            OnPropertyChanged(() => ValidationMaxNpValue);
            OnPropertyChanged(() => ValidationMaxMmValue);
            OnPropertyChanged(() => ValidationStepSize);
            OnPropertyChanged(() => ValidationDecimalPlaces);
        }

        /// <summary>
        /// Only MmValue and NpValue changes are mapped to local notifications.
        /// </summary>
        private void OnItemChanged(object sender, EventArgs<StitchLengthGaugeNpMmValueProperties> e)
        {
            switch (e.Argument)
            {
                case StitchLengthGaugeNpMmValueProperties.MmValue:
                    OnPropertyChanged(() => MmValue);
                    break;
                case StitchLengthGaugeNpMmValueProperties.NpValue:
                    OnPropertyChanged(() => NpValue);
                    break;
            }

            // Every model change, mapped or not, is forwarded with this view model as sender to
            // the view model three parent levels up.
            ParentViewModel.ParentViewModel.ParentViewModel.FireStitchLengthChangeEvent(this, e.Argument);
        }
    }
}
