/*
 * Supplies transfer-surrounding items to the repository and keeps the pattern project view model
 * it was created for. CreateNewItem wraps an existing control data object. CreateNewEditableItems
 * requests fresh control data from the dependency injection factory, sets an instruction and,
 * where needed, a value on each, and returns the wrapped items in a fixed list order: off, to
 * front, to rear.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TransferSurrounding
{
    using TransferSurrounding = Phx.Components.Data.PatternData.State.TransferSurrounding;

    /// <summary>
    /// Repraesentiert die CDs, die für die Groesse und Versatz von Durchzügen zuständig sind.
    /// </summary>
    public class ControlDataTransferSurroundingViewModel
        : ControlDataRepository<IControlDataItemTransferSurroundingViewModel, IControlDataTransferSurroundingRw>, IControlDataTransferSurroundingViewModel
    {
        #region Constructor(s)

        /// <summary>
        /// The project view model is assigned before SetBaseInformation runs.
        /// </summary>
        public ControlDataTransferSurroundingViewModel(PatternProjectDataViewModel patternProjectDataViewModel)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            SetBaseInformation();
        }

        internal PatternProjectDataViewModel PatternProjectDataViewModel { get; }


        #endregion

        public override IControlDataItemTransferSurroundingViewModel CreateNewItem(IControlDataTransferSurroundingRw cdItem)
        {
            return new ControlDataItemTransferSurroundingViewModel(cdItem);
        }

        public override IEnumerable<IControlDataItemTransferSurroundingViewModel> CreateNewEditableItems()
        {
            // Three separate instances are requested, so each item owns its own control data. The
            // numbering differs from the list order: controlData1 becomes rear and controlData2
            // becomes front.
            var controlData1 = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();
            var controlData2 = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();
            var controlData3 = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();

            // Instructions and values must be set before CreateNewItem, because the item
            // constructor computes its texts and indicator immediately.
            controlData1.SetTransferSurroundingInstruction(TransferSurrounding.TransferSurroundToRear);
            controlData2.SetTransferSurroundingInstruction(TransferSurrounding.TransferSurroundToFront);
            controlData3.SetTransferSurroundingInstruction(TransferSurrounding.TransferSurroundingOff);

            // imagemap data must have values !!
            controlData1.SetValue(1);
            controlData2.SetValue(1);

            // Off receives no value and is placed first. Its DisplayTextWithValue is empty either
            // way, since that helper has no key for Off.
            var items = new List<IControlDataItemTransferSurroundingViewModel>() { CreateNewItem(controlData3) };
            if (false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Jacquard: other version */)
            {
                IControlDataTransferSurroundingRw controlDataSeparateLayers = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();
                controlDataSeparateLayers.SetTransferSurroundingInstruction(TransferSurrounding.TransferSurroundSeparateLayers);
                controlDataSeparateLayers.SetValue(1);
                items.Add(CreateNewItem(controlDataSeparateLayers)); 
            }
            // Front precedes rear in the result. The list is built eagerly, so every call returns
            // new instances in one fixed order.
            items.Add(CreateNewItem(controlData2));
            items.Add(CreateNewItem(controlData1));
            // (other version: jacquard projects and the collect-layer transfer do not exist here)
            // if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Jacquard)
            // {
            //     IControlDataTransferSurroundingRw controlDataCollectLayer = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();
            //     controlDataCollectLayer.SetTransferSurroundingInstruction(TransferSurrounding.TransferSurroundCollectLayer);
            //     controlDataCollectLayer.SetValue(1);
            //     items.Add(CreateNewItem(controlDataCollectLayer));
            // }

            return items;
        }
    }
} 
