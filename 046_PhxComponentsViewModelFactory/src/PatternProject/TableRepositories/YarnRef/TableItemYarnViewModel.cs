/*
 * Wraps one row of the yarn table for binding. Each editable property reads from the data item and
 * writes to it inside a transaction with its own id. Changes reported by the data item come back
 * through OnTableItemChanged. That handler raises property notifications, fires this item's weak
 * ItemChanged event and then asks the parent table to fire its table-wide event with this item
 * attached. Display helpers such as ShortDescription and IndicatorText are built from the stored
 * fields and are not stored themselves.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit;
using static Phx.Translation.TranslationManager;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef
{
	[DebuggerDisplay("{DebuggerDisplay}")]
	public class TableItemYarnViewModel : TableItemRefBaseViewModel<TableYarnViewModel, ITableItemRefYarn>, ITableItemYarnViewModel
	{
		#region ..Fields

		private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		#endregion
			
		#region ..Constructors

		public TableItemYarnViewModel(TableYarnViewModel parentViewModel, ITableItemRefYarn tableDataItem) : base(parentViewModel, tableDataItem)
		{
			DataItem.TableItemChanged += OnTableItemChanged;
		}

		#endregion

		#region ..Properties

		/// <summary>
		/// This looks up the factory's quality-unit list again on every read; it returns null when
		/// no entry matches QualityUnit.
		/// </summary>
		public IYarnQualityUnitItemViewModel SelectedQualityUnitItem => ViewModel.Factory.GetYarnQualityUnitViewModel().Items.FirstOrDefault(itm => itm.Value == QualityUnit);

		/// <summary>
		/// For example, Quality 40 and ThreadsInYarn 2 give "40/2" when there is no unit; with a
		/// matching unit, its indicator text and a space come first.
		/// </summary>
		public string ShortDescription
		{
			get
			{
				var shortDescription = string.Empty;

				if (SelectedQualityUnitItem != null)
				{
					shortDescription = SelectedQualityUnitItem.IndicatorText + " ";
				}

				shortDescription += Quality + "/" + ThreadsInYarn;

				return shortDescription;
			}
		}

		/// <summary>
		/// Setting this builds a new DataColor and goes through the ItemColor setter, so the change
		/// is recorded under the ItemColor transaction.
		/// </summary>
		public Color Color
		{
			get => ItemColor.Color;
			set
			{
				if (ItemColor.Color != value)
				{
					ItemColor = new DataColor(value);
				}
			}
		}

		public string DebuggerDisplay => $"{nameof(TableItemYarnViewModel)} {nameof(Key)} : {Key.Key} \t {nameof(Description)} : {Description}";

		/// <summary>
		/// The getter translates the stored text id. The setter therefore compares against the
		/// translated text before writing the new value.
		/// </summary>
		public string Description
		{
			get => GetTextByGID(DataItem.Description);
			set
			{
				if (Description != value)
				{
					// This transaction id is used only here among these setters.
					TransactionManagerHelper.UseTransaction(TransactionId.DoNotUseToPreventMultipleUndoSteps, () =>
					{
						return DataItem.Description = value;
					});
				}
			}
		}

		public Key16 ImageKey
		{
			get => DataItem.ImageKey;
			set
			{
				if (!ImageKey.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnImageKeyIsChanged, () =>
					{
						return DataItem.ImageKey = value;
					});
				}
			}
		}

		/// <summary>
		/// IndicatorText mirrors YarnNumber, so OnTableItemChanged raises both when the yarn number
		/// changes.
		/// </summary>
		public string IndicatorText => YarnNumber;

		public DataColor ItemColor
		{
			get => DataItem.ItemColor;
			set
			{
				if (ItemColor != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnItemColorHasBeenChanged, () =>
					{
						return DataItem.ItemColor = value;
					});
				}
			}
		}

		public double Quality
		{
			get => DataItem.Quality;
			set
			{
				if (!Quality.Equals(value))
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnQualityHasBeenChanged, () =>
					{
						return DataItem.Quality = value;
					});
				}
			}
		}

		/// <summary>
		/// These four limits come from the shared ValueRanges settings so that bound editors can
		/// restrict input.
		/// </summary>
		public ushort ValueRangeMaximumQuality => ValueRanges.Table_Yarn_Quality_MaxValue;

		public ushort ValueRangeMinimumQuality => ValueRanges.Table_Yarn_Quality_MinValue;

		public ushort ValueRangeMaximumThreadsInYarn => ValueRanges.Table_Yarn_ThreadsInYarn_MaxValue;

		public ushort ValueRangeMinimumThreadsInYarn => ValueRanges.Table_Yarn_ThreadsInYarn_MinValue;

		public YarnQualityUnit QualityUnit
		{
			get => DataItem.QualityUnit;
			set
			{
				if (QualityUnit != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnQualityUnitHasBeenChanged, () =>
					{
						return DataItem.QualityUnit = value;
					});
				}
			}
		}

		public int ThreadsInYarn
		{
			get => DataItem.ThreadsInYarn;
			set
			{
				if (ThreadsInYarn != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnThreadsInYarnHasBeenChanged, () =>
					{
						return DataItem.ThreadsInYarn = value;
					});
				}
			}
		}

		public string Vendor
		{
			get => DataItem.Vendor;
			set
			{
				if (Vendor != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnVendorHasBeenChanged, () =>
					{
						return DataItem.Vendor = value;
					});
				}
			}
		}

		public string Producer
		{
			get => DataItem.Producer;
			set
			{
				if (Producer != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnProducerHasBeenChanged, () =>
					{
						return DataItem.Producer = value;
					});
				}
			}
		}

		public string Composition
		{
			get => DataItem.Composition;
			set
			{
				if (Composition != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnCompositionHasBeenChanged, () =>
					{
						return DataItem.Composition = value;
					});
				}
			}
		}

		public string YarnNumber
		{
			get => DataItem.YarnNumber;
			set
			{
				if (YarnNumber != value)
				{
					TransactionManagerHelper.UseTransaction(TransactionId.TableItemYarnNumberHasBeenChanged, () =>
					{
						return DataItem.YarnNumber = value;
					});
				}
			}
		}

		#endregion

		#region ..Events

		public event EventHandler<EventArgs<TableItemRefYarnProperties>> ItemChanged
		{
			add => itemChangedUiWeakEvent.Add(value);
			remove => itemChangedUiWeakEvent.Remove(value);
		}

		#endregion

		#region ..Methods

		/// <summary>
		/// Two yarn items are ordered by the difference of their keys, which is negative, zero or
		/// positive. For example, key 3 against key 5 gives -2. Any other object is left to the
		/// base comparison.
		/// </summary>
		public override int CompareTo([NotNull] object obj)
		{
			return obj is TableItemYarnViewModel ? Key.Key - ((TableItemYarnViewModel)obj).Key.Key : base.CompareTo(obj);
		}

		/// <summary>
		/// Description is the only property that depends on language, so it is refreshed before the
		/// base class performs its own update.
		/// </summary>
		public override void ChangeLanguage()
		{
			OnPropertyChanged(() => Description);

			base.ChangeLanguage();
		}

		/// <summary>
		/// This detaches the handler from the data item and drops weak subscribers; without it, the
		/// data item keeps a reference to this view model.
		/// </summary>
		public override void Cleanup()
		{
			DataItem.TableItemChanged -= OnTableItemChanged;
			itemChangedUiWeakEvent.Clear();
		}

		public override string ToString()
		{
			return DebuggerDisplay;
		}

		private void OnTableItemChanged(object sender, EventArgs<TableItemRefYarnProperties> eventArgs)
		{
			switch (eventArgs.Argument)
			{
				case TableItemRefYarnProperties.Key:
					OnPropertyChanged(() => Key);
					break;
				case TableItemRefYarnProperties.ItemColor:
					OnPropertyChanged(() => ItemColor);
					break;
				case TableItemRefYarnProperties.Description:
					OnPropertyChanged(() => Description);
					break;
				case TableItemRefYarnProperties.YarnNumber:
					OnPropertyChanged(() => YarnNumber);
					OnPropertyChanged(() => IndicatorText);
					break;
				case TableItemRefYarnProperties.QualityUnit:
					OnPropertyChanged(() => QualityUnit);
					break;
				case TableItemRefYarnProperties.Quality:
					OnPropertyChanged(() => Quality);
					break;
				case TableItemRefYarnProperties.ThreadsInYarn:
					OnPropertyChanged(() => ThreadsInYarn);
					break;
				case TableItemRefYarnProperties.ImageKey:
					OnPropertyChanged(() => ImageKey);
					break;
				case TableItemRefYarnProperties.Vendor:
					OnPropertyChanged(() => Vendor);
					break;
				case TableItemRefYarnProperties.Producer:
					OnPropertyChanged(() => Producer);
					break;
				case TableItemRefYarnProperties.Composition:
					OnPropertyChanged(() => Composition);
					break;
			}

			// Item subscribers are notified first, then table-wide listeners through the parent
			// table, which wraps the same argument together with this item.
			itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYarnProperties>(eventArgs.Argument));
			ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYarnProperties>(eventArgs.Argument));
		}

		#endregion
	}
}
