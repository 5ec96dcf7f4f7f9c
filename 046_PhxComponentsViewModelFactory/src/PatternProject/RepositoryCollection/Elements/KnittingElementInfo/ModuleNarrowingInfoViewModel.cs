/*
 * On construction, fetches the narrowing looks and narrowing overlap widths a module allows, using
 * one IProcessUnitSharedMethods call whose out parameters fill the backing fields directly. Two
 * further properties turn these value lists into item view models. On each get they filter the
 * shared factory items against the allowed values. The item lists are therefore rebuilt on every
 * read and keep the factory's order, not the order of the allowed values.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public class ModuleNarrowingInfoViewModel : BindingBase, IModuleNarrowingInfoViewModel, INotifyPropertyChanged
    {
        private readonly IRegionizedModuleData regionizedModule;

        private IList<ShapeNarrowingLook> shapeNarrowingLook;

        private IList<ShapeOverlapWidthNarrowing> shapeNarrowingOverlapWidth;

        public ModuleNarrowingInfoViewModel(IRegionizedModuleData regionizedModule)
        {
            this.regionizedModule = regionizedModule;
            LoadInformation();
        }

        public IList<ShapeNarrowingLook> PossibleShapeNarrowingLook => shapeNarrowingLook;

        /// <summary>
        /// Keeps factory items whose Value is in the allowed list; a new list is built on each
        /// read.
        /// </summary>
        public IList<IShapeNarrowingLookItemViewModel> PossibleShapeNarrowingLookItemViewModels
        {
            get
            {
                return ViewModel.Factory.GetShapeNarrowingLookViewModel().Items
                    .Where(itm => PossibleShapeNarrowingLook.Contains(itm.Value))
                    .ToList();
            }
        }

        public IList<ShapeOverlapWidthNarrowing> PossibleShapeOverlapWidthNarrowing => shapeNarrowingOverlapWidth;

        public IList<IShapeOverlapWidthNarrowingItemViewModel> PossibleShapeOverlapWidthNarrowingItemViewModels
        {
            get
            {
                // Items with a null Value are dropped, because the allowed list holds only
                // non-null widths.
                return ViewModel.Factory.GetShapeOverlapWidthNarrowingViewModel().Items
                    .Where(itm => itm.Value.HasValue
                                  && PossibleShapeOverlapWidthNarrowing.Contains(itm.Value.Value))
                    .ToList();
            }
        }

        private void LoadInformation()
        {
            DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().GetNarrowingInfoFromKe(
                regionizedModule,
                out shapeNarrowingLook,
                out shapeNarrowingOverlapWidth
            );

            if (false /* regionizedModule.ModuleType == ModuleTypes.Crossing (other version: ModuleTypes holds no Crossing) */)
            {
                // shapeNarrowingOverlapWidth.Add(ShapeOverlapWidthNarrowing.Off); (other version)
            }
        }
    }
}
