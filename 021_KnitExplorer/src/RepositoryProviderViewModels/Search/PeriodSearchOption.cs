/*
 * Relative time ranges for filtering searches by modification or creation date.
 */
namespace KnitExplorer.RepositoryProviderViewModels.Search
{
    public enum PeriodSearchOption
    {
        Today,
        Yesterday,
        ThisWeek,
        LastWeek,
        ThisMonth,
        LastMonth,
        ThisYear,
        LastYear
    }
}
