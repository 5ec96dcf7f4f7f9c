/*
 * Code-behind of a UserControlBase-derived control whose visual content comes from its XAML
 * markup; this part only builds that markup.
 */
namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using Phx.Components.UI.BasicControls.BaseClasses;
using P=Phx.Components;


/// <summary>
/// FormPage
/// </summary>
public partial class FormPage : UserControlBase
{


    /// <summary>
    /// FormPage
    /// </summary>
    public FormPage()
    {
        // Loads the XAML layout; without this call the control shows no content.
        this.InitializeComponent();
    }
}
}
