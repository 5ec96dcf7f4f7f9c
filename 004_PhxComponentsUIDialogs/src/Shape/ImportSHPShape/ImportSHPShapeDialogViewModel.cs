/*
 * Backs the stitch density choice in the shape import dialog. The user either keeps an entry from
 * StitchDensityItems, a sorted view over the project's stitch density table, or describes a new
 * one by name, needles and rows. Each property setter raises a change notification only when the
 * value actually changes. OnOk acts on Action: it keeps the current key, or it adds a new table
 * entry and stores that entry's key in StitchDensityKey. The owning dialog then reads
 * StitchDensityKey when it closes.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System.ComponentModel;
using System.Windows.Data;

namespace Phx.Components.UI.Dialogs.Shape.ImportSHPShape
{
    public class ImportSHPShapeDialogViewModel : DialogViewModelBase
    {
        private Key16 stitchDensityKey;
        private double needles;
        private double rows;
        private string newStitchDensityName;
        /// <summary>
        /// The dialog starts in create-new mode, so OnOk adds a table entry unless Action is
        /// switched.
        /// </summary>
        private ImportSHPShapeAction action = ImportSHPShapeAction.NewStitchDenisty;

        public ImportSHPShapeDialogViewModel(
            IPatternProjectDataViewModel patternProjectDataViewModel,
            double defaultStitchDensityNeedles,
            double defaultStitchDensityRows)
        {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;
            // Wrapping Items in a ListCollectionView lets the dialog sort the entries without
            // reordering the table's own collection.
            this.StitchDensityItems = new ListCollectionView(this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items);
            // An empty property path sorts by comparing the items themselves, so the entry type's
            // own comparison decides the order.
            this.StitchDensityItems.SortDescriptions.Add(new SortDescription(string.Empty, ListSortDirection.Ascending));
            this.stitchDensityKey = new Key16(1);
            // The caller's defaults prefill the needles and rows that OnOk uses when it creates a
            // new stitch density.
            this.needles = defaultStitchDensityNeedles;
            this.rows = defaultStitchDensityRows;
        }

        public string NewStitchDensityName
        {
            get => newStitchDensityName;
            set
            {
                if (this.NewStitchDensityName != value)
                {
                    newStitchDensityName = value;
                    base.OnAutoPropertyChanged();
                }
            }
        }

        public Key16 StitchDensityKey
        {
            get => stitchDensityKey;
            set
            {
                if (!this.StitchDensityKey.Equals(value))
                {
                    stitchDensityKey = value;
                    base.OnAutoPropertyChanged();
                }
            }
        }

        public double Needles
        {
            get => needles;
            set
            {
                // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises only one
                // notification, whereas a check with != would raise two.
                if (!this.Needles.Equals(value))
                {
                    needles = value;
                    base.OnAutoPropertyChanged();
                }
            }
        }

        public double Rows
        {
            get => rows;
            set
            {
                if (!this.Rows.Equals(value))
                {
                    rows = value;
                    base.OnAutoPropertyChanged();
                }
            }
        }

        public ImportSHPShapeAction Action
        {
            get => action;
            set
            {
                if (this.Action != value)
                {
                    action = value;
                    base.OnAutoPropertyChanged();
                }
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public ListCollectionView StitchDensityItems { get; }

        protected override bool OnOk()
        {
            switch (this.Action)
            {
                // Nothing is created here, and whatever key StitchDensityKey already holds becomes
                // the result.
                case ImportSHPShapeAction.UseExistingStitchDenisty:
                    break;
                case ImportSHPShapeAction.NewStitchDenisty:
                    ITableItemRefStitchDensity item = this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.CreateItem();
                    // If no name was ever entered, NewStitchDensityName is null and is copied as
                    // it is.
                    item.Description = this.NewStitchDensityName;
                    item.Needles = this.Needles;
                    item.Rows = this.Rows;
                    this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.AddItem(item);

                    // This assigns the backing field directly, so no change notification is raised
                    // for StitchDensityKey. The dialog picks the new key up through the getter
                    // when it closes.
                    this.stitchDensityKey = item.Key;
                    break;
                default:
                    break;
            }

            // Every branch returns true, including any Action value without a case.
            return true;
        }
    }
}
