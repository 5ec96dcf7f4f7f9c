/*
 * Builds the repository of additional YPI items: CreateNewItem wraps a data object in an item view
 * model, and CreateNewEditableItems yields one editable item for every value of
 * YpiInstructionKind.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional
{
    public class ControlDataYpiAdditionalViewModel
        : ControlDataRepository<IControlDataItemYpiAdditionalViewModel, IControlDataYpiRw>, IControlDataYpiAdditionalViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataYpiAdditionalViewModel"/> class.
        /// </summary>
        public ControlDataYpiAdditionalViewModel()
        {
            SetBaseInformation();
        }

        public override IControlDataItemYpiAdditionalViewModel CreateNewItem(IControlDataYpiRw cdItem)
            => new ControlDataItemYpiAdditionalViewModel(cdItem);

        public override IEnumerable<IControlDataItemYpiAdditionalViewModel> CreateNewEditableItems()
        {
            // The iterator is lazy. Data objects are resolved and items are built only while the
            // caller enumerates, and this happens again on each new enumeration.
            foreach (YpiInstructionKind addKind in Enum.GetValues(typeof(YpiInstructionKind)))
            {
                var cd = DependencyInjectionFactory
                    .GetInstance<IControlDataYpiRw>();
                // The kind is set before wrapping because the item's constructor derives its texts
                // from it.
                cd.SetYpiInstruction(addKind);

                yield return CreateNewItem(cd);
            }
        }
    }
}
