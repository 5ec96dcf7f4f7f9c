/*
 * Refreshes a stale yarn element in a pattern project from its repository entry. UpdateYarnElement
 * looks up the element's Id in the project's repository, follows a link to its target, localizes
 * the stored texture or type into the project's yarn collection as a new copy, gives that copy the
 * old element's Key and swaps it into the collection.
 */
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.ViewModelFactory.PatternProject;
using Microsoft.Win32;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;

namespace Phx.Components.UI.ApplicationService.YarnElement
{
    class YarnElementService : IYarnElementService
    {
        /// <summary>
        /// Receives the owning ApplicationService, which constructs this service by passing itself
        /// in.
        /// </summary>
        public YarnElementService(ApplicationService applicationService)
        {
            this.ApplicationService = applicationService;
        }

        /// <summary>
        /// Application service.
        /// </summary>
        /// <value>Application service.</value>
        public ApplicationService ApplicationService { get; }

        /// <summary>
        /// Update a specific yarn Element with the checking of the last changes in repository.
        /// </summary>
        /// <param name="ye">Yarn element to update.</param>
        /// <param name="patternProjectDataViewModel">Pattern project holding the yarn element.</param>
        /// <returns>True if the yarn element was replaced.</returns>
        public bool UpdateYarnElement(IYarnBaseElementData ye,
        IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            // Elements whose metadata is not marked out of date are left as they are.
            if (!ye.MetaData.IsOutOfDate)
                return false;

            var ri = patternProjectDataViewModel.RepositoryCollectionViewModel.RepositoryProvider.GetItem(ye.Id);
            // A link entry is replaced by the item it points to, so both plain and linked entries
            // reach the switch below.
            if (ri is IRepositoryLink l) ri = l.TargetItem;

            var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

            switch (ri)
            {
                case IRepositoryYarnTexture yt:
                    if (yt.YarnTexture == null)
                        return false;
                    // The transaction manager is paused only while the copy is built and resumed
                    // before the replace call runs.
                    TransactionManagerInstance.PauseTransaction();
                    localizer.LocalizeYarnElement(yt.YarnTexture, patternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection,
                        out var newYarnTexture, addToCollection: false);
                    // The new copy takes the old element's Key, so the replace call gets an
                    // element keyed like the one it replaces.
                    newYarnTexture.Key = ye.Key;
                    TransactionManagerInstance.ResumeTransaction();
                    return patternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection.ReplaceYarnTexture((IYarnTextureData)newYarnTexture, true);
                case IRepositoryYarnType yt:
                    if (yt.YarnType == null)
                        return false;
                    TransactionManagerInstance.PauseTransaction();
                    localizer.LocalizeYarnElement(yt.YarnType, patternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection,
                        out var newYarnType, addToCollection: false);
                    newYarnType.Key = ye.Key;
                    TransactionManagerInstance.ResumeTransaction();
                    return patternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection.ReplaceYarnType((IYarnTypeData)newYarnType, true);
            }

            // A null item, a link with no target, or any other kind of repository item gives
            // false.
            return false;
        }
    }
}
