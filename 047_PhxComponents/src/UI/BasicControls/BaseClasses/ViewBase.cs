using System.Windows.Input;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.BasicControls.BaseClasses
{
    /// <summary>
    /// Base of the document views that show a state (the fabric view): a user control that takes
    /// the hot keys of its window and that the other views of the state steer to a stitch (centre
    /// on it, follow the mouse over it).
    /// </summary>
    public abstract class ViewBase : UserControlBase, IHotKeyClient
    {
        /// <summary>
        /// Handles a hot key; true when it was handled. A view handles none by itself.
        /// </summary>
        public virtual bool HandleHotKey(KeyEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Called when a key goes up while the view has the hot keys.
        /// </summary>
        public virtual void HandlePreviewKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Called when a key goes down while the view has the hot keys.
        /// </summary>
        public virtual void HandlePreviewKeyDown(KeyEventArgs e)
        {
        }

        /// <summary>
        /// Scrolls the view so that the stitch of the row and needle is in its middle.
        /// </summary>
        public abstract void CenterView(uint rowId, int needleIndex);

        /// <summary>
        /// Marks the stitch of the column and row where the mouse is in another view of the state.
        /// </summary>
        public abstract void SyncMousePosition(int columnIndex, uint rowId);

        /// <summary>
        /// The column and row of the stitch under the mouse; false when the mouse is over none.
        /// </summary>
        public abstract bool GetMouseOverStatePosition(out int columnIndex, out uint rowId);

        /// <summary>
        /// True when the stitch of the row and needle is shown.
        /// </summary>
        public abstract bool IsPositionVisible(uint rowId, int needleIndex);
    }
}
