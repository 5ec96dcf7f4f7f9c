using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning
{
	/// <summary>
	/// Wraps one concrete dimensioning record for binding. Reads go straight to the data, writes go
	/// through a transaction, and data changes come back as property notifications.
	/// </summary>
	internal class ConcreteDimensioningViewModel : BindingBase, IConcreteDimensioningViewModel
	{
		/// <summary>
		/// Freeze visibility of the view model to ConcreteDimensioningViewModel which is neccessary to
		/// avoid a cyclic dependency between the concrete dimensioning view model and the size specific
		/// dimensioning view model if a size specific dimensioning view model is made visible to the
		/// concrete one.
		/// </summary>
		public ConcreteDimensioningViewModel(
			TableItemDimensioningViewModel parentViewModel,
			IConcreteDimensioningData concreteDimensioningData)
		{
			this.ParentViewModel = parentViewModel;

			ConcreteDimensioningData = concreteDimensioningData;
			// This subscription keeps the view model alive as long as the data lives, so Cleanup
			// must be called to detach it.
			ConcreteDimensioningData.Changed += OnConcreteDimensioningDataChanged;
		}

		/// <summary>
		/// Parent view model
		/// </summary>
		public TableItemDimensioningViewModel ParentViewModel { get; }

		/// <summary>
		/// If data gets destroyed, remove events in order to make desctuctor reachable
		///
		/// <note>
		/// <see cref="ConcreteDimensioningData"/> does not get remove because the hosting structure has ownership.
		/// </note>
		/// </summary>
		public void Cleanup()
		{
			// Only the data event is detached here. The data object itself stays with the
			// structure that owns it.
			ConcreteDimensioningData.Changed -= OnConcreteDimensioningDataChanged;

			// Dropping the cached grading point view models forces a fresh lookup if a property is
			// read after cleanup.
			startGradingPointViewModel = null;
			endGradingPointViewModel = null;
			itemChangedUiWeakEvent.Clear();
		}

		/// <summary>
		/// View model of the linked item data
		/// </summary>
		public IConcreteDimensioningData ConcreteDimensioningData { get; }

		/// <summary>
		/// Key of the linked item data
		/// </summary>
		public Key16 EndGradingPointKey
		{
			get
			{
				return ConcreteDimensioningData.EndGradingPointKey;
			}
			set
			{
				// Setting an equal value opens no transaction, so no empty undo step is recorded.
				if (!EndGradingPointKey.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => ConcreteDimensioningData.EndGradingPointKey = value);
				}
			}
		}

		/// <summary>
		/// Master dimension flag of the linked item data
		/// </summary>
		public bool IsMasterDimension
		{
			get
			{
				return ConcreteDimensioningData.IsMasterDimension;
			}
			set
			{
				if (IsMasterDimension != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => ConcreteDimensioningData.IsMasterDimension = value);
				}
			}
		}

		/// <summary>
		/// View model of the linked item
		/// </summary>
		public ITableItemGradingPointViewModel EndGradingPointViewModel
		{
			get
			{
				// Lazily resolved from the grading point table four parent levels up and cached
				// until the end key changes. If no item has the key, the result is null and is not
				// cached, so every read searches again.
				return endGradingPointViewModel ??= ((ITableRefBaseViewModel<ITableRefGradingPoint, ITableItemRefGradingPoint,
					ITableItemGradingPointViewModel>) ParentViewModel.ParentViewModel.ParentViewModel
					.ParentViewModel.GradingDataViewModel.TableGradingPointViewModel)
					.Items.FirstOrDefault(itm => itm.Key.Equals(EndGradingPointKey));
			}
		}

		/// <summary>
		/// View model of the linked item
		/// </summary>
		public ITableItemGradingPointViewModel StartGradingPointViewModel
		{
			get
			{
				// Resolved and cached the same way as the end point, keyed by the start key.
				return startGradingPointViewModel ??= ((ITableRefBaseViewModel<ITableRefGradingPoint, ITableItemRefGradingPoint,
						ITableItemGradingPointViewModel>) ParentViewModel.ParentViewModel.ParentViewModel
					.ParentViewModel.GradingDataViewModel.TableGradingPointViewModel)
					.Items.FirstOrDefault(itm => itm.Key.Equals(StartGradingPointKey));
			}
		}

		/// <summary>
		/// Factor of the linked item data
		/// </summary>
		public double Factor
		{
			get
			{
				return ConcreteDimensioningData.Factor;
			}
			set
			{
				// Double.Equals treats NaN as equal to NaN, so assigning NaN over NaN records no
				// transaction.
				if (!Factor.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => ConcreteDimensioningData.Factor = value);
				}
			}
		}

		/// <summary>
		/// Offset of the linked item data
		/// </summary>
		public double Offset
		{
			get
			{
				return ConcreteDimensioningData.Offset;
			}
			set
			{
				if (!Offset.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => ConcreteDimensioningData.Offset = value);
				}
			}
		}

		/// <summary>
		/// Key of the linked item data
		/// </summary>
		public Key16 StartGradingPointKey
		{
			get
			{
				return ConcreteDimensioningData.StartGradingPointKey;
			}
			set
			{
				if (!StartGradingPointKey.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.PatternProject,
						() => ConcreteDimensioningData.StartGradingPointKey = value);
				}
			}
		}

		/// <summary>
		/// Broadcasted when the item was changed
		/// </summary>
		public event EventHandler<EventArgs<ConcreteDimensioningDataProperties>> ItemChanged
		{
			add
			{
				itemChangedUiWeakEvent.Add(value);
			}
			remove
			{
				itemChangedUiWeakEvent.Remove(value);
			}
		}

		/// <summary>
		/// View model of the parent item
		/// </summary>
		public ITableItemDimensioningViewModel TableItemDimensioningViewModel
		{
			get
			{
				return ParentViewModel;
			}
		}

		/// <summary>
		/// Make visible that the langauge changed. The binding will update.
		/// </summary>
		public void ChangeLanguage()
		{
			// Only the binding is refreshed here. No data changes and no transaction is opened.
			OnPropertyChanged(() => Translation);
		}

		/// <summary>
		/// Called when the item was changed
		/// </summary>
		private void OnConcreteDimensioningDataChanged(object sender, EventArgs<ConcreteDimensioningDataProperties> e)
		{
			switch (e.Argument)
			{
				case ConcreteDimensioningDataProperties.Factor:
					OnPropertyChanged(() => Factor);
					break;
				// The cached view model must be cleared before its notification is raised.
				// Otherwise bindings would re-read the stale point for the old key.
				case ConcreteDimensioningDataProperties.StartGradingPointKey:
					OnPropertyChanged(() => StartGradingPointKey);
					startGradingPointViewModel = null;
					OnPropertyChanged(() => StartGradingPointViewModel);
					break;
				case ConcreteDimensioningDataProperties.EndGradingPointKey:
					OnPropertyChanged(() => EndGradingPointKey);
					endGradingPointViewModel = null;
					OnPropertyChanged(() => EndGradingPointViewModel);
					break;
				case ConcreteDimensioningDataProperties.Offset:
					OnPropertyChanged(() => Offset);
					break;
				case ConcreteDimensioningDataProperties.IsMasterDimension:
					OnPropertyChanged(() => IsMasterDimension);
					break;
				default:
					// Any new data property must get a case here. Unknown values only assert in
					// debug builds, but they are still forwarded below.
					Debug.Assert(false);
					break;
			}
			// Listeners receive every change after the bound properties have been refreshed.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ConcreteDimensioningDataProperties>(e.Argument));
		}

		// Route events over view model - avoid that they are routed over the data object
		readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		ITableItemGradingPointViewModel endGradingPointViewModel;
		ITableItemGradingPointViewModel startGradingPointViewModel;
	}
}
