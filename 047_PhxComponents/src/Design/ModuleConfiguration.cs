/*
 * Exports ModuleConfiguration through MEF as the IModuleConfiguration part, adding nothing to its
 * base.
 */
using System.Collections.Immutable;
using System.ComponentModel.Composition;

namespace Phx.Components.Design
{
    [Export(typeof(IModuleConfiguration))]
    public sealed class ModuleConfiguration : ModuleConfigurationBase
    {
    }
}
