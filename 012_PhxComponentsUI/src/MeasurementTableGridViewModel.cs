/*
 * Supplies one page of the measurement table for printing and exposes its rows and a numbered
 * caption for binding. Init takes the page's first entry and copies its ShapeCollectionViewModel
 * onto this model, which UnitName needs. It then adds key, description and value columns, plus two
 * correction columns when the engine's static switch is on. Init requires a page with at least one
 * entry, and UnitName can only be read after Init has set the shape collection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject;
using Property = Phx.Components.UI.BasicControls.Helpers.Property;
using TableView;
using Phx.Components.UI;

namespace Phx.Components.UI
{
    class MeasurementTableGridViewModel : PrintViewModelBase
    {
        readonly PrintingMeasurementTableEngine.MeasurementPageDescription pageDescription;

        public MeasurementTableGridViewModel(PrintingMeasurementTableEngine.MeasurementPageDescription pageDescription)
        {
            this.pageDescription = pageDescription;
        }

        /// <summary>
        /// Typed as object, so the grid binds the page's entries without a concrete item type.
        /// </summary>
        [Bindable(true)]
        public IEnumerable<object> TableItems { get { return this.pageDescription.MeasurementEntriesOfPage; } }

        [Bindable(true)]
        public string Caption
        {
            get { return $"{Phx.Translation.TranslationManager.Translation["Printing_TableMeasurement"]}  - {this.pageDescription.MeasurementPageNumber} -"; }
        }

        public void Init(TableView.TableView tableView)
        {
            // Gives the lambdas a target for naming bound properties and supplies the size name
            // and shape collection. Indexing fails on a page with no entries.
            Printing.PrintableMeasurementItem dummy = this.pageDescription.MeasurementEntriesOfPage[0];

            // Must come before the value column below: UnitName, read there for Title2,
            // dereferences ShapeCollectionViewModel.
            this.ShapeCollectionViewModel = dummy.MeasurementItem.ShapeCollectionViewModel;

            tableView.Columns.Add(new TableViewColumn()
            {
                Title = string.Empty,
                Width = this.pageDescription.ColumnWidthOfKey,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                ContextBindingPath = Property.NameOf(() => dummy.DisplayIndex)
            });


            tableView.Columns.Add(new TableViewColumn()
            {
                Title = this.Translation["Designation_HeaderTables"].ToString(),
                Width = this.pageDescription.ColumnWidthOfDescription,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                ContextBindingPath = Property.NameOf(() => dummy.Description)
            });


            // The header is the current size's name over the user's input unit. The width is fixed
            // at 30 instead of coming from the page description.
            tableView.Columns.Add(new TableViewColumn()
            {
                Title = dummy.MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.ShapeSizeDataViewModel.Name,
                Title2 = this.UnitName,
                Width = 30,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                ContextBindingPath = Property.NameOf(() => dummy.Value)
            });

            // A static flag on the engine, so it adds or omits the correction columns for every
            // page alike.
            if (PrintingMeasurementTableEngine.IsPrintTableMeasurement_WithCorrection)
            {
                // Both correction columns repeat the size name as the title. This one labels its
                // unit with the page description's UnitName, not with this model's UnitName.
                tableView.Columns.Add(new TableViewColumn()
                {
                    Title = dummy.MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.ShapeSizeDataViewModel.Name,
                    Title2 = "+/- " + this.pageDescription.UnitName,
                    Width = this.pageDescription.ColumnWidthOfCorrectionInLinearUnit,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    ContextBindingPath = Property.NameOf(() => dummy.CorrectionInCm)
                });

                // Same size title with a fixed "+/- Ω" second line, binding the correction
                // expressed in the other unit.
                tableView.Columns.Add(new TableViewColumn()
                {
                    Title = dummy.MeasurementItem.CurrentSizeSpecificMeasurementOrFormula.ShapeSizeDataViewModel.Name,
                    Title2 = "+/- Ω",
                    Width = this.pageDescription.ColumnWidthOfCorrectionInStitchUnit,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right,
                    ContextBindingPath = Property.NameOf(() => dummy.CorrectionInUnit)
                });
            }
        }

        string UnitName
        {
            get
            {
                // Any input unit other than cm gets the inch label.
                if (this.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit == ShapeInputUnit.cm)
                {
                    return Phx.Translation.TranslationManager.Translation["cmUnitItem"].ToString();
                }

                return Phx.Translation.TranslationManager.Translation["InchUnitItem"].ToString();
            }
        }
    }

}
