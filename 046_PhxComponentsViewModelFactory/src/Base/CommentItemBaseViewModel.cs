using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    ///     Represents the base of comment items.
    /// </summary>
    public abstract class CommentItemBaseViewModel : RepositoryBindingBase, ICommentItemBaseViewModel
    {
        /// <summary>
        ///     The uiWeakEvents.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        ///     The state base view model.
        /// </summary>
        private readonly IStateBaseViewModel stateBaseViewModel;

        /// <summary>
        ///     The calculated column index.
        /// </summary>
        private int calculatedColumnIndex;

        /// <summary>
        ///     The calculated row index.
        /// </summary>
        private int calculatedRowIndex;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommentItemBaseViewModel" /> class.
        /// </summary>
        /// <param name="commentData">The commentData.</param>
        /// <param name="stateBaseViewModel">The state base view model.</param>
        protected CommentItemBaseViewModel(ICommentData commentData, IStateBaseViewModel stateBaseViewModel)
        {
            // CommentData must be assigned before the Changed subscription and the index
            // calculation below, both of which read it.
            CommentData = commentData;
            this.stateBaseViewModel = stateBaseViewModel;

            // Subscribing to the data object ties this view model's lifetime to it; Cleanup must
            // run to detach the handler again.
            this.CommentData.Changed += this.OnCommentDataChanged;

            // Computes the grid indexes once at construction so bindings see correct positions
            // before any row or column id changes.
            UpdateCalculatedProperties();
        }

        #region ICommentItemBaseViewModel Members

        /// <summary>
        ///     EventHandler that is executed when the item changed.
        /// </summary>
        public event EventHandler<EventArgs<CommentDataProperties>> ItemChanged
        {
            add
            {
                // Handlers go into a weak event, so a subscriber that is never removed does not
                // keep listeners alive through this item.
                itemChangedUiWeakEvent.Add(value);
            }

            remove
            {
                itemChangedUiWeakEvent.Remove(value);
            }
        }

        /// <summary>
        ///     Gets the comment data.
        /// </summary>
        /// <value>The comment data.</value>
        public ICommentData CommentData { get; }

        /// <summary>
        ///     Gets the calculated column index.
        /// </summary>
        /// <value>The calculated column index.</value>
        public int CalculatedColumnIndex
        {
            get => calculatedColumnIndex;

            internal set
            {
                // Raising only on a real change avoids redundant layout updates when the index is
                // recalculated to the same value.
                if (calculatedColumnIndex != value)
                {
                    calculatedColumnIndex = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the calculated row index.
        /// </summary>
        /// <value>The calculated row index.</value>
        public int CalculatedRowIndex
        {
            get => calculatedRowIndex;

            internal set
            {
                if (calculatedRowIndex != value)
                {
                    this.calculatedRowIndex = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the column.
        /// </summary>
        /// <value>The column.</value>
        public uint ColumnId
        {
            get => CommentData.ColumnId;
            set
            {
                // The index is recalculated before notifying so listeners of ColumnId already see
                // the matching CalculatedColumnIndex.
                if (ColumnId != value)
                {
                    CommentData.ColumnId = value;
                    CalculateColumnIndex();
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the row.
        /// </summary>
        /// <value>The row.</value>
        public uint RowId
        {
            get => CommentData.RowId;
            set
            {
                // Same ordering as ColumnId: the row index is refreshed before the RowId
                // notification goes out.
                if (RowId != value)
                {
                    CommentData.RowId = value;
                    CalculateRowIndex();
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment offset X.
        /// </summary>
        /// <value>The comment offset X.</value>
        public short OffsetX
        {
            get => CommentData.OffsetX;
            set
            {
                if (OffsetX != value)
                {
                    CommentData.OffsetX = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the comment offset Y.
        /// </summary>
        /// <value>The comment offset Y.</value>
        public short OffsetY
        {
            get => CommentData.OffsetY;
            set
            {
                if (OffsetY != value)
                {
                    CommentData.OffsetY = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Deletes this instance.
        /// </summary>
        public void Delete()
        {
            // Removal is delegated to the state view model, which owns the collection this comment
            // lives in.
            stateBaseViewModel.DeleteComment(this);
        }

        /// <summary>
        ///     Resets the offset.
        /// </summary>
        public void ResetOffset()
        {
            stateBaseViewModel.ResetOffset(this);
        }

        /// <summary>
        ///     Updates the calculated properties.
        /// </summary>
        public void UpdateCalculatedProperties()
        {
            // Call this after rows or columns are reordered, since the ids stay the same while
            // their indexes shift.
            CalculateColumnIndex();
            CalculateRowIndex();
        }

        #endregion

        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        public override void Cleanup()
        {
            CommentData.Changed -= OnCommentDataChanged;
        }

        /// <summary>
        ///     Called when the comment data has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">
        ///     Argument containing the properties that have been changed.
        /// </param>
        protected virtual void OnCommentDataChanged(object sender, EventArgs<CommentDataProperties> e)
        {
            // Changes made directly on the data object, not through these setters, still reach
            // bindings through this switch; unlisted properties only fire ItemChanged.
            switch (e.Argument)
            {
                case CommentDataProperties.ColumnId:
                    OnPropertyChanged(() => ColumnId);
                    break;
                case CommentDataProperties.RowId:
                    OnPropertyChanged(() => RowId);
                    break;
                case CommentDataProperties.OffsetX:
                    OnPropertyChanged(() => OffsetX);
                    break;
                case CommentDataProperties.OffsetY:
                    OnPropertyChanged(() => OffsetY);
                    break;
            }

            // ItemChanged fires for every data change, including ones no case above handles.
            FireItemChangedEvent(e);
        }

        /// <summary>
        ///     Calculates the column index.
        /// </summary>
        private void CalculateColumnIndex()
        {
            // Without a state view model there is no grid to look up, so the index falls back to
            // 0.
            if (stateBaseViewModel != null)
            {
                var column = stateBaseViewModel.State.GetColumnByUid(ColumnId);
                // An id not found in the state also yields 0, so index 0 can mean either the first
                // column or an unknown id.
                CalculatedColumnIndex = column?.ColumnIndex ?? 0;
            }
            else
            {
                CalculatedColumnIndex = 0;
            }
        }

        /// <summary>
        ///     Calculates the row index.
        /// </summary>
        private void CalculateRowIndex()
        {
            if (stateBaseViewModel != null)
            {
                var row = stateBaseViewModel.State.GetRowByUid(RowId);
                // An unknown row id gives 0, the same as the first row.
                CalculatedRowIndex = row?.RowIndex ?? 0;
            }
            else
            {
                CalculatedRowIndex = 0;
            }
        }

        /// <summary>
        ///     Fires the item changed event.
        /// </summary>
        /// <param name="e">Argument containing the changed properties.</param>
        private void FireItemChangedEvent(EventArgs<CommentDataProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, e);
        }
    }
}
