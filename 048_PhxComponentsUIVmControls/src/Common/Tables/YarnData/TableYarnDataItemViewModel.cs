/*
 * Presents one measuring-wheel yarn-data record as a row of the yarn-data table. Most properties
 * read straight through to the record on every get, so a row holds no copy of the values. Two
 * properties link the row to other view models by searching the parent table's pattern project
 * view model each time they are read: the yarn-carrier table item and the single-pattern view
 * model. Both give null when the record has no single pattern.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using System.ComponentModel;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnData
{
    public class TableYarnDataItemViewModel : ViewModelBase, ICleanup
    {
        public TableYarnDataItemViewModel(TableYarnDataViewModel parentViewModel, IMeasuringWheelYlcYarnDatas measuringWheelYlcYarnDatas)
        {
            this.ParentViewModel = parentViewModel;
            this.MeasureWheelYarnData = measuringWheelYlcYarnDatas;
            // The service is resolved from the container once per row, at construction.
            this.MeasureWheelBusiness = DependencyInjectionFactory.GetInstance<IMeasuringWheelYlc>();
        }

        public TableYarnDataViewModel ParentViewModel { get; }

        public IMeasuringWheelYlcYarnDatas MeasureWheelYarnData { get; }

        public byte MeasureWheelKey => this.MeasureWheelYarnData.YarnMeasureWheelNumber;

        public string YarnIdName => this.MeasureWheelYarnData.YarnNumber;

        public string YarnName => this.MeasureWheelYarnData.Description;

        public double YarnQuality => this.MeasureWheelYarnData.Quality;

        public YarnQualityUnit YarnUnit => this.MeasureWheelYarnData.QualityUnit;

        public int ThreadsInYarn => this.MeasureWheelYarnData.ThreadsInYarn;

        public ushort ThreadCount => this.MeasureWheelYarnData.ThreadCount;

        public IMeasuringWheelYlc MeasureWheelBusiness { get; }

        /// <summary>
        /// Recomputed on every read: finds the order whose key matches the single pattern's order
        /// key, then the yarn-carrier item whose key matches the record's carrier key. The ?. gives
        /// null when there is no pattern collection, and First throws if no order matches.
        /// </summary>
        public ITableItemYcViewModel TableItemYcViewModel
        {
            get
            {
                if (this.MeasureWheelYarnData.SinglePattern == null)
                {
                    return null;
                }

                return this.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel?.OrderCollection
                    .First(x => x.Key.Key == this.MeasureWheelYarnData.SinglePattern.Order.Key.Key).TableYcViewModel.Items
                    .FirstOrDefault(x => x.Key.Key == this.MeasureWheelYarnData.YYarnCarrierKey.Key);
            }
        }

        public ISinglePatternDataViewModel SinglePatternDataViewModel
        {
            get
            {
                // Null when the record has no single pattern, there is no pattern collection, or
                // the collection returns no view model for that pattern.
                if (this.MeasureWheelYarnData.SinglePattern != null &&
                    this.ParentViewModel.PatternProjectDataViewModel
                        .PatternCollectionViewModel is { } patternCollectionViewModel)
                {
                    if (patternCollectionViewModel.GetSinglePatternViewModel(this.MeasureWheelYarnData.SinglePattern) is { } patternViewModel)
                    {
                        return patternViewModel;
                    }
                }

                return null;
            }
        }

        public override void OnLanguageChanged()
        {
            // Raises the Translation change before the base handler so bound texts refresh.
            this.OnPropertyChanged(() => this.Translation);
            base.OnLanguageChanged();
        }
    }
}
