/*
 * Defines a WPF tab control whose tabs and layout come from its XAML markup; the code-behind adds
 * no behavior beyond loading that markup when an instance is built.
 */
using ActiproSoftware.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Dalranix.Cps.Framework.Database;
using Dalranix.Cps.SystemHelper.ControlHelper.Translation;
using Dalranix.Cps.SystemHelper.Slots.List;
using Dalranix.Cps.SystemHelper.Functionality;
using Phx.Components.UI.VmControls.Shape.PatternCreation;
using Dalranix.Cps.Framework.LogicalUnit.VisionApplet;
using Microsoft.Win32;
using Dalranix.Cps.Framework.LogicalUnit.Geometry;
using Dalranix.Cps.Framework.LogicalUnit.Print;
using Dalranix.Cps.Framework;
using devDept.Eyeshot.Control;
using Dalranix.Cps.Framework.LogicalUnit.Vision;
using Dalranix.Cps.Framework.LogicalUnit.Shape;
using System.Windows.Interop;
using System.Linq.Expressions;
using Dalranix.Cps.Framework.LogicalUnit.Font;
using Dalranix.Cps.Framework.ManagerDB.Materials.Sizes;
using Dalranix.Cps.Framework.LogicalUnit.Stitch;
using Dalranix.Cps.Framework.ManagerDB.Stitch;
using Dalranix.Cps.Framework.LogicalUnit.Timer;
using Dalranix.Cps.Framework.LogicalUnit.Sizes;
using Dalranix.Cps.Framework.LogicalUnit.BundleHandling;
using Dalranix.Cps.Framework.LogicalUnit.MaterialRegistry;

namespace Phx.Components.UI.VmControls.Shape.ShapeLineAttribute
{
    /// <summary>
    /// Interaktionslogik für ShapeLineAttributeControl.xaml
    /// </summary>
    public partial class ShapeLineAttributeControl : TabControl
    {                
        #region Constructors

        /// <summary>
        /// Takes no arguments, so the control can be created either from XAML or in code, and it
        /// inherits all tab selection and display handling from TabControl.
        /// </summary>
        public ShapeLineAttributeControl()
        {
            // Loads the XAML and connects its named elements; code that uses those elements must
            // run after this call, because before it they are still null.
            InitializeComponent();
        }
        #endregion
    }
}
