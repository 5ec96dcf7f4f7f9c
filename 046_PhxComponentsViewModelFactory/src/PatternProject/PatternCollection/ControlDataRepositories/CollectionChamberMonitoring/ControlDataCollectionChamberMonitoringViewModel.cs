/*
 * Supplies the chamber-monitoring choices for a control-data repository. The constructor runs the
 * base setup, CreateNewItem wraps one read-write control-data object in an item view model, and
 * CreateNewEditableItems uses that wrapper to build the fixed preset list. Each preset gets its
 * own control-data object from DependencyInjectionFactory and has one instruction stamped on it
 * before it is wrapped. This order matters because the item view model computes its texts and
 * colours from that instruction in its constructor.
 */
using System.Collections.Generic;

using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionChamberMonitoring
{
    using Phx.Components.Data.PatternData.State;

    public class ControlDataCollectionChamberMonitoringViewModel : ControlDataRepository<IControlDataItemCollectionChamberMonitoringViewModel, IControlDataCollectionChamberMonitoringRw>, IControlDataCollectionChamberMonitoringViewModel
    {
        #region Ctor

        public ControlDataCollectionChamberMonitoringViewModel() => SetBaseInformation();

        #endregion

        #region Public Methods

        /// <summary>
        /// The item view model computes its display text and indicator from the instruction inside
        /// its constructor, so cdItem must already carry its instruction when it is passed here.
        /// </summary>
        public override IControlDataItemCollectionChamberMonitoringViewModel CreateNewItem( IControlDataCollectionChamberMonitoringRw cdItem )
            => new ControlDataItemCollectionChamberMonitoringViewModel( cdItem );

        public override IEnumerable<IControlDataItemCollectionChamberMonitoringViewModel> CreateNewEditableItems()
        {
            // Four separate objects are requested because each preset carries a different
            // instruction. If the factory returned one shared instance, the last Set call would
            // give all four the BMSOff setting.
            var controlDataItemChamberMonitoringViewModel1 = DependencyInjectionFactory.GetInstance<IControlDataCollectionChamberMonitoringRw>();
            var controlDataItemChamberMonitoringViewModel2 = DependencyInjectionFactory.GetInstance<IControlDataCollectionChamberMonitoringRw>();
            var controlDataItemChamberMonitoringViewModel3 = DependencyInjectionFactory.GetInstance<IControlDataCollectionChamberMonitoringRw>();
            var controlDataItemChamberMonitoringViewModel4 = DependencyInjectionFactory.GetInstance<IControlDataCollectionChamberMonitoringRw>();
            controlDataItemChamberMonitoringViewModel1.SetCollectionChamberMonitoringInstruction( CollectionChamberMonitoring.On );
            controlDataItemChamberMonitoringViewModel2.SetCollectionChamberMonitoringInstruction( CollectionChamberMonitoring.Off );
            controlDataItemChamberMonitoringViewModel3.SetCollectionChamberMonitoringInstruction( CollectionChamberMonitoring.BMSOn );
            controlDataItemChamberMonitoringViewModel4.SetCollectionChamberMonitoringInstruction( CollectionChamberMonitoring.BMSOff );

            // Callers receive the presets in this order: On, Off, BMSOn, BMSOff.
            return new List<IControlDataItemCollectionChamberMonitoringViewModel>
            {
                CreateNewItem( controlDataItemChamberMonitoringViewModel1 ),
                CreateNewItem( controlDataItemChamberMonitoringViewModel2 ),
                CreateNewItem( controlDataItemChamberMonitoringViewModel3 ),
                CreateNewItem( controlDataItemChamberMonitoringViewModel4 )
            };
        }

        #endregion
    }

}
