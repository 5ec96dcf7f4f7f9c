using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option;
/// <summary>
/// A contract for option objects that round-trip through an XElement; Load reports with its boolean
/// whether the node's version was accepted.
/// </summary>
public interface IOptionBase
{
    /// <summary>
    /// Save the pattern Viewoptions in the XElement for the file.
    /// </summary>
    /// <param name="targetElement">The target element.</param>
    /// <returns>the pattern element.</returns>
    XElement Save(XElement targetElement);

    /// <summary>
    /// Loads the Viewoptions of a pattern.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <returns>true if Viewoptions could be loaded otherwise false.</returns>
    bool Load(XElement node);
}
