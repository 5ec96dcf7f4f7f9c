using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
    /// <summary>
    ///     Stellt eine Spalte im <see cref="LanvemexDataGrid" /> Steuerelement bereit, die die Anzeige von Spaltenwerten in
    ///     einem <see cref="HeadLineComboBox" /> Bearbeitungssteuerelement ermöglicht.
    /// </summary>
    public class DataGridHeadLineComboBoxColumn : DataGridComboBoxColumn
    {
        #region Fields
        /// <summary>
        /// Registers the shared template property and gives this column its own default element and
        /// editing styles, so cells get them without a style set on the column.
        /// </summary>
        static DataGridHeadLineComboBoxColumn()
        {
            // AddOwner keeps the property name, so a change reaches RefreshCellContent as
            // "HeadLineTemplate" and updates the cells already generated.
            HeadLineTemplateProperty = HeadLineComboBox.HeadLineTemplateProperty
                .AddOwner(typeof(DataGridHeadLineComboBoxColumn), new FrameworkPropertyMetadata(null, NotifyPropertyChangeForRefreshContent));

            ElementStyleProperty.OverrideMetadata(typeof(DataGridHeadLineComboBoxColumn), new FrameworkPropertyMetadata(DefaultElementStyle));
            EditingElementStyleProperty.OverrideMetadata(typeof(DataGridHeadLineComboBoxColumn), new FrameworkPropertyMetadata(DefaultEditingElementStyle));
        }

        public static readonly DependencyProperty HeadLineTemplateProperty;
        #endregion

        #region Properties
        /// <remarks>
        ///     Style to be used when display hosting editing element (HeadLineComboBox).
        /// </remarks>
        public static new Style DefaultEditingElementStyle
        {
            get
            {
                // Built once on first access and shared by every editing cell of every column of
                // this type.
                if (defaultEditingElementStyle == null)
                {
                    var style = new Style(typeof(HeadLineComboBox));
                    // Keeps a cell's selection from moving the current item of a collection view
                    // the list may share with other cells.
                    style.Setters.Add(new Setter(Selector.IsSynchronizedWithCurrentItemProperty, false));
                    // A sealed style can no longer change, so one instance can serve all cells.
                    style.Seal();
                    defaultEditingElementStyle = style;
                }

                return defaultEditingElementStyle;
            }
        }
        private static Style defaultEditingElementStyle;
        /// <summary>
        ///     Hole oder setzte die Binding Info für die HeadLine Item Eigenschaft.
        /// </summary>
        public BindingBase HeadLineItemBinding
        {
            get { return headLineItemBinding; }
            set
            {
                // Assigning the same binding instance again raises no notification and leaves the
                // cells as they are.
                if (headLineItemBinding != value)
                {
                    headLineItemBinding = value;
                    // This name must match the case label in RefreshCellContent, or open cells
                    // keep the old binding.
                    NotifyPropertyChanged("HeadLineItemBinding");
                }
            }
        }
        private BindingBase headLineItemBinding;
        /// <summary>
        ///     Holt oder setzt ein <see cref="DataTemplate" /> das dazu verwendet wird, das HeadLine <see cref="HeadLineComboBox" /> zu zeichnen.
        /// </summary>
        public DataTemplate HeadLineTemplate
        {
            get { return (DataTemplate)GetValue(HeadLineTemplateProperty); }
            set { SetValue(HeadLineTemplateProperty, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        ///     Return a <see cref="HeadLineComboBox" /> element upon entering edit mode.
        /// </summary>
        /// <param name="cell">O DataGrid Element, das angezeigt wird.</param>
        /// <param name="dataItem">Das Paket das hinter der die Zeile steckt, das angezeigt wird.</param>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var comboBox = new HeadLineComboBox();

            // WPF monitors changes in cell.IsSelected and sets Content.IsSelected
            // accordingly. Some changes like content changed or column switch
            // break the synchonization. Following handlers restore this.
            WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Selected", OnIsSelectedChanged);
            // The handler is static, so the subscription does not capture the column instance.
            WeakEventManager<DataGridCell, EventArgs>.AddHandler(cell, "Unselected", OnIsSelectedChanged);

            ApplyStyle(isEditing: true, isDefaultStyleApplied: false, element: comboBox);
            ApplyBaseBindings(comboBox);
            SyncProperties(comboBox);
            SyncHeadLineProperties(comboBox);
            DataGridHelper.RestoreFlowDirection(comboBox, cell);

            return comboBox;
        }

        /// <summary>
        ///     Obtain new <see cref="HeadLineComboBox" /> content upon column property changed.
        /// </summary>
        protected override void RefreshCellContent(FrameworkElement element, string propertyName)
        {
            if (element is DataGridCell cell)
            {
                var comboBox = cell.Content as HeadLineComboBox;
                // Names other than these two fall through to the base refresh only.
                switch (propertyName)
                {
                    //Hole die HeadLine Items des HeadLineComboBox Cell
                    case "HeadLineItemBinding":
                        ApplyBinding(comboBox, HeadLineComboBox.HeadLineItemProperty, HeadLineItemBinding);
                        break;
                    //silent transfer the template in the cell display control
                    case "HeadLineTemplate":
                        DataGridHelper.SyncColumnProperty(this, comboBox, HeadLineComboBox.HeadLineTemplateProperty, HeadLineTemplateProperty);
                        break;
                }
            }

            // Runs for every property name and for non-cell elements, so the base column
            // properties stay current.
            base.RefreshCellContent(element, propertyName);
        }

        private static void OnIsSelectedChanged(object sender, EventArgs e)
        {
            DataGridCell cell = sender as DataGridCell;
            var comboBox = (cell?.Content as DataGridComboBox);
            // Only content of type DataGridComboBox is updated; other content is left alone.
            if (comboBox != null)
            {
                comboBox.IsSelected = cell.IsSelected;
            }
        }

        /// <summary>
        ///     Configure the newly generated <see cref="HeadLineComboBox" /> element.
        /// </summary>
        /// <param name="comboBox">Combo box being configured.</param>
        private void SyncHeadLineProperties(HeadLineComboBox comboBox)
        {
            ApplyBinding(comboBox, HeadLineComboBox.HeadLineItemProperty, HeadLineItemBinding);
            DataGridHelper.SyncColumnProperty(this, comboBox, HeadLineComboBox.HeadLineTemplateProperty, HeadLineTemplateProperty);
        }
        #endregion
    }
}
