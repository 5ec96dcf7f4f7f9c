/*
 * Code-behind for the start page view that forwards commands, shape data and the RequestClose
 * event to the StartPageControlViewModel held in DataContext. Each forwarding member reads
 * ViewModel, so DataContext must hold that view model before any of them is used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ActiproSoftware.Windows.Controls.Navigation;
using ActiproSoftware.Windows.DocumentManagement;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.VmControls.Common.StartPage;

/// <summary>
/// Interaction logic for StartPageGksControl.xaml
/// </summary>
public sealed partial class StartPageGksControl
{
    #region Constructors

    public StartPageGksControl()
    {
        this.InitializeComponent();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Null when DataContext is not a StartPageControlViewModel, and in that case the forwarding
    /// members below throw a NullReferenceException.
    /// </summary>
    public StartPageControlViewModel ViewModel => this.DataContext as StartPageControlViewModel;

    #region RecentDocManager

    /// <summary>
	/// Gets/sets the value for the RecentDocManager property.
	/// </summary>
	public RecentDocumentManager RecentDocManager { get; set; }

    #endregion RecentDocManager

    #region Options - Command

    public ActionCommand OptionsCommand => this.ViewModel.OptionsCommand;

    #endregion // Options - Command

    #region OpenDocument - Command

    /// <summary>
    /// Gets the OpenDocumentCommand command.
    /// </summary>
    public ActionCommand<LoadRecentEventArgs> OpenPatternCommand => this.ViewModel.OpenDocumentCommand;

    #endregion // OpenDocument - Command

    #region Shape Property

    public IShapeCollection ShapeData
    {
        get
        {
            return this.ViewModel.NewGradingShapeControl.ShapeData;
        }
        set
        {
            // The collection is handed to the grading control's Init instead of being stored here,
            // and the getter reads it back from that control.
            this.ViewModel.NewGradingShapeControl.Init(value, false);
        }
    }

    #endregion
    #endregion // Properties

    public void CreateGradingShapeCommand()
    {
        this.ViewModel.CreateGradingShapeCommand.Execute();
    }

    /// <summary>
    /// Handlers go straight to the view model's event, so removing one only works while DataContext
    /// still holds the same view model it was added to.
    /// </summary>
    public event EventHandler RequestClose
    {
        add
        {
            this.ViewModel.RequestClose += value;
        }
        remove
        {
            this.ViewModel.RequestClose -= value;
        }
    }

    /// <summary>
    /// Each recent-file button has a RecentFileItem as its DataContext, and that item's preview is
    /// refreshed just before its tooltip appears.
    /// </summary>
    private void Button_TooltipOpening(object sender, ToolTipEventArgs e)
    {
        var b = (Button)sender;
        var t = (RecentFileItem)b.DataContext;
        t.UpdatePreview();
    }
}
