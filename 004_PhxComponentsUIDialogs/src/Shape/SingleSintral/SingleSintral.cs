using Phx.Components.UI.Dialogs.Common;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Shape.SingleSintral
{
}
