/*
 * Wraps one yarn-carrier table node for binding: getters read straight from the node, and setters
 * write to it inside an EditTableRef transaction only when the value differs. Changes come back
 * through the node's NodeChanged event, which raises the matching property change and then passes
 * the same property id on to this view model's own weak NodeChanged subscribers. Cleanup detaches
 * from the node and clears those subscribers, so the node stops calling into this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef
{
    public class TableItemNodeYcViewModel : RepositoryBindingBase, ITableItemNodeYcViewModel
    {

        #region Members

        /// <summary>
        /// Weak event dispatcher for NodeChanged
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemNodeYcViewModel"/> class.
        /// </summary>
        public TableItemNodeYcViewModel(TableItemYcViewModel parentViewModel, ITableItemRefNodeYc node)
        {
            ParentViewModel = parentViewModel;
            NodeItem = node;
            // Every change notification for this view model starts here; Cleanup removes this same
            // handler.
            NodeItem.NodeChanged += OnNodeChanged;
            
        }

        #region Interface ITableItemNodeYc

        /// <inheritdoc/>
        public ITableItemRefNodeYc NodeItem { get; }

        /// <inheritdoc/>
        public ITableItemYcViewModel ParentViewModel { get; }

        /// <inheritdoc/>
        public byte? LeftHomePosition
        {
            get { return NodeItem.LeftHomePosition; }
            set
            {
                // Comparing through the getter skips an unneeded transaction: setting 3 when the
                // node already holds 3, or null when it holds null, writes nothing.
                if (LeftHomePosition != value)
                {
                    // This setter raises no PropertyChanged itself; the UI learns of the new value
                    // only when the node reports it through OnNodeChanged.
                    TransactionManagerHelper.UseTransaction(TransactionId.EditTableRef, () => NodeItem.LeftHomePosition = value);
                }
            }
        }

        /// <inheritdoc/>
        public byte? RightHomePosition
        {
            get { return NodeItem.RightHomePosition; }
            set
            {
                if (RightHomePosition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditTableRef, () => NodeItem.RightHomePosition = value);
                }
            }
        }

        /// <inheritdoc/>
        public string Description
        {
            // The node stores a text id that is translated on every read, so a language switch
            // only has to make bindings read this property again.
            get { return TranslationManager.GetTextByGID(NodeItem.Description); }
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.EditTableRef, () => NodeItem.Description = value);
                }
            }
        }

        #region IODP Events

        /// <inheritdoc/>
        public event EventHandler<EventArgs<TableItemRefNodeYcProperties>> NodeChanged
        {
            add { this.itemChangedUiWeakEvent.Add(value); }
            remove { this.itemChangedUiWeakEvent.Remove(value); }
        }

        #endregion

        #endregion

        #region Interface IBindingBase

        /// <summary>
        /// Cleanup binding
        /// </summary>
        public override void Cleanup()
        {
            //Detach from data model events
            NodeItem.NodeChanged -= OnNodeChanged;

            //Cleanup events from UI
            itemChangedUiWeakEvent.Clear();

        }

        /// <inheritdoc/>
        public override void ChangeLanguage()
        {
            // Raising these changes makes bindings re-read Description, which translates the
            // stored id in the new language.
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => Translation);
        }
        #endregion

        #region Event handling

        private void OnNodeChanged(object sender, EventArgs<TableItemRefNodeYcProperties> e)
        {
            // A property id that matches none of these cases raises no property change here, but
            // it is still passed on to subscribers below.
            switch (e.Argument)
            {
                case TableItemRefNodeYcProperties.LeftHomePosition:
                    OnPropertyChanged(() => LeftHomePosition);
                    break;

                case TableItemRefNodeYcProperties.RightHomePosition:
                    OnPropertyChanged(() => RightHomePosition);
                    break;

                case TableItemRefNodeYcProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
            }

            //eventdispatcher
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefNodeYcProperties>(e.Argument));
        }
        #endregion
    }
}
