/*
 * Shows the rows of a SetupTableItemYci table in a grid with a read-only Index column and an
 * editable Description column, and tracks the selected row. The constructor copies the table's
 * items into Items, defines the columns and selects the first row. Adding a row runs the base
 * command first, then copies the correction values of the first IsYc row onto the last row in
 * Items.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.SetupEditor.ViewModel.Table.Yci;

[HelpTopic(HelpTopicId.Table)]
public sealed class SetupTableYciViewModel : SetupTableBaseViewModel<SetupTableItemYci>
{
    /// <summary>
    /// Backing field for SelectedItemYci; once set it cannot return to null, because the setter
    /// ignores null.
    /// </summary>
    private SetupTableItemYci? selectedItemYci;

    private enum Columns
    {
        Index = 0,
        Description = 1,
    }

    public SetupTableYciViewModel(SetupTable<SetupTableItemYci> setupTable) : base(setupTable)
    {
        foreach (var item in SetupTable.Items)
        {
            Items.Add(item);
        }

        // The lambda only supplies the property name for the binding, so the binding follows a
        // rename of Index.
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Index)
        {
            Binding = Property.NameOf(() => DummyItem.Index),
            CellProperties =
            {
                CanUserEdit = false
            },
            ColumnProperties =
            {
                TranslationKey = "Tables_YCI_Column_MainIndex",
                TranslationToolTipKey = "IndexLineTableHeader"
            }
        });
        ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.Description)
        {
            Binding = Property.NameOf(() => DummyItem.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });
        // With an empty table FirstOrDefault returns null, which the setter ignores, so the
        // selection stays null.
        SelectedItemYci = Items.FirstOrDefault();
    }

    public SetupTableItemYci? SelectedItemYci
    {
        get => selectedItemYci;
        set
        {
            // Assigning null keeps the previous row; an equal value returns early so no change
            // notification is raised.
            if (selectedItemYci == value || value is null)
            {
                return;
            }

            selectedItemYci = value;
            OnAutoPropertyChanged();
        }
    }

    protected override void OnAddItemCommandExecute()
    {
        base.OnAddItemCommandExecute();

        // The first row with IsYc set is the template; if there is none, the last row keeps its
        // current correction values.
        var lastYarnCarrier = Items.FirstOrDefault(y => y.IsYc);
        if (lastYarnCarrier is not null)
        {
            // Each value is copied into a new object, so the two rows do not share correction
            // entries.
            var correctionValues = new ObservableCollection<SetupTableItemYciCorrectionValue>();
            foreach (var correctionValue in lastYarnCarrier.YarnCarrierCorrectionTableViewModel.CorrectionValues)
            {
                // ModifyParent points each copy at the receiving row, not at the template.
                var yciCorrectionValue = new SetupTableItemYciCorrectionValue
                {
                    ModifyParent = Items.Last(),
                    Name = correctionValue.Name,
                    CarriageSpeed = correctionValue.CarriageSpeed,
                    CarriageSpeedAutarkic = correctionValue.CarriageSpeedAutarkic,
                    CarriageSpeedReduction = correctionValue.CarriageSpeedReduction,
                    CorrectionValueLeft = correctionValue.CorrectionValueLeft,
                    CorrectionValueLowered = correctionValue.CorrectionValueLowered,
                    CorrectionValueRaised = correctionValue.CorrectionValueRaised,
                    CorrectionValueRight = correctionValue.CorrectionValueRight,
                    EngagingWidth = correctionValue.EngagingWidth,
                    HeightOffset = correctionValue.HeightOffset,
                    IntarsiaCorrectionValueLeft = correctionValue.IntarsiaCorrectionValueLeft,
                    IntarsiaCorrectionValueRight = correctionValue.IntarsiaCorrectionValueRight,
                    IsAutomaticAdjust = correctionValue.IsAutomaticAdjust,
                    YarnCarrierNumber = correctionValue.YarnCarrierNumber
                };
                correctionValues.Add(yciCorrectionValue);
            }

            // Replaces the receiving row's whole correction collection rather than adding to it.
            Items.Last().YarnCarrierCorrectionTableViewModel.CorrectionValues = correctionValues;
        }
    }
}
