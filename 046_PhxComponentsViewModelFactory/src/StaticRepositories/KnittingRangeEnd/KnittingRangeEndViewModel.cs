/*
 * Offers a hand-picked list of KnittingRangeEnd choices rather than every enum member, and at
 * present the list holds only the Cut item. The repository's own caption comes from a translated
 * key set in SetBaseInformation.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd
{
    public class KnittingRangeEndViewModel : StaticRepository<IKnittingRangeEndItemViewModel, Data.PatternData.Tables.KnittingRangeEnd>, IKnittingRangeEndViewModel
    {
        #region Construction

        public KnittingRangeEndViewModel()
        {
            // Built as a local collection and assigned in one step, so InternalItems is replaced
            // only by a filled list. Listing a member here is the only way it appears as a choice.
            var kinitingRangeEnds = new AsyncObservableCollection<IKnittingRangeEndItemViewModel>
            {
                // CreateNewItem(Data.PatternData.Tables.KnittingRangeEnd.KnittingInRows), (other version)
                // CreateNewItem(Data.PatternData.Tables.KnittingRangeEnd.KnittingInSegments), (other version)
                CreateNewItem(Data.PatternData.Tables.KnittingRangeEnd.Cut),
                // CreateNewItem(Data.PatternData.Tables.KnittingRangeEnd.KnittingBetweenRows), (other version)
                // CreateNewItem(Data.PatternData.Tables.KnittingRangeEnd.NotSet) (other version)
            };

            InternalItems = kinitingRangeEnds;
        }

        #endregion

        #region Internal Methods

        internal sealed override IKnittingRangeEndItemViewModel CreateNewItem(Data.PatternData.Tables.KnittingRangeEnd value) => new KnittingRangeEndItemViewModel(value);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Sets the repository caption from a fixed translation key.
        /// </summary>
        protected override void SetBaseInformation() => DisplayName = Translation["KnitOut_ControlDataFindReplaceDialog"].ToString();

        #endregion
    }
}
