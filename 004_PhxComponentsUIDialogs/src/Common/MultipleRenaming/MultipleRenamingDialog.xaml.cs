using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.MultipleRenaming
{
    /// <summary>
    /// Renames several elements at once (declared nowhere; written from its callers, the element
    /// lists' "rename several" command, which passes the selected items): each item's name is
    /// edited apart, firmware items' names are only shown, and OK writes the changed names.
    /// </summary>
    public partial class MultipleRenamingDialog : DialogBase, IMultipleRenamingDialog
    {
        public MultipleRenamingDialog()
        {
            InitializeComponent();
        }

        public void Init(IEnumerable<IMultiRenaming> usedViewModels)
        {
            DataContext = new MultipleRenamingDialogViewModel(usedViewModels);
            InitViewModel();
        }
    }

    public class MultipleRenamingDialogViewModel : DialogViewModelBase
    {
        public MultipleRenamingDialogViewModel(IEnumerable<IMultiRenaming> items)
        {
            // The label of the "rename several" commands that open the dialog.
            Title = TranslationManager.Translation["Open_MultipleRenaming_Dialog"].ToString();
            Items = items.Select(item => new MultipleRenamingItem(item)).ToList();
        }

        public IReadOnlyList<MultipleRenamingItem> Items { get; }

        protected override bool OnOk()
        {
            foreach (var item in Items.Where(itm => !itm.IsFirmware && itm.Name != itm.Item.Name))
            {
                item.Item.Name = item.Name;
            }

            return true;
        }
    }

    /// <summary>
    /// One item of the multiple renaming: its new name, edited apart from the item.
    /// </summary>
    public class MultipleRenamingItem
    {
        public MultipleRenamingItem(IMultiRenaming item)
        {
            Item = item;
            Name = item.Name;
        }

        public IMultiRenaming Item { get; }

        public string Name { get; set; }

        public bool IsFirmware => Item.IsFirmware;
    }
}
