/*
 * Ruler text overflow choice. Visible is value zero, so it is the default.
 */
namespace Phx.Components.UI.BasicControls.Controls;

public enum RulerTextOverflow
   {
   Visible,
   Hidden
   }
