using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Base for knitting element drawing attributes; the active regionized data comes from the first
/// region of the host.
/// </summary>
[Guid("48E53A95-E8F4-40E5-93EA-EAE0DC14FE1E")]
public interface IDrawingAttributeKnittingElement
{
   /// <summary>
   /// Gets or sets the module region host with design module data.
   /// </summary>
   /// <value>
   /// The module region host.
   /// </value>
   IModuleRegionHost ModuleRegionHost { get; set; }

   /// <summary>
   /// Gets the regionized module data of the first region.
   /// </summary>
   /// <value>
   /// The regionized module data.
   /// </value>
   IRegionizedModuleData ActiveRegionizedDesignModuleData { get; }
}
