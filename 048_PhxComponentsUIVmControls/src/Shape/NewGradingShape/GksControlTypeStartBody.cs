/*
 * Stores the start settings inside an element of their own under the given parent, instead of as
 * attributes on the parent.
 */
using System.Xml.Linq;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    public class GksControlTypeStartBody : GksControlTypeStartBase
    {
        public GksControlTypeStartBody(IPatternProjectDataViewModel patternProjectDataViewModel) : base(patternProjectDataViewModel)
        {
        }

        public override void Save(XElement toElement)
        {
            // The base attributes are written to the element from GetXElement, which is then
            // appended as a child of toElement.
            var rootElement = GetXElement();
            base.Save(rootElement);
            toElement.Add(rootElement);
        }
    }
}
