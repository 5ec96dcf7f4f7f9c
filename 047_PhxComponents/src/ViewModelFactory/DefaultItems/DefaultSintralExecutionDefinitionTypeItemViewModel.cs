using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;

namespace Phx.Components.ViewModelFactory.DefaultItems
{
    /// <summary>
    /// Instance of <see cref="SintralExecutionDefinitionType" />.
    /// </summary>
    public class DefaultSintralExecutionDefinitionTypeItemViewModel : DefaultStaticRepositoryItemViewModel, ISintralExecutionDefinitionTypeItemViewModel
    {
        #region properties
        /// <summary>
        /// Gets or sets value of current instance.
        /// </summary>
        public SintralExecutionDefinitionType Value { get; set; }
        #endregion
    }
}
