/*
 * Same shape as the other ribbon views: a RibbonBaseView subclass whose only code is a
 * constructor. The constructor chains to the base class and then builds the view from its markup.
 * It uses a file-scoped namespace, but the class layout and the order of construction do not
 * change.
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
using Dalranix.CPS.PatternDesign.Manager;
using Dalranix.CPS.PatternDesign.Tab;
using Dalranix.CPS.PatternDesign.tab.Charting.EventArgs;
using Dalranix.CPS.PatternDesign.Undo.Redo.EventArgs;
using Dalranix.CPS.PatternDesign.VM;
using Dalranix.CPS.PatternDesign.VM.Canvas;
using Dalranix.CPS.PatternDesign.VM.Properties.Pattern;
using Dalranix.CPS.PatternDesign.VM.Tree.Element.Pattern.Dialogs;

namespace Phx.Components.UI.MainWindow.View.Ribbon;

public partial class RibbonPatternElementView : RibbonBaseView
{
    #region Constructor 

    /// <summary>
    /// The base constructor always completes before this body runs, so RibbonBaseView state exists
    /// before the markup is loaded on top of it.
    /// </summary>
    public RibbonPatternElementView() : base()
    {
        // Builds the element tree described in the markup and assigns its named elements to
        // fields. Any code added to this constructor that uses those elements has to come after
        // this call.
        InitializeComponent();
    }
    #endregion Constructor
}
