/*
 * Wraps one ModuleRegionKind value as a list item whose display text is looked up in the
 * translation table. The constructor stores the value and then fills the text, so both setters
 * read the value it was given. Two members map to their own fixed keys, and every other member
 * looks up its own name.
 */
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementRegionKind
{
    public class KnittingElementRegionKindItemViewModel : StaticRepositoryItem<ModuleRegionKind>, IKnittingElementRegionKindItemViewModel
    {
        #region Construction

        public KnittingElementRegionKindItemViewModel(ModuleRegionKind moduleRegion)
        {
            // Must come before the two calls below, because both of them switch on Value.
            Value = moduleRegion;
            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion

        #region Protected Methods

        protected sealed override void SetLanguageDependentProperties()
        {
            switch (Value)
            {
                case ModuleRegionKind.RegionStandardLeft:
                    DisplayText = Translation["AllNeedle_ToolwinKe"].ToString();
                    break;
                case ModuleRegionKind.RegionStandardRight:
                    DisplayText = Translation["AllNeedleKeMirror_ToolwinKe"].ToString();
                    break;
                // case ModuleRegionKind.LeftOneByOneMirror: (other version)
                //     DisplayText = Translation["OneByOneLeftKeMirror_ToolwinKe"].ToString();
                //     break;
                // case ModuleRegionKind.RightOneByOneMirror: (other version)
                //     DisplayText = Translation["OneByOneRightKeMirror_ToolwinKe"].ToString();
                //     break;
                default:
                    // Fallback for every other member: Value.ToString() gives the member name,
                    // which is used directly as the translation key.
                    DisplayText = Translation[Value.ToString()].ToString();
                    break;
            }
        }

        protected sealed override void SetFixedProperties()
        { }

        #endregion
    }
}
