/*
 * Shows the yarn measure np table as a read-only grid: the constructor copies the table's items
 * into Items, then adds six columns, each with CanUserEdit set to false. For both the front and
 * the rear it shows the stitch length text and the description of the linked stitch length setup
 * item. These are followed by the measure wheel number and an active checkbox. The HelpTopic
 * attribute ties the view to the SetupTableYarnMeasureNp help topic, and no column allows editing.
 */
using Phx.Components.SetupEditor.SetupProject.Tables;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using System.ComponentModel;

namespace Phx.Components.SetupEditor.ViewModel.Table.YarnMeasureNp
{
	/// <summary>
	/// View model to configure Yarn measure np Table
	/// </summary>
	[HelpTopic(HelpTopicId.SetupTableYarnMeasureNp)]
	public sealed class SetupTableYarnMeasureNpViewModel : SetupTableBaseViewModel<SetupTableItemYarnMeasureNp>
	{
        /// <summary>
        /// View model for Yarn measure np Table
        /// </summary>
        public SetupTableYarnMeasureNpViewModel(SetupTable<SetupTableItemYarnMeasureNp> setupTable)
            : base(setupTable)
        {
            // Rows come from SetupTable.Items in its order; an empty table leaves the grid with
            // headers only.
            foreach (var i in SetupTable.Items)
            {
                this.Items.Add(i);
            }

            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.StitchLengthFrontString)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.StitchLengthFrontString),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    // Front
                    TranslationKey = "Tables_YarnMeasureNp_Column_Front",
                    TranslationToolTipKey = "Tables_YarnMeasureNp_Column_Front",
                }
            });

            // The binding path goes through StitchLengthFrontSetupTableItem, so this cell shows
            // the description stored on the linked front stitch length item rather than one on the
            // row itself.
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.StitchLengthFrontDescription)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.StitchLengthFrontSetupTableItem.Description),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    // Comment
                    TranslationKey = "ConfigurationControl_Label_YlcComment",
                    TranslationToolTipKey = "ConfigurationControl_Label_YlcComment",
                }
            });

            // The rear column uses separate header and tooltip keys, while the front column above
            // uses one key for both.
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.StitchLengthRearString)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.StitchLengthRearString),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    // Rear
                    TranslationKey = "Tables_YarnMeasureNp_Column_Rear",
                    TranslationToolTipKey = "Tables_YarnMeasureNp_Column_Tooltip_Rear",
                }
            });

            // Both description columns use the same translation key for header and tooltip, so
            // they carry the same label and are told apart only by standing next to their front or
            // rear stitch length column.
            this.ColumnsSource.Add(new TextColumnPropertyWrapper(Columns.StitchLengthRearDescription)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.StitchLengthRearSetupTableItem.Description),
                CellProperties =
                {
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    // Comment
                    TranslationKey = "ConfigurationControl_Label_YlcComment",
                    TranslationToolTipKey = "ConfigurationControl_Label_YlcComment",
                }
            });

            // No MinValue, MaxValue or StepSize is set here, unlike the yarn-carrier width
            // columns, so making the wheel number editable would also need those limits added.
            this.ColumnsSource.Add(new NumberColumnPropertyWrapper(Columns.WheelNumber)
            {
                Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.WheelNumber),
                CellProperties =
                {
                    HorizontalAlignment= System.Windows.HorizontalAlignment.Right,
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    // Measure Wheel
                    TranslationKey = "Tables_YarnMeasureNp_Column_MeasureWheel",
                    TranslationToolTipKey = "Tables_YarnMeasureNp_Column_Tooltip_MeasureWheel",
                }
            });

            // The checkbox reflects IsActive but cannot be toggled, since CanUserEdit is false;
            // its right alignment matches the wheel number column.
            this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(Columns.IsActive)
            {
                Binding= Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsActive),
                CellProperties =
                {
                    HorizontalAlignment= System.Windows.HorizontalAlignment.Right,
                    CanUserEdit = false
                },
                ColumnProperties =
                {
                    // IsActive
                    TranslationKey = "Tables_YarnMeasureNp_Column_IsActive",
                    TranslationToolTipKey = "Tables_YarnMeasureNp_Column_Tooltip_IsActive",
                }
            });
        }
        /// <summary>
        /// Without an access modifier the nested enum is private; its members tag the columns and
        /// are listed in the same order the columns are added.
        /// </summary>
        enum Columns
        {
            StitchLengthFrontString,
            StitchLengthFrontDescription,
            StitchLengthRearString,
            StitchLengthRearDescription,
            WheelNumber,
            IsActive,
        }
    }
}
