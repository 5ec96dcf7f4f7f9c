using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Form needle data for a knitting element. FormFlags is read-only here, while the flags for layer
/// 1 can be written.
/// </summary>
[Guid("0E17357E-965C-4137-9980-286B39B06D0E")]
public interface IDrawingAttributeFormNeedleData : IDrawingAttributeKnittingElement
{
   /// <summary>
   /// Form Flags (Dialog Tables)
   /// </summary>
   /// <value>Form Flags (Dialog Tables)</value>
   FormFlags FormFlags { get; }

   /// <summary>
   /// Gets or sets the form flags for layer 1.
   /// </summary>
   /// <value>The form flags for layer 1.</value>
   FormFlags FormFlagsL1 { get; set; }

   /// <summary>
   /// Gets or sets a value indicating whether [do delete].
   /// </summary>
   /// <value><c>true</c> if [do delete]; otherwise, <c>false</c>.</value>
   bool DoDelete { get; set; }

   /// <summary>
   /// Determines whether the specified <see cref="object" />, is equal to this instance.
   /// </summary>
   /// <param name="value">The <see cref="object" /> to compare with this instance.</param>
   /// <returns><c>true</c>  if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
   bool Equals(object value);

   /// <summary>
   /// Returns a hash code for this instance.
   /// </summary>
   /// <returns>System.Int32.</returns>
   int GetHashCode();
   /// <summary>
   /// Checks the new flags before storing them, so an invalid combination may not be stored.
   /// </summary>
   void CheckAndSetShapeFlags(FormFlags newFormFlags);
   /// <summary>
   /// The same check, but against the given module type.
   /// </summary>
   void CheckAndSetShapeFlags(FormFlags newFormFlags, ModuleTypes ketype);
   /// <summary>
   /// Returns a copy, so changes to the copy do not change the active attribute.
   /// </summary>
   object Clone();
}
