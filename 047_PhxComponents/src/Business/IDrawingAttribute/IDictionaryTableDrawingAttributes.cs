using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using JetBrains.Annotations;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Drawing Attributes for Table Item. Simpler and fewer DA properties than in knitting element mode.
/// </summary>
[Guid("47A60F6F-B452-48EC-93CC-91C13D46240F")]
public interface IDictionaryTableDrawingAttributes : IDictionary<DrawingAttributeKind, object>
{
   /// <summary>
   /// Determines whether there is a complex needle action present.
   /// </summary>
   /// <value>
   /// <c>true</c> if there is a complex needle action; otherwise, <c>false</c>.
   /// </value>
   bool HasComplexNeedleData { get; }

   /// <summary>
   /// Gets a value indicating whether this instance has control data.
   /// </summary>
   /// <value>
   ///   <c>true</c> if this instance has control data; otherwise, <c>false</c>.
   /// </value>
   bool HasControlData { get; }

   /// <summary>
   /// Gets a value indicating whether this instance has simple needle data.
   /// </summary>
   /// <value>
   ///   <c>true</c> if this instance has simple needle data; otherwise, <c>false</c>.
   /// </value>
   bool HasSimpleNeedleData { get; }

   /// <summary>
   /// Gets or sets the current table related drawing attribute. This only
   /// occurs when the table item was selected. Otherwise it is None.
   /// </summary>
   /// <value>The table specific drawing attribute.</value>
   TableSpecificDrawingAttribute TableSpecificDrawingAttribute { get; set; }

   /// <summary>
   /// Adds the specified key.
   /// If the same key already exists, it gets overwritten!
   /// </summary>
   /// <param name="key">The key.</param>
   /// <param name="value">The value.</param>
   void AddAdditive(DrawingAttributeKind key, object value);


   /// <summary>
   /// Occurs when [changed].
   /// </summary>
   event EventHandler<EventArgs<DrawingAttributeKind>> Changed;

   /// <summary>
   /// Determines whether any key exists in the collection.
   /// </summary>
   /// <param name="item">The item to search for.</param>
   /// <returns>
   ///   <c>true</c> if the key is contained in the collection; otherwise, <c>false</c>.
   /// </returns>
   bool ContainsValue(object item);

   /// <summary>
   /// Tries the get control data kind.
   /// </summary>
   /// <param name="drawingAttribute">
   /// The drawing attribute.
   /// </param>
   /// <returns>
   /// A Control ContolDataKind
   /// </returns>
   ControlDataKind GetControlDataKind(DrawingAttributeKind drawingAttribute);

   /// <summary>
   /// Gets the drawing attribute kind.
   /// </summary>
   /// <param name="cdKind">Kind of the cd.</param>
   /// <returns>DrawingAttributeKind.</returns>
   DrawingAttributeKind GetDrawingAttributeKind(ControlDataKind cdKind);

   /// <summary>
   /// Gets the drawing attribute kind.
   /// </summary>
   /// <param name="tableKind">
   /// The table kind.
   /// </param>
   /// <returns>
   /// A DrawingAttributeKind
   /// </returns>
   DrawingAttributeKind GetDrawingAttributeKind(TableKind tableKind);

   /// <summary>
   /// Gets the NeedleDataKind from the DrawingAttributeKind.
   /// </summary>
   /// <param name="drawingAttributeKind">Kind of the drawing attribute.</param>
   /// <returns>
   //     A nullable NeedleDataKind
   /// </returns>
   NeedleDataKind? GetNeedleDataKind(DrawingAttributeKind drawingAttributeKind);

   /// <summary>
   /// Tries the get table kind.
   /// </summary>
   /// <param name="drawingAttribute">The drawing attribute.</param>
   /// <returns>
   /// A TableKind
   /// </returns>
   TableKind GetTableKind(DrawingAttributeKind drawingAttribute);



   /// <summary>
   /// Occurs when something is about to be changed in the collection.
   /// This allows a chance to cancel a change if it would create an invalid state.
   /// </summary>
   event EventHandler<EventArgs<DrawingAttributeKind>> PreviewChange;

   /// <summary>
   /// Toggles the specified DrawingAttribute (only boolean values supported!) between its default value and the current color tone in effect.
   /// </summary>
   /// <param name="key">The drawing attribute.</param>
   /// <param name="value">The value</param>
   void Toggle(DrawingAttributeKind key, object value);

   /// <summary>
   /// Tries to get the needed value based on cd.
   /// </summary>
   /// <param name="key">The key.</param>
   /// <param name="controlDataKind">Kind of the control data.</param>
   /// <param name="value">The value.</param>
   /// <returns>
   ///     <c>true</c> if the key was found; otherwise, <c>false</c>.
   /// </returns>
   bool TryGetValue(DrawingAttributeKind key, ControlDataKind controlDataKind,
                    out object value);

   /// <summary>
   /// Tries to get the needed values.
   /// </summary>
   /// <typeparam name="T">Type of the needed value.</typeparam>
   /// <param name="key">The key.</param>
   /// <param name="value">The value.</param>
   /// <returns>
   ///     <c>true</c> if the key was found; otherwise, <c>false</c>.
   /// </returns>
   bool TryGetValue<T>(DrawingAttributeKind key, out T value);
}
