/*
 * Adds no members of its own: the constructor passes the parent collection view model and the MC
 * jacquard element data unchanged to PatternElementMcJacquardLocalViewModel, so all behaviour is
 * inherited.
 */
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection
{
    public class PatternElementMcJacquardLocalTemporaryViewModel : PatternElementMcJacquardLocalViewModel, IPatternElementMcJacquardLocalTemporaryViewModel
    {
        public PatternElementMcJacquardLocalTemporaryViewModel(PatternElementCollectionViewModel parentViewModel, IMcJacquardPatternElementData mcJacquardPatternElementData)
            : base(parentViewModel, mcJacquardPatternElementData)
        {
        }
    }
}
