/*
 * Exposes one measuring-wheel node as a bindable view model: its yarn carrier key, YCU number and
 * correction are read from and written to the wrapped node, and each write runs inside an undoable
 * transaction. Changes flow back from the node's NodeChanged event into OnNodeChanged. That method
 * raises property notifications, pushes a new carrier key or YCU number to the measuring-wheel
 * service for this wheel, and then re-raises the change to weak subscribers. Cleanup must be
 * called to detach from the node.
 */
using System;
using System.ComponentModel;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.Node;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef
{
	public class TableItemNodeYarnMeasureWheelViewModel : TableItemNodeBaseViewModel<TableYarnMeasureWheelViewModel, ITableItemRefNodeYarnMeasureWheel>, ITableItemNodeYarnMeasureWheelViewModel
	{
		#region ..Fields

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion

		#region ..Constructors

		/// <summary>
		/// The base class receives the table (the parent item's own parent). The parent item is
		/// kept separately because OnNodeChanged needs its YarnMeasureWheelNumber.
		/// </summary>
		public TableItemNodeYarnMeasureWheelViewModel(TableItemYarnMeasureWheelViewModel parentViewModel, ITableItemRefNodeYarnMeasureWheel node) : base(parentViewModel.ParentViewModel, node)
		{
			ParentViewModel = parentViewModel;
			NodeItem.NodeChanged += OnNodeChanged;
		}

		#endregion
		
		#region ..Properties
		
		private TableItemYarnMeasureWheelViewModel ParentViewModel { get; }

		public Key16 YYarnCarrierKey
		{
			get => NodeItem.YYarnCarrierKey;
			set
			{
				// Only the Key part is compared, so a value with the same key starts no
				// transaction.
				if (YYarnCarrierKey.Key != value.Key)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableNodeYarnMeasureWheelChangeYarnCarrier,
						() =>
						{
							NodeItem.YYarnCarrierKey = value;
						});
				}
			}
		}
		
		public byte YCUNumber
		{
			get => NodeItem.YCUNumber;
			set
			{
				if (YCUNumber != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableNodeYarnMeasureWheelChangeYarnCarrier, () =>
					{
						NodeItem.YCUNumber = value;
					});
				}
			}
		}

		/// <summary>
		/// The node stores the correction as a short in tenths; the getter divides by 10, so a
		/// stored 12 reads as 1.2.
		/// </summary>
		public double Correction
		{
			get => NodeItem.Correction / 10d;
			set
			{
				if (!Correction.Equals(value))
				{
					// Math.Round rounds halves to even by default. For example, 1.25 becomes 12.5
					// and is stored as 12, which reads back as 1.2.
					short newValue = (short)Math.Round(value * 10d);
					TransactionManagerHelper.UseTransaction(TransactionId.TableNodeYarnMeasureWheelChangeYarnCarrier,() =>
					{
						NodeItem.Correction = newValue;
					});
				}
			}
		}

		#endregion
		
		#region ..Events
		
		public event EventHandler<EventArgs<TableItemRefNodeYarnMeasureWheelProperties>> NodeChanged
		{
			add => itemChangedUiWeakEvent.Add(value);
			remove => itemChangedUiWeakEvent.Remove(value);
		}
		
		#endregion
		
		#region ..Methods

		public override void Cleanup()
		{
			NodeItem.NodeChanged -= OnNodeChanged;
			itemChangedUiWeakEvent.Clear();
		}
		
		/// <summary>
		/// The data layer is updated only after the node reports a change, so undo and redo that
		/// change the node reach the service along the same path.
		/// </summary>
		private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeYarnMeasureWheelProperties> e)
		{
			switch (e.Argument)
			{
				case TableItemRefNodeYarnMeasureWheelProperties.Description:
					OnPropertyChanged(() => Description);
					break;
				case TableItemRefNodeYarnMeasureWheelProperties.YYarnCarrierKey:
					OnPropertyChanged(() => YYarnCarrierKey);
					// Order data is passed as null when there is no single-pattern or order view
					// model.
					DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>().SetYarnCarrierToMeasureWheel(ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
						YYarnCarrierKey,
						SinglePatternDataViewModel?.OrderDataViewModel?.OrderData,
						ParentViewModel.YarnMeasureWheelNumber);
					break;
				case TableItemRefNodeYarnMeasureWheelProperties.YCUNumber:
					OnPropertyChanged(() => YCUNumber);
					DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>().SetYarnYcuCarrierToMeasureWheel(ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternProjectData,
						YCUNumber,
						SinglePatternDataViewModel?.OrderDataViewModel?.OrderData,
						ParentViewModel.YarnMeasureWheelNumber);
					break;
				case TableItemRefNodeYarnMeasureWheelProperties.Correction:
					OnPropertyChanged(() => Correction);
					break;
			}

			// Subscribers are notified for every argument, including those not handled in the
			// switch.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYarnMeasureWheelProperties>(e.Argument));
		}
		
		#endregion
	}
}
