using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Base class for an instance of <see cref="ITableItemRefFormPiece" />.
    /// </summary>
    public class DefaultTableItemFormPieceViewModel : DefaultTableItemRefBaseViewModel<ITableItemRefFormPiece>, ITableItemFormPieceViewModel
    {

        #region fields
        /// <summary>
        /// Subscribers to ItemIsSelectedChanged are stored here rather than in a normal delegate,
        /// so the add and remove accessors below must both go through this object.
        /// </summary>
        private readonly UiWeakEvent itemIsSelectedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Backing field for IsSelected. It starts as false, so a new item begins unselected.
        /// </summary>
        private bool isSelected;

        #endregion

        #region properties
        /// <summary>
        /// Gets or sets if the current form piece is firmware.
        /// </summary>
        public bool IsFirmware { get; set; }

        /// <summary>
        /// Gets or set if the current form piece is a favorite form piece.
        /// </summary>
        public bool IsFavorite { get; set; }

        /// <summary>
        /// Gets or sets if the current form piece is overwritable.
        /// </summary>
        public bool IsOverwritable { get; set; }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public DataColor ItemColor { get; set; } = DataColor.Empty;

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public Color IndicatorColor { get; set; }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public ISinglePatternDataViewModel SinglePatternDataViewModel
        {
            // Get-only with no initializer, so it is always null.
            get;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets if this item is the default item.
        /// </summary>
        public bool IsDefaultItem
        {
            get
            {
                // Always true; every instance of this class reports itself as the default item.
                return true;
            }
        }


        /// <summary>
        /// Obsolete
        /// </summary>
        public byte CaFormPiece
        {
            get
            {
                // Always 0; the setter below discards any assigned value.
                return (byte)0;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets the id of the value set in <see cref="CaFormPiece" /> as <see cref="ISymbolItemViewModel" />.
        /// </summary>
        public ISymbolItemViewModel SelectedCaFormPieceSymbolIdViewModel
        {
            get
            {
                // Looked up again on every read and always resolves to the default form piece
                // symbol, whatever CaFormPiece holds.
                return ViewModel.Factory.GetSymbolViewModel().GetSymbol(SymbolId.FormPieceDefault);
            }
        }


        /// <summary>
        /// Gets a list of items that can be combined with the current instance.
        /// </summary>
        public IEnumerable<ITableItemFormPieceViewModel> PossibleCombineableItems
        {
            get
            {
                // A new empty list is returned on every read, so two reads never give the same
                // instance.
                return new List<ITableItemFormPieceViewModel>();
            }
        }

        /// <summary>
        ///  Gets or sets if the current form piece is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                // A repeated assignment of the same value raises neither the selection event nor
                // the change notification.
                if (IsSelected != value)
                {
                    isSelected = value;

                    // The selection event fires only when the item becomes selected, never when it
                    // is deselected.
                    if (value)
                    {
                        // The selection event fires before the property notification. Its handlers
                        // therefore run before bindings are told of the change, though the field
                        // already holds true.
                        itemIsSelectedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemFormPieceViewModel>(this));
                    }

                    // Raised on both selection and deselection.
                    OnAutoPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public bool IsRenamingActive { get; set; }

        /// <summary>
        /// Gets current instance.
        /// </summary>
        public Validator NameValidation
        {
            // Get-only, so it is always null.
            get;
        }

        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public ushort SortIndex { get; set; }

        /// <summary>
        /// Updates the combinable list. This method should always be called whenever a form piece was imported.
        /// </summary>
        public void UpdateCombinableList()
        {
            // Default implementation does nothing.
        }
        #endregion

        #region events
        /// <summary>
        /// Is fired if some property of an item has changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefFormPieceProperties>> ItemChanged;

        /// <summary>
        /// Is fired if IsSelected has changed.
        /// </summary>
        public event EventHandler<EventArgs<ITableItemFormPieceViewModel>> ItemIsSelectedChanged
        {
            add
            {
                // Subscribers are added to the weak event rather than held by a normal delegate.
                itemIsSelectedUiWeakEvent.Add(value);
            }

            remove
            {
                // Removal must pass the same handler that was added, or it stays registered.
                itemIsSelectedUiWeakEvent.Remove(value);
            }
        }

        /// <summary>
        /// On item changed.
        /// </summary>
        /// <Param name="e">Arguments.</Param>
        protected virtual void OnItemChanged(EventArgs<TableItemRefFormPieceProperties> e)
        {
            // The null-conditional call makes raising the event with no subscribers a no-op.
            ItemChanged?.Invoke(this, e);
        }
        #endregion

    }
}
