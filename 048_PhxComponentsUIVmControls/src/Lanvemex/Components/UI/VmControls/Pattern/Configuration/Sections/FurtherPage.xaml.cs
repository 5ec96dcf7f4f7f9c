/*
 * Code-behind of a control derived from UserControlBase; this part adds nothing beyond building
 * its XAML layout.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;


/// <summary>
/// FurtherPage
/// </summary>
public partial class FurtherPage : UserControlBase
{


    /// <summary>
    /// FurtherPage
    /// </summary>
    public FurtherPage()
    {
        // Builds the markup-defined content.
        this.InitializeComponent();
    }
}
}
