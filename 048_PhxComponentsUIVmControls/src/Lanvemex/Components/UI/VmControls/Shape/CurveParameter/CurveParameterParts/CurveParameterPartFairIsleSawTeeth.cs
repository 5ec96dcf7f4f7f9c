/*
 * Code-behind for the FairIsle saw-teeth curve parameter part; the constructor loads its markup.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterParts;

public partial class CurveParameterPartFairIsleSawTeeth
{
    public CurveParameterPartFairIsleSawTeeth() => InitializeComponent();
}
