/*
 * Wraps a single yarn-measure NP node as a bindable view model. It maps the node's front and rear
 * stitch-length keys, wheel number and active flag onto properties. Each setter writes through
 * TransactionManagerHelper.UseTransaction, and only when the value actually differs. The node's
 * NodeChanged event flows back through OnNodeChanged, which raises property-change notifications
 * and then re-fires on this object's weak NodeChanged event. Cleanup detaches from the node and
 * drops all weak subscribers, so it must run before the view model is discarded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureNpRef
{
    public class TableItemNodeYarnMeasureNpViewModel : TableItemNodeBaseViewModel<TableYarnMeasureNpViewModel, ITableItemRefNodeYarnMeasureNp>, ITableItemNodeYarnMeasureNpViewModel
    {
	    /// <summary>
	    /// Backs the public NodeChanged event so that subscribers are held weakly and can be
	    /// cleared in one step by Cleanup.
	    /// </summary>
	    private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

	    /// <summary>
	    /// The base constructor receives the table view model (the item's parent), while the item
	    /// view model itself is kept in the private ParentViewModel. The comment properties reach
	    /// the stitch-length table through that stored item.
	    /// </summary>
	    public TableItemNodeYarnMeasureNpViewModel(TableItemYarnMeasureNpViewModel parentViewModel, ITableItemRefNodeYarnMeasureNp node)
            : base(parentViewModel.ParentViewModel, node)
        {
            this.ParentViewModel = parentViewModel;
            // Subscribing here is what makes external edits to the node reach the UI; Cleanup
            // removes this handler.
            NodeItem.NodeChanged += OnNodeChanged;
        }

        private TableItemYarnMeasureNpViewModel ParentViewModel { get; }

        public event EventHandler<EventArgs<TableItemRefNodeYarnMeasureNpProperties>> NodeChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public Key16 StitchLengthKeyFront
        {
            get => NodeItem.StitchLengthKeyFront;
            set
            {
                // Only the Key part of the two Key16 values is compared, so assigning an equal key
                // opens no transaction.
                if (StitchLengthKeyFront.Key != value.Key)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYarnMeasureWheelSetYarnMeasureWheelNumber, () => { NodeItem.StitchLengthKeyFront = value; });
                }
            }
        }

        /// <summary>
        /// Looks up the stitch-length table entry whose Key.Key matches the front key and returns
        /// its main node description. When no entry matches, it yields an empty string instead of
        /// null.
        /// </summary>
        public string StitchLengthFrontComment => ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(x => x.Key.Key == StitchLengthKeyFront.Key)?.MainNodeViewModel.Description ?? string.Empty;

        /// <summary>
        /// Built from the literal prefix and the string form of the key, and re-announced whenever
        /// the front key changes.
        /// </summary>
        public string StitchLengthFront => "NP" + StitchLengthKeyFront;

        public Key16 StitchLengthKeyRear
        {
            get => NodeItem.StitchLengthKeyRear;
            set
            {
                if (StitchLengthKeyRear.Key != value.Key)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYarnMeasureWheelSetYarnMeasureWheelNumber, () => { NodeItem.StitchLengthKeyRear = value; });
                }
            }
        }

        public string StitchLengthRearComment => ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(x => x.Key.Key == StitchLengthKeyRear.Key)?.MainNodeViewModel.Description ?? string.Empty;

        public string StitchLengthRear => "NP" + StitchLengthKeyRear;

        public byte WheelNumber
        {
            get => NodeItem.WheelNumber;
            set
            {
                // Byte comparison; writing the same wheel number is a no-op and creates no
                // transaction.
                if (WheelNumber != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYarnMeasureWheelSetYarnMeasureWheelNumber, () => { NodeItem.WheelNumber = value; });
                }
            }
        }

        /// <summary>
        /// Text form of the raw byte; for example, wheel number 3 gives "3".
        /// </summary>
        public string MeasureWheelNumber => NodeItem.WheelNumber.ToString();

        public bool IsActive
        {
            get => NodeItem.IsActive;

            set
            {
                if (IsActive != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYarnMeasureWheelSetYarnMeasureWheelNumber, () => { NodeItem.IsActive = value; });
                }
            }
        }

        public override void Cleanup()
        {
            NodeItem.NodeChanged -= OnNodeChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Each known property raises its own name plus any derived text property, such as
        /// StitchLengthKeyFront together with StitchLengthFront. Arguments not listed in the switch
        /// raise nothing here.
        /// </summary>
        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeYarnMeasureNpProperties> e)
        {
            switch (e.Argument)
            {
                case TableItemRefNodeYarnMeasureNpProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefNodeYarnMeasureNpProperties.IsActive:
                    OnPropertyChanged(() => IsActive);
                    break;

                case TableItemRefNodeYarnMeasureNpProperties.StitchLengthKeyFront:
                    OnPropertyChanged(() => StitchLengthKeyFront);
                    OnPropertyChanged(() => StitchLengthFront);
                    break;

                case TableItemRefNodeYarnMeasureNpProperties.StitchLengthKeyRear:
                    OnPropertyChanged(() => StitchLengthKeyRear);
                    OnPropertyChanged(() => StitchLengthRear);
                    break;

                case TableItemRefNodeYarnMeasureNpProperties.WheelNumber:
                    OnPropertyChanged(() => WheelNumber);
                    OnPropertyChanged(() => MeasureWheelNumber);
                    break;
            }

            // Runs for every argument, including ones the switch does not handle, so subscribers
            // see all node changes.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYarnMeasureNpProperties>(e.Argument));
        }
    }
}
