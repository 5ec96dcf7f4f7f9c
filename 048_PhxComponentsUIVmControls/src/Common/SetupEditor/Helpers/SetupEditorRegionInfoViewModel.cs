using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.SetupEditor.Helpers
{
    /// <summary>
    /// DataContext for SetupEditorListBoxItems
    /// </summary>
    // Obsolete in 10.11.3100.0 due to moving not needed properties Name and SortIndex to SinglePattern class
    [Obsolete()]
    public class SetupEditorRegionInfoViewModel : BindingBase, ICleanup
    {       
        /// <summary>
        /// Set once by the constructor and never read elsewhere in this class.
        /// </summary>
        private SetupEditorViewModel parentViewModel;       
        private bool isChecked;        
        
        // using a constructor since weird methods would be necessary due to the static/non static implementation

        /// <summary>
        /// Constructor for a group or global data region
        /// </summary>
        /// <param name="parentViewModel">parent</param>                  
        public SetupEditorRegionInfoViewModel(SetupEditorViewModel parentViewModel)
        {
            this.parentViewModel = parentViewModel;
            // SinglePatternDataViewModel stays null for global items, so every member reading it
            // must branch on ItemType first.
            ItemType = SetupEditorRegionItemType.Global;
        }

        /// <summary>
        /// Constructor for a single pattern data
        /// </summary>
        /// <param name="parentViewModel">parent</param>
        /// <param name="singlePatternDataViewModel">SinglePatterData ViewModel</param>
        public SetupEditorRegionInfoViewModel(SetupEditorViewModel parentViewModel, ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            this.parentViewModel = parentViewModel;
            this.SinglePatternDataViewModel = singlePatternDataViewModel;
            // This subscription keeps the item alive as long as the single pattern view model is;
            // Cleanup must run to detach it.
            singlePatternDataViewModel.Changed += this.OnSinglePatternChanged;
            this.ItemType = SetupEditorRegionItemType.SinglePattern;
        }

        /// <summary>
        /// Change language on global and group listbox items
        /// </summary>
        public void ChangeLanguage()
        {
            // Raising Translation first lets the Global name re-resolve its text in the new
            // language before Name is refreshed.
            this.OnPropertyChanged(() => Translation);
            this.OnPropertyChanged(() => Name);
        }

        /// <summary>
        /// Get the name of the single pattern region (PRO-9758)
        /// In most cases it's the SinglePatternName. 
        /// In project "problem" cases it's the TableItemSinglePatternName, which in this cases is the only name there (PRO-13263)
        /// </summary>
        public string Name
        {
            get
            {
                // Any other ItemType value falls through and yields an empty name.
                switch (ItemType)
                {
                    case SetupEditorRegionItemType.Global:
                        return this.Translation["MainWindow_ToolwindowConfiguration_GlobalConfigurationName"].ToString();              
                    case SetupEditorRegionItemType.SinglePattern:
                        //PRO-9758 Always use single pattern name                    
                        return this.SinglePatternDataViewModel.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this region is checked (to interleave its data with other regions)
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                // Skips the notification when the value is unchanged, so bindings only refresh on
                // a real toggle.
                if (this.IsChecked == value)
                {
                    return;
                }

                this.isChecked = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Returns a sortIndex for groub and SinglePatternlisboxitems
        /// </summary>
        public int SortIndex
        {
            get
            {
                // Global returns -1 so it sorts above every single pattern, whose index is never
                // below zero when group, order and in-group indices are non-negative.
                switch (ItemType)
                {
                    case SetupEditorRegionItemType.Global:
                        return -1;
                    case SetupEditorRegionItemType.SinglePattern:
                        // Pattern sort keys pack two levels into one int as outer index * 1000 +
                        // inner index. Order 2 with SortIndexInOrder 5 gives 2005; this stays
                        // ordered only while the inner index is below 1000.
                        if (SinglePatternDataViewModel.SinglePattern.PatternProject.PatternCollection.IsWorkingWithOrders)
                        {
                            return SinglePatternDataViewModel.OrderDataViewModel.SortIndex * 1000 + SinglePatternDataViewModel.SortIndexInOrder;
                        }
                        else
                        {
                            // Grouped patterns add 1 to the in-group index, so group 0 index 0
                            // gives 1 and never collides with Global's -1.
                            if (SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel != null)
                            {
                                // SortIndexGroup in most cases will be "0" for start with SingleFreeGroup
                                return SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex * 1000 + (SinglePatternDataViewModel.SortIndexInGroup + 1);
                            }
                            else
                            {
                                // set group to 9999 for FreeGroup, so all SinglePattern in freegroup are on bottom of the groups list                                                        
                                return 9999 * 1000 + (SinglePatternDataViewModel.SortIndexInGroup + 1);
                            }
                        }
                        
                }

                // Reached only for an ItemType not handled above; it then sorts with the Global
                // item.
                return -1;
            }
        }

        /// <summary>
        /// Gets the type of the item
        /// </summary>
        public SetupEditorRegionItemType ItemType { get; }

        /// <summary>
        /// Gets the single pattern viewmodel
        /// </summary>
        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

        /// <summary>
        /// Cleanup
        /// </summary>
        public void Cleanup()
        {
            switch (this.ItemType)
            {
                case SetupEditorRegionItemType.SinglePattern:
                    // Global items have no single pattern view model, so the null check guards
                    // against an item built with a null argument.
                    if (this.SinglePatternDataViewModel != null)
                    {
                        this.SinglePatternDataViewModel.Changed -= this.OnSinglePatternChanged;
                    }

                    break;
                // Nothing to do here
                case SetupEditorRegionItemType.Global:
                    break;                
                default:
                    break;
            }
        }      

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnSinglePatternChanged(object sender, EventArgs<SinglePatternProperties> e)
        {
            // It is necessary for the listbox item name to refresh if it changes (PRO-9737)
            switch (e.Argument)
            {
                // Only the changes that affect Name or SortIndex are forwarded; other property
                // changes are ignored.
                case SinglePatternProperties.Name:
                    this.OnPropertyChanged(() => this.Name);
                    break;
               
                // A new order changes the outer part of the packed sort key, so SortIndex must be
                // re-read.
                // case SinglePatternProperties.OrderDataViewModel: (other version: no such property change here)
                //     this.OnPropertyChanged(() => this.SortIndex);
                //     break;        
                    
                case SinglePatternProperties.SortIndexInOrder:
                    this.OnPropertyChanged(() => this.SortIndex);
                    break;
            }
        }       
    }
}
