/*
 * On construction, fetches the widening overlap widths a module allows, using one
 * IProcessUnitSharedMethods call whose out parameter fills the backing field. The item view model
 * property filters the shared factory items against that list on each read. The class does not
 * derive from BindingBase and raises no change notifications.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Technic;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthWidening;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public class ModuleWideningInfoViewModel : IModuleWideningInfoViewModel
    {
        private readonly IRegionizedModuleData regionizedModule;

        private IList<ShapeOverlapWidthWidening> shapeOverlapWidthWidening;

        public ModuleWideningInfoViewModel(IRegionizedModuleData regionizedModule)
        {
            this.regionizedModule = regionizedModule;
            LoadInformation();
        }

        public IList<IShapeOverlapWidthWideningItemViewModel> PossibleShapeOverlapWidthWideningItemViewModels
        {
            get
            {
                // Keeps factory items whose Value is allowed and preserves the factory's order; a
                // new list is built on each read.
                return ViewModel.Factory.GetShapeOverlapWidthWideningViewModel().Items
                    .Where(itm => PossibleShapeOverlapWidthWidening.Contains(itm.Value))
                    .ToList();
            }
        }

        public IList<ShapeOverlapWidthWidening> PossibleShapeOverlapWidthWidening => shapeOverlapWidthWidening;

        private void LoadInformation()
        {
            DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().GetWideningInfoFromKe(regionizedModule, out shapeOverlapWidthWidening);

            if (regionizedModule.ModuleType == ModuleTypes.JacquardElement)
            {
                // shapeOverlapWidthWidening.Add(ShapeOverlapWidthWidening.Off); (other version: ShapeOverlapWidthWidening holds no Off)
            }
        }
    }
}
