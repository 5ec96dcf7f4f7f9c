/*
 * Code-behind for the shape properties view, whose constructor builds the control tree declared in
 * the matching XAML; everything else comes from the UserControlBase base class and from the XAML
 * itself.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeProperties;

using ActiproSoftware.Windows.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ModificationHistory;
using Phx.Components.UI.VmControls.Common.ThumbnailView;
using Phx.Components.UI.VmControls.Shape.ShapeGradingDescription;
using Phx.Components.UI.VmControls.Shape.SingleShapeProperties;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Extensions;

/// <summary>
/// Interaction logic for ShapePropertiesView.xaml.
/// </summary>
public partial class ShapePropertiesView : UserControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ShapePropertiesView"/> class.
    /// </summary>
    public ShapePropertiesView()
    {
        // InitializeComponent is generated from the XAML and has to run before any named element
        // of the view is touched.
        this.InitializeComponent();
    }
}
