/*
 * Mirrors the global edging type into three mutually exclusive boolean flags for ribbon toggle
 * bindings, and offers one command per edging type that writes the choice back to the shared
 * IGlobalStatus. The constructor resolves that status, subscribes to CurrentEdgingTypeChanged and
 * runs the handler once with the current value, so the flags are right before any change arrives.
 * Commands never touch the flags; they set only the global value, and the flags follow through the
 * change handler. Cleanup detaches from the status event.
 */
using System;
using System.Linq.Expressions;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls;

public class DrawingEdgingControlViewModel : BindingBase, ICleanup
{
    #region Fields

    private readonly IGlobalStatus globalStatus;
    private bool isEdgingExact;
    private bool isEdgingFree;

    private bool isEdgingOverlaid;

    #endregion

    #region Constructors

    public DrawingEdgingControlViewModel()
    {
        this.globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        this.globalStatus.CurrentEdgingTypeChanged += this.OnCurrentEdgingTypeChanged;

        // Subscribing alone would leave all flags false until the first change, so the handler is
        // called directly with the present edging type.
        this.OnCurrentEdgingTypeChanged(this, new(this.globalStatus.CurrentEdgingType));

        this.SetEdgingFreeCommand = new ActionRibbonCommand(this.OnSetEdgingFreeCommandExecute)
        {
            LabelTranslationKey = "SetEdgingFree_Tooloption",
            ScreenTipDescriptionTranslationKey = "SetEdgingFree_TooloptionTooltip",
            ScreenTipHeaderTranslationKey = "SetEdgingFree_TooloptionTooltipHeader",

            ImageSourceSmallKey = "BorderFreeToolOptionColored16",
            ImageSourceLargeKey = "BorderFreeToolOptionColored16"
        };

        this.SetEdgingExactCommand = new ActionRibbonCommand(this.OnSetEdgingExactCommandExecute)
        {
            LabelTranslationKey = "SetEdgingExact_Tooloption",
            ScreenTipDescriptionTranslationKey = "SetEdgingExact_TooloptionTooltip",
            ScreenTipHeaderTranslationKey = "SetEdgingExact_TooloptionTooltipHeader",

            ImageSourceSmallKey = "BorderExactToolOptionColored16",
            ImageSourceLargeKey = "BorderExactToolOptionColored16"
        };

        this.SetEdgingOverlaidCommand = new ActionRibbonCommand(this.OnSetEdgingOverlaidCommandExecute)
        {
            LabelTranslationKey = "SetEdgingOverlaid_Tooloption",
            ScreenTipDescriptionTranslationKey = "SetEdgingOverlaid_TooloptionTooltip",
            ScreenTipHeaderTranslationKey = "SetEdgingOverlaid_TooloptionTooltipHeader",

            ImageSourceSmallKey = "BorderCoveredToolOptionColored16",
            ImageSourceLargeKey = "BorderCoveredToolOptionColored16"
        };
    }

    #endregion

    #region Properties

    /// <summary>
    /// The setter raises a change notification only when the value differs, so repeated writes of
    /// the same value stay silent; the other two flags work the same way.
    /// </summary>
    public bool IsEdgingExact
    {
        get { return this.isEdgingExact; }
        set
        {
            if (this.IsEdgingExact != value)
            {
                this.isEdgingExact = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public bool IsEdgingFree
    {
        get { return this.isEdgingFree; }
        set
        {
            if (this.IsEdgingFree != value)
            {
                this.isEdgingFree = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public bool IsEdgingOverlaid
    {
        get { return this.isEdgingOverlaid; }
        set
        {
            if (this.IsEdgingOverlaid != value)
            {
                this.isEdgingOverlaid = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    public ActionRibbonCommand SetEdgingExactCommand { get; }

    public ActionRibbonCommand SetEdgingFreeCommand { get; }

    public ActionRibbonCommand SetEdgingOverlaidCommand { get; }

    #endregion

    #region ICleanup Members

    /// <summary>
    /// Removes the handler; otherwise the global status keeps a reference to this view model
    /// through the event and keeps calling its handler.
    /// </summary>
    public void Cleanup()
    {
        this.globalStatus.CurrentEdgingTypeChanged -= this.OnCurrentEdgingTypeChanged;
    }

    #endregion

    /// <summary>
    /// Raises a change notification for Translation so bound views re-read it after the language
    /// switches.
    /// </summary>
    public void ChangeLanguage()
    {
        base.OnPropertyChanged(() => Translation);
    }

    private void OnCurrentEdgingTypeChanged(object sender, System.EventArgs<EdgingType> e)
    {
        // All flags are cleared before one is set, so at most one is true, and an edging type not
        // listed below leaves all three false. If the event repeats the current type, for example
        // Free while IsEdgingFree is true, that flag goes false and then back to true, raising two
        // notifications.
        this.IsEdgingExact = false;
        this.IsEdgingFree = false;
        this.IsEdgingOverlaid = false;

        switch (e.Argument)
        {
            case EdgingType.Free:
                this.IsEdgingFree = true;
                break;
            case EdgingType.Exact:
                this.IsEdgingExact = true;
                break;
            case EdgingType.Overlaid:
                this.IsEdgingOverlaid = true;
                break;
        }
    }

    /// <summary>
    /// Only writes the global value; the flags change through OnCurrentEdgingTypeChanged when the
    /// status raises its event.
    /// </summary>
    private void OnSetEdgingExactCommandExecute()
    {
        this.globalStatus.CurrentEdgingType = EdgingType.Exact;
    }

    private void OnSetEdgingFreeCommandExecute()
    {
        this.globalStatus.CurrentEdgingType = EdgingType.Free;
    }

    private void OnSetEdgingOverlaidCommandExecute()
    {
        this.globalStatus.CurrentEdgingType = EdgingType.Overlaid;
    }
}
