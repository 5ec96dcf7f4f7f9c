/*
 * Wraps a LinkingRowPositionKind value as a list item whose only property set here is its
 * translated display text. The constructor stores the value and then runs both setters. The
 * fixed-property setter does nothing, so no icon names are set.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.LinkingRowPositionKind
{
    public class LinkingRowPositionKindItemViewModel : StaticRepositoryItem<Data.PatternData.Tables.LinkingRowPositionKind>, ILinkingRowPositionKindItemViewModel
    {
        #region Construction

        public LinkingRowPositionKindItemViewModel(Data.PatternData.Tables.LinkingRowPositionKind linkingRowPositionKind)
        {
            Value = linkingRowPositionKind;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Methods

        protected sealed override void SetLanguageDependentProperties()
        {
            var displayText = string.Empty;

            // Each of the seven handled members maps to SingleShapeTypeItemVM_ plus the member
            // name; for example, Penultimate selects SingleShapeTypeItemVM_Penultimate. The keys
            // are written out rather than built from Value.ToString(), so renaming an enum member
            // does not change its key.
            switch (Value)
            {
                case Data.PatternData.Tables.LinkingRowPositionKind.None: displayText = "SingleShapeTypeItemVM_None"; break;
                case Data.PatternData.Tables.LinkingRowPositionKind.Last: displayText = "SingleShapeTypeItemVM_Last"; break;
                case Data.PatternData.Tables.LinkingRowPositionKind.Penultimate: displayText = "SingleShapeTypeItemVM_Penultimate"; break;
                case Data.PatternData.Tables.LinkingRowPositionKind.Antepenultimate: displayText = "SingleShapeTypeItemVM_Antepenultimate"; break;
                case Data.PatternData.Tables.LinkingRowPositionKind.FirstAndLast: displayText = "SingleShapeTypeItemVM_FirstAndLast"; break;
                case Data.PatternData.Tables.LinkingRowPositionKind.SecondAndPenultimate: displayText = "SingleShapeTypeItemVM_SecondAndPenultimate"; break;
                case Data.PatternData.Tables.LinkingRowPositionKind.ThirdAndAntepenultimate: displayText = "SingleShapeTypeItemVM_ThirdAndAntepenultimate"; break;
                default: break;
            }

            DisplayText = Translation[displayText].ToString();
        }

        /// <summary>
        /// Empty: this item has no icons.
        /// </summary>
        protected sealed override void SetFixedProperties()
        { }

        #endregion
    }
}
