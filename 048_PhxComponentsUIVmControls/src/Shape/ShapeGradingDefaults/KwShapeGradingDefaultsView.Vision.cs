/*
 * Code-behind for a WPF user control. The constructor loads its XAML through InitializeComponent.
 * ViewModel casts DataContext directly to KwShapeGradingDefaultsViewModel, so it returns null when
 * no DataContext is set and throws InvalidCastException for any other type.
 */
namespace Phx.Components.UI.VmControls.Shape.ShapeGradingDefaults
{
    using System.Windows;
    using System.Windows.Controls;
    using Phx.Components.UI.BasicControls.BaseClasses;
    
    
    /// <summary>
    /// KwShapeGradingDefaultsView
    /// </summary>
    public partial class KwShapeGradingDefaultsView : Phx.Components.UI.BasicControls.BaseClasses.UserControlBase {
        
        public KwShapeGradingDefaultsView() {
            this.InitializeComponent();
        }
        
        public KwShapeGradingDefaultsViewModel ViewModel {
            get {
                return ((KwShapeGradingDefaultsViewModel)(this.DataContext));
            }
        }
    }
}
