using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// Chooses which kinds of data an insert transfers; each IsInsertMode flag is meaningful only while
/// its matching CanInsert value is true.
/// </summary>
[Guid("5A9A625A-2B67-425D-A9D9-AEB8BEB29774")]
public interface IDrawingAttributeInsertMode
{
   /// <summary>
   ///   Insert colors (Colors, Film)
   /// </summary>
   /// <value><c>true</c> if [insert colors]; otherwise, <c>false</c>.</value>
   bool IsInsertModeColors { get; set; }

   /// <summary>
   ///   Insert control data
   /// </summary>
   /// <value><c>true</c> if [insert control data]; otherwise, <c>false</c>.</value>
   bool IsInsertModeControlData { get; set; }

   /// <summary>
   ///   Insert shape symbols
   /// </summary>
   /// <value><c>true</c> if [insert shape symbols]; otherwise, <c>false</c>.</value>
   bool IsInsertModeShapeSymbols { get; set; }

   /// <summary>
   ///   Insert stitch length
   /// </summary>
   /// <value><c>true</c> if [insert stitch length]; otherwise, <c>false</c>.</value>
   bool IsInsertModeStitchLength { get; set; }

   /// <summary>
   /// Gets or sets a value indicating whether this instance is insert mode needle actions.
   /// </summary>
   /// <value><c>true</c> if this instance is insert mode needle actions; otherwise, <c>false</c>.</value>
   bool IsInsertModeNeedleActions { get; set; }

   /// <summary>
   /// Gets or sets the insert option.
   /// </summary>
   /// <value>The insert option.</value>
   KwLayer KwLayerInsertOption { get; set; }

   /// <summary>
   /// Gets a value indicating whether this instance can insert colors.
   /// </summary>
   /// <value><c>true</c> if this instance can insert colors; otherwise, <c>false</c>.</value>
   bool CanInsertColors { get; }

   /// <summary>
   /// Gets a value indicating whether this instance can insert control data.
   /// </summary>
   /// <value><c>true</c> if this instance can insert control data; otherwise, <c>false</c>.</value>
   bool CanInsertControlData { get; }

   /// <summary>
   /// Gets a value indicating whether this instance can insert shape symbols.
   /// </summary>
   /// <value><c>true</c> if this instance can insert shape symbols; otherwise, <c>false</c>.</value>
   bool CanInsertShapeSymbols { get; }

   /// <summary>
   /// Gets a value indicating whether this instance can insert stitch length.
   /// </summary>
   /// <value><c>true</c> if this instance can insert stitch length; otherwise, <c>false</c>.</value>
   bool CanInsertStitchLength { get; }

   /// <summary>
   /// Gets a value indicating whether this instance can insert needle actions.
   /// </summary>
   /// <value><c>true</c> if this instance can insert needle actions; otherwise, <c>false</c>.</value>
   bool CanInsertNeedleActions { get; }

   /// <summary>
   /// Indicates whether there are any replacement color entries to be substituted with an new color .
   /// </summary>
   /// <value><c>true</c> if there is any color to replace; otherwise, <c>false</c>.</value>
   bool IsAnyColorToReplace { get; }

   /// <summary>
   /// The replacements of the old (before) to new color((after).
   /// </summary>
   /// <value>The colors to replace items.</value>
   IReadOnlyList<IReplaceColorItem> AvailableReplaceColors { get; }

   /// <summary>
   /// Gets or sets a value indicating whether this <see cref="IDrawingAttributeInsertMode"/> is show colors popup.
   /// </summary>
   /// <value><c>true</c> if show colors popup; otherwise, <c>false</c>.</value>
   bool IsChangeColorsPopupOpen { get; set; }

   /// <summary>
   /// Gets the current insert mode values.
   /// </summary>
   /// <returns>The insert mode values</returns>
   GlobalStatusInsertMode GetGlobalStatusInsertMode();

   /// <summary>
   /// Sets the current insert mode values.
   /// </summary>
   /// <param name="globalStatusInsertMode">The global status insert mode.</param>
   /// <param name="silent"><c>true</c> to not raise the Changed event to the observers.</param>
   void SetGlobalStatusInsertMode(GlobalStatusInsertMode globalStatusInsertMode, bool silent = true);

   /// <summary>
   /// Sets the replace color items.
   /// </summary>
   /// <param name="daPatternElement">The DrawingAttribute pattern element.</param>
   void SetReplaceColorItems(IDrawingAttributePatternElement daPatternElement);

   /// <summary>
   /// Sets the replace color items with an already have selected color.
   /// </summary>
   /// <param name="daPatternElement">The DrawingAttribute pattern element.</param>
   /// <param name="itemColor">The table item do be selected.</param>
   void SetReplaceColorItems(IDrawingAttributePatternElement daPatternElement, ITableItemRefColor itemColor);

   /// <summary>
   /// Occurs when something was changed.
   /// </summary>
   event EventHandler<EventArgs<GlobalStatusInsertMode>> Changed;
}
