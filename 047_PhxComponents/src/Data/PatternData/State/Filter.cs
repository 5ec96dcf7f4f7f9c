/*
 * Pairs a FilterFunc<T> with a FilterMode; both are set once in the constructor and can only be
 * read afterwards.
 */
namespace Phx.Components.Data.PatternData.State
{
    public class Filter<T>
    {
        public Filter(FilterFunc<T> filter, FilterMode mode)
        {
            this.FilteredFunc = filter;
            this.Mode = mode;
        }

        public FilterFunc<T> FilteredFunc { get; }
        public FilterMode Mode { get; }
    }
}
