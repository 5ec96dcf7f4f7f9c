using Phx.Components.Business;

namespace Phx.Components.UI.RasterViews.Common.Interfaces
{
    /// <summary>
    /// Interface for 'moveable' ViewModels (data), which belong to (a) Neon view(model)(s)
    /// </summary>
    internal interface IMoveableItem
    {
        /// <summary>
        /// Did the user select the entity to be moved fixed (vertical, horizontal), or not?
        /// </summary>
        bool IsMovingFixed { get; }

        /// <summary>
        /// Gets or sets the moving fixed direction type.
        /// </summary>
        /// <value>The type of the moving fixed direction..</value>
        FixedDirectionType MovingFixedDirectionType { get; set; }

        /// <summary>
        /// Instantly and absolute moves this element to new NICS/IIL/XSnap/YSnap position
        /// </summary>
        /// <param name="newPosition">The new position.</param>
        void MoveAbsoluteTo(System.Windows.Point newPosition);
    }
}
