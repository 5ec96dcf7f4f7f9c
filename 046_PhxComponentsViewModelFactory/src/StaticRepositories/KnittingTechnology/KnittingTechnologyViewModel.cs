/*
 * Offers exactly two technology choices, AllNeedles then OneXOne, listed by hand rather than taken
 * from the enum.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology
{
    public class KnittingTechnologyViewModel : StaticRepository<IKnittingTechnologyItemViewModel, Data.PatternData.KnittingTechnology?>, IKnittingTechnologyViewModel
    {
        #region Construction

        public KnittingTechnologyViewModel()
        {
            var knittingTechnologies = new AsyncObservableCollection<IKnittingTechnologyItemViewModel>
            {
                CreateNewItem(Data.PatternData.KnittingTechnology.AllNeedles),
                CreateNewItem(Data.PatternData.KnittingTechnology.OneXOne)
            };

            InternalItems = knittingTechnologies;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Casts the nullable value to the enum type that the item constructor needs. A null value
        /// throws InvalidOperationException at the cast, because the ! only silences the compiler's
        /// null warning.
        /// </summary>
        internal sealed override IKnittingTechnologyItemViewModel CreateNewItem(Data.PatternData.KnittingTechnology? value) => new KnittingTechnologyItemViewModel((Data.PatternData.KnittingTechnology)value!);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Empty: no repository caption is set.
        /// </summary>
        protected override void SetBaseInformation()
        { }

        #endregion
    }
}
