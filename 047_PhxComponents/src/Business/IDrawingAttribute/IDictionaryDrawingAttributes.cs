using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Keyed set of the active drawing attributes used when painting knitting elements. Changes are
/// announced through PreviewChange and Changed.
/// </summary>
[Guid("EDF38F4D-F697-4085-AF7B-BFDD6A4DDB7B")]
public interface IDictionaryDrawingAttributes : IDictionary<DrawingAttributeKind, object>
{
   /// <summary>
   /// Gets the currently active repetition element.
   /// It automatically checks for complex needle data, and if a non-basic repetition element is found, it returns it.
   /// Otherwise, it returns the basic repetition element.
   /// </summary>
   IDrawingAttributeRepetitionElement CurrentActiveRepetitionElement { get; }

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
   /// Gets a value indicating whether this instance has big form data to delete, i.e. K9999 Front or Rear.
   /// </summary>
   /// <value>
   ///   <c>true</c> if this instance has big form data to delete; otherwise, <c>false</c>.
   /// </value>
   bool HasBigFormDataDelete { get; }


   /// <summary>
   /// Gets a value indicating whether this instance has small form data to delete, i.e. K9999 Front or Rear.
   /// </summary>
   /// <value>
   ///   <c>true</c> if this instance has small form data to delete; otherwise, <c>false</c>.
   /// </value>
   bool HasSmallFormDataDelete { get; }

   /// <summary>
   /// Adds the specified key.
   /// If the same key already exists, it gets overwritten!
   /// </summary>
   /// <param name="key">The key.</param>
   /// <param name="value">The value.</param>
   void AddAdditive(DrawingAttributeKind key, object value);


   /// <summary>
   /// Occurs when something was changed.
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
   /// Gets the KwLayer information of the:
   ///  - BasicRepetitionElement when kwLayerFilterType = KwLayerFilterType.BasicRepetitionElements
   ///  - ComplexNeedleAction when kwLayerFilterType = KwLayerFilterType.ComplexNeedleAction
   /// </summary>
   /// <param name="kwLayerFilterType">Type of the kw layer filter.</param>
   /// <returns>Tupel: Dimension, List of all KwLayers w/o Min KwLayer, Min KwLayer, isInterpretedOnComplexElementLength.</returns>
   (
      Dimension<int> Dimension,
      List<KwLayer?> KwLayersWithoutMin,
      Position<KwLayer> MinValueKwLayer,
      bool IsInterpretedOnComplexElementLength)
      GetKwInfosOfComplexElement(KwLayerFilterType kwLayerFilterType);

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
   /// Removes all drawing attributes which are only drawable in knitting element mode (not in table) from the current DictionaryDrawingAttributes.
   /// </summary>
   void RemoveAllDrawingAttributesWhichAreOnlyDrawableInKnittingElements();


   /// <summary>
   /// Occurs when the repetition factor for the currently active data was changed.
   /// So it was changed on the repetition element itself or the complex (K9581) or the basic repetition element (K9582). 
   /// Used inside for invalidation in method Events_DrawingAttributeChanged(object sender, EventArgs e).
   /// </summary>
   event EventHandler RepetitionElementFactorChanged;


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


   #region for picture mode

   /// <summary>
   /// Use for Cr data. Cr data can comprise exactly one file index for all 13 DrawingAttributeKinds.
   /// Thus, save the file index by using this index saver method which is also used in RestoreActiveDrawingAttributesFromMemory! Otherwise there are errors in flood filling (same color, multi color selection).
   /// Multi copy, copey pattern must also work in picture mode.
   /// </summary>
   /// <param name="memoryKey">Here, use always 0 for normal da cut, knitting element contruction del etc. and MemoryKeys for multi copy/move, copy/move pa operations.</param>
   void StoreActiveDrawingAttributesToMemory(int memoryKey = 0);


   /// <summary>
   /// Here use always 0 for normal multi selection and MemoryKeys for multi copy/move, copy/move pa operations.
   /// </summary>
   /// <param name="memoryKey">
   /// if set, it tries to load a saved state of that key
   /// </param>
   /// <returns>Restoration was successful or not.</returns>
   bool RestoreActiveDrawingAttributesFromMemory(int memoryKey = 0);

   /// <summary>
   /// Resets the memory.
   /// </summary>
   /// <param name="memoryKey">Here, use always 0 for normal da cut, knitting element contruction del etc. and MemoryKeys for multi copy/move, copy/move pa operations.</param>
   /// <returns>
   /// Resetting was successful or not.
   /// </returns>
   bool ResetMemory(int memoryKey = 0);

   /// <summary>
   /// Switches the current state with one from memory.
   /// </summary>
   /// <param name="memoryKey">
   /// The memory key to swap
   /// </param>
   void SwapWithMemory(int memoryKey = 0); 
   #endregion picture
}

/// <summary>
/// Selects which table-only attribute is active. None is the value when no table item is selected.
/// </summary>
public enum TableSpecificDrawingAttribute
{
   None,
   TableFormBorderColor,
   TableFormMarks,
   TablePlatingColors,
   TableMultiSystemColors,
   TableColorParameter
}
