using Phx.Components.Infrastructure.Logging;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorInformationRef;
using Phx.Components.Infrastructure.Exceptions;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.VmControls.Common.ColorCombination.Helper
{
    /// <summary>
    /// Item schema for an used color item.
    /// </summary>
    public class UsedColorItemViewModel : BindingBase
    {        
        /// <summary>
        /// Kept in this view model and copied into every matching color combination item when it
        /// changes.
        /// </summary>
        bool                                    isMainColor;
        ITableItemColorViewModel                tableItemColorViewModel;

        /// <summary>
        /// Constructor.
        /// </summary>
        public UsedColorItemViewModel(ITableItemColorViewModel tableItemColorViewModel, ColorCombinationDetailControlViewModel parentViewModel)
        {
            TableItemColorViewModel = tableItemColorViewModel;
            ParentViewModel         = parentViewModel;
        }
        
        /// <summary>
        /// GEts or sets whether this color is the main color.
        /// </summary>
        public bool IsMainColor
        {
            get => isMainColor;
            set
            {
                if (IsMainColor != value)
                {
                    isMainColor = value;

                    // Runs before the change notice, so bindings see the combination data already
                    // updated.
                    SetYarnColorCombinationItems();

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the view model of data channel color detail control.
        /// </summary>
        public ColorCombinationDetailControlViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets or sets the table item color view model. This is a reference to the color run table.
        /// </summary>
        public ITableItemColorViewModel TableItemColorViewModel
        {
            get => tableItemColorViewModel;
            set
            {
                if (TableItemColorViewModel != value)
                {
                    tableItemColorViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        
        /// <summary>
        /// Sets the color combination is main color item.
        /// </summary>
        void SetYarnColorCombinationItems()
        {
            var singlePatternDataViewModel = ParentViewModel.SelectedSinglePatternDataViewModel;
            // With no selected pattern no data is written, but shuffle results below are still
            // refreshed.
            if (singlePatternDataViewModel != null)
            {
                foreach (var tableItemColorCombinationViewModel in singlePatternDataViewModel.TableColorCombinationViewModel.Items)
                {
                    // Matches on the key value, not the key object, so every combination that uses
                    // this yarn color is changed, in any number of combinations.
                    foreach (var yarnColorKey in tableItemColorCombinationViewModel.YarnColorCombinationItems)
                        if (yarnColorKey.YarnColorKey.Key == TableItemColorViewModel.Key.Key)
                        {
                            // The item is read, changed and stored back through the indexer; if it
                            // is a value type, changing only the copy would leave the stored item
                            // unchanged.
                            YarnColorCombinationItem dataItemYarnColorCombination = tableItemColorCombinationViewModel.DataItem[yarnColorKey.YarnColorKey];
                            dataItemYarnColorCombination.IsMainColor = IsMainColor;
                            tableItemColorCombinationViewModel.DataItem[yarnColorKey.YarnColorKey] = dataItemYarnColorCombination;
                        }
                }
            }

            // Shuffle results depend on the main color flags, so they are recomputed after every
            // change.
            if (ParentViewModel.IsShuffleModeActive)
                ParentViewModel.UpdateShuffleModeResults();
        }
    }
}
