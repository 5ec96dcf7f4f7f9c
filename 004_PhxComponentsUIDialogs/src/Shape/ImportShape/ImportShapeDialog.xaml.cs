/*
 * Hosts the dialog for importing shapes from a source shape collection into a target collection.
 * It also provides check-box helpers for lists of ICheckable items. Init loads the XAML, binds an
 * ImportShapeDialogViewModel built from both collections and the line-shape flag, and restores the
 * stored window geometry. OnClosed saves that geometry back through IInterProcessData.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using System.Windows.Controls;
using solution = Phx;

namespace Phx.Components.UI.Dialogs.Shape.ImportShape
{
    /// <summary>
    /// Interaction logic for ImportShapeDialog.xaml
    /// </summary>
    public partial class ImportShapeDialog : DialogBase, IImportShapeDialog
    {
        public ImportShapeDialog()
        {
        }

        /// <summary>
        /// This must be called before the window is shown, because the constructor leaves the XAML
        /// unloaded.
        /// </summary>
        public void Init(IShapeCollection targetShapeCollection, IShapeCollection sourceShapeCollection, bool importToLineShape)
        {
            InitializeComponent();
            ImportShapeDialogViewModel dialogViewModel = new ImportShapeDialogViewModel(
                targetShapeCollection, sourceShapeCollection, importToLineShape);
            DataContext = dialogViewModel;

            InitViewModel();
            LoadDialogSize();
            SizeToScreen();
            WindowPositionHelper.MoveIntoView(this);
        }

        protected override void OnClosed(System.EventArgs e)
        {
             SaveDialogSize();

            base.OnClosed(e);
        }

        private void LoadDialogSize()
        {
            IInterProcessData interProcessData = solution.DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetImportShapeDialogPosition());
        }

        private void SaveDialogSize()
        {
            IInterProcessData interProcessData = solution.DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetImportShapeDialogPosition(this.GetPositionSizeAndWindowsState());
        }
    }

    public static class ImportShapeDialogHelper
    {
        /// <summary>
        /// A value sets every item to that value. A null value flips each item instead: true
        /// becomes false, false becomes true, and an item holding null stays null.
        /// </summary>
        public static void CheckAllItems(IEnumerable<ICheckable> items, bool? isChecked)
        {
            if (isChecked.HasValue)
            {
                foreach (ICheckable item in items)
                {
                    item.IsChecked = isChecked;
                }
            }
            else
            {
                foreach (ICheckable item in items)
                {
                    item.IsChecked = item.IsChecked != null ? !item.IsChecked : null;
                }
            }
        }

        /// <summary>
        /// Gives a select-all state for the items. A null list gives false, a mix of true and false
        /// gives null, and false items without any true item give false, even if some items are
        /// null. Anything else gives true, for example an empty list, [true, null] or a list whose
        /// items are all null.
        /// </summary>
        public static bool? CheckIfAllAreSelected(IList<ICheckable> items)
        {
            if (items is null)
            {
                return false;
            }

            bool hasFalse = items.Any(item => item.IsChecked == false);
            bool hasTrue = items.Any(item => item.IsChecked == true);

            if (hasTrue && hasFalse)
            {
                return null;
            }

            if (!hasTrue && hasFalse)
            {
                return false;
            }

            return true;
        }
    }
}
