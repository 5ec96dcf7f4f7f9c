/*
 * Default Ydi reference table item: the shared reference-parameter base plus an item type, an
 * optional index and a change event raised through a protected virtual method.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;


namespace Phx.Components.ViewModelFactory.DefaultItems
{
    public class DefaultTableItemYdiViewModel : DefaultTableItemRefParameterBaseViewModel<ITableItemRefYdi, ITableItemNodeYdiViewModel, ITableItemRefNodeYdi>, ITableItemYdiViewModel
    {
        #region public properties

        public TableItemYdiType ItemType { get; set; }

        /// <summary>
        /// Nullable, so an item may carry no index; setting it raises no notification.
        /// </summary>
        public ushort? YdiIndex { get; set; }

        #endregion

        #region public events

        public event EventHandler<EventArgs<TableItemRefYdiProperties>> ItemChanged;

        #endregion


        #region public methods

        public ITableItemSinglePatternValueYdiViewModel GetSinglePatternValueYdi(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // The argument is not read, so every call returns null and callers must handle a
            // missing value.
            return null;
        }

        #endregion

        #region protected methods

        protected virtual void OnItemChanged(EventArgs<TableItemRefYdiProperties> e)
        {
            // The null-conditional call raises the event only when a handler is attached, and
            // because the method is virtual a derived class can intercept it.
            ItemChanged?.Invoke(this, e);
        }

        #endregion
    }
}
