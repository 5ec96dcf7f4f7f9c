using System;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Needle actions for the front and rear beds; both change together through SetNeedleActionIds.
/// </summary>
[Guid("C84EF9F9-2286-42F9-9A44-28022F86F310")]
public interface IDrawingAttributeNeedleActions
{
   /// <summary>
   /// The current needle action ids.
   /// </summary>
   /// <value>The needle action ids.</value>
   NeedleActionIds NeedleActionIds { get; }

   /// <summary>
   /// The current needle front action.
   /// </summary>
   /// <value>The needle front action.</value>
   NeedleActionId NeedleActionFront { get; }

   /// <summary>
   /// The current needle rear action.
   /// </summary>
   /// <value>The needle rear action.</value>
   NeedleActionId NeedleActionRear { get; }

   /// <summary>
   /// Gets or sets a value indicating whether [do delete].
   /// </summary>
   /// <value><c>true</c> if [do delete]; otherwise, <c>false</c>.</value>
   bool DoDelete { get; set; }

   /// <summary>
   /// Sets the front and rear actions in a single step.
   /// </summary>
   void SetNeedleActionIds(NeedleActionIds needleActionIds);
   /// <summary>
   /// Value equality, used to tell whether the current needle action attribute has changed.
   /// </summary>
   bool Equals(object value);
}
