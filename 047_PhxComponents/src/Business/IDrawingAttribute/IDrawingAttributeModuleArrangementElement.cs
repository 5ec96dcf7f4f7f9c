using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Module arrangement element (Module arrangement form factor)
/// </summary>
[Guid("ACF685F4-470D-4AFC-8ED0-E5D63E960F3D")]
public interface IDrawingAttributeModuleArrangementElement
{
   /// <summary>
   /// Gets or sets the module arrange element.
   /// </summary>
   /// <value>The module arrange element.</value>
   IModuleArrangementData ModuleArrangeElement { get; set; }
}
