using Phx.Extensions;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// ViewModelBindingBase is the base class for all view model classes
    /// with the norepository link. These classes are lying directly on the repository.
    /// </summary>
    public abstract class RepositoryBindingBase : BindingBase, IRepositoryBindingBase
    {
        /// <summary>
        /// Every repository-bound view model must release its subscriptions and refresh its texts
        /// through these two members.
        /// </summary>
        public abstract void Cleanup();

        public abstract void ChangeLanguage();
    }
}
