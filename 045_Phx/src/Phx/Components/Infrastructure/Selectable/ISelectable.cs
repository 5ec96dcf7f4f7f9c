namespace Phx.Components.Infrastructure.Selectable
{
    /// <summary>
    /// Making an item selectable.
    /// </summary>
    public interface ISelectable
    {
        /// <summary>
        /// Determine if the item is selected or not.
        /// </summary>
        bool IsSelected { get; set; }
    }
}
