/*
 * Immutable holder passed to the group selection view: one group table item, a pattern collection
 * and whether groups are in use, all fixed at construction.
 */
using System.Collections;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SinglePatternGroupRef;

namespace Phx.Components.UI.VmControls.Pattern.SinglePatternGroupSelection
{
    public class SinglePatternGroupSelectionViewModel : BindingBase
    {
        /// <summary>
        /// The pattern collection is stored as given, so changes to it stay visible through the
        /// property.
        /// </summary>
        public SinglePatternGroupSelectionViewModel(ITableItemSinglePatternGroupViewModel tableItemSinglePatternGroupViewModel, ICollection singlePatternCollection, bool isWorkingWithGroups)
        {
            TableItemSinglePatternGroupViewModel = tableItemSinglePatternGroupViewModel;
            SinglePatternCollection = singlePatternCollection;
            IsWorkingWithGroups = isWorkingWithGroups;
        }

        public ITableItemSinglePatternGroupViewModel TableItemSinglePatternGroupViewModel { get; }

        public bool IsWorkingWithGroups { get; }

        public ICollection SinglePatternCollection { get; }
    }
}
