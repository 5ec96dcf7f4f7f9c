using System;
using System.Runtime.InteropServices;
namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Tells whether drawing applies inside or outside the form; set both states through SetInsideForm.
/// </summary>
[Guid("C660A192-689D-463C-92AE-6A7F03D27F71")]
public interface IDrawingAttributeInsideOutsideForm
{
   /// <summary>
   /// Gets a value indicating whether this instance is inside form.
   /// </summary>
   /// <value><c>true</c> if this instance is inside form; otherwise, <c>false</c>.</value>
   bool IsInsideForm { get; }

   /// <summary>
   /// Gets a value indicating whether this instance is outside form.
   /// </summary>
   /// <value><c>true</c> if this instance is outside form; otherwise, <c>false</c>.</value>
   bool IsOutsideForm { get; }

   /// <summary>
   /// Sets the inside form.
   /// </summary>
   /// <param name="isInside">if set to <c>true</c> [is inside].</param>
   void SetInsideForm(bool isInside);
}
