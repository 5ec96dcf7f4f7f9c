/*
 * Backs six ribbon toggle buttons that switch global drawing modes by writing entries into the
 * shared GlobalStatus.DrawingAttributes map. The command handlers only edit that map; the
 * Is...Active flags change solely in OnDrawingAttributesChanged, which runs on the map's Changed
 * event and is also called once per kind in the constructor. Each of the five toggles, when
 * switched off, clears the whole map, so any other mode set at that moment is dropped as well. The
 * needle-data command is different: every press empties the map and installs a fixed set of
 * attributes. Cleanup must be called to detach from the map's event.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.GlobalDeleteDefault;

/// <summary>
///     View Model of viewModel GlobalDeleteControlViewModel
/// </summary>
public class GlobalDeleteDefaultControlViewModel : BindingBase, ICleanup
{
    #region Fields

    /// <summary>
    /// Backing fields for the button states, written only through their properties so the change
    /// notification fires.
    /// </summary>
    private bool isGlobalDefaultControlDataActive;
    private bool isGlobalDeleteActive;
    private bool isGlobalDeleteControlDataActive;
    private bool isGlobalDeleteFinishingLayerActive;
    private bool isGlobalDeleteNeedleDataActive;
    private bool isPendingFormTransparencyActive;

    #endregion Fields

    #region Construction and Destruction

    /// <summary>
    ///     Initializes a new instance of the <see cref="GlobalDeleteDefaultControlViewModel" /> class.
    /// </summary>
    public GlobalDeleteDefaultControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
    {
        PatternProjectDataViewModel = patternProjectDataViewModel;
        // Paired with the removal in Cleanup; until then the global map's event keeps a reference
        // to this view model.
        GlobalStatus.DrawingAttributes.Changed += OnDrawingAttributesChanged;
        // The flags are read from the current global state once, so the buttons show modes already
        // set before this view model existed; GlobalDeleteFinishingLayer and PendingFormTransparency are not read
        // here and stay false until their change event arrives.
        OnDrawingAttributesChanged(GlobalStatus,
            new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.GlobalControlData));
        OnDrawingAttributesChanged(GlobalStatus,
            new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.GlobalNeedleData));
        OnDrawingAttributesChanged(GlobalStatus, new EventArgs<DrawingAttributeKind>(DrawingAttributeKind.GlobalDelete));
        // Each command pairs a handler with translation keys for label and tooltip, and uses one
        // image key for both sizes.
        GlobalDeleteControlDataCommand = new ActionRibbonCommand(OnGlobalDeleteControlDataCommandExecute)
        {
            LabelTranslationKey = "MainWindow_Button_GlobalDeleteControlData",
            ScreenTipDescriptionTranslationKey = "MainWindow_ButtonTooltip_GlobalDeleteControlData",
            ImageSourceSmallKey = "DeleteColumnValues16",
            ImageSourceLargeKey = "DeleteColumnValues16"
        };
        GlobalDefaultControlDataCommand = new ActionRibbonCommand(OnGlobalDefaultControlDataCommandExecute)
        {
            LabelTranslationKey = "MainWindow_Button_GlobalDefaultControlData",
            ScreenTipDescriptionTranslationKey = "MainWindow_ButtonTooltip_GlobalDefaultControlData",
            ImageSourceSmallKey = "CdDrawingAttributeDefaultsAll16",
            ImageSourceLargeKey = "CdDrawingAttributeDefaultsAll16"
        };

        GlobalDeleteNeedleDataCommand = new ActionRibbonCommand(OnGlobalDeleteNeedleDataCommandExecute)
        {
            LabelTranslationKey = "MainWindow_Button_GlobalDeleteNeedleData",
            ScreenTipDescriptionTranslationKey = "MainWindow_ButtonTooltip_GlobalDeleteNeedleData",
            ImageSourceSmallKey = "DeleteNeedleData16",
            ImageSourceLargeKey = "DeleteNeedleData16"
        };
        GlobalDeleteCommand = new ActionRibbonCommand(OnGlobalDeleteCommandExecute)
        {
            LabelTranslationKey = "MainWindow_Button_GlobalDelete",
            ScreenTipDescriptionTranslationKey = "MainWindow_ButtonTooltip_GlobalDelete",
            ImageSourceSmallKey = "GlobalDelete16",
            ImageSourceLargeKey = "GlobalDelete16"
        };
        // The eraser label keys belong to this command, which drives the
        // GlobalDeleteFinishingLayer kind.
        GlobalDeleteFinishingLayerCommand = new ActionRibbonCommand(OnGlobalDeleteFinishingLayerCommandExecute)
        {
            LabelTranslationKey = "MainWindow_Button_EraserFinishingLayer",
            ScreenTipDescriptionTranslationKey = "MainWindow_Button_EraserFinishingLayerScreenTip",
            ImageSourceSmallKey = "Eraser16",
            ImageSourceLargeKey = "Eraser16"
        };

        PendingFormTransparencyCommand = new ActionRibbonCommand(OnPendingFormTransparencyCommandExecute)
        {
            LabelTranslationKey = "MainWindow_Button_PendingFormTransparencyFinishingLayer",
            ScreenTipDescriptionTranslationKey =
                "MainWindow_Button_PendingFormTransparencyFinishingLayerScreenTip",
            ImageSourceSmallKey = "PendingFormTransparency16",
            ImageSourceLargeKey = "PendingFormTransparency16"
        };
    }

    #endregion Construction and Destruction

    #region Commands

    /// <summary>
    /// The commands are created once in the constructor and never replaced.
    /// </summary>
    public ActionRibbonCommand GlobalDefaultControlDataCommand { get; }

    public ActionRibbonCommand GlobalDeleteCommand { get; }

    public ActionRibbonCommand GlobalDeleteControlDataCommand { get; }

    public ActionRibbonCommand GlobalDeleteFinishingLayerCommand { get; }

    public ActionRibbonCommand GlobalDeleteNeedleDataCommand { get; }
    public ActionRibbonCommand PendingFormTransparencyCommand { get; }

    #endregion Commands

    #region Properties

    /// <summary>
    /// Resolved from the container on every access rather than cached; the subscription, Cleanup
    /// and every handler go through this property.
    /// </summary>
    public static IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    /// <summary>
    /// Each setter raises the change notification only when the value differs, so a repeated event
    /// with the same state does not refresh the binding.
    /// </summary>
    public bool IsGlobalDefaultControlDataActive
    {
        get => isGlobalDefaultControlDataActive;
        set
        {
            if (IsGlobalDefaultControlDataActive != value)
            {
                isGlobalDefaultControlDataActive = value;
                OnAutoPropertyChanged(nameof(IsGlobalDefaultControlDataActive));
            }
        }
    }

    public bool IsGlobalDeleteActive
    {
        get => isGlobalDeleteActive;
        set
        {
            if (isGlobalDeleteActive != value)
            {
                isGlobalDeleteActive = value;
                OnAutoPropertyChanged(nameof(IsGlobalDeleteActive));
            }
        }
    }

    public bool IsGlobalDeleteControlDataActive
    {
        get => isGlobalDeleteControlDataActive;
        set
        {
            if (IsGlobalDeleteControlDataActive != value)
            {
                isGlobalDeleteControlDataActive = value;
                OnAutoPropertyChanged(nameof(IsGlobalDeleteControlDataActive));
            }
        }
    }


    public bool IsGlobalDeleteFinishingLayerActive
    {
        get => isGlobalDeleteFinishingLayerActive;
        set
        {
            if (isGlobalDeleteFinishingLayerActive != value)
            {
                isGlobalDeleteFinishingLayerActive = value;
                OnAutoPropertyChanged(nameof(IsGlobalDeleteFinishingLayerActive));
            }
        }
    }

    public bool IsGlobalDeleteNeedleDataActive
    {
        get => isGlobalDeleteNeedleDataActive;
        set
        {
            if (IsGlobalDeleteNeedleDataActive != value)
            {
                isGlobalDeleteNeedleDataActive = value;
                OnAutoPropertyChanged(nameof(IsGlobalDeleteNeedleDataActive));
            }
        }
    }
    public bool IsPendingFormTransparencyActive
    {
        get => isPendingFormTransparencyActive;
        set
        {
            if (isPendingFormTransparencyActive != value)
            {
                isPendingFormTransparencyActive = value;
                OnAutoPropertyChanged(nameof(IsPendingFormTransparencyActive));
            }
        }
    }

    /// <summary>
    /// Used only by the needle-data handler, to look up the color table.
    /// </summary>
    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Only detaches from the map's event; the flags keep their last values afterwards.
    /// </summary>
    public void Cleanup()
    {
        GlobalStatus.DrawingAttributes.Changed -= OnDrawingAttributesChanged;
    }

    /// <summary>
    /// Only Translation is re-announced, so bindings to translated text re-read it.
    /// </summary>
    public void ChangeLanguage()
    {
        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// Each kind drives its own toggle flag; a flag is true only when the stored attribute has the
    /// matching interface, so a GlobalControlData entry sets at most one of the default and
    /// delete-control-data flags. Kinds not listed are ignored.
    /// </summary>
    private void OnDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        // For example, after the default command adds a default attribute under GlobalControlData,
        // the event for that kind sets IsGlobalDefaultControlDataActive to true and
        // IsGlobalDeleteControlDataActive to false.
        switch (e.Argument)
        {
            case DrawingAttributeKind.GlobalNeedleData:
                // A kind raised while its key is absent switches its flag off; the same pattern
                // repeats for every case below.
                if (GlobalStatus.DrawingAttributes.ContainsKey(e.Argument))
                {
                    IsGlobalDeleteNeedleDataActive =
                        GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete;
                }
                else
                {
                    IsGlobalDeleteNeedleDataActive = false;
                }

                break;
            case DrawingAttributeKind.GlobalDelete:
                if (GlobalStatus.DrawingAttributes.ContainsKey(e.Argument))
                {
                    // The flag needs a delete attribute, while the GlobalDelete handler treats
                    // presence of the key alone as on.
                    IsGlobalDeleteActive =
                        GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete;
                }
                else
                {
                    IsGlobalDeleteActive = false;
                }

                break;
            case DrawingAttributeKind.GlobalControlData:
                // GlobalControlData is shared by two buttons: a default attribute lights the default
                // button and a delete attribute lights the delete-control-data button.
                if (GlobalStatus.DrawingAttributes.ContainsKey(e.Argument))
                {
                    IsGlobalDefaultControlDataActive =
                        GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDefault;
                    IsGlobalDeleteControlDataActive =
                        GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete;
                }
                else
                {
                    IsGlobalDefaultControlDataActive = false;
                    IsGlobalDeleteControlDataActive = false;
                }

                break;
            // Its handler adds a delete attribute, so the flag and the handler agree for entries
            // written by this class.
            case DrawingAttributeKind.PendingFormTransparency:
                if (GlobalStatus.DrawingAttributes.ContainsKey(e.Argument))
                {
                    IsPendingFormTransparencyActive =
                        GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete;
                }
                else
                {
                    IsPendingFormTransparencyActive = false;
                }

                break;
            case DrawingAttributeKind.GlobalDeleteFinishingLayer:
                if (GlobalStatus.DrawingAttributes.ContainsKey(e.Argument))
                {
                    IsGlobalDeleteFinishingLayerActive =
                        GlobalStatus.DrawingAttributes[e.Argument] is IDrawingAttribute.IDrawingAttributeDelete;
                }
                else
                {
                    IsGlobalDeleteFinishingLayerActive = false;
                }

                break;
        }
    }

    /// <summary>
    /// Acts as a toggle: if the default mode is on, every drawing attribute is cleared, not just
    /// GlobalControlData; otherwise GlobalControlData is added without clearing others.
    /// </summary>
    private static void OnGlobalDefaultControlDataCommandExecute()
    {
        // A GlobalControlData entry holding a delete attribute does not count as on, so this branch adds
        // another GlobalControlData entry over it.
        if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.GlobalControlData) &&
            GlobalStatus.DrawingAttributes[DrawingAttributeKind.GlobalControlData] is
                IDrawingAttribute.IDrawingAttributeDefault)
        {
            // Clears every kind; for example, an active GlobalDelete entry is dropped together
            // with the default.
            GlobalStatus.DrawingAttributes.Clear();
        }
        else
        {
            // A new default attribute is resolved from the container on each activation.
            var attribute = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDefault>();
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.GlobalControlData, attribute);
        }
    }

    /// <summary>
    /// Presence of the GlobalDelete key alone counts as on, whatever attribute it holds; turning off
    /// clears all attributes.
    /// </summary>
    private static void OnGlobalDeleteCommandExecute()
    {
        // For example, with GlobalDelete and GlobalControlData both present, pressing this clears
        // both.
        if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.GlobalDelete))
        {
            GlobalStatus.DrawingAttributes.Clear();
        }
        else
        {
            var attribute = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>();
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.GlobalDelete, attribute);
        }
    }

    /// <summary>
    /// Mirrors the default toggle for the same GlobalControlData key, but switches off only when it holds
    /// a delete attribute.
    /// </summary>
    private static void OnGlobalDeleteControlDataCommandExecute()
    {
        // With a default attribute under GlobalControlData the condition fails, so the else branch
        // adds a delete attribute for the same key.
        if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.GlobalControlData) &&
            GlobalStatus.DrawingAttributes[DrawingAttributeKind.GlobalControlData] is IDrawingAttribute.IDrawingAttributeDelete
           )
        {
            GlobalStatus.DrawingAttributes.Clear();
        }
        else
        {
            var attribute = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>();
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.GlobalControlData, attribute);
        }
    }

    /// <summary>
    /// The finishing-layer eraser is stored under GlobalDeleteFinishingLayer; turning it off clears all
    /// attributes.
    /// </summary>
    private static void OnGlobalDeleteFinishingLayerCommandExecute()
    {
        // Presence of the key alone decides here, whatever attribute it holds, while the flag also
        // requires a delete attribute.
        if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.GlobalDeleteFinishingLayer))
        {
            GlobalStatus.DrawingAttributes.Clear();
        }
        else
        {
            var attribute = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>();
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.GlobalDeleteFinishingLayer, attribute);
        }
    }

    /// <summary>
    /// Not a toggle: every press rebuilds the needle-delete set, and it is an instance method
    /// because the color lookup needs PatternProjectDataViewModel.
    /// </summary>
    private void OnGlobalDeleteNeedleDataCommandExecute()
    {
        // Clearing first switches off any toggle mode that was on before the needle set is added.
        GlobalStatus.DrawingAttributes.Clear();
        // NeedleActionIds is passed with no members set, so front and rear keep their default
        // values.
        var actionsDelete = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeNeedleActions>(
            new NeedleActionIds
            {
                // Front = NeedleActionId.DeleteEntryAndExit, (other version: NeedleActionId holds no such action)
                // Rear = NeedleActionId.DeleteEntryAndExit
            });

        // DoDelete marks the actions as a delete rather than a placement.
        actionsDelete.DoDelete = true;
        // Stored with Add under NeedleActions; the entries after it use AddAdditive.
        GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.NeedleActions, actionsDelete);

        // The color is the project's color table row under Key16.Empty, used as returned by the
        // indexer.
        GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.Color,
            PatternProjectDataViewModel.TableColorViewModel.DataTable[Key16.Empty]);

        var formNeedleData =
            DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeFormNeedleData>();
        formNeedleData.CheckAndSetShapeFlags(0);
        GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.ShapeAttribute, formNeedleData);

        // (other version: DrawingAttributeKind holds no CrossEntry/CrossExit)
        // GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.CrossEntry,
        //     DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
        // GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.CrossExit,
        //     DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>());
        GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.NeedleRangeMarks, NeedleRangeMark.None);
    }
    
    /// <summary>
    /// Pending form transparency is stored as a delete attribute under PendingFormTransparency; turning it
    /// off clears all attributes.
    /// </summary>
    private static void OnPendingFormTransparencyCommandExecute()
    {
        // Presence of the key alone decides; the flag additionally requires a delete attribute,
        // which this handler always supplies.
        if (GlobalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.PendingFormTransparency))
        {
            GlobalStatus.DrawingAttributes.Clear();
        }
        else
        {
            var attribute = DependencyInjectionFactory.GetInstance<IDrawingAttribute.IDrawingAttributeDelete>();
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.PendingFormTransparency, attribute);
        }
    }

    #endregion Methods
}
