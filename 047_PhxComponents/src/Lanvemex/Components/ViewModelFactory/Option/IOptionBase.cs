/*
 * Persists options as XML: Save writes into a target element, and Load reads one.
 */
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option;

public interface IOptionBase
{
    XElement Save(XElement targetElement);

    bool Load(XElement node);
}
