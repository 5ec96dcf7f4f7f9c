/*
 * Defines the project-level metadata view model: a Guid identity and the loaded schema version
 * string.
 */
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject
{
    public interface IPatternProjectMetaDataViewModel : IRepositoryBindingBase
    {
        Guid Id { get; }

        /// <summary>
        /// A string, so callers compare versions as text unless they parse it themselves.
        /// </summary>
        string LoadedSchemaVersion { get; }
    }
}
