/*
 * Builds one item for each KwLayer member in the constructor, in the order that Enum.GetValues
 * returns them.
 */
using System;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KwLayer
{
    public class KwLayerViewModel : StaticRepository<IKwLayerItemViewModel, Data.PatternData.State.KwLayer?>, IKwLayerViewModel
    {
        #region Construction

        public KwLayerViewModel()
        {
            InternalItems = new AsyncObservableCollection<IKwLayerItemViewModel>();

            foreach (Data.PatternData.State.KwLayer jacquardUseColors in Enum.GetValues(typeof(Data.PatternData.State.KwLayer)))
            {
                InternalItems.Add(CreateNewItem(jacquardUseColors));
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Enum members arrive here as non-null values. A null would throw
        /// InvalidOperationException at the cast, because the ! suppresses only the compiler
        /// warning.
        /// </summary>
        internal sealed override IKwLayerItemViewModel CreateNewItem(Data.PatternData.State.KwLayer? value) => new KwLayerItemViewModel((Data.PatternData.State.KwLayer)value!);

        #endregion

        #region Protected Methods

        /// <summary>
        /// Sets the repository caption from a translation lookup.
        /// </summary>
        protected override void SetBaseInformation() => DisplayName = Translation[string.Empty].ToString();

        #endregion
    }
}
