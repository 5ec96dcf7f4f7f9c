/*
 * Builds the clamp control-data repository and its fixed set of ten editable presets: four
 * clamp-close instructions, four clamp-open instructions and two cut instructions. Each preset
 * gets its own read-write control-data object from DependencyInjectionFactory. It then receives a
 * single-item array holding one CollectionClampItem built from its instruction, and CreateNewItem
 * wraps it in an item view model. The single-item shape matters because the item view model reads
 * only the first entry of Items for its instruction, offset, ranges and texts.
 */
using System.Collections.Generic;

using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp
{
    public class ControlDataCollectionClampViewModel : ControlDataRepository<IControlDataItemCollectionClampViewModel, IControlDataCollectionClampRw>, IControlDataCollectionClampViewModel
    {
        #region Ctor

        public ControlDataCollectionClampViewModel() => SetBaseInformation();

        #endregion

        #region Public Methods

        /// <summary>
        /// The wrapper computes its texts, colour and value text in its constructor, so cdItem must
        /// already hold its item before this call.
        /// </summary>
        public override IControlDataItemCollectionClampViewModel CreateNewItem( IControlDataCollectionClampRw cdItem ) => new ControlDataItemCollectionClampViewModel( cdItem );

        public override IEnumerable<IControlDataItemCollectionClampViewModel> CreateNewEditableItems()
        {
            // Each preset needs a separate object. If the factory returned a shared instance,
            // every preset would end up with whatever SetItems last wrote, the CutRight item.
            var controlDataItemClampViewModel1 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel2 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel3 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel4 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            // These new items carry whatever offset rows the CollectionClampItem constructor gives
            // when it is passed only an instruction.
            controlDataItemClampViewModel1.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampLeftInside ) } );
            controlDataItemClampViewModel2.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampLeftOutside ) } );
            controlDataItemClampViewModel3.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampRightInside ) } );
            controlDataItemClampViewModel4.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampRightOutside ) } );

            var controlDataItemClampViewModel5 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel6 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel7 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel8 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            controlDataItemClampViewModel5.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampOpenLeftInside ) } );
            controlDataItemClampViewModel6.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampOpenLeftOutside ) } );
            controlDataItemClampViewModel7.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampOpenRightInside ) } );
            controlDataItemClampViewModel8.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.ClampOpenRightOutside ) } );

            var controlDataItemClampViewModel9 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            var controlDataItemClampViewModel10 = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
            controlDataItemClampViewModel9.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.CutLeft ) } );
            controlDataItemClampViewModel10.SetItems( new[] { new CollectionClampItem( CollectionClampInstruction.CutRight ) } );

            // The presets are returned in groups: close presets first, then open presets, then the
            // two cut presets, with left before right within each group.
            return new List<IControlDataItemCollectionClampViewModel>
            {
                CreateNewItem( controlDataItemClampViewModel1 ),
                CreateNewItem( controlDataItemClampViewModel2 ),
                CreateNewItem( controlDataItemClampViewModel3 ),
                CreateNewItem( controlDataItemClampViewModel4 ),
                CreateNewItem( controlDataItemClampViewModel5 ),
                CreateNewItem( controlDataItemClampViewModel6 ),
                CreateNewItem( controlDataItemClampViewModel7 ),
                CreateNewItem( controlDataItemClampViewModel8 ),
                CreateNewItem( controlDataItemClampViewModel9 ),
                CreateNewItem( controlDataItemClampViewModel10 )
            };
        }

        #endregion
    }
}
