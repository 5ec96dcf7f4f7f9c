/*
 * Contract for an object exposing a read-write WPF media Color.
 */
namespace Phx.Components.UI.BasicControls.Contracts;

using System.Windows.Media;

public interface IChangeableColor
   {
   Color Color { get; set; }
   }
