using JetBrains.Annotations;

namespace Phx
{
    /// <summary>
    /// T is covariant, so a clone source of a derived type can be used where a base-type clone
    /// source is expected.
    /// </summary>
    public interface IPhxCloneable<out T>
    {
        /// <summary>
        /// create a clone of the current instance / object.
        /// </summary>
        [NotNull]
        T PhxClone();
    }
}
