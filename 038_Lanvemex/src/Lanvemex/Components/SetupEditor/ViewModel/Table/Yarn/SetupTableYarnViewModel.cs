/*
 * Presents the rows of a yarn setup table as two filtered views over one shared item list: rows
 * flagged IsLeft go to the left view and all others to the right view. The constructor copies the
 * table's items into Items, wraps that list in both views, sets sorting on the inherited
 * ListCollectionView, and then registers the grid's column definitions. Each column binds to a row
 * property named through a lambda on DummyItem and has translation keys for its header and
 * tooltip.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Resources;

namespace Phx.Components.SetupEditor.ViewModel.Table.Yarn {
    /// <summary>
    /// Links this yarn table view model to its help topic.
    /// </summary>
    [HelpTopic(HelpTopicId.V3_Table_YarnTable)]
    public sealed class SetupTableYarnViewModel : SetupTableBaseViewModel<SetupTableItemYarn> {
        
        /// <summary>
        /// Each column wrapper is given one of these members as its identifier.
        /// </summary>
        private enum Columns {
            Index,
            YarnMeasureWheel,
            YarnCarrier,
            YarnId,
            YarnUnit,
            ThreadCount,
            ThreadsInYarn,
            YarnQuality,
            YarnName,
            Description
        }

        /// <summary>
        /// The items must be in Items before the two views are created, because both views wrap
        /// that same list.
        /// </summary>
        public SetupTableYarnViewModel(SetupTable<SetupTableItemYarn> setupTable) : base(setupTable) {
            // Both views share these items, and their filters are complements. So each yarn row
            // appears in exactly one side.
            foreach (SetupTableItemYarn item in SetupTable.Items)
                Items.Add(item);

            //left side
            LeftCollection = new ListCollectionView(Items) { Filter = LeftFilter };

            //right side
            RightCollection = new ListCollectionView(Items) { Filter = RightFilter };

            // These live sorting names let the view re-sort when a row's wheel or yarn number
            // changes, provided live sorting is enabled on it.
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.YarnMeasureWheel));
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.YarnNumber));
            // Rows sort by YarnMeasureWheel and then by YarnNumber. For example, wheel 1 with yarn
            // 3 comes before wheel 2 with yarn 1.
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.YarnMeasureWheel), ListSortDirection.Ascending));
            ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => DummyItem.YarnNumber), ListSortDirection.Ascending));

            // The wheel, carrier and yarn id columns are display-only because CanUserEdit is
            // false.
            ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.YarnMeasureWheel) { Binding = Property.NameOf(() => DummyItem.YarnMeasureWheel), CellProperties = { CanUserEdit = false,HorizontalAlignment=HorizontalAlignment.Center }, ColumnProperties = {TranslationKey = "Tables_YarnMeasureWheel_Column_MainIndex",TranslationToolTipKey = "Tables_YarnMeasureWheel_Column_MainIndex_ToolTip"} });
            // This binds through the row's YarnWheel to show its carrier name.
            ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.YarnCarrier) { Binding = Property.NameOf(() => DummyItem.YarnWheel.YarnCarrierName), CellProperties = { CanUserEdit = false }, ColumnProperties ={TranslationKey = "Tables_YarnMeasureWheel_Column_YC",TranslationToolTipKey = "TableGroupRelation_Column_Yc_Tooltip"}});
            ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.YarnId) { Binding = Property.NameOf(() => DummyItem.YarnNumber), CellProperties = { CanUserEdit = false },ColumnProperties = { TranslationKey = "Tables_YarnMeasureWheel_Column_YarnId", TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnNumber_ToolTip"} });

            // Quality is edited from 1.0 to 10000.0 with one decimal place, in steps of 0.1.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.YarnQuality) { Binding = Property.NameOf(() => DummyItem.Quality),DecimalPlaces = 1, StepSize = 0.1, MaxValue = 10000.0, MinValue = 1.0,ColumnProperties = { TranslationKey = "Tables_YarnMeasureWheel_Column_YarnQuality",TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnQuality_ToolTip"} });

            // Threads in yarn is a whole number from 1 to 100.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.ThreadsInYarn) { Binding = Property.NameOf(() => DummyItem.ThreadsInYarn), MaxValue = 100, MinValue = 1, StepSize = 1,ColumnProperties = {TranslationKey = "Tables_YarnMeasureWheel_Column_ThreadsInYarn",TranslationToolTipKey = "Tables_YarnDefinition_Column_YarnThreadsNumber_ToolTip"}});
            // Thread count is a whole number from 1 to 32.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.ThreadCount) { Binding = Property.NameOf(() => DummyItem.ThreadCount), MaxValue = 32, MinValue = 1, StepSize = 1, ColumnProperties ={TranslationKey = "Tables_YarnMeasureWheel_Column_ThreadCount",TranslationToolTipKey = "Tables_YarnToColorAssignment_Column_ThreadCount_ToolTip"}});
            // This null local serves only as a typed target for the lambda that names Value for
            // SelectedValuePath.
            Phx.Components.ViewModelFactory.StaticRepositories.YarnQualityUnit.IYarnQualityUnitItemViewModel dummyItem2 = null;
            // The combo box draws its choices from each row's YarnQualityUnitViewModel.Items and
            // writes the chosen item's Value into QualityUnit.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(Columns.YarnUnit) { Binding = Property.NameOf(() => DummyItem.QualityUnit), ItemsSourceBindingPath = Property.NameOf(() => DummyItem.YarnQualityUnitViewModel.Items), ComboBoxItemTemplateSelector = ComboBoxSelectorResource.YarnQualityUnitTemplateSelector, SelectedValuePath = Property.NameOf(() => dummyItem2.Value),ColumnProperties = {TranslationKey = "Tables_YarnMeasureWheel_Column_YarnUnit", TranslationToolTipKey = "Tables_YarnDefinition_Column_QualityUnity_ToolTip"}});
            ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description) { Binding = Property.NameOf(() => DummyItem.Description), ColumnProperties =
                { TranslationKey = "DescriptionHeaderTables", TranslationToolTipKey = "DescriptionTooltipTables" } });
        }

        /// <summary>
        /// Objects that are not yarn rows are rejected by both filters.
        /// </summary>
        private bool LeftFilter(object obj) {
            if (!(obj is SetupTableItemYarn yarn))
                return false;

            return yarn.IsLeft;
        }

        private bool RightFilter(object obj) {
            if (!(obj is SetupTableItemYarn yarn))
                return false;

            return !yarn.IsLeft;
        }

        /// <summary>
        /// Both views are assigned only in the constructor.
        /// </summary>
        public ListCollectionView RightCollection { get; }
        public ListCollectionView LeftCollection { get; }
    }
}
