using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Framework;
using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Base class for an instance of <see cref="ITableItemRefBase"/>.
    /// </summary>
    public abstract class DefaultTableItemRefBaseViewModel : BindingBase, ITableItemRefBaseViewModel
    {
        #region properties
        /// <summary>
        /// Gets indicator text.
        /// </summary>
        public string IndicatorText { get; set; }

        /// <summary>
        /// Gets if the table item is used by knitting patterns.
        /// </summary>
        public bool IsUsed { get; set; }

        /// <summary>
        /// Gets or sets if the table item is referenced by another table item.
        /// </summary>
        public bool IsReferenced { get; set; } = false;

        /// <summary>
        /// Gets or sets if the table item is used for save in file.
        /// </summary>
        public bool IsUsedForSave { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ITableItemRefBase DataItem { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public Key16 Key { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary> 
        public ushort KeyAsUshort { get; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public TableKind Kind { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsMarkedAsError { get; set; }
        #endregion

        #region methods
        /// <summary>
        /// Gives the possibility to take some action on language change.
        /// Call this method to show text with translation in the GUI (include XAML binding to DisplayText, call this method in <see cref="IUiView.OnLanguageChanged" />).
        /// Don't call this method if no translation is needed on language change.<BR />
        /// </summary>
        public void ChangeLanguage()
        {
        }

        /// <summary>
        /// Compares another <see cref="ITableItemRefBaseViewModel"/> with this instance.
        /// <para>The sort order can be influenced by the <see cref="ViewModel.Factory.MainViewModel.SortingTarget"/> and <see cref="ViewModel.Factory.MainViewModel.SortOrder"/> of current <see cref="ITableRefBaseViewModel.ParentViewModel"/>'s <see cref="MainViewModel"/> instance.</para>
        /// </summary>
        /// <param name="obj">Instance of <see cref="ITableItemRefBaseViewModel"/> to compare with.</param>
        /// <returns>Signed value 0 if Index are equal, positive value greater than 0 if this instance has greater Index or negative value less than 0 if this instance has smaller Index.</returns>
        public int CompareTo(object obj)
        {
            // Always 0, so every pair of items compares as equal. A sort over these items gives no
            // defined order among them.
            return 0;
        }

        /// <summary>
        /// Gets or sets if the table item should be highlighted by mouse over.
        /// </summary>
        public bool HasHighlightMouseOver { get; set; }

        /// <summary>
        /// Sets value of <see cref="HasHighlightMouseOver"/>.
        /// </summary>
        /// <param name="value">Value which should be setted.</param>
        public void SetHighlightMouseOver(bool value)
        {
        }
        #endregion
    }

    /// <summary>
    /// Base class for an instance of <see cref="ITableItemRefBaseViewModel"/>.
    /// </summary>
    /// <typeparam name="TDataTableItem">Type of data item which is the parent of the used view model. The type is limited to a reference table item which is the base of all table items.</typeparam>
    public abstract class DefaultTableItemRefBaseViewModel<TDataTableItem> : DefaultTableItemRefBaseViewModel, ITableItemRefBaseViewModel<TDataTableItem>
        where TDataTableItem : ITableItemRefBase
    {
        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary> 
        public TDataTableItem DataItem
        {
            // This property has its own storage, apart from the non-generic DataItem. Setting one
            // leaves the other unchanged, so code using the base type may see a different value.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary> 
        public ITableRefBaseViewModel ParentViewModel
        {
            // Null until assigned. The sort settings described for CompareTo are never read here.
            get;
            set;
        }
        #endregion
    }
}
