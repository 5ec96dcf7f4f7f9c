/*
 * Supplies transfer-separate items to the control data repository. CreateNewItem wraps an existing
 * control data object, and CreateNewEditableItems offers one fresh item for each value of the
 * enumeration.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSeparateKw
{
    using TransferSeparateKw = Phx.Components.Data.PatternData.State.IControlDataEnums.TransferSeparateKw;

    /// <summary>
    /// Repraesentiert die CDs, die für den Durchzug getrennter Lagen zuständig sind.
    /// </summary>
    public class ControlDataTransferSeparateKwViewModel
        : ControlDataRepository<IControlDataItemTransferSeparateKwViewModel, IControlDataTransferSeparateKwRw>, IControlDataTransferSeparateKwViewModel
    {
        #region Constructor(s)

        public ControlDataTransferSeparateKwViewModel()
        {
            SetBaseInformation();
        }


        #endregion

        public override IControlDataItemTransferSeparateKwViewModel CreateNewItem(IControlDataTransferSeparateKwRw cdItem)
        {
            return new ControlDataItemTransferSeparateKwViewModel(cdItem);
        }

        public override IEnumerable<IControlDataItemTransferSeparateKwViewModel> CreateNewEditableItems()
        {
            // The sequence is lazy, so every enumeration by a caller requests new control data
            // objects from the dependency injection factory, and two passes yield distinct
            // instances. Values arrive in the enumeration's underlying-value order. The
            // instruction is set before wrapping because the item constructor derives its text and
            // indicator from it.
            Array enums = Enum.GetValues(typeof(TransferSeparateKw));
            foreach (TransferSeparateKw transferSeparateKwValue in enums)
            {
                var controlData1 = DependencyInjectionFactory.GetInstance<IControlDataTransferSeparateKwRw>();
                controlData1.SetTransferSeparateKwInstruction(transferSeparateKwValue);
                yield return CreateNewItem(controlData1);
            }
        }
    }
} 
