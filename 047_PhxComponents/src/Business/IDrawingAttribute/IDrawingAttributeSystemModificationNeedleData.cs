using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// System modification for the front and rear beds, with a flag to request deletion instead.
/// </summary>
[Guid("988BFA21-7CC0-41FB-903C-1D62625387A3")]
public interface IDrawingAttributeSystemModificationNeedleData
{
   /// <summary>
   /// Gets or sets the front.
   /// </summary>
   /// <value>The front.</value>
   SystemModificationKind Front { get; set; }

   /// <summary>
   /// Gets or sets the rear.
   /// </summary>
   /// <value>The rear.</value>
   SystemModificationKind Rear { get; set; }

   /// <summary>
   /// Gets or sets a value indicating whether [do delete].
   /// </summary>
   /// <value><c>true</c> if [do delete]; otherwise, <c>false</c>.</value>
   bool DoDelete { get; set; }

   /// <summary>
   /// Value equality, used to tell whether this attribute has changed.
   /// </summary>
   bool Equals(object value);
}
