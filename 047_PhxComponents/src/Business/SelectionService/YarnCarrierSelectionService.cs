/*
 * Bundles three independent selections: color parameter view models, yarn areas as unsigned
 * numbers, and yarn carrier view models. Each selection starts empty and is created once per
 * service instance. Every consumer reading a property therefore shares the same selection object
 * and its change event.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

namespace Phx.Components.Business.SelectionService
{
    public class YarnCarrierSelectionService : IYarnCarrierSelectionService
    {
        #region IYarnCarrierSelectionService implementation

        /// <summary>
        /// The property is getter-only with an initializer, so the selection object is never
        /// replaced. Changes go through its SelectedItems, and existing subscriptions stay
        /// attached.
        /// </summary>
        public ISelectedElements<ITableItemColorParameterViewModel> SelectedColorParameterViewModels { get; } =
            new SelectedElements<ITableItemColorParameterViewModel>(Enumerable.Empty<ITableItemColorParameterViewModel>());

        public ISelectedElements<uint> SelectedYarnAreas{ get; } =
            new SelectedElements<uint>(Enumerable.Empty<uint>());

        public ISelectedElements<ITableItemYcViewModel> SelectedYarnCarrierViewModels { get; } =
            new SelectedElements<ITableItemYcViewModel>(Enumerable.Empty<ITableItemYcViewModel>());

        #endregion
    }
}
