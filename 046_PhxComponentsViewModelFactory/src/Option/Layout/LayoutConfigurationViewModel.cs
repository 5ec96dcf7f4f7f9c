/*
 * Keeps the bindable list of layout entries for one main window type in step with the Items list
 * of a LayoutConfigurationData. Load wraps each data item in an item view model. AddItem and
 * RemoveItem change both lists together, and Reload clears and rebuilds them from new XML. Lookups
 * find the current, default, last selected or selected entry by Type or Id. The selection being
 * edited, SelectedLayout, is kept apart from the persisted LastTimeSelectedLayout stored in the
 * data.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.ViewModelFactory.Option.Layout.Enum;
using Phx.Components.ViewModelFactory.Option.Layout.LoadSaveHelper;

namespace Phx.Components.ViewModelFactory.Option.Layout
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class LayoutConfigurationViewModel : BindingBase, ILayoutConfigurationViewModel
    {
        /// <summary>
        /// Holds one view model per entry of LayoutConfigurationData.Items; outside code sees it
        /// through the read-only LayoutConfigurationCollection.
        /// </summary>
        public ObservableCollection<ILayoutConfigurationItemViewModel> ItemViewModels { get; } = new ObservableCollection<ILayoutConfigurationItemViewModel>();

        /// <summary>
        /// Lives only in this view model. LastTimeSelectedLayout is the value stored in the data
        /// object.
        /// </summary>
        private Guid selectedLayout;

        private readonly UiWeakEvent selectedLayoutChangedWeakEvent =
            new UiWeakEvent("SelectedLayoutChanged Event");


        public LayoutConfigurationViewModel(LayoutConfigurationData layoutConfigurationData, MainWindowType mainWindowType)
        {
            LayoutConfigurationData = layoutConfigurationData;
            MainWindowType = mainWindowType;

            // Fills ItemViewModels before the selection is set. The read-only wrapper is a view of
            // the same collection, so later changes also appear in it.
            Load();
            LayoutConfigurationCollection = new ReadOnlyObservableCollection<ILayoutConfigurationItemViewModel>(ItemViewModels);

            this.selectedLayout = LastTimeSelectedLayout;
        }

        /// <summary>
        /// FirstOrDefault returns null when no item has this type and returns the first one when
        /// several do; the other lookups below behave the same way.
        /// </summary>
        public ILayoutConfigurationItemViewModel CurrentConfigurationViewModel
        {
            get
            {
                return ItemViewModels.FirstOrDefault(itm => itm.Type == LayoutType.Current);
            }
        }

        public string DebuggerDisplay => $"{nameof(LayoutConfigurationViewModel)}"
                                         + "\t "
                                         + $"{nameof(LastTimeSelectedLayout)}"
                                         + $" : {LastTimeSelectedLayout}" + "\t "
                                         + $"{nameof(LayoutConfigurationCollection)}"
                                         + $" : {LayoutConfigurationCollection}";

        public ILayoutConfigurationItemViewModel DefaultLayoutConfigurationViewModel
        {
            get
            {
                return ItemViewModels.FirstOrDefault(itm => itm.Type == LayoutType.Default);
            }
        }

        /// <summary>
        /// Writes through to LayoutConfigurationData, so the value is included when that data
        /// object is saved.
        /// </summary>
        public Guid LastTimeSelectedLayout
        {
            get
            {
                return LayoutConfigurationData.LastTimeSelectedLayout;
            }

            set
            {
                if (LastTimeSelectedLayout != value)
                {
                    LayoutConfigurationData.LastTimeSelectedLayout = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ILayoutConfigurationItemViewModel LastTimeSelectedLayoutConfigurationViewModel
        {
            get { return ItemViewModels.FirstOrDefault(itm => itm.Id == LastTimeSelectedLayout); }
        }

        public LayoutConfigurationData LayoutConfigurationData { get; }

        public MainWindowType MainWindowType { get; }

        public ReadOnlyObservableCollection<ILayoutConfigurationItemViewModel> LayoutConfigurationCollection { get; }

        /// <summary>
        /// the new selected GUID.
        /// </summary>
        public Guid SelectedLayout
        {
            get
            {
                return this.selectedLayout;
            }

            // Raises SelectedLayoutChanged with null event arguments. It does not update
            // LastTimeSelectedLayout.
            set
            {
                if (SelectedLayout != value)
                {
                    this.selectedLayout = value;
                    this.selectedLayoutChangedWeakEvent.FireEvent(this, null);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the selected layout.
        /// </summary>
        /// <value>
        /// The selected layout.
        /// </value>
        public ILayoutConfigurationItemViewModel SelectedLayoutConfigurationViewModel
        {
            get
            {
                // ReSharper disable once PossibleNullReferenceException
                return ItemViewModels.FirstOrDefault(itm => itm.Id == SelectedLayout);
            }
        }

        /// <summary>
        /// Adds the item.
        /// </summary>
        /// <param name="newItem">The new item.</param>
        public void AddItem(ILayoutConfigurationItemViewModel newItem)
        {
            // Only a concrete LayoutConfigurationItemViewModel with no parent is accepted, such as
            // one made by CreateItem; anything else is ignored without notice. Its data object is
            // added to Items so that it is saved with the rest.
            if (newItem is LayoutConfigurationItemViewModel newItemViewModel && newItemViewModel.ParentViewModel == null)
            {
                newItemViewModel.ParentViewModel = this;
                ItemViewModels.Add(newItem);
                LayoutConfigurationData.Items.Add(newItemViewModel.LayoutConfigurationItemData);
            }
        }

        /// <summary>
        /// The new item is not added to the lists until it is passed to AddItem.
        /// </summary>
        public ILayoutConfigurationItemViewModel CreateItem()
        {
            return new LayoutConfigurationItemViewModel(null, new LayoutConfigurationItemData());
        }

        public void RemoveItem(ILayoutConfigurationItemViewModel itemToRemove)
        {
            // Removes the view model and its data object from both lists. ParentViewModel is left
            // set, so AddItem will not accept the same instance again.
            if (itemToRemove is LayoutConfigurationItemViewModel layoutConfigurationItemViewModelToRemove && ItemViewModels.Contains(layoutConfigurationItemViewModelToRemove))
            {
                ItemViewModels.Remove(layoutConfigurationItemViewModelToRemove);

                if (LayoutConfigurationData.Items.Contains(layoutConfigurationItemViewModelToRemove.LayoutConfigurationItemData))
                {
                    LayoutConfigurationData.Items.Remove(layoutConfigurationItemViewModelToRemove.LayoutConfigurationItemData);
                }
            }
        }

        public event EventHandler SelectedLayoutChanged
        {
            add => this.selectedLayoutChangedWeakEvent.Add(value);

            remove => this.selectedLayoutChangedWeakEvent.Remove(value);
        }

        public void SetLayoutForNewElement(XElement defaultLayout)
        {
            // Changes the passed element in place, setting SerializationId on every child of
            // DocumentWindows before the layout is saved. A null layout skips the loop but is
            // still passed to SaveLayoutFile.
            var docWindows = defaultLayout?.Element("DocumentWindows");
            if (docWindows != null)
            {
                foreach (var element in docWindows.Elements())
                {
                    element.SetAttributeValue("SerializationId", LayoutOptionDefaults.DefaultSerializationId);
                }
            }

            LayoutUserDefinedStartupLayoutManager.SaveLayoutFile(this.MainWindowType, defaultLayout);
        }

        public void Reload(XElement newData)
        {
            // Load adds without clearing, so the old view models are removed first. Listeners to
            // OnAllPropertiesChanged run while ItemViewModels is still empty, because Load comes
            // after. The selectedLayout field keeps its old value.
            ItemViewModels.Clear();

            this.LayoutConfigurationData.Load(newData);
            OnAllPropertiesChanged();

            Load();
        }

        /// <summary>
        /// Creates one view model per data item in list order, with this instance as the parent.
        /// </summary>
        private void Load()
        {
            foreach (var layoutConfigurationItemData in LayoutConfigurationData.Items)
            {
                var itemViewModel = new LayoutConfigurationItemViewModel(this, layoutConfigurationItemData);
                ItemViewModels.Add(itemViewModel);
            }
        }
    }
}
