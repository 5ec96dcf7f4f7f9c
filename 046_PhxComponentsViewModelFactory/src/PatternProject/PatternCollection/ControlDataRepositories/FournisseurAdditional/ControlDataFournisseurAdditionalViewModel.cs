using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;
using System.Collections.Generic;

#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional
{
    /// <summary>
    /// ViewModel to hold whatever type of <see cref="IControlDataItemFournisseurAdditionalViewModel"/>.
    /// </summary>
    public class ControlDataFournisseurAdditionalViewModel : ControlDataRepository<IControlDataItemFournisseurAdditionalViewModel, IControlDataFournisseurRw>, IControlDataFournisseurAdditionalViewModel
    {
        public ControlDataFournisseurAdditionalViewModel()
        {
            SetBaseInformation();
        }

        /// <summary>
        /// Creates a new <see cref="IControlDataItemFournisseurAdditionalViewModel"/> from a ControlData reference object (model).
        /// </summary>
        /// <param name="cdItem">Reference object</param>
        /// <returns></returns>
        public override IControlDataItemFournisseurAdditionalViewModel CreateNewItem(IControlDataFournisseurRw cdItem)
        {
            return new ControlDataItemFournisseurAdditionalViewModel(cdItem);
        }

        public override IEnumerable<IControlDataItemFournisseurAdditionalViewModel> CreateNewEditableItems()
        {
            // Only one blank entry is offered for editing, and its values are chosen on the item
            // itself.
            yield return CreateNewItem(DependencyInjectionFactory.GetInstance<IControlDataFournisseurRw>());
        }
    }
}
