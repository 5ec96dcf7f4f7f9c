/*
 * A Grid subclass with no members of its own, usable as a distinct type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI
{
  public class TableGrid : Grid
  {
    
  }
}
