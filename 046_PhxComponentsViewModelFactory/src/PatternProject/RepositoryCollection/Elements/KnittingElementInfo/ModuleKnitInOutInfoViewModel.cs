/*
 * On construction, fetches a module's repetition widths and whether its attribute sits in a
 * separate row, using one call to IProcessUnitSharedMethods resolved from the dependency injection
 * factory. It exposes both as bindable properties. Their setters are private and raise change
 * notification only when the value differs. Since only the constructor sets them, the values stay
 * fixed afterwards.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo
{
    public class ModuleKnitInOutInfoViewModel : BindingBase, IModuleKnitInOutInfoViewModel, INotifyPropertyChanged
    {
        private readonly IRegionizedModuleData regionizedModuleData;

        private bool hasAttributeInSeparateRow;

        private IEnumerable<int> repetitionsWidth;

        public ModuleKnitInOutInfoViewModel(IRegionizedModuleData regionizedModuleData)
        {
            this.regionizedModuleData = regionizedModuleData;
            LoadInformation();
        }

        public bool HasAttributeInSeparateRow
        {
            get
            {
                return hasAttributeInSeparateRow;
            }

            private set
            {
                // For a bool this is a value comparison, so setting the same value raises no
                // notification.
                if (HasAttributeInSeparateRow != value)
                {
                    hasAttributeInSeparateRow = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public IEnumerable<int> RepetitionsWidth
        {
            get
            {
                return repetitionsWidth;
            }

            private set
            {
                // For a sequence this compares references, so any newly assigned list counts as a
                // change.
                if (RepetitionsWidth != value)
                {
                    repetitionsWidth = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        private void LoadInformation()
        {
            DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>()
                .GetRepetitionWidthFromKe(regionizedModuleData, out var outRepetitionsWidth, out bool outHasAttributeInSeparateRow);
            // ToList takes a snapshot of the returned sequence, so later enumerations by bindings
            // do not enumerate the source again.
            RepetitionsWidth = outRepetitionsWidth.ToList();
            HasAttributeInSeparateRow = outHasAttributeInSeparateRow;
        }
    }
}
