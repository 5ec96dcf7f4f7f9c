using System;
using System.Runtime.InteropServices;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Phx.Components.Business.IDrawingAttribute;

/// <summary>
/// An IReplaceColorItem class holds the information, which old colors should be converted to which new color.
/// </summary>
[Guid("694BC6EB-4B8D-4CE1-8D16-FBF4EDFD0794")]
public interface IReplaceColorItem
{
   /// <summary>
   /// Gets a value indicating whether this instance is new color delete.
   /// </summary>
   /// <value><c>true</c> if this instance is new color delete; otherwise, <c>false</c>.</value>
   bool IsNewColorDelete { get; }

   /// <summary>
   /// Gets a value indicating whether this instance is new color transparent.
   /// </summary>
   /// <value><c>true</c> if this instance is new color transparent; otherwise, <c>false</c>.</value>
   bool IsNewColorTransparent { get; }

   /// <summary>
   /// Gets a value indicating whether this instance is new delete or transparent color.
   /// </summary>
   /// <value><c>true</c> if this instance is new delete or transparent; otherwise, <c>false</c>.</value>
   bool IsNewColorDeleteOrTransparent { get; }

   /// <summary>
   /// Gets a value indicating whether this instance is old color delete.
   /// </summary>
   /// <value><c>true</c> if this instance is old color delete; otherwise, <c>false</c>.</value>
   bool IsOldColorDelete { get; }

   /// <summary>
   /// Gets the key of the new color.
   /// </summary>
   /// <value>The new color key.</value>
   Key16 NewColorKey { get; }

   /// <summary>
   /// Gets the new color as text.
   /// </summary>
   /// <value>The new color key text.</value>
   string NewColorKeyText { get; }

   /// <summary>
   /// Gets or sets the new color table item.
   /// </summary>
   /// <value>The the new color table item.</value>
   ITableItemRefColor NewColorTableItem { get; set; }

   /// <summary>
   /// Gets the new color brush.
   /// </summary>
   /// <value>The new color brush.</value>
   Brush NewColorBrush { get; }

   /// <summary>
   /// Gets the color of the new to show in.
   /// </summary>
   /// <value>The color of the new to show in.</value>
   Color NewColorColor { get; }

   /// <summary>
   /// Gets the new value tool tip.
   /// </summary>
   /// <value>The new value tool tip.</value>
   string NewValueToolTip { get; }

   /// <summary>
   /// Gets the key of the old color.
   /// </summary>
   /// <value>The old color key.</value>
   Key16 OldColorKey { get; }

   /// <summary>
   /// Gets the old color as text.
   /// </summary>
   /// <value>The old color key text.</value>
   string OldColorKeyText { get; }

   /// <summary>
   /// Gets or sets the current old color table item.
   /// </summary>
   /// <value>The old color table item.</value>
   ITableItemRefColor OldColorTableItem { get; set; }

   /// <summary>
   /// Gets the old color brush.
   /// </summary>
   /// <value>The old color brush.</value>
   Brush OldColorBrush { get; }

   /// <summary>
   /// Gets the color of the old to show in.
   /// </summary>
   /// <value>The color of the old to show in.</value>
   Color OldColorColor { get; }

   /// <summary>
   /// Gets the old value tool tip.
   /// </summary>
   /// <value>The old value tool tip.</value>
   string OldValueToolTip { get; }

   /// <summary>
   /// The type of the replacement data. Color, Film or all kind of replacements.
   /// </summary>
   /// <value>The replacement type.</value>
   DrawingAttributeKind Type { get; set; }

   /// <summary>
   /// Gets the reset command.
   /// </summary>
   /// <value>The reset command.</value>
   ICommand ResetCommand { get; }

   /// <summary>
   /// Copies to.
   /// </summary>
   /// <param name="targetItem">The target item.</param>
   void CopyTo([NotNull]IReplaceColorItem targetItem);

   /// <summary>
   /// Occurs when the new color item was changed.
   /// </summary>
   event EventHandler<EventArgs<Key16>> NewColorItemChanged;
}
