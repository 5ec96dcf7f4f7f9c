using Phx.Components.Infrastructure;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// <see cref="RepositoryBindingBase.Cleanup"/> and <see cref="RepositoryBindingBase.ChangeLanguage"/>
    /// for owners that hold their repository ViewModels by interface (the pattern project closes and
    /// relabels its tables, control data repositories and collections through them).
    /// </summary>
    public static class RepositoryBindingBaseExtensions
    {
        /// <summary>
        /// Releases the subscriptions of the ViewModel.
        /// </summary>
        public static void Cleanup(this IRepositoryBindingBase viewModel)
        {
            if (viewModel is RepositoryBindingBase repositoryBindingBase)
                repositoryBindingBase.Cleanup();
            else if (viewModel is ICleanup cleanup)
                cleanup.Cleanup();
        }

        /// <summary>
        /// Refreshes the texts of the ViewModel after the language changed.
        /// </summary>
        public static void ChangeLanguage(this IRepositoryBindingBase viewModel)
        {
            if (viewModel is RepositoryBindingBase repositoryBindingBase)
                repositoryBindingBase.ChangeLanguage();
            else if (viewModel is IRepositoryItem repositoryItem)
                repositoryItem.ChangeLanguage();
        }
    }
}
