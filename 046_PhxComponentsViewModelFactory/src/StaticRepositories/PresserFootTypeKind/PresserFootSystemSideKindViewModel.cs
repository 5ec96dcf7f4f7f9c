/*
 * Builds the list of presser foot system sides, one item per enum member, with each item made by
 * CreateNewItem.
 */
using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.PresserFootSystemSideKind;

namespace Phx.Components.ViewModelFactory.StaticRepositories.PresserFootTypeKind
{
    public class PresserFootSystemSideKindViewModel : StaticRepository<IPresserFootSystemSideKindItemViewModel, PresserFootSystemSide>, IPresserFootSystemSideKindViewModel
    {
        #region Constructors and Destructor

        public PresserFootSystemSideKindViewModel()
        {
            InternalItems = new AsyncObservableCollection<IPresserFootSystemSideKindItemViewModel>();

            // Members are enumerated in ascending underlying-value order, which sets the order of
            // the list.
            foreach (PresserFootSystemSide i in Enum.GetValues(typeof(PresserFootSystemSide)))
            {
                InternalItems.Add(CreateNewItem(i));
            }
        }

        #endregion

        #region Methods

        protected override void SetBaseInformation()
        {
        }

        /// <summary>
        /// Each call builds a new item, and nothing is cached.
        /// </summary>
        internal sealed override IPresserFootSystemSideKindItemViewModel CreateNewItem(PresserFootSystemSide value) => new PresserFootSystemSideKindItemViewModel(value);

        #endregion
    }
}
