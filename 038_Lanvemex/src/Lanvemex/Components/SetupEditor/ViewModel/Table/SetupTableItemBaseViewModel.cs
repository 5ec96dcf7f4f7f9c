using System;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.SetupEditor.SetupProject.Tables;

namespace Phx.Components.SetupEditor.ViewModel.Table
{
    /// <summary>
    /// View model of <see cref="SetupTableItemBase"/>.
    /// </summary>
    /// <typeparam name="TData">Kind of <see cref="SetupTableItemBase"/>.</typeparam>
    public abstract class SetupTableItemBaseViewModel<TData> : BindingBase where TData : SetupTableItemBase
    {
        #region Constructor

        /// <summary>
        /// Constructor of <see cref="SetupTableItemBaseViewModel{TData}"/>.
        /// </summary>
        /// <param name="setupTableItemBase">Current setup table item.</param>
        protected SetupTableItemBaseViewModel(TData setupTableItemBase)
        {
            // Wraps the item rather than copying it, so edits here go straight to the shared table
            // item.
            SetupTableItem = setupTableItemBase;
        }

        #endregion

        #region PublicProperties

        #region PublicMembers

        /// <summary>
        /// Current setup table item.
        /// </summary>
        public TData SetupTableItem { get; }

        #region Values, domains of base class

        /// <summary>
        /// Gets or sets the current index.
        /// </summary>
        public ushort Index
        {
            get
            {
                // Reads through to the model, so changes made elsewhere show up on the next read.
                return SetupTableItem.Index;
            }
            set
            {
                // Only notify when value changed
                if (Index != value)
                {
                    // The model is updated before notifying, so bindings that re-read on the
                    // notification see the new value. Setting the same value leaves the model
                    // untouched and raises nothing.
                    SetupTableItem.Index = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current description.
        /// </summary>
        public string Description
        {
            get
            {
                // Reads the description straight from the wrapped table item.
                return SetupTableItem.Description;
            }
            set
            {
                // Only notify when value changed
                if (Description != value)
                {
                    // Same order as Index: write to the model first, then notify. An unchanged
                    // value, including null replaced by null, raises nothing.
                    SetupTableItem.Description = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion

        #endregion
        #endregion
    }
}
