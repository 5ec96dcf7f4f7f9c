using System;

namespace Phx.Extensions
{
    /// <summary>
    /// Written from its callers (the configuration pages of 048 set a property on the view model a
    /// getter hands out, in one expression): no file declared it.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Applies the action to the item and returns the item.
        /// </summary>
        public static T Set<T>(this T item, Action<T> action)
        {
            action(item);
            return item;
        }

        /// <summary>
        /// Hands the item to the function and returns its result (the raster shape host's
        /// deselection passes a filtered sequence on this way).
        /// </summary>
        public static TResult Pipe<T, TResult>(this T item, Func<T, TResult> function) => function(item);
    }
}
