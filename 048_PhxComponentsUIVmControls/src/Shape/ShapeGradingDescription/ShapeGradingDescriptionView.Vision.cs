/*
 * Code-behind for a WPF user control. The constructor loads its XAML through InitializeComponent.
 * ViewModel reads DataContext with an as cast, so it yields null both when no DataContext is set
 * and when DataContext holds some other type.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDescription
{
    using System.Windows;
    using System.Windows.Controls;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.VmControls.Common.ModificationHistory;
    
    
    /// <summary>
    /// ShapeGradingDescriptionView
    /// </summary>
    public partial class ShapeGradingDescriptionView : Phx.Components.UI.BasicControls.BaseClasses.UserControlBase {
        public ShapeGradingDescriptionView() {
            this.InitializeComponent();
        }
        
        public ShapeGradingDescriptionViewModel ViewModel {
            get {
                return this.DataContext as ShapeGradingDescriptionViewModel;
            }
        }
    }
}
