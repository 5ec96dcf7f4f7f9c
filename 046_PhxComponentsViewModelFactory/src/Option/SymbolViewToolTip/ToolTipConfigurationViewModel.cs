/*
 * Edits one tool tip configuration through a view model that reads and writes directly into a
 * ToolTipConfigurationData. Each scalar setter changes the data only when the value differs, then
 * raises the binding notification and fires PropertyChangedEvent with the matching property
 * identifier. Items are held twice: as view models in ItemViewModels and as data in
 * ToolTipConfigurationData.Items. AddItem, RemoveItem and Reload change both lists together. New
 * items start detached from CreateItem and are attached through AddItem.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
	public class ToolTipConfigurationViewModel : BindingBase, IToolTipConfigurationViewModel
	{
		private readonly UiWeakEvent propertyChangeWeakEvent = new UiWeakEvent();

		public ToolTipConfigurationViewModel(SymbolViewToolTipOptionViewModel parentViewModel, ToolTipConfigurationData toolTipConfigurationData, ToolTipConfigurationType type)
		{
			ParentViewModel = parentViewModel;
			ToolTipConfigurationData = toolTipConfigurationData;
			Type = type;
			Load();
			// The read-only wrapper is a live view, so items later added by AddItem, Load or
			// Reload appear in it without rebuilding.
			ToolTipConfigurationCollection = new ReadOnlyObservableCollection<IToolTipConfigurationItemViewModel>(ItemViewModels);
		}

		public ObservableCollection<IToolTipConfigurationItemViewModel> ItemViewModels
		{
			get;
		} = new ObservableCollection<IToolTipConfigurationItemViewModel>();

		public string Name
		{
			// The getter translates the stored value by GID, but the setter stores the raw value.
			// The inequality check therefore compares the new value against the translated text.
			get { return TranslationManager.GetTextByGID(ToolTipConfigurationData.Name); }
			set
			{
				if (Name != value)
				{
					ToolTipConfigurationData.Name = value;
					OnAutoPropertyChanged();
					propertyChangeWeakEvent.FireEvent(this, ToolTipConfigurationViewModelProperties.Name);
				}
			}
		}

		public SymbolViewToolTipOptionViewModel ParentViewModel
		{
			get;
		}

		public double ThresholdNumeric
		{
			get { return ToolTipConfigurationData.ThresholdNumeric; }
			set
			{
				// double.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN again
				// raises no events.
				if (!ThresholdNumeric.Equals(value))
				{
					ToolTipConfigurationData.ThresholdNumeric = value;
					OnAutoPropertyChanged();
					propertyChangeWeakEvent.FireEvent(this, ToolTipConfigurationViewModelProperties.ThresholdNumeric);
				}
			}
		}

		public ToolTipConfigurationThresholdType ThresholdReferenceType
		{
			get { return ToolTipConfigurationData.ThresholdReferenceType; }
			set
			{
				if (ThresholdReferenceType != value)
				{
					ToolTipConfigurationData.ThresholdReferenceType = value;
					OnAutoPropertyChanged();
					propertyChangeWeakEvent.FireEvent(this, ToolTipConfigurationViewModelProperties.ThresholdReferenceType);
				}
			}
		}

		public ushort ThresholdStitch
		{
			get { return ToolTipConfigurationData.ThresholdStitch; }
			set
			{
				if (ThresholdStitch != value)
				{
					ToolTipConfigurationData.ThresholdStitch = value;
					OnAutoPropertyChanged();
					propertyChangeWeakEvent.FireEvent(this, ToolTipConfigurationViewModelProperties.ThresholdStitch);
				}
			}
		}

		public ToolTipConfigurationTitleType TitleType
		{
			get { return ToolTipConfigurationData.TitleType; }
			set
			{
				if (TitleType != value)
				{
					ToolTipConfigurationData.TitleType = value;
					OnAutoPropertyChanged();
					propertyChangeWeakEvent.FireEvent(this, ToolTipConfigurationViewModelProperties.TitleType);
				}
			}
		}

		public ToolTipConfigurationData ToolTipConfigurationData
		{
			get;
		}

		public ReadOnlyObservableCollection<IToolTipConfigurationItemViewModel> ToolTipConfigurationCollection
		{
			get;
		}

		public ToolTipConfigurationType Type
		{
			get;
		}

		public ToolTipConfigurationUnit Unit
		{
			get { return ToolTipConfigurationData.Unit; }
			set
			{
				if (Unit != value)
				{
					ToolTipConfigurationData.Unit = value;
					OnAutoPropertyChanged();
					propertyChangeWeakEvent.FireEvent(this, ToolTipConfigurationViewModelProperties.Unit);
				}
			}
		}

		public void AddItem(IToolTipConfigurationItemViewModel newItem)
		{
			// Only a concrete item without a parent is accepted, which is the state CreateItem
			// produces. Adding the same item twice is ignored because its parent is set on the
			// first call. Other implementations of the interface are ignored silently.
			if (newItem is ToolTipConfigurationItemViewModel viewModel && viewModel.ParentViewModel is null)
			{
				viewModel.ParentViewModel = this;
				ItemViewModels.Add(viewModel);
				ToolTipConfigurationData.Items.Add(viewModel.ToolTipConfigurationItemData);
			}
		}

		public IToolTipConfigurationItemViewModel CreateItem()
		{
			// The new item has no parent and fresh data, and it belongs to neither list until it
			// is passed to AddItem.
			return new ToolTipConfigurationItemViewModel(null, new ToolTipConfigurationItemData());
		}

		public void RemoveItem(IToolTipConfigurationItemViewModel itemToRemove)
		{
			if (itemToRemove is ToolTipConfigurationItemViewModel viewModel && ItemViewModels.Contains(viewModel))
			{
				ItemViewModels.Remove(viewModel);

				// The data list is checked separately, so an item whose data is missing there is
				// still removed from the view-model list.
				if (ToolTipConfigurationData.Items.Contains(viewModel.ToolTipConfigurationItemData))
				{
					ToolTipConfigurationData.Items.Remove(viewModel.ToolTipConfigurationItemData);
				}
			}
		}

		public void Reload(XElement newData)
		{
			// Clear must come first because Load only appends; without it, every reload would add
			// a second set of item view models. The data is loaded before Load runs so the new
			// view models wrap the new items.
			ItemViewModels.Clear();
			ToolTipConfigurationData.Load(newData);
			OnAllPropertiesChanged();
			Load();
		}

		private void Load()
		{
			foreach (var item in ToolTipConfigurationData.Items)
			{
				var viewModel = new ToolTipConfigurationItemViewModel(this, item);
				ItemViewModels.Add(viewModel);
			}
		}

		/// <summary>
		/// Handlers are stored in propertyChangeWeakEvent and receive the
		/// ToolTipConfigurationViewModelProperties value of the changed property.
		/// </summary>
		public event EventHandler<ToolTipConfigurationViewModelProperties> PropertyChangedEvent
		{
			add { this.propertyChangeWeakEvent.Add(value); }
			remove { this.propertyChangeWeakEvent.Remove(value); }
		}

		public void ChangeLanguage()
		{
			// Name is raised again because its getter translates at read time, and Translation is
			// raised so bindings to it reread. The item view models are not refreshed here.
			OnPropertyChanged(() => Name);
			OnPropertyChanged(() => Translation);
		}
	}
}
