namespace Phx.Extensions.Core
{
    /// <summary>
    /// Null tests in call form (the GKS views' single shape helper imports them from this
    /// namespace; no file declared them).
    /// </summary>
    public static class NullCheckExtensions
    {
        public static bool IsNull(this object source)
        {
            return source == null;
        }

        public static bool IsNotNull(this object source)
        {
            return source != null;
        }
    }
}
