/*
 * Builds the repository of YLC control-data items: CreateNewItem wraps a data object in a
 * ControlDataItemYlcViewModel, and CreateNewEditableItems offers exactly one editable choice, a
 * fresh data object that is already switched off.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc
{
    public class ControlDataYlcViewModel
        : ControlDataRepository<IControlDataItemYlcViewModel, IControlDataYlcRw>, IControlDataYlcViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlDataYlcViewModel"/> class.
        /// </summary>
        public ControlDataYlcViewModel()
        {
            SetBaseInformation();
        }

        public override IControlDataItemYlcViewModel CreateNewItem(IControlDataYlcRw cdItem)
            => new ControlDataItemYlcViewModel(cdItem);

        public override IEnumerable<IControlDataItemYlcViewModel> CreateNewEditableItems()
        {
            var cd = DependencyInjectionFactory.GetInstance<IControlDataYlcRw>();
            // Setting the off flag to true makes the single offered item the YLC-off choice.
            cd.SetIsOff(true);

            return new List<IControlDataItemYlcViewModel>
            {
                CreateNewItem(cd)
            };
        }
    }
}
