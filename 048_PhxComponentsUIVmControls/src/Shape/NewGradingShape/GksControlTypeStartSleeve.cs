using System.Xml.Linq;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// The sleeve start of a new grading shape (the start data the sleeves get); saved like the
    /// body start, as a child element of its own.
    /// </summary>
    public class GksControlTypeStartSleeve : GksControlTypeStartBase
    {
        public GksControlTypeStartSleeve(IPatternProjectDataViewModel patternProjectDataViewModel) : base(patternProjectDataViewModel)
        {
        }

        public override void Save(XElement toElement)
        {
            var rootElement = GetXElement();
            base.Save(rootElement);
            toElement.Add(rootElement);
        }
    }
}
