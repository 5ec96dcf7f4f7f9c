/*
 * Holds one row of the plating yarn carrier table: either a plating color row alone (second
 * constructor) or a yarn carrier row paired with its plating color row (first constructor).
 * Display properties such as ColorInHex, PlatingColorName and the slot tooltips read from the
 * carrier view model when one is present, and otherwise from the plating color view model. The
 * parent view model supplies the full row list (InternalItems), the edit permission, the per-slot
 * color selection models and the global-status coordination. Rows that share a MainIndex form a
 * group, and the plating color row of that group shows or hides its carrier rows. The carrier's
 * ItemChanged event drives refreshes: it is subscribed in the first constructor and detached in
 * Cleanup, and color edits go through a modal dialog and a transaction.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingYarnCarrier
{
	/// <summary>
	///     Controls the show a plating yarn carrier item together with a plating color item
	/// </summary>
	public class TableItemPlatingYarnCarrierWrapperViewModel : BindingBase, IChangeableColor
	{
		#region Private fields

		/// <summary>
		/// Written either through the IsInGlobalStatus setter, which also informs the parent, or
		/// through SetIsInGlobalStatus, which only raises the change notification.
		/// </summary>
		private bool _isInGlobalStatus;
		/// <summary>
		/// Starts as true, so a group's carrier rows are shown until a plating color row collapses
		/// them.
		/// </summary>
		private bool _isShownSubItems = true;
		private bool _isVisible = true;

		/// <summary>
		/// Backing field for PlatingColorItemViewModel; both constructors assign it, and
		/// OnItemChanged can replace it later.
		/// </summary>
		private ITableItemPlatingColorViewModel _platingColorItemViewModel;

		#endregion

		/// <summary>
		///     Controls the show a plating yarn carrier item together with a plating color item
		/// </summary>
		public TableItemPlatingYarnCarrierWrapperViewModel(
			TablePlatingYarnCarrierControlViewModel parentViewModel,
			[NotNull] ITableItemPlatingYarnCarrierViewModel tableItemPlatingYarnCarrierViewModel,
			ITableItemPlatingColorViewModel platingColorItemViewModel)
		{
			// The parent is stored first because several getters, such as HasShowAbleSubItems,
			// IsSlotNEnable and the SlotN properties, query it.
			this.ParentViewModel = parentViewModel;
			this.TableItemPlatingYarnCarrierViewModel = tableItemPlatingYarnCarrierViewModel;
			// This subscription keeps the wrapper attached to the carrier view model until Cleanup
			// detaches it, and it is what lets OnItemChanged refresh tooltips and rebind the
			// plating color.
			this.TableItemPlatingYarnCarrierViewModel.ItemChanged += this.OnItemChanged;
			this.PlatingColorItemViewModel = platingColorItemViewModel;

			// Only this constructor creates the command; on a row built with the
			// plating-color-only constructor, ChangeColorCommand stays null.
			this.ChangeColorCommand = new ActionCommand<IChangeableColor>(this.OnChangeColorCommandExecute);
		}

		/// <summary>
		///     Shows a plating color item without a plating yarn carrier item
		/// </summary>
		public TableItemPlatingYarnCarrierWrapperViewModel(
			TablePlatingYarnCarrierControlViewModel parentViewModel,
			ITableItemPlatingColorViewModel platingColorItemViewModel)
		{
			// No carrier view model is passed here, so IsPlatingColorItem is true, no ItemChanged
			// handler is attached and ChangeColorCommand is never set.
			this.ParentViewModel = parentViewModel;
			this.PlatingColorItemViewModel = platingColorItemViewModel;
		}

		#region Public properties

		/// <summary>
		///     Gets the change color action
		/// </summary>
		public ActionCommand<IChangeableColor> ChangeColorCommand { get; }

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.TableItemColorViewModel" />
		public string ColorInHex
		{
			get
			{
				// IsPlatingYarnCarrierItem already means the carrier is non-null, so a carrier row
				// always shows the carrier's own color.
				if (this.IsPlatingYarnCarrierItem && this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.ColorInHex;
				}

				// Plating color rows take the hex color from their plating color item.
				return this.PlatingColorItemViewModel.TableItemColorViewModel.ColorInHex;
			}
			set
			{
				// Comparing with the current getter result means that assigning the same hex
				// string writes nothing to either view model.
				if (this.ColorInHex != value)
				{
					if (this.IsPlatingYarnCarrierItem && this.TableItemPlatingYarnCarrierViewModel != null)
					{
						this.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.ColorInHex = value;
					}
					else
					{
						this.PlatingColorItemViewModel.TableItemColorViewModel.ColorInHex = value;
					}
				}
			}
		}

		/// <summary>
		///     Indicates that the control shows subitems.
		/// </summary>
		public bool HasShowAbleSubItems =>
			this.IsPlatingColorItem &&
			this.ParentViewModel.InternalItems
				.Where(itm => itm.PlatingColorItemViewModel.TableItemColorViewModel.MainIndex ==
				              this.PlatingColorItemViewModel.TableItemColorViewModel.MainIndex &&
				              itm.IsPlatingYarnCarrierItem).Any();

		/// <summary>
		///     Is in global mode i.e. no mouse hover
		/// </summary>
		public bool IsInGlobalStatus
		{
			// Reads only the field, so a value set through SetIsInGlobalStatus is returned without
			// any parent call.
			get => this._isInGlobalStatus;
			set
			{
				// The parent is notified only on a real change, and only after the notification
				// for this row has been raised.
				if (this.IsInGlobalStatus != value)
				{
					this._isInGlobalStatus = value;
					this.OnAutoPropertyChanged();

					// The parent is told which row changed so it can align the other rows, as
					// SetIsInGlobalStatus suggests.
					this.ParentViewModel.SetItemToGlobalStatus(this);
				}
			}
		}

		/// <summary>
		///     Indicates that the item is a PlatingColorItem
		/// </summary>
		public bool IsPlatingColorItem => this.TableItemPlatingYarnCarrierViewModel == null;

		/// <summary>
		///     Indicates that the item is a TableItemPlatingYarnCarrierViewModel item
		/// </summary>
		public bool IsPlatingYarnCarrierItem => this.TableItemPlatingYarnCarrierViewModel != null;

		/// <summary>
		///		Checks if the slot 1 is an enable slot.
		/// </summary>
		public bool IsSlot1Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					// A slot is enabled only on a carrier row whose plating color has a key other
					// than Key16.Empty in that slot, and then only if the parent allows editing.
					// For example, an empty Color1Key gives false whatever
					// CanEditYcPlatingOrMsColor says, and plating color rows always give false.
					if (!this.PlatingColorItemViewModel.Color1Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 2 is an enable slot.
		/// </summary>
		public bool IsSlot2Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					// Same rule as slot 1, applied to Color2Key; slots 3 to 8 follow the same
					// pattern with their own keys.
					if (!this.PlatingColorItemViewModel.Color2Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 3 is an enable slot.
		/// </summary>
		public bool IsSlot3Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					if (!this.PlatingColorItemViewModel.Color3Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 4 is an enable slot.
		/// </summary>
		public bool IsSlot4Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					if (!this.PlatingColorItemViewModel.Color4Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 5 is an enable slot.
		/// </summary>
		public bool IsSlot5Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					if (!this.PlatingColorItemViewModel.Color5Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 6 is an enable slot.
		/// </summary>
		public bool IsSlot6Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					if (!this.PlatingColorItemViewModel.Color6Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 7 is an enable slot.
		/// </summary>
		public bool IsSlot7Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					if (!this.PlatingColorItemViewModel.Color7Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///		Checks if the slot 8 is an enable slot.
		/// </summary>
		public bool IsSlot8Enable
		{
			get
			{
				if (this.IsPlatingYarnCarrierItem)
				{
					if (!this.PlatingColorItemViewModel.Color8Key.Equals(Key16.Empty))
					{
						return this.ParentViewModel.CanEditYcPlatingOrMsColor;
					}
				}

				return false;
			}
		}

		/// <summary>
		///     Is True, if Subitems are visible in the control.
		/// </summary>
		public bool IsShownSubItems
		{
			get => this._isShownSubItems;
			set
			{
				// The field is updated before the loop so that every child receives the new value
				// through IsShownSubItems.
				if (this._isShownSubItems != value)
				{
					this._isShownSubItems = value;

					// Selects the carrier rows in the parent whose plating color has the same
					// MainIndex as this row. A plating color row is excluded because the filter
					// requires IsPlatingYarnCarrierItem.
					foreach (var itm in this.ParentViewModel.InternalItems
						.Where(itm => itm.PlatingColorItemViewModel.TableItemColorViewModel.MainIndex ==
						              this.PlatingColorItemViewModel.TableItemColorViewModel.MainIndex &&
						              itm.IsPlatingYarnCarrierItem))
					{
						// Each matching carrier row raises its own IsVisible notification when its
						// value changes.
						itm.IsVisible = this.IsShownSubItems;
					}

					// Raised after the children are updated, so bindings see a consistent group
					// state.
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		///     Is True, if the control is visible.
		/// </summary>
		public bool IsVisible
		{
			get => this._isVisible;
			set
			{
				// Change-guarded so that repeated assignments from IsShownSubItems do not raise
				// redundant notifications.
				if (this.IsVisible != value)
				{
					this._isVisible = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		///     The parent view model
		/// </summary>
		public TablePlatingYarnCarrierControlViewModel ParentViewModel { get; }

		/// <summary>
		///     The PlatingColorItemViewModel whichs one slot may be exchanged with the Yarn carrier color
		/// </summary>
		public ITableItemPlatingColorViewModel PlatingColorItemViewModel
		{
			get => this._platingColorItemViewModel;
			private set
			{
				// A notification is raised whenever the stored item is null or is not Equal to the
				// new one. OnItemChanged relies on this to publish a rebound plating color.
				if (this.PlatingColorItemViewModel == null || !this.PlatingColorItemViewModel.Equals(value))
				{
					this._platingColorItemViewModel = value;
					this.OnAutoPropertyChanged();
				}
			}
		}

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.PlatingColorName" />
		public string PlatingColorName =>
            // ReSharper disable once ConvertIfStatementToReturnStatement
            this.IsPlatingYarnCarrierItem && this.TableItemPlatingYarnCarrierViewModel != null
				? this.TableItemPlatingYarnCarrierViewModel.Description
				: this.PlatingColorItemViewModel.PlatingColorName;

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot1 => this.ParentViewModel.GetColorSelectionViewModel(this, 1);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName1" />
		public string Slot1ToolTip
		{
			get
			{
				// Carrier rows always take this branch, and the null-conditional yields null when
				// the carrier has no view model for slot 1.
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor1ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					// Reached only for plating color rows; it gives null when the plating color
					// has no Color1ViewModel.
					return this.PlatingColorItemViewModel.Color1ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot2 => this.ParentViewModel.GetColorSelectionViewModel(this, 2);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName2" />
		public string Slot2ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor2ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color2ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot3 => this.ParentViewModel.GetColorSelectionViewModel(this, 3);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName3" />
		public string Slot3ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor3ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color3ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot4 => this.ParentViewModel.GetColorSelectionViewModel(this, 4);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName4" />
		public string Slot4ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor4ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color4ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot5 => this.ParentViewModel.GetColorSelectionViewModel(this, 5);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName5" />
		public string Slot5ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor5ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color5ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot6 => this.ParentViewModel.GetColorSelectionViewModel(this, 6);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName6" />
		public string Slot6ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor6ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color6ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot7 => this.ParentViewModel.GetColorSelectionViewModel(this, 7);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName7" />
		public string Slot7ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor7ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color7ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The ColorSlot
		/// </summary>
		public ColorSelectionViewModel Slot8 => this.ParentViewModel.GetColorSelectionViewModel(this, 8);

		/// <inheritdoc cref="ITableItemPlatingYarnCarrierViewModel.ColorName8" />
		public string Slot8ToolTip
		{
			get
			{
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.YarnCarrierColor8ViewModel?.IndicatorText;
				}

				if (this.IsPlatingColorItem)
				{
					return this.PlatingColorItemViewModel.Color8ViewModel?.IndicatorText;
				}

				return string.Empty;
			}
		}

		/// <summary>
		///     The SortOrder
		/// </summary>
		public double SortIndex
		{
			get
			{
				// Builds a sort key that keeps a group together: MainIndex contributes hundreds,
				// SubIndex tens and the carrier key units. For example, MainIndex 3, SubIndex 2
				// and carrier key 5 give 300 + 20 + 5 = 325. A plain plating color row with
				// MainIndex 3 gives 300, so it sorts before its carrier rows that have positive
				// keys.
				var sortIndex = this.PlatingColorItemViewModel.TableItemColorViewModel.MainIndex * 100d;

				// SubIndex counts only for sub items, so a main item with MainIndex 3 stays at 300
				// whatever its SubIndex holds.
				if (this.PlatingColorItemViewModel.TableItemColorViewModel.IsSubItem)
				{
					sortIndex += this.PlatingColorItemViewModel.TableItemColorViewModel.SubIndex * 10d;
				}

				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					// Groups stay separate only while the added sub and key parts remain below
					// 100.
					sortIndex += this.TableItemPlatingYarnCarrierViewModel.Key.Key;
				}

				return sortIndex;
			}
		}

		/// <summary>
		///     The TableItemPlatingYarnCarrierViewModel
		/// </summary>
		[CanBeNull]
		public ITableItemPlatingYarnCarrierViewModel TableItemPlatingYarnCarrierViewModel { get; }

		public Color Color
		{
			get
			{
				// Only carrier rows have an editable color; plating color rows report Transparent.
				if (this.TableItemPlatingYarnCarrierViewModel != null)
				{
					return this.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.IndicatorColor;
				}

				return Colors.Transparent;
			}
			set
			{
				// Both the equality check and the carrier check must pass; on a plating color row
				// an assigned color is silently dropped.
				if (this.Color != value)
				{
					if (this.TableItemPlatingYarnCarrierViewModel != null)
					{
						// The write runs inside a transaction identified as
						// UpdatePlatingSlotColor, converting the WPF Color to a DataColor for the
						// carrier's ItemColor.
						TransactionManagerHelper.UseTransaction(TransactionId.UpdatePlatingSlotColor,
							() =>
							{
								this.TableItemPlatingYarnCarrierViewModel.TableItemColorViewModel.ItemColor =
									new DataColor(value);
							}
						);
					}
				}
			}
		}

		#endregion

		#region Public stuff

		/// <summary>
		///     required for virtualizing grid
		/// </summary>
		public void Cleanup()
		{
			// Mirrors the subscription made in the first constructor; plating-color-only rows
			// never subscribed, so they have nothing to detach.
			if (this.TableItemPlatingYarnCarrierViewModel != null)
			{
				this.TableItemPlatingYarnCarrierViewModel.ItemChanged -= this.OnItemChanged;
			}
		}

		#endregion

		#region Internal stuff

		/// <summary>
		///     Sets the IsInGlobalStatus property.
		/// </summary>
		/// <param name="newValue">New Value of Property</param>
		internal void SetIsInGlobalStatus(bool newValue)
		{
			// Writes the field directly instead of using the setter, so the parent can update a
			// row without SetItemToGlobalStatus being called back for it.
			this._isInGlobalStatus = newValue;
			this.OnPropertyChanged(() => this.IsInGlobalStatus);
		}

		#endregion

		#region Private stuff

		/// <summary>
		///     Handles the executing of <see cref="ChangeColorCommand" />.
		/// </summary>
		/// <param name="changeableColor"></param>
		private void OnChangeColorCommandExecute(IChangeableColor changeableColor)
		{
			// The dialog comes from the dependency injection container and is preset with the
			// color of the item passed to the command, which need not be this row.
			var dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
			dialog.SelectedColor = changeableColor.Color;

			// Shown modally, owned by the application's main window; execution waits here until
			// the dialog closes.
			dialog.DoModal(System.Windows.Application.Current.MainWindow, true);

			// Only an OK exit writes back; any other exit state leaves the color unchanged. On a
			// row, the write goes through the Color setter and therefore through its transaction.
			if (dialog.ExitState == DialogExitState.OK)
			{
				changeableColor.Color = dialog.SelectedColor;
			}
		}

		private void OnItemChanged(object sender, EventArgs<TableItemRefPlatingYarnCarrierProperties> e)
		{
			// Always true for subscribed rows, because only the carrier constructor attaches this
			// handler.
			if (this.TableItemPlatingYarnCarrierViewModel != null)
			{
				switch (e.Argument)
				{
					// Durch neuladen der Kette die Referenz auf den ColorKey im TableViewModel aktualisieren.
					case TableItemRefPlatingYarnCarrierProperties.PlatingColorKey:
					{
						// Finds the plating color item whose Key equals the carrier's new
						// PlatingColorKey. If none matches, FirstOrDefault returns null, and the
						// setter stores null because it differs from the current item.
						this.PlatingColorItemViewModel = this.ParentViewModel.PatternCollectionViewModel
							.PatternProjectDataViewModel.TablePlatingColorViewModel.Items
							.FirstOrDefault(itm => itm.Key.Equals(this.TableItemPlatingYarnCarrierViewModel.PlatingColorKey));
						// Only PlatingColorItemViewModel is notified here; slot enablement and the
						// sort index are not re-raised by this case.
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor1Key:
					{
						// A key change in slot 1 refreshes only Slot1Tooltip; the remaining cases
						// do the same for slots 2 to 8.
						this.OnPropertyChanged(() => this.Slot1ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor2Key:
					{
						this.OnPropertyChanged(() => this.Slot2ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor3Key:
					{
						this.OnPropertyChanged(() => this.Slot3ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor4Key:
					{
						this.OnPropertyChanged(() => this.Slot4ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor5Key:
					{
						this.OnPropertyChanged(() => this.Slot5ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor6Key:
					{
						this.OnPropertyChanged(() => this.Slot6ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor7Key:
					{
						this.OnPropertyChanged(() => this.Slot7ToolTip);
						break;
					}
					case TableItemRefPlatingYarnCarrierProperties.YcColor8Key:
					{
						this.OnPropertyChanged(() => this.Slot8ToolTip);
						// Any other argument value falls through the switch without effect.
						break;
					}
				}
			}
		}

		#endregion
	}
}
