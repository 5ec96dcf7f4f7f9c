/*
 * Ribbon view code-behind that inherits all logic from RibbonBaseView. It adds only a constructor,
 * which runs the base class setup and then creates the view from its markup. Event handlers or
 * properties added to this partial class become reachable from that markup once the markup is
 * loaded.
 */
using Phx.ApplicationModel.ComponentModel.EventBus;
using Phx.Components.UI.MainWindow.Class;
using Dalranix.CPS.Adapters.Plugin;
using Dalranix.CPS.Adapters.Plugin.Manager;
using Dalranix.CPS.Class;
using Dalranix.CPS.Commands.Base;
using Dalranix.CPS.Commands.EventArgs;
using Dalranix.CPS.Dialog.ButtonForm.EventArgs;
using Dalranix.CPS.Interface;
using Dalranix.CPS.PatternDesign.Class;
using Dalranix.CPS.PatternDesign.Class.Project.Work;
using Dalranix.CPS.PatternDesign.Command.EventArgs;
using Dalranix.CPS.PatternDesign.Command.Path.New;
using Dalranix.CPS.PatternDesign.Command.Path.Open;
using Dalranix.CPS.PatternDesign.Command.Path.Save;
using Dalranix.CPS.PatternDesign.Command.Path.Save.As;
using Dalranix.CPS.PatternDesign.Control.EventArgs;
using Dalranix.CPS.PatternDesign.Controls.Charting;
using Dalranix.CPS.PatternDesign.Dialog.EventArgs;
using Dalranix.CPS.PatternDesign.DSignVariablenset.Enumeration;
using Dalranix.CPS.PatternDesign.ElementStarter;
using Dalranix.CPS.PatternDesign.ElementStarter.EventArgs;
using Dalranix.CPS.PatternDesign.Enumeration;
using Dalranix.CPS.PatternDesign.Interface;
using Dalranix.CPS.PatternDesign.Layouts;
using Dalranix.CPS.PatternDesign.ManualMatrixEdit.EventArgs;
using Dalranix.CPS.PatternDesign.Manager;
using Dalranix.CPS.PatternDesign.Properties;
using Dalranix.CPS.PatternDesign.Tab;
using Dalranix.CPS.PatternDesign.Undo.Redo.EventArgs;
using Dalranix.CPS.PatternDesign.Util;
using Dalranix.CPS.PatternDesign.VM;
using Dalranix.CPS.PatternDesign.VM.Canvas;
using Dalranix.CPS.PatternDesign.VM.Properties.Pattern;
using Dalranix.CPS.PatternDesign.VM.Tree.Element.Pattern.Dialogs;
using Dalranix.CPS.PatternDesigns.DesignElements.Jacquard.Model;

namespace Phx.Components.UI.MainWindow.View.Ribbon
{
    public partial class RibbonPatternView : RibbonBaseView
    {


        #region Constructor 

        /// <summary>
        /// The explicit base() chains to RibbonBaseView's parameterless constructor before
        /// InitializeComponent, so the base class is fully set up before the markup is applied.
        /// </summary>
        public RibbonPatternView() : base()
        {
            // Loads the markup and wires any handlers it names to this instance. Calling it a
            // second time would try to load the markup again, so it stays a single call at the end
            // of construction.
            InitializeComponent();
        }
        #endregion Constructor 

    }
}
