/*
 * Static repository item that holds one optional WMNType; null means no type is set, and assigning
 * it raises no notification.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    public class DefaultWmnTypeItemViewModel : DefaultStaticRepositoryItemViewModel, IWmnTypeItemViewModel
    {
        #region public properties

        public WMNType? Value { get; set; }

        #endregion
    }
}
