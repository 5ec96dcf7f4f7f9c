// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.Controls: the controls a caller adds to a common
// file dialog (a group box holding a combo box of choices). They hold their items and selection.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.WindowsAPICodePack.Dialogs.Controls
{
    public abstract class CommonFileDialogControl
    {
        protected CommonFileDialogControl()
        {
        }

        protected CommonFileDialogControl(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public virtual string Text { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// This stub collection adds nothing to Collection&lt;T&gt;. The library's control collection
    /// can also find a control by its name through a string indexer, which this stub does not have.
    /// </summary>
    public class CommonFileDialogControlCollection<T> : Collection<T> where T : CommonFileDialogControl
    {
    }

    public class CommonFileDialogGroupBox : CommonFileDialogControl
    {
        public CommonFileDialogGroupBox()
        {
        }

        public CommonFileDialogGroupBox(string text) : base(null, text)
        {
        }

        public CommonFileDialogGroupBox(string name, string text) : base(name, text)
        {
        }

        public Collection<CommonFileDialogControl> Items { get; } = new Collection<CommonFileDialogControl>();
    }

    public class CommonFileDialogComboBox : CommonFileDialogControl
    {
        private int selectedIndex = -1;

        public CommonFileDialogComboBox()
        {
        }

        public CommonFileDialogComboBox(string name) : base(name, string.Empty)
        {
        }

        public Collection<CommonFileDialogComboBoxItem> Items { get; } = new Collection<CommonFileDialogComboBoxItem>();

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                if (value < -1 || value >= Items.Count) throw new ArgumentOutOfRangeException(nameof(value));
                selectedIndex = value;
            }
        }
    }

    public class CommonFileDialogComboBoxItem
    {
        public CommonFileDialogComboBoxItem()
        {
        }

        public CommonFileDialogComboBoxItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }
}
