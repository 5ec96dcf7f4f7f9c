/*
 * Default Ypi reference table item: the shared reference-parameter base plus an optional index and
 * a change event raised through a protected virtual method.
 */
using System;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;


namespace Phx.Components.ViewModelFactory.DefaultItems
{
    public class DefaultTableItemYpiViewModel : DefaultTableItemRefParameterBaseViewModel<ITableItemRefYpi, ITableItemNodeYpiViewModel, ITableItemRefNodeYpi>, ITableItemYpiViewModel
    {
        #region public properties

        /// <summary>
        /// Nullable, so an item may carry no index; setting it raises no notification.
        /// </summary>
        public ushort? YpiIndex { get; set; }

        #endregion

        #region public events

        public event EventHandler<EventArgs<TableItemRefYpiProperties>> ItemChanged; 
        
        #endregion

        #region public methods

        public ITableItemSinglePatternValueYpiViewModel GetSinglePatternValueYpi(ISinglePatternDataViewModel singlePatternDataViewModel)
        {
            // The argument is not read, so every call returns null and callers must handle a
            // missing value.
            return null;
        }

        #endregion

        #region protected methods

        protected virtual void OnItemChanged(EventArgs<TableItemRefYpiProperties> e)
        {
            // The event is raised only when a handler is attached, and a derived class can
            // override this method to intercept it.
            ItemChanged?.Invoke(this, e);
        }

        #endregion
    }
}
