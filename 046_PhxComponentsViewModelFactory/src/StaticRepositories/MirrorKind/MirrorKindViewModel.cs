/*
 * Offers two mirror choices, NotMirrored then Mirrored, built by hand in the constructor.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind
{
    public class MirrorKindViewModel : StaticRepository<IMirrorKindItemViewModel, Data.PatternData.MirrorKind?>, IMirrorKindViewModel
    {
        #region Construction

        public MirrorKindViewModel()
        {
            // The collection is filled before it is assigned, and the order of this initializer is
            // the order of the items.
            var mirrorKinds = new AsyncObservableCollection<IMirrorKindItemViewModel>
            {
                CreateNewItem(Data.PatternData.MirrorKind.NotMirrored),
                CreateNewItem(Data.PatternData.MirrorKind.Mirrored)
            };

            InternalItems = mirrorKinds;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// The ! only quiets the null warning. A null value throws InvalidOperationException at the
        /// cast, so callers must pass a member.
        /// </summary>
        internal sealed override IMirrorKindItemViewModel CreateNewItem(Data.PatternData.MirrorKind? value) => new MirrorKindItemViewModel((Data.PatternData.MirrorKind)value!);

        #endregion

        #region Protected Methods

        protected override void SetBaseInformation()
        { }

        #endregion
    }
}
