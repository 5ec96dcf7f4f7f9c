using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using System;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems;

    /// <summary>
    /// TableItemRowRangeMarkViewModel
    /// </summary>
    public class DefaultTableItemRowRangeMarkViewModel
        : DefaultTableItemRefBaseViewModel<ITableItemRefRowRangeMark>,
        ITableItemRowRangeMarkViewModel
    {
        /// <summary>
        /// The description <see cref="ITableItemRefRowRangeMark.Description" /> of the table item.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Determines whether an <see cref="Empty">empty</see> item 
        /// can be created (<c>true</c>) or not (<c>false</c>).
        /// </summary>
        public bool IsEmptyItemPossible { get; set; }

        /// <summary>
        /// Determines if this item is a <see cref="I18nKeys.Step_Group">group item</see> (<c>true</c>) or not (<c>false</c>).
        /// </summary>
        public bool IsGroupItemValue { get; set; }

        /// <summary>
        /// Event that occurs after changes has been seen in one of the children.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefRowRangeMarkProperties>> ItemChanged;

        /// <summary>
        /// IndicatorColor
        /// </summary>
        public Color IndicatorColor { get; set; }

        /// <summary>
        /// The appearance color <see cref="DataColor"/> of the item row on the item overview screens.
        /// </summary>
        public DataColor ItemColor { get; set; }

        /// <summary>
        /// The item type <see cref="TableItemRowRangeMarkType"/> of the table item.
        /// </summary>
        public TableItemRowRangeMarkType ItemType { get; set; }

        /// <summary>
        /// The main index of the item.
        /// </summary>
        public ushort MainIndex { get; set; }

        /// <summary>
        /// The sub index of the item.
        /// </summary>
        public ushort SubIndex { get; set; }

        /// <summary>
        /// Determines if this item is a sub item (<c>true</c>) or not (<c>false</c>).
        /// </summary>
        public bool IsSubItem { get; set; }

        /// <summary>
        /// Determines if this item is a <see cref="I18nKeys.Step_StartElement">start element</see> (<c>true</c>) or not (<c>false</c>).
        /// </summary>
        public bool IsStartElementValue { get; set; }

        /// <summary>
        /// Determines whether an instance allows subsequent modifications by the user or not.
        /// </summary>
        public bool IsFixedValue { get; set; }

        /// <summary>
        /// Determines if this item is a <see cref="I18nKeys.Step_GroupHead">group head</see> (<c>true</c>) or not (<c>false</c>).
        /// </summary>
        public bool IsGroupHeadValue { get; set; }

        /// <summary>
        /// Executes the item changed event.
        /// </summary>
        /// <param name="e">The event data holding an updated <see cref="TableItemRefRowRangeMarkProperties">TableItemRefRowRangeMarkProperties</see>.</param>
        protected virtual void OnItemChanged(EventArgs<TableItemRefRowRangeMarkProperties> e)
        {
            // The null-conditional call reads the delegate once, so with no subscribers nothing
            // happens. A handler that unsubscribes concurrently cannot cause a null call.
            // Overrides should call the base method, or subscribers are no longer notified.
            ItemChanged?.Invoke(this, e);
        }
    }
