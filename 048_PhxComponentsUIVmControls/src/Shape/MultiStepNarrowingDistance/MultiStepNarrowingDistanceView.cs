/*
 * Code-behind for the view; the constructor only loads its markup.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.MultiStepNarrowingDistance;

public partial class MultiStepNarrowingDistanceView : UserControlBase
{
    public MultiStepNarrowingDistanceView()
    {
        InitializeComponent();
    }
}
