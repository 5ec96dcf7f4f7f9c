/*
 * Code-behind for a ribbon view whose only behaviour is construction. The constructor runs the
 * RibbonBaseView constructor and then loads the view's markup. Everything the ribbon shows or does
 * therefore comes from that markup and from RibbonBaseView, so layout or command changes belong
 * there.
 */
using Phx.ApplicationModel.ComponentModel.EventBus;
using Phx.Components.UI.MainWindow.Class;
using Phx.ProduktionService;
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
using Dalranix.CPS.PatternDesign.Document;
using Dalranix.CPS.PatternDesign.DSignVariablenset.Enumeration;
using Dalranix.CPS.PatternDesign.ElementStarter;
using Dalranix.CPS.PatternDesign.ElementStarter.EventArgs;
using Dalranix.CPS.PatternDesign.Enumeration;
using Dalranix.CPS.PatternDesign.GKS_Gleisberechnung.Command;
using Dalranix.CPS.PatternDesign.Layouts;
using Dalranix.CPS.PatternDesign.Manager;
using Dalranix.CPS.PatternDesign.ProductionServiceProxies;
using Dalranix.CPS.PatternDesign.Tab;
using Dalranix.CPS.PatternDesign.Undo.Redo.EventArgs;
using Dalranix.CPS.PatternDesign.Util;
using Dalranix.CPS.PatternDesign.Validator.Bases;
using Dalranix.CPS.PatternDesign.VM;
using Dalranix.CPS.PatternDesign.VM.Canvas;
using Dalranix.CPS.PatternDesign.VM.Properties.Pattern;
using Dalranix.CPS.PatternDesign.VM.Tree.Element.Pattern.Dialogs;
using Dalranix.CPS.PatternDesigns.DesignElements.Jacquard.Model;
using Dalranix.CPS.PlattenProgrammModell;
using Dalranix.Cps.Services;

namespace Phx.Components.UI.MainWindow.View.Ribbon
{
    public partial class RibbonPatternDesignView : RibbonBaseView
    {
        #region Constructor



        /// <summary>
        /// Running base() first means RibbonBaseView has finished its own setup before any
        /// markup-defined elements or bindings are created, so those elements can rely on whatever
        /// the base class initialises.
        /// </summary>
        public RibbonPatternDesignView() : base()
        {
            // Loads this view's markup and creates its named elements. It must run once in the
            // constructor, before any code touches those elements; until it has run, the named
            // fields are still null.
            InitializeComponent();
        }
        #endregion Constructor

    }
}
