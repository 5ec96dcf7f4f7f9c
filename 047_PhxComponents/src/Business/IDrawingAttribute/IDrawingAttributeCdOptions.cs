using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Options for editing control data; the nullable flags stay null when they do not apply to the
/// current edit.
/// </summary>
[Guid("AAE1AF8C-E673-4611-A552-286B513F48CA")]
public interface IDrawingAttributeCdOptions
{
   /// <summary>
   /// Control Data (CD) to edit
   /// </summary>
   /// <value>Control Data (CD) to edit</value>
   IControlDataBaseRw ControlData { get; set; }

   /// <summary>
   /// Module Region Host with design module data to edit
   /// </summary>
   /// <value>Module Region Host with design module data to edit</value>
   IModuleRegionHost ModuleRegionHost { get; set; }

   /// <summary>
   /// Indicating whether a control data value is changde by incrementing.
   /// </summary>
   /// <value><c>true</c> if [change value by incrementing]; otherwise, <c>false</c>.</value>
   bool? ChangeValueByIncrementing { get; set; }

   /// <summary>
   /// Are we in a design row context?
   /// </summary>
   /// <value><c>true</c> if is design row; otherwise, <c>false</c>.</value>
   bool? RowDataAttributeIsDesignRow { get; set; }
}
