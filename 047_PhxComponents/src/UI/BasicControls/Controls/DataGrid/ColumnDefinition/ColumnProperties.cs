using System.Windows.Controls;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// The settings of a data grid column as a whole: its header texts and icons, its size, sorting,
    /// copying and its place and visibility. The grid follows changes of Index and IsVisible.
    /// </summary>
    public class ColumnProperties : BindingBase
    {
        private int index;
        private bool isVisible = true;

        /// <summary>
        /// The display position of the column.
        /// </summary>
        public int Index
        {
            get => index;
            set
            {
                if (index == value)
                    return;

                index = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value)
                    return;

                isVisible = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// When set, changes of Index move the column in the grid.
        /// </summary>
        public bool IsDisplayIndexSynchronized { get; set; }

        public string TranslationKey { get; set; }

        public string TranslationToolTipKey { get; set; }

        public string TranslationHeaderNameKey { get; set; }

        public string LocalizedName { get; set; }

        public string LocalizedToolTip { get; set; }

        public string LocalizedHeaderName { get; set; }

        /// <summary>
        /// Path, on the wrapper's BindingObject, of the text shown as the header name.
        /// </summary>
        public string NameHeaderBindingPath { get; set; }

        public string HeaderIconResource { get; set; }

        public Dimension<int> HeaderIconSize { get; set; } = new Dimension<int>(16, 16);

        public string HeaderAdditionalIconResource { get; set; }

        public bool IgnoreThemeForHeaderIcons { get; set; }

        public bool ShowPencilIcon { get; set; }

        public bool CanDefineByDefaultRow { get; set; }

        public Brush Background { get; set; }

        public Brush Foreground { get; set; }

        public ContextMenu ContextMenu { get; set; }

        public bool CanUserSort { get; set; } = true;

        public bool CanUserResize { get; set; } = true;

        public bool CanCopyContent { get; set; } = true;

        public bool CanPasteContent { get; set; } = true;

        public bool CanUserPasteContentOnAllColumns { get; set; }

        /// <summary>
        /// Property path that copy and paste use instead of the cell binding.
        /// </summary>
        public string CopyPasteBindingPath { get; set; }

        public string SortMemberPath { get; set; }

        public bool IsAvailableInHeaderContextMenu { get; set; } = true;

        public DataGridLength Width { get; set; } = DataGridLength.Auto;

        public double MinWidth { get; set; } = 20d;

        public double MaxWidth { get; set; } = double.PositiveInfinity;
    }
}
