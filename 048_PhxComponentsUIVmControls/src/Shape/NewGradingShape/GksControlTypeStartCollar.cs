using System.Xml.Linq;
using Phx.Components.UI.VmControls.Shape.NewGradingShape.SubControls;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// The collar start of a new grading shape: besides the start's stitch density (the collar
    /// start) it holds the collar's own stitch density. Saved like the body start, as a child
    /// element of its own; the collar density is a child element "Collar" of it.
    /// </summary>
    public class GksControlTypeStartCollar : GksControlTypeStartBase
    {
        private const string CollarElementName = "Collar";

        private GksStitchDensityViewModel gksStitchDensityViewModelCollar;

        public GksControlTypeStartCollar(IPatternProjectDataViewModel patternProjectDataViewModel) : base(patternProjectDataViewModel)
        {
        }

        public GksStitchDensityViewModel GksStitchDensityViewModelCollar => gksStitchDensityViewModelCollar ??= new GksStitchDensityViewModel();

        public override void Load(XElement fromElement)
        {
            if (!IsMyElement(fromElement)) return;
            base.Load(fromElement);
            var collarElement = fromElement.Element(CollarElementName);
            if (collarElement != null)
            {
                GksStitchDensityViewModelCollar.Load(collarElement);
            }
        }

        public override void Save(XElement toElement)
        {
            var rootElement = GetXElement();
            base.Save(rootElement);
            var collarElement = new XElement(CollarElementName);
            GksStitchDensityViewModelCollar.Save(collarElement);
            rootElement.Add(collarElement);
            toElement.Add(rootElement);
        }
    }
}
