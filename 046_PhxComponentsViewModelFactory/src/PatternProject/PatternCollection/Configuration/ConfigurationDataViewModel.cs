/*
 * Wraps one IConfigurationData object for UI binding, either for a whole pattern collection
 * (order) or for one pattern inside it. Most properties read and write straight through to that
 * object, and a few project-wide settings go to the parent collection's ProjectConfigurationData
 * instead. Every setter first skips unchanged values, and some writes run inside
 * TransactionManagerHelper.UseTransaction with TransactionId.ConfigurationProperties. No setter
 * raises PropertyChanged itself. The constructors subscribe OnConfigurationChanged to
 * ConfigurationData.Changed, and that handler turns each ConfigurationProperties id into the
 * matching PropertyChanged notifications, fires this class's ConfigurationChanged event and
 * forwards the change to the parent collection. Cleanup removes that subscription and all
 * ConfigurationChanged handlers; until it runs, the data object's event keeps a delegate to this
 * instance.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;

/// <summary>
/// View model exposing the configuration data of a pattern collection or a single pattern.
/// </summary>
public class ConfigurationDataViewModel
    : RepositoryBindingBase, IConfigurationDataViewModel
{
    /// <summary>
    /// Holds the handlers added through ConfigurationChanged, because the event accessors forward
    /// to it instead of using a delegate field of this class. OnConfigurationChanged fires it after
    /// each data change, and Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent configurationChangedEvent = new();

    /// <summary>
    /// Constructor for configs in order.
    /// </summary>
    public ConfigurationDataViewModel(PatternCollectionViewModel patternCollectionViewModel,
        IConfigurationData configurationData)
    {
        // In this order-level form there is no single pattern, so ParentSinglePatternDataViewModel
        // stays null and SinglePatternDataViewModel returns null as well.
        this.ParentPatternCollectionViewModel = patternCollectionViewModel;
        this.IsSinglePatternConfiguration = false;

        // Assigned before the subscription below because the handler and nearly every property
        // accessor read through ConfigurationData.
        this.ConfigurationData = configurationData;
        // This subscription drives all PropertyChanged notifications of this class. The setters
        // write to ConfigurationData and rely on its Changed event coming back into
        // OnConfigurationChanged, so without it bound UI would never refresh after a write.
        // Cleanup removes it.
        this.ConfigurationData.Changed += this.OnConfigurationChanged;
    }

    /// <summary>
    /// True only when the instance is built through the SinglePatternDataViewModel constructor. It
    /// is fixed at construction and cannot change afterwards.
    /// </summary>
    public bool
        IsSinglePatternConfiguration { get; }

    /// <summary>
    /// Constructor for configs in pattern.
    /// </summary>
    public ConfigurationDataViewModel(SinglePatternDataViewModel singlePatternDataViewModel,
        IConfigurationData configurationData)
    {
        this.ParentSinglePatternDataViewModel = singlePatternDataViewModel;
        // The owning collection is reached two levels up: the pattern's ParentViewModel, then that
        // object's ParentViewModel. The pattern's ParentViewModel is dereferenced directly, so the
        // pattern view model passed in must already hang under its parent when this constructor
        // runs.
        this.ParentPatternCollectionViewModel = singlePatternDataViewModel.ParentViewModel.ParentViewModel;
        this.IsSinglePatternConfiguration = true;

        this.ConfigurationData = configurationData;
        // Same subscription as in the order-level constructor, so both forms share the same
        // handler and the same Cleanup.
        this.ConfigurationData.Changed += this.OnConfigurationChanged;
    }

    #region Events

    /// <summary>
    /// Raised by OnConfigurationChanged after PropertyChanged has been sent for the affected
    /// property. It carries a new EventArgs with the same ConfigurationProperties id that the data
    /// object reported. Subscribers are kept in configurationChangedEvent.
    /// </summary>
    public event EventHandler<EventArgs<ConfigurationProperties>> ConfigurationChanged
    {
        add
        {
            // Nothing here checks for null or duplicate handlers; that is left to UiWeakEvent.Add
            // and UiWeakEvent.Remove.
            this.configurationChangedEvent.Add(value);
        }
        remove
        {
            this.configurationChangedEvent.Remove(value);
        }
    }

    #endregion

    #region View Model Interfaces

    /// <summary>
    /// Null for order-level configurations, because only the single-pattern constructor sets it.
    /// </summary>
    public SinglePatternDataViewModel
        ParentSinglePatternDataViewModel { get; }

    /// <summary>
    /// The interface-typed view of ParentSinglePatternDataViewModel, so it is null in the same
    /// cases.
    /// </summary>
    public ISinglePatternDataViewModel SinglePatternDataViewModel
        => this.ParentSinglePatternDataViewModel;


    /// <summary>
    /// A ushort, so the stored distance lies in 0..65535. The handler's
    /// AdditionalDistanceForYcCorrection case sends the notification after the data object reports
    /// the change.
    /// </summary>
    public ushort AdditionalDistanceForYcCorrection
    {
        get => this.ConfigurationData.AdditionalDistanceForYcCorrection;
        set
        {
            // Skipping an unchanged value avoids a write to ConfigurationData and the Changed
            // round trip that would follow it. Every setter in this class starts with the same
            // guard.
            if (this.AdditionalDistanceForYcCorrection == value)
            {
                return;
            }

            // Written directly, with no transaction. Compare the Comment*, Msec* and ValueNp*
            // setters, which wrap their assignment in UseTransaction.
            this.ConfigurationData.AdditionalDistanceForYcCorrection = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.DifferentStichLengthOnRows,
    /// whose name differs from the property name.
    /// </summary>
    public bool CanHaveDifferentStichLengthOnRow
    {
        get => this.ConfigurationData.CanHaveDifferentStichLengthOnRow;
        set
        {
            if (this.CanHaveDifferentStichLengthOnRow == value)
            {
                return;
            }

            this.ConfigurationData.CanHaveDifferentStichLengthOnRow = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.DifferentStichLengthShapeEdge.
    /// </summary>
    public bool CanHaveDifferentStichLengthShapeEdge
    {
        get => this.ConfigurationData.CanHaveDifferentStichLengthShapeEdge;
        set
        {
            if (this.CanHaveDifferentStichLengthShapeEdge == value)
            {
                return;
            }

            this.ConfigurationData.CanHaveDifferentStichLengthShapeEdge = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.AllowOneNeedlePickUp, so
    /// searching the switch for the property's own name finds only the lambda.
    /// </summary>
    public bool CanPickUpOneNeedle
    {
        get => this.ConfigurationData.CanPickUpOneNeedle;
        set
        {
            if (this.CanPickUpOneNeedle == value)
            {
                return;
            }

            this.ConfigurationData.CanPickUpOneNeedle = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.ReducedCombHooks.
    /// </summary>
    public bool CanReducedCombHooks
    {
        get => this.ConfigurationData.CanReducedCombHooks;
        set
        {
            if (this.CanReducedCombHooks == value)
            {
                return;
            }

            this.ConfigurationData.CanReducedCombHooks = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on
    /// ConfigurationProperties.KnittingInRackingShiftNeedleAction.
    /// </summary>
    public bool CanShiftNeedleActionWhileKnitInRacking
    {
        get => this.ConfigurationData.CanShiftNeedleActionWhileKnitInRacking;
        set
        {
            if (this.CanShiftNeedleActionWhileKnitInRacking == value)
            {
                return;
            }

            this.ConfigurationData.CanShiftNeedleActionWhileKnitInRacking = value;
        }
    }

    /// <summary>
    /// Pairs with IsCombThreadOnePartKePathDalranix further down; each of the two has its own
    /// handler case under its own name.
    /// </summary>
    public bool IsCombThreadTwoPartsKePathDalranix
    {
        get => this.ConfigurationData.IsCombThreadTwoPartsKePathDalranix;
        set
        {
            if (this.IsCombThreadTwoPartsKePathDalranix == value)
            {
                return;
            }

            this.ConfigurationData.IsCombThreadTwoPartsKePathDalranix = value;
        }
    }

    /// <summary>
    /// Compared with the == operator of UnionKeKeyOrId. Every UnionKeKeyOrId property in this class
    /// is compared that way, while the Key16 properties use Equals.
    /// </summary>
    public UnionKeKeyOrId CombThreadOnePartKe
    {
        get => this.ConfigurationData.CombThreadOnePartKe;
        set
        {
            if (this.CombThreadOnePartKe == value)
            {
                return;
            }

            this.ConfigurationData.CombThreadOnePartKe = value;
        }
    }

    /// <summary>
    /// Stored independently of CombThreadOnePartKe, so setting one leaves the other untouched. Each
    /// has its own handler case.
    /// </summary>
    public UnionKeKeyOrId CombThreadTwoPartsKe
    {
        get => this.ConfigurationData.CombThreadTwoPartsKe;
        set
        {
            if (this.CombThreadTwoPartsKe == value)
            {
                return;
            }

            this.ConfigurationData.CombThreadTwoPartsKe = value;
        }
    }

    /// <summary>
    /// String == compares by value, and null equals null, so assigning null over null or the same
    /// text again is skipped.
    /// </summary>
    public string CommentMsecC
    {
        get => this.ConfigurationData.CommentMsecC;
        set
        {
            if (this.CommentMsecC == value)
            {
                return;
            }

            // The assignment is handed to UseTransaction as a delegate under
            // TransactionId.ConfigurationProperties. This setter never writes directly, so the
            // value lands in ConfigurationData only when the helper invokes that delegate.
            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentMsecC = value);
        }
    }

    /// <summary>
    /// Uses the same transactional write as CommentMsecC. The handler's CommentMsecI case sends the
    /// notification.
    /// </summary>
    public string CommentMsecI
    {
        get => this.ConfigurationData.CommentMsecI;
        set
        {
            if (this.CommentMsecI == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentMsecI = value);
        }
    }

    /// <summary>
    /// Goes through UseTransaction like the other Comment* strings. It is notified on
    /// ConfigurationProperties.CommentMsecK, separately from ValueMsecK and MsecKRows.
    /// </summary>
    public string CommentMsecK
    {
        get => this.ConfigurationData.CommentMsecK;
        set
        {
            if (this.CommentMsecK == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentMsecK = value);
        }
    }

    /// <summary>
    /// Transactional like its ValueMsecNpj counterpart. It is notified on
    /// ConfigurationProperties.CommentMsecNpj.
    /// </summary>
    public string CommentMsecNpj
    {
        get => this.ConfigurationData.CommentMsecNpj;
        set
        {
            if (this.CommentMsecNpj == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentMsecNpj = value);
        }
    }

    /// <summary>
    /// Stored next to the nullable ValueNpk but notified separately, on
    /// ConfigurationProperties.CommentNpk.
    /// </summary>
    public string CommentNpk
    {
        get => this.ConfigurationData.CommentNpk;
        set
        {
            if (this.CommentNpk == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentNpk = value);
        }
    }

    /// <summary>
    /// A single CommentNpr sits beside the four ValueNpr* direction values. It has one handler case
    /// of its own.
    /// </summary>
    public string CommentNpr
    {
        get => this.ConfigurationData.CommentNpr;
        set
        {
            if (this.CommentNpr == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentNpr = value);
        }
    }

    /// <summary>
    /// Goes through UseTransaction and is notified on ConfigurationProperties.CommentNpsk.
    /// </summary>
    public string CommentNpsk
    {
        get => this.ConfigurationData.CommentNpsk;
        set
        {
            if (this.CommentNpsk == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentNpsk = value);
        }
    }

    /// <summary>
    /// Goes through UseTransaction and is notified on ConfigurationProperties.CommentWmKP.
    /// </summary>
    public string CommentWmKP
    {
        get => this.ConfigurationData.CommentWmKP;
        set
        {
            if (this.CommentWmKP == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentWmKP = value);
        }
    }

    /// <summary>
    /// Key16 values are compared with Equals called on the current value, not with ==. The handler
    /// notifies this property on ConfigurationProperties.SintralFunctionBeforeStartKey.
    /// </summary>
    public Key16 SintralFunctionBeforeStartKey
    {
        get => this.ConfigurationData.SintralFunctionBeforeStartKey;
        set
        {
            if (this.SintralFunctionBeforeStartKey.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralFunctionBeforeStartKey = value;
        }
    }

    /// <summary>
    /// The property keeps the spelling CombThead, which matches the ConfigurationProperties member
    /// the handler switches on.
    /// </summary>
    public Key16 SintralFunctionCombTheadKey
    {
        get => this.ConfigurationData.SintralFunctionCombTheadKey;
        set
        {
            if (this.SintralFunctionCombTheadKey.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralFunctionCombTheadKey = value;
        }
    }

    /// <summary>
    /// Separate from SintralFunctionCombTheadKey and notified on
    /// ConfigurationProperties.SintralFunctionCombThead2PieceKey.
    /// </summary>
    public Key16 SintralFunctionCombThead2PieceKey
    {
        get => this.ConfigurationData.SintralFunctionCombThead2PieceKey;
        set
        {
            if (this.SintralFunctionCombThead2PieceKey.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralFunctionCombThead2PieceKey = value;
        }
    }

    /// <summary>
    /// Written directly, like all Key16 setters here. It is notified on
    /// ConfigurationProperties.SintralFunctionTransferKey.
    /// </summary>
    public Key16 SintralFunctionTransferKey
    {
        get => this.ConfigurationData.SintralFunctionTransferKey;
        set
        {
            if (this.SintralFunctionTransferKey.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralFunctionTransferKey = value;
        }
    }

    /// <summary>
    /// Declared apart from CommentWmKP but follows the same transactional write, and it has its own
    /// handler case.
    /// </summary>
    public string CommentWmP
    {
        get => this.ConfigurationData.CommentWmP;
        set
        {
            if (this.CommentWmP == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.CommentWmP = value);
        }
    }

    /// <summary>
    /// Set once in a constructor and never replaced, so the Changed subscription made there and
    /// removed in Cleanup always concerns the same object.
    /// </summary>
    public IConfigurationData ConfigurationData { get; }

    /// <summary>
    /// Written directly and notified through the CycleSwitchInSintralSetup2 case.
    /// </summary>
    public CycleSwitchInSintral CycleSwitchInSintralSetup2
    {
        get => this.ConfigurationData.CycleSwitchInSintralSetup2;
        set
        {
            if (this.CycleSwitchInSintralSetup2 == value)
            {
                return;
            }

            this.ConfigurationData.CycleSwitchInSintralSetup2 = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.EqualizeRackingOnStroke. The
    /// single-bed setting below is a separate EqualizeRackingKind value with its own case.
    /// </summary>
    public bool DoEqualizeRackingOnStroke
    {
        get => this.ConfigurationData.DoEqualizeRackingOnStroke;
        set
        {
            if (this.DoEqualizeRackingOnStroke == value)
            {
                return;
            }

            this.ConfigurationData.DoEqualizeRackingOnStroke = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.GroupTransferRows.
    /// </summary>
    public bool DoGroupTransferRows
    {
        get => this.ConfigurationData.DoGroupTransferRows;
        set
        {
            if (this.DoGroupTransferRows == value)
            {
                return;
            }

            this.ConfigurationData.DoGroupTransferRows = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.MinimizeSintralByFunction.
    /// </summary>
    public bool DoMinimizeSintralByFunction
    {
        get => this.ConfigurationData.DoMinimizeSintralByFunction;
        set
        {
            if (this.DoMinimizeSintralByFunction == value)
            {
                return;
            }

            this.ConfigurationData.DoMinimizeSintralByFunction = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.OptimizeStrokeOnSecondTechRun.
    /// It is stored apart from DoOptimizeStrokeOnTechRun.
    /// </summary>
    public bool DoOptimizeStrokeOnSecondTechRun
    {
        get => this.ConfigurationData.DoOptimizeStrokeOnSecondTechRun;
        set
        {
            if (this.DoOptimizeStrokeOnSecondTechRun == value)
            {
                return;
            }

            this.ConfigurationData.DoOptimizeStrokeOnSecondTechRun = value;
        }
    }

    /// <summary>
    /// Written directly and notified on the case of the same name, independently of
    /// DoEqualizeRackingOnStroke.
    /// </summary>
    public EqualizeRackingKind EqualizeRackingOnStrokeInSingleBedKnitting
    {
        get => this.ConfigurationData.EqualizeRackingOnStrokeInSingleBedKnitting;
        set
        {
            if (this.EqualizeRackingOnStrokeInSingleBedKnitting == value)
            {
                return;
            }

            this.ConfigurationData.EqualizeRackingOnStrokeInSingleBedKnitting = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.OptimizeStrokeOnTechRun.
    /// </summary>
    public bool DoOptimizeStrokeOnTechRun
    {
        get => this.ConfigurationData.DoOptimizeStrokeOnTechRun;
        set
        {
            if (this.DoOptimizeStrokeOnTechRun == value)
            {
                return;
            }

            this.ConfigurationData.DoOptimizeStrokeOnTechRun = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.YdOptimized.
    /// </summary>
    public bool DoOptimizeYd
    {
        get => this.ConfigurationData.DoOptimizeYd;
        set
        {
            if (this.DoOptimizeYd == value)
            {
                return;
            }

            this.ConfigurationData.DoOptimizeYd = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.S0YBeforeMcStop.
    /// </summary>
    public bool DoS0YBeforeMcStop
    {
        get => this.ConfigurationData.DoS0YBeforeMcStop;
        set
        {
            if (this.DoS0YBeforeMcStop == value)
            {
                return;
            }

            this.ConfigurationData.DoS0YBeforeMcStop = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.S0YOnMcStart.
    /// </summary>
    public bool DoS0YOnMcStart
    {
        get => this.ConfigurationData.DoS0YOnMcStart;
        set
        {
            if (this.DoS0YOnMcStart == value)
            {
                return;
            }

            this.ConfigurationData.DoS0YOnMcStart = value;
        }
    }

    /// <summary>
    /// A byte, so the stored distance is limited to 0..255; larger values cannot reach this setter.
    /// </summary>
    public byte FloatBindingDistance
    {
        get => this.ConfigurationData.FloatBindingDistance;
        set
        {
            if (this.FloatBindingDistance == value)
            {
                return;
            }

            this.ConfigurationData.FloatBindingDistance = value;
        }
    }

    /// <summary>
    /// A free-text setting written directly, unlike the Comment* strings, which go through
    /// UseTransaction.
    /// </summary>
    public string FurtherCommands
    {
        get => this.ConfigurationData.FurtherCommands;
        set
        {
            if (this.FurtherCommands == value)
            {
                return;
            }

            this.ConfigurationData.FurtherCommands = value;
        }
    }

    /// <summary>
    /// A ushort in 0..65535, notified on ConfigurationProperties.IkatNeedleCountForSystemSplit.
    /// </summary>
    public ushort IkatNeedleCountForSystemSplit
    {
        get => this.ConfigurationData.IkatNeedleCountForSystemSplit;
        set
        {
            if (this.IkatNeedleCountForSystemSplit == value)
            {
                return;
            }

            this.ConfigurationData.IkatNeedleCountForSystemSplit = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.ClampingDisableAfterKnitIn.
    /// </summary>
    public bool IsClampingDisableAfterKnitIn
    {
        get => this.ConfigurationData.IsClampingDisableAfterKnitIn;
        set
        {
            if (this.IsClampingDisableAfterKnitIn == value)
            {
                return;
            }

            this.ConfigurationData.IsClampingDisableAfterKnitIn = value;
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.IsClampingAtCastOff.
    /// </summary>
    public bool IsClampingAtCastOff
    {
        get => this.ConfigurationData.IsClampingAtCastOff;
        set
        {
            if (this.IsClampingAtCastOff == value)
            {
                return;
            }

            this.ConfigurationData.IsClampingAtCastOff = value;
        }
    }

    /// <summary>
    /// Reads and writes the parent collection's ProjectConfigurationData, not this instance's
    /// ConfigurationData, so all instances under the same collection go through that one source.
    /// ParentPatternCollectionViewModel must be set. The handler's UseClamp case fires only when
    /// ConfigurationData.Changed reports that id, because this class listens to no other event.
    /// </summary>
    public bool UseClamp
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.UseClamp;
        set
        {
            if (this.UseClamp == value)
            {
                return;
            }

            // Written without a transaction, like every project-level setter in this class.
            this.ParentPatternCollectionViewModel.ProjectConfigurationData.UseClamp = value;
        }
    }

    /// <summary>
    /// A read-only pass-through. No handler case raises PropertyChanged for it, so bound UI sees a
    /// new value only when it reads the property again.
    /// </summary>
    public bool IsConfigurationInitialized
        => this.ConfigurationData.IsConfigurationInitialized;

    /// <summary>
    /// Project-level like UseClamp. The handler notifies it on
    /// ConfigurationProperties.KnitInBeforeStartByKind.
    /// </summary>
    public KnitInBeforeStartKind KnitInBeforeStart
    {
        get =>
            this.ParentPatternCollectionViewModel.ProjectConfigurationData.KnitInBeforeStart;
        set
        {
            if (this.KnitInBeforeStart == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.KnitInBeforeStart = value;
        }
    }

    /// <summary>
    /// Also has no handler case, so it is never announced through PropertyChanged from this class.
    /// </summary>
    public bool IsAnyValueChanged
        => this.ConfigurationData.IsAnyValueChanged;

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.StitchLengthInMM.
    /// </summary>
    public bool IsStitchLengthInMM
    {
        get => this.ConfigurationData.IsStitchLengthInMM;
        set
        {
            if (this.IsStitchLengthInMM == value)
            {
                return;
            }

            this.ConfigurationData.IsStitchLengthInMM = value;
        }
    }

    /// <summary>
    /// The property says SwitchOff, while the handler's enum member is spelled
    /// SwitchOfFabriceSensorOnW0. That member is the one mapped to this property.
    /// </summary>
    public bool IsSwitchOffFabriceSensorOnW0
    {
        get => this.ConfigurationData.IsSwitchOffFabriceSensorOnW0;
        set
        {
            if (this.IsSwitchOffFabriceSensorOnW0 == value)
            {
                return;
            }

            this.ConfigurationData.IsSwitchOffFabriceSensorOnW0 = value;
        }
    }

    /// <summary>
    /// The three Jacquard* Ke values are project-level, stored in ProjectConfigurationData. They
    /// are still compared with == like the per-configuration Ke values.
    /// </summary>
    public UnionKeKeyOrId JacquardBlockEndKe
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.JacquardBlockEndKe;
        set
        {
            if (this.JacquardBlockEndKe == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.JacquardBlockEndKe = value;
        }
    }

    /// <summary>
    /// Project-level, and notified on ConfigurationProperties.JacquardBlockStartKe.
    /// </summary>
    public UnionKeKeyOrId JacquardBlockStartKe
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.JacquardBlockStartKe;
        set
        {
            if (this.JacquardBlockStartKe == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.JacquardBlockStartKe = value;
        }
    }

    /// <summary>
    /// Project-level, and notified on ConfigurationProperties.JacquardIntarsiaStartKe.
    /// </summary>
    public UnionKeKeyOrId JacquardIntarsiaStartKe
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.JacquardIntarsiaStartKe;
        set
        {
            if (this.JacquardIntarsiaStartKe == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.JacquardIntarsiaStartKe = value;
        }
    }

    /// <summary>
    /// The three KnitIn*Ke values are stored per configuration, unlike KnitInBeforeStart, which
    /// lives at project level.
    /// </summary>
    public UnionKeKeyOrId KnitInBetweenPartsKe
    {
        get => this.ConfigurationData.KnitInBetweenPartsKe;
        set
        {
            if (this.KnitInBetweenPartsKe == value)
            {
                return;
            }

            this.ConfigurationData.KnitInBetweenPartsKe = value;
        }
    }

    /// <summary>
    /// Per configuration, and notified on ConfigurationProperties.KnitInOnePartKe.
    /// </summary>
    public UnionKeKeyOrId KnitInOnePartKe
    {
        get => this.ConfigurationData.KnitInOnePartKe;
        set
        {
            if (this.KnitInOnePartKe == value)
            {
                return;
            }

            this.ConfigurationData.KnitInOnePartKe = value;
        }
    }

    /// <summary>
    /// Per configuration, and notified on ConfigurationProperties.KnitInTwoPartsKe.
    /// </summary>
    public UnionKeKeyOrId KnitInTwoPartsKe
    {
        get => this.ConfigurationData.KnitInTwoPartsKe;
        set
        {
            if (this.KnitInTwoPartsKe == value)
            {
                return;
            }

            this.ConfigurationData.KnitInTwoPartsKe = value;
        }
    }

    /// <summary>
    /// The property shares its name with its type, so the bare name inside this class refers to the
    /// property. The handler case is KnittingInRackingCollect.
    /// </summary>
    public KnittingInRackingCollect KnittingInRackingCollect
    {
        get => this.ConfigurationData.KnittingInRackingCollect;
        set
        {
            if (this.KnittingInRackingCollect == value)
            {
                return;
            }

            this.ConfigurationData.KnittingInRackingCollect = value;
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.KnitYgHomeKe.
    /// </summary>
    public UnionKeKeyOrId KnitYgHomeKe
    {
        get => this.ConfigurationData.KnitYgHomeKe;
        set
        {
            if (this.KnitYgHomeKe == value)
            {
                return;
            }

            this.ConfigurationData.KnitYgHomeKe = value;
        }
    }

    /// <summary>
    /// A plain string written directly, without UseTransaction.
    /// </summary>
    public string MessageTextMcStop
    {
        get => this.ConfigurationData.MessageTextMcStop;
        set
        {
            if (this.MessageTextMcStop == value)
            {
                return;
            }

            this.ConfigurationData.MessageTextMcStop = value;
        }
    }

    /// <summary>
    /// Transactional, and notified on its own MsecKRows case, separately from ValueMsecK and
    /// ValueMsecKForUi.
    /// </summary>
    public ushort MsecKRows
    {
        get => this.ConfigurationData.MsecKRows;
        set
        {
            if (this.MsecKRows == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.MsecKRows = value);
        }
    }

    /// <summary>
    /// Set in both constructors: passed in directly for an order configuration, or taken two levels
    /// above the single pattern. The project-level properties and the final forward in
    /// OnConfigurationChanged depend on it.
    /// </summary>
    public PatternCollectionViewModel
        ParentPatternCollectionViewModel { get; }

    /// <summary>
    /// The interface-typed view of ParentPatternCollectionViewModel. MaxValueMsecIForUi and
    /// ValueVMaxForUi read through it.
    /// </summary>
    public IPatternCollectionViewModel PatternCollectionViewModel
        => this.ParentPatternCollectionViewModel;

    /// <summary>
    /// Key16, compared with Equals and notified on ConfigurationProperties.ProtectionRowColorKey.
    /// </summary>
    public Key16 ProtectionRowColorKey
    {
        get => this.ConfigurationData.ProtectionRowColorKey;
        set
        {
            if (this.ProtectionRowColorKey.Equals(value))
            {
                return;
            }

            this.ConfigurationData.ProtectionRowColorKey = value;
        }
    }

    /// <summary>
    /// A second colour key, stored separately and notified on
    /// ConfigurationProperties.ProtectionRowColor2Key, which sits near the end of the switch.
    /// </summary>
    public Key16 ProtectionRowColor2Key
    {
        get => this.ConfigurationData.ProtectionRowColor2Key;
        set
        {
            if (this.ProtectionRowColor2Key.Equals(value))
            {
                return;
            }

            this.ConfigurationData.ProtectionRowColor2Key = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.ProtectionRowKnotKe.
    /// </summary>
    public UnionKeKeyOrId ProtectionRowKnotKe
    {
        get => this.ConfigurationData.ProtectionRowKnotKe;
        set
        {
            if (this.ProtectionRowKnotKe == value)
            {
                return;
            }

            this.ConfigurationData.ProtectionRowKnotKe = value;
        }
    }

    /// <summary>
    /// The with-comb and without-comb Ke values are stored separately, and each has its own handler
    /// case.
    /// </summary>
    public UnionKeKeyOrId ProtectionRowWithCombKe
    {
        get => this.ConfigurationData.ProtectionRowWithCombKe;
        set
        {
            if (this.ProtectionRowWithCombKe == value)
            {
                return;
            }

            this.ConfigurationData.ProtectionRowWithCombKe = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.ProtectionRowWithoutCombKe.
    /// </summary>
    public UnionKeKeyOrId ProtectionRowWithoutCombKe
    {
        get => this.ConfigurationData.ProtectionRowWithoutCombKe;
        set
        {
            if (this.ProtectionRowWithoutCombKe == value)
            {
                return;
            }

            this.ConfigurationData.ProtectionRowWithoutCombKe = value;
        }
    }

    /// <summary>
    /// A uint, so negative indexes cannot be stored. It is notified on
    /// ConfigurationProperties.Sen1StartAtNeedleIndex.
    /// </summary>
    public uint Sen1StartAtNeedleIndex
    {
        get => this.ConfigurationData.Sen1StartAtNeedleIndex;
        set
        {
            if (this.Sen1StartAtNeedleIndex == value)
            {
                return;
            }

            this.ConfigurationData.Sen1StartAtNeedleIndex = value;
        }
    }

    /// <summary>
    /// Per configuration, whereas SenDistance and SensUsed below are project-level.
    /// </summary>
    public Sen1StartPosition Sen1StartPosition
    {
        get => this.ConfigurationData.Sen1StartPosition;
        set
        {
            if (this.Sen1StartPosition == value)
            {
                return;
            }

            this.ConfigurationData.Sen1StartPosition = value;
        }
    }

    /// <summary>
    /// Stored in ProjectConfigurationData like SensUsed, yet its notification still depends on
    /// ConfigurationData.Changed reporting SenDistance.
    /// </summary>
    public uint SenDistance
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.SenDistance;
        set
        {
            if (this.SenDistance == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.SenDistance = value;
        }
    }

    /// <summary>
    /// A byte in ProjectConfigurationData, limited to 0..255.
    /// </summary>
    public byte SensUsed
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.SensUsed;
        set
        {
            if (this.SensUsed == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.SensUsed = value;
        }
    }

    /// <summary>
    /// Notified on the case of the same name, separately from the one-piece
    /// IsKnittingPieceTransitionKePathDalranix.
    /// </summary>
    public bool IsKnittingPieceTransition2PiecesKePathDalranix
    {
        get => this.ConfigurationData.IsKnittingPieceTransition2PiecesKePathDalranix;
        set
        {
            if (this.IsKnittingPieceTransition2PiecesKePathDalranix == value)
            {
                return;
            }

            this.ConfigurationData.IsKnittingPieceTransition2PiecesKePathDalranix = value;
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.SeparatePatternAreasInstruction.
    /// </summary>
    public SeparatePatternAreasInstruction SeparatePatternAreasInstruction
    {
        get => this.ConfigurationData.SeparatePatternAreasInstruction;
        set
        {
            if (this.SeparatePatternAreasInstruction == value)
            {
                return;
            }

            this.ConfigurationData.SeparatePatternAreasInstruction = value;
        }
    }

    /// <summary>
    /// Key16, compared with Equals, and notified on ConfigurationProperties.SintralPrintKeyRs17.
    /// </summary>
    public Key16 SintralPrintKeyRs17
    {
        get => this.ConfigurationData.SintralPrintKeyRs17;
        set
        {
            if (this.SintralPrintKeyRs17.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralPrintKeyRs17 = value;
        }
    }

    /// <summary>
    /// The only bool setter in this class that goes through UseTransaction; every other bool is
    /// written directly.
    /// </summary>
    public bool UseCarriageSpeedNpj
    {
        get => this.ConfigurationData.UseCarriageSpeedNpj;
        set
        {
            if (this.UseCarriageSpeedNpj == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.UseCarriageSpeedNpj = value);
        }
    }

    /// <summary>
    /// Project-level like UseClamp, yet notified through this instance's ConfigurationData.Changed
    /// on ConfigurationProperties.CombUsage.
    /// </summary>
    public CombUsage CombUsage
    {
        get => this.ParentPatternCollectionViewModel.ProjectConfigurationData.CombUsage;
        set
        {
            if (this.CombUsage == value)
            {
                return;
            }

            this.ParentPatternCollectionViewModel.ProjectConfigurationData.CombUsage = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.CombBySintralPrint.
    /// </summary>
    public bool UseCombFromSintralPrint
    {
        get => this.ConfigurationData.UseCombFromSintralPrint;
        set
        {
            if (this.UseCombFromSintralPrint == value)
            {
                return;
            }

            this.ConfigurationData.UseCombFromSintralPrint = value;
        }
    }

    /// <summary>
    /// The one-piece and two-piece transition Ke values are stored separately, and each has a case
    /// of its own name.
    /// </summary>
    public UnionKeKeyOrId KnittingPieceTransitionKe
    {
        get => this.ConfigurationData.KnittingPieceTransitionKe;
        set
        {
            if (this.KnittingPieceTransitionKe == value)
            {
                return;
            }

            this.ConfigurationData.KnittingPieceTransitionKe = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.KnittingPieceTransitionKe2Pieces.
    /// </summary>
    public UnionKeKeyOrId KnittingPieceTransitionKe2Pieces
    {
        get => this.ConfigurationData.KnittingPieceTransitionKe2Pieces;
        set
        {
            if (this.KnittingPieceTransitionKe2Pieces == value)
            {
                return;
            }

            this.ConfigurationData.KnittingPieceTransitionKe2Pieces = value;
        }
    }

    /// <summary>
    /// Key16, compared with Equals. The two transition function keys are stored and notified
    /// separately.
    /// </summary>
    public Key16 SintralFunctionKnittingPieceTransition
    {
        get => this.ConfigurationData.SintralFunctionKnittingPieceTransition;
        set
        {
            if (this.SintralFunctionKnittingPieceTransition.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralFunctionKnittingPieceTransition = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces.
    /// </summary>
    public Key16 SintralFunctionKnittingPieceTransition2Pieces
    {
        get => this.ConfigurationData.SintralFunctionKnittingPieceTransition2Pieces;
        set
        {
            if (this.SintralFunctionKnittingPieceTransition2Pieces.Equals(value))
            {
                return;
            }

            this.ConfigurationData.SintralFunctionKnittingPieceTransition2Pieces = value;
        }
    }

    /// <summary>
    /// Written directly and notified on the case of the same name.
    /// </summary>
    public bool IsKnittingPieceTransitionModule
    {
        get => this.ConfigurationData.IsKnittingPieceTransitionModule;
        set
        {
            if (this.IsKnittingPieceTransitionModule == value)
            {
                return;
            }

            this.ConfigurationData.IsKnittingPieceTransitionModule = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.IsKnittingPieceTransitionKePathDalranix.
    /// </summary>
    public bool IsKnittingPieceTransitionKePathDalranix
    {
        get => this.ConfigurationData.IsKnittingPieceTransitionKePathDalranix;
        set
        {
            if (this.IsKnittingPieceTransitionKePathDalranix == value)
            {
                return;
            }

            this.ConfigurationData.IsKnittingPieceTransitionKePathDalranix = value;
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.UsedCombThreadType. The one-part
    /// and two-part comb thread Ke values beside it are kept as they are when it changes.
    /// </summary>
    public CombThreadType UsedCombThreadType
    {
        get => this.ConfigurationData.UsedCombThreadType;
        set
        {
            if (this.UsedCombThreadType == value)
            {
                return;
            }

            this.ConfigurationData.UsedCombThreadType = value;
        }
    }

    /// <summary>
    /// Pairs with IsCombThreadTwoPartsKePathDalranix and is notified on its own case.
    /// </summary>
    public bool IsCombThreadOnePartKePathDalranix
    {
        get => this.ConfigurationData.IsCombThreadOnePartKePathDalranix;
        set
        {
            if (this.IsCombThreadOnePartKePathDalranix == value)
            {
                return;
            }

            this.ConfigurationData.IsCombThreadOnePartKePathDalranix = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.KnittingInRacking.
    /// </summary>
    public bool UseKnittingInRacking
    {
        get => this.ConfigurationData.UseKnittingInRacking;
        set
        {
            if (this.UseKnittingInRacking == value)
            {
                return;
            }

            this.ConfigurationData.UseKnittingInRacking = value;
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.UseMiddleRacking.
    /// </summary>
    public bool UseMiddleRacking
    {
        get => this.ConfigurationData.UseMiddleRacking;
        set
        {
            if (this.UseMiddleRacking == value)
            {
                return;
            }

            this.ConfigurationData.UseMiddleRacking = value;
        }
    }

    /// <summary>
    /// The handler notifies this property on ConfigurationProperties.ProtectionRowsUsed, whose name
    /// differs from the property name.
    /// </summary>
    public bool UseProtectionRow
    {
        get => this.ConfigurationData.UseProtectionRow;
        set
        {
            if (this.UseProtectionRow == value)
            {
                return;
            }

            this.ConfigurationData.UseProtectionRow = value;
        }
    }

    /// <summary>
    /// The stored value is in hundredths of the number shown by ValueMsecCForUi: 125 here reads as
    /// 1.25 there.
    /// </summary>
    public ushort ValueMsecC
    {
        get => this.ConfigurationData.ValueMsecC;
        set
        {
            if (this.ValueMsecC == value)
            {
                return;
            }

            // Transactional write. The handler's ValueMsecC case then refreshes both this property
            // and ValueMsecCForUi.
            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueMsecC = value);
        }
    }

    /// <summary>
    /// Converts between the stored ushort and a decimal UI value by a factor of 100. It has no
    /// storage of its own and writes through ValueMsecC, so that setter's guard and transaction
    /// apply too.
    /// </summary>
    public double ValueMsecCForUi
    {
        // Dividing by 100.0 keeps the fraction: 125 gives 1.25, whereas integer division by 100
        // would give 1.
        get => this.ConfigurationData.ValueMsecC / 100.0;
        set
        {
            // An exact double comparison. A UI value such as 1.251 passes it against 1.25, but it
            // rounds back to 125 and is then dropped by the ValueMsecC guard, so nothing is
            // written.
            if (this.ValueMsecCForUi.Equals(value))
            {
                return;
            }

            // Math.Round rounds halves to even by default: 0.125 becomes 12.5 and then 12, while
            // 0.375 becomes 37.5 and then 38. The product must fall within 0..65535, so UI values
            // belong in 0..655.35.
            var newValue = (ushort)Math.Round(value * 100);
            // Assigning through the property instead of ConfigurationData keeps the transaction
            // and the unchanged-value check in one place.
            this.ValueMsecC = newValue;
        }
    }

    /// <summary>
    /// Stored in hundredths like ValueMsecC and written through UseTransaction.
    /// </summary>
    public ushort ValueMsecI
    {
        get => this.ConfigurationData.ValueMsecI;
        set
        {
            if (this.ValueMsecI == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueMsecI = value);
        }
    }

    /// <summary>
    /// The same scaling as ValueMsecCForUi. For example, 0.5 is stored as 50 in ValueMsecI.
    /// </summary>
    public double ValueMsecIForUi
    {
        get => this.ConfigurationData.ValueMsecI / 100.0;
        set
        {
            // As in the other ForUi setters, the double check can pass while the rounded ushort
            // still matches, in which case the ValueMsecI guard stops the write.
            if (this.ValueMsecIForUi.Equals(value))
            {
                return;
            }

            var newValue = (ushort)Math.Round(value * 100);
            this.ValueMsecI = newValue;
        }
    }

    public double MaxValueMsecIForUi
    {
        // Last pattern of order editor would be reseted if act does not exist in order.
        get => this.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.System.VMaxIntarsia ?? 1.0;
    }
    /// <summary>
    /// The same lookup for VMax, with fallback 1.2. The ForUi setters do not clamp against either
    /// bound.
    /// </summary>
    public double ValueVMaxForUi
    {
        // Last pattern of order editor would be reseted if act does not exist in order.
        get => this.PatternCollectionViewModel?.MachineDataViewModel.MachineData.Attrib.System.VMax ?? 1.2;
    }

    /// <summary>
    /// Stored in hundredths and written through UseTransaction. It is notified together with
    /// ValueMsecKForUi.
    /// </summary>
    public ushort ValueMsecK
    {
        get => this.ConfigurationData.ValueMsecK;
        set
        {
            if (this.ValueMsecK == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueMsecK = value);
        }
    }

    /// <summary>
    /// Scales by 100 like the other ForUi properties. A UI value of 2.4 is stored as 240.
    /// </summary>
    public double ValueMsecKForUi
    {
        get => this.ConfigurationData.ValueMsecK / 100.0;
        set
        {
            if (this.ValueMsecKForUi.Equals(value))
            {
                return;
            }

            // The same half-to-even rounding as ValueMsecCForUi applies, and the result must fit a
            // ushort.
            var newValue = (ushort)Math.Round(value * 100);
            this.ValueMsecK = newValue;
        }
    }

    /// <summary>
    /// Stored in hundredths and written through UseTransaction. UseCarriageSpeedNpj is a separate
    /// setting with its own case.
    /// </summary>
    public ushort ValueMsecNpj
    {
        get => this.ConfigurationData.ValueMsecNpj;
        set
        {
            if (this.ValueMsecNpj == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueMsecNpj = value);
        }
    }

    /// <summary>
    /// Scales by 100 and forwards to ValueMsecNpj. The handler's ValueMsecNpj case refreshes both
    /// properties.
    /// </summary>
    public double ValueMsecNpjForUi
    {
        get => this.ConfigurationData.ValueMsecNpj / 100.0;
        set
        {
            if (this.ValueMsecNpjForUi.Equals(value))
            {
                return;
            }

            // Rounded and truncated to ushort exactly like the other ForUi setters.
            var newValue = (ushort)Math.Round(value * 100);
            this.ValueMsecNpj = newValue;
        }
    }

    /// <summary>
    /// Transactional, unlike its sibling ValueNpjP, which is written directly. Both are notified on
    /// their own cases.
    /// </summary>
    public ushort ValueNpjN
    {
        get => this.ConfigurationData.ValueNpjN;
        set
        {
            if (this.ValueNpjN == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNpjN = value);
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck.
    /// </summary>
    public bool KnitTuckWithNonLoopSunkenTuck
    {
        get => this.ConfigurationData.KnitTuckWithNonLoopSunkenTuck;
        set
        {
            if (this.KnitTuckWithNonLoopSunkenTuck == value)
            {
                return;
            }

            this.ConfigurationData.KnitTuckWithNonLoopSunkenTuck = value;
        }
    }

    /// <summary>
    /// Written directly and notified on the case of the same name.
    /// </summary>
    public bool IsBorderFixationForMultipleYarnCarriersPerRow
    {
        get => this.ConfigurationData.IsBorderFixationForMultipleYarnCarriersPerRow;
        set
        {
            if (this.IsBorderFixationForMultipleYarnCarriersPerRow == value)
            {
                return;
            }

            this.ConfigurationData.IsBorderFixationForMultipleYarnCarriersPerRow = value;
        }
    }

    /// <summary>
    /// Written directly and notified on ConfigurationProperties.IsLockYarnAreaFixationWeft.
    /// </summary>
    public bool IsLockYarnAreaFixationWeft
    {
        get => this.ConfigurationData.IsLockYarnAreaFixationWeft;
        set
        {
            if (this.IsLockYarnAreaFixationWeft == value)
            {
                return;
            }

            this.ConfigurationData.IsLockYarnAreaFixationWeft = value;
        }
    }

    /// <summary>
    /// Written directly, whereas ValueNpjN goes through UseTransaction.
    /// </summary>
    public ushort ValueNpjP
    {
        get => this.ConfigurationData.ValueNpjP;
        set
        {
            if (this.ValueNpjP == value)
            {
                return;
            }

            this.ConfigurationData.ValueNpjP = value;
        }
    }

    /// <summary>
    /// Nullable. With == on short?, null equals only null, so changing null to 0 or 0 to null
    /// counts as a change and is written through UseTransaction.
    /// </summary>
    public short? ValueNpk
    {
        get => this.ConfigurationData.ValueNpk;
        set
        {
            if (this.ValueNpk == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNpk = value);
        }
    }

    /// <summary>
    /// Each of the four ValueNpr* directions is a separate short with its own handler case;
    /// CommentNpr belongs to none of them in particular.
    /// </summary>
    public short ValueNprFrontToLeft
    {
        get => this.ConfigurationData.ValueNprFrontToLeft;
        set
        {
            if (this.ValueNprFrontToLeft == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNprFrontToLeft = value);
        }
    }

    /// <summary>
    /// Transactional and notified on ConfigurationProperties.ValueNprFrontToRight.
    /// </summary>
    public short ValueNprFrontToRight
    {
        get => this.ConfigurationData.ValueNprFrontToRight;
        set
        {
            if (this.ValueNprFrontToRight == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNprFrontToRight = value);
        }
    }

    /// <summary>
    /// Transactional and notified on ConfigurationProperties.ValueNprRearToLeft.
    /// </summary>
    public short ValueNprRearToLeft
    {
        get => this.ConfigurationData.ValueNprRearToLeft;
        set
        {
            if (this.ValueNprRearToLeft == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNprRearToLeft = value);
        }
    }

    /// <summary>
    /// Transactional and notified on ConfigurationProperties.ValueNprRearToRight.
    /// </summary>
    public short ValueNprRearToRight
    {
        get => this.ConfigurationData.ValueNprRearToRight;
        set
        {
            if (this.ValueNprRearToRight == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNprRearToRight = value);
        }
    }

    /// <summary>
    /// Nullable like ValueNpk, with the same rule that null and 0 differ.
    /// </summary>
    public short? ValueNpsk
    {
        get => this.ConfigurationData.ValueNpsk;
        set
        {
            if (this.ValueNpsk == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueNpsk = value);
        }
    }

    /// <summary>
    /// A signed short written through UseTransaction and notified on
    /// ConfigurationProperties.ValueWmKP.
    /// </summary>
    public short ValueWmKP
    {
        get => this.ConfigurationData.ValueWmKP;
        set
        {
            if (this.ValueWmKP == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueWmKP = value);
        }
    }

    /// <summary>
    /// A signed short written through UseTransaction and notified on
    /// ConfigurationProperties.ValueWmP.
    /// </summary>
    public short ValueWmP
    {
        get => this.ConfigurationData.ValueWmP;
        set
        {
            if (this.ValueWmP == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.ValueWmP = value);
        }
    }

    /// <summary>
    /// Every YarnLengthControl value and its Description string goes through UseTransaction, except
    /// WorkingMode and WorkingModeDescription, which are written directly. The handler uses
    /// abbreviated ids; this one is YlcCw.
    /// </summary>
    public short YarnLengthControlCorrectionAllWheels
    {
        get => this.ConfigurationData.YarnLengthControlCorrectionAllWheels;
        set
        {
            if (this.YarnLengthControlCorrectionAllWheels == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlCorrectionAllWheels = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcCwD.
    /// </summary>
    public string YarnLengthControlCorrectionAllWheelsDescription
    {
        get => this.ConfigurationData.YarnLengthControlCorrectionAllWheelsDescription;
        set
        {
            if (this.YarnLengthControlCorrectionAllWheelsDescription == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlCorrectionAllWheelsDescription = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcCo.
    /// </summary>
    public short YarnLengthControlCorrectionOriginal
    {
        get => this.ConfigurationData.YarnLengthControlCorrectionOriginal;
        set
        {
            if (this.YarnLengthControlCorrectionOriginal == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlCorrectionOriginal = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcCoD.
    /// </summary>
    public string YarnLengthControlCorrectionOriginalDescription
    {
        get => this.ConfigurationData.YarnLengthControlCorrectionOriginalDescription;
        set
        {
            if (this.YarnLengthControlCorrectionOriginalDescription == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlCorrectionOriginalDescription = value);
        }
    }

    /// <summary>
    /// Unsigned, unlike the other YarnLengthControl numbers, which are short. It is notified on
    /// YlcMdr.
    /// </summary>
    public ushort YarnLengthControlMaxDeviationPerRow
    {
        get => this.ConfigurationData.YarnLengthControlMaxDeviationPerRow;
        set
        {
            if (this.YarnLengthControlMaxDeviationPerRow == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlMaxDeviationPerRow = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcMdrD.
    /// </summary>
    public string YarnLengthControlMaxDeviationPerRowDescription
    {
        get => this.ConfigurationData.YarnLengthControlMaxDeviationPerRowDescription;
        set
        {
            if (this.YarnLengthControlMaxDeviationPerRowDescription == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlMaxDeviationPerRowDescription = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcMdo.
    /// </summary>
    public short YarnLengthControlMinDistanceOriginal
    {
        get => this.ConfigurationData.YarnLengthControlMinDistanceOriginal;
        set
        {
            if (this.YarnLengthControlMinDistanceOriginal == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlMinDistanceOriginal = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcMdoN.
    /// </summary>
    public short YarnLengthControlMinDistanceOriginalChangedNeedles
    {
        get => this.ConfigurationData.YarnLengthControlMinDistanceOriginalChangedNeedles;
        set
        {
            if (this.YarnLengthControlMinDistanceOriginalChangedNeedles == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlMinDistanceOriginalChangedNeedles = value);
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YlcMdoD.
    /// </summary>
    public string YarnLengthControlMinDistanceOriginalDescription
    {
        get => this.ConfigurationData.YarnLengthControlMinDistanceOriginalDescription;
        set
        {
            if (this.YarnLengthControlMinDistanceOriginalDescription == value)
            {
                return;
            }

            TransactionManagerHelper.UseTransaction(TransactionId.ConfigurationProperties,
                () => this.ConfigurationData.YarnLengthControlMinDistanceOriginalDescription = value);
        }
    }

    /// <summary>
    /// Written directly, outside any transaction, and notified on YlcWm.
    /// </summary>
    public YarnLengthControlWorkingMode YarnLengthControlWorkingMode
    {
        get => this.ConfigurationData.YarnLengthControlWorkingMode;
        set
        {
            if (this.YarnLengthControlWorkingMode == value)
            {
                return;
            }

            this.ConfigurationData.YarnLengthControlWorkingMode = value;
        }
    }

    /// <summary>
    /// Written directly like WorkingMode, and notified on YlcWmD.
    /// </summary>
    public string YarnLengthControlWorkingModeDescription
    {
        get => this.ConfigurationData.YarnLengthControlWorkingModeDescription;
        set
        {
            if (this.YarnLengthControlWorkingModeDescription == value)
            {
                return;
            }

            this.ConfigurationData.YarnLengthControlWorkingModeDescription = value;
        }
    }

    /// <summary>
    /// The property is called Instruction but holds a YcCombineKind. It is notified on
    /// ConfigurationProperties.YcCombineInstruction.
    /// </summary>
    public YcCombineKind YcCombineInstruction
    {
        get => this.ConfigurationData.YcCombineInstruction;
        set
        {
            if (this.YcCombineInstruction == value)
            {
                return;
            }

            this.ConfigurationData.YcCombineInstruction = value;
        }
    }

    /// <summary>
    /// A ushort, notified on ConfigurationProperties.YdDistanceFirstYc.
    /// </summary>
    public ushort YdDistanceFirstYc
    {
        get => this.ConfigurationData.YdDistanceFirstYc;
        set
        {
            if (this.YdDistanceFirstYc == value)
            {
                return;
            }

            this.ConfigurationData.YdDistanceFirstYc = value;
        }
    }

    /// <summary>
    /// A ushort, notified on ConfigurationProperties.YdDistanceYcStaggering.
    /// </summary>
    public ushort YdDistanceYcStaggering
    {
        get => this.ConfigurationData.YdDistanceYcStaggering;
        set
        {
            if (this.YdDistanceYcStaggering == value)
            {
                return;
            }

            this.ConfigurationData.YdDistanceYcStaggering = value;
        }
    }

    /// <summary>
    /// A ushort, notified on ConfigurationProperties.YDF, the first case in the switch.
    /// </summary>
    public ushort YDF
    {
        get => this.ConfigurationData.YDF;
        set
        {
            if (this.YDF == value)
            {
                return;
            }

            this.ConfigurationData.YDF = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.YgForOpenNeckKe.
    /// </summary>
    public UnionKeKeyOrId YgForOpenNeckKe
    {
        get => this.ConfigurationData.YgForOpenNeckKe;
        set
        {
            if (this.YgForOpenNeckKe == value)
            {
                return;
            }

            this.ConfigurationData.YgForOpenNeckKe = value;
        }
    }

    /// <summary>
    /// This flag and the seven MultiFabricPieces* settings after it are stored per configuration,
    /// and each maps to a handler case of the same name.
    /// </summary>
    public bool IsMultiFabricPiecesActive
    {
        get => this.ConfigurationData.IsMultiFabricPiecesActive;
        set
        {
            if (this.IsMultiFabricPiecesActive == value)
            {
                return;
            }

            this.ConfigurationData.IsMultiFabricPiecesActive = value;
        }
    }

    /// <summary>
    /// A ushort, so a count of 0 can be stored; no minimum is enforced here.
    /// </summary>
    public ushort MultiFabricPiecesNumberOfRepeats
    {
        get => this.ConfigurationData.MultiFabricPiecesNumberOfRepeats;
        set
        {
            if (this.MultiFabricPiecesNumberOfRepeats == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesNumberOfRepeats = value;
        }
    }

    /// <summary>
    /// The plain distance pair is stored separately from the ByDesign pair below.
    /// </summary>
    public ushort MultiFabricPiecesDistanceFromMiddleNeedles
    {
        get => this.ConfigurationData.MultiFabricPiecesDistanceFromMiddleNeedles;
        set
        {
            if (this.MultiFabricPiecesDistanceFromMiddleNeedles == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesDistanceFromMiddleNeedles = value;
        }
    }

    /// <summary>
    /// Written directly and notified on the case of the same name.
    /// </summary>
    public ushort MultiFabricPiecesDistanceBetweenBordersNeedles
    {
        get => this.ConfigurationData.MultiFabricPiecesDistanceBetweenBordersNeedles;
        set
        {
            if (this.MultiFabricPiecesDistanceBetweenBordersNeedles == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesDistanceBetweenBordersNeedles = value;
        }
    }

    /// <summary>
    /// Part of the ByDesign pair, independent of MultiFabricPiecesDistanceFromMiddleNeedles.
    /// </summary>
    public ushort MultiFabricPiecesByDesignDistanceFromMiddleNeedles
    {
        get => this.ConfigurationData.MultiFabricPiecesByDesignDistanceFromMiddleNeedles;
        set
        {
            if (this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesByDesignDistanceFromMiddleNeedles = value;
        }
    }

    /// <summary>
    /// Written directly and notified on the case of the same name.
    /// </summary>
    public ushort MultiFabricPiecesByDesignDistanceBetweenBordersNeedles
    {
        get => this.ConfigurationData.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles;
        set
        {
            if (this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles = value;
        }
    }

    /// <summary>
    /// Both distance modes share the MultiFabricPieceDistanceMode type but are stored and notified
    /// separately.
    /// </summary>
    public MultiFabricPieceDistanceMode MultiFabricPiecesDistanceMode
    {
        get => this.ConfigurationData.MultiFabricPiecesDistanceMode;
        set
        {
            if (this.MultiFabricPiecesDistanceMode == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesDistanceMode = value;
        }
    }

    /// <summary>
    /// Notified on ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode.
    /// </summary>
    public MultiFabricPieceDistanceMode MultiFabricPiecesByDesignDistanceMode
    {
        get => this.ConfigurationData.MultiFabricPiecesByDesignDistanceMode;
        set
        {
            if (this.MultiFabricPiecesByDesignDistanceMode == value)
            {
                return;
            }

            this.ConfigurationData.MultiFabricPiecesByDesignDistanceMode = value;
        }
    }

    /// <summary>
    /// Unsubscribes from ConfigurationData.Changed, so the data object no longer holds a delegate
    /// to this instance and later data changes no longer reach the handler. It then drops every
    /// ConfigurationChanged subscriber. The properties still read and write afterwards, but no
    /// notification follows.
    /// </summary>
    public override void Cleanup()
    {
        this.ConfigurationData.Changed -= this.OnConfigurationChanged;
        // Removes the handlers other objects added, so nothing is fired to them through this
        // instance any more.
        this.configurationChangedEvent.Clear();
    }

    /// <summary>
    /// An empty override of the base method; a language change causes no notification from this
    /// class.
    /// </summary>
    public override void ChangeLanguage()
    {
    }

    #endregion

    /// <summary>
    /// Runs for each change the data object reports. It turns the ConfigurationProperties id into
    /// PropertyChanged for the matching property through the expression form of OnPropertyChanged,
    /// so renaming a property without updating its lambda fails to build. Ids with no case raise no
    /// PropertyChanged but still reach the two steps after the switch.
    /// </summary>
    private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
    {
        // Several ids differ from the property they notify, for example ProtectionRowsUsed for
        // UseProtectionRow and the Ylc* abbreviations. A new property therefore needs both an enum
        // member and a case here.
        switch (e.Argument)
        {
            // A getter read here returns the value already stored, because the data object reports
            // the change after storing it.
            case ConfigurationProperties.YDF:
                this.OnPropertyChanged(() => this.YDF);
                break;
            case ConfigurationProperties.StitchLengthInMM:
                this.OnPropertyChanged(() => this.IsStitchLengthInMM);
                break;
            case ConfigurationProperties.S0YOnMcStart:
                this.OnPropertyChanged(() => this.DoS0YOnMcStart);
                break;
            case ConfigurationProperties.S0YBeforeMcStop:
                this.OnPropertyChanged(() => this.DoS0YBeforeMcStop);
                break;
            case ConfigurationProperties.MessageTextMcStop:
                this.OnPropertyChanged(() => this.MessageTextMcStop);
                break;
            case ConfigurationProperties.FurtherCommands:
                this.OnPropertyChanged(() => this.FurtherCommands);
                break;

            case ConfigurationProperties.GroupTransferRows:
                this.OnPropertyChanged(() => this.DoGroupTransferRows);
                break;
            case ConfigurationProperties.MinimizeSintralByFunction:
                this.OnPropertyChanged(() => this.DoMinimizeSintralByFunction);
                break;
            case ConfigurationProperties.CycleSwitchInSintralSetup2:
                this.OnPropertyChanged(() => this.CycleSwitchInSintralSetup2);
                break;

            // Msec value ids notify both the stored ushort and the ForUi double. The ForUi getter
            // is derived from the same field, so bindings to either one must refresh.
            case ConfigurationProperties.ValueMsecK:
                this.OnPropertyChanged(() => this.ValueMsecK);
                this.OnPropertyChanged(() => this.ValueMsecKForUi);
                break;
            case ConfigurationProperties.MsecKRows:
                this.OnPropertyChanged(() => this.MsecKRows);
                break;
            case ConfigurationProperties.CommentMsecK:
                this.OnPropertyChanged(() => this.CommentMsecK);
                break;

            // ValueMsecI is notified together with ValueMsecIForUi, for the same reason as
            // ValueMsecK.
            case ConfigurationProperties.ValueMsecI:
                this.OnPropertyChanged(() => this.ValueMsecI);
                this.OnPropertyChanged(() => this.ValueMsecIForUi);
                break;
            case ConfigurationProperties.CommentMsecI:
                this.OnPropertyChanged(() => this.CommentMsecI);
                break;

            // ValueMsecC is notified together with ValueMsecCForUi.
            case ConfigurationProperties.ValueMsecC:
                this.OnPropertyChanged(() => this.ValueMsecC);
                this.OnPropertyChanged(() => this.ValueMsecCForUi);
                break;
            case ConfigurationProperties.CommentMsecC:
                this.OnPropertyChanged(() => this.CommentMsecC);
                break;

            case ConfigurationProperties.UseCarriageSpeedNpj:
                this.OnPropertyChanged(() => this.UseCarriageSpeedNpj);
                break;

            // ValueMsecNpj is notified together with ValueMsecNpjForUi.
            case ConfigurationProperties.ValueMsecNpj:
                this.OnPropertyChanged(() => this.ValueMsecNpj);
                this.OnPropertyChanged(() => this.ValueMsecNpjForUi);
                break;
            case ConfigurationProperties.CommentMsecNpj:
                this.OnPropertyChanged(() => this.CommentMsecNpj);
                break;

            // The nullable ValueNpk has a single case, whether the new value is null or a number.
            case ConfigurationProperties.ValueNpk:
                this.OnPropertyChanged(() => this.ValueNpk);
                break;
            case ConfigurationProperties.CommentNpk:
                this.OnPropertyChanged(() => this.CommentNpk);
                break;

            case ConfigurationProperties.ValueNpsk:
                this.OnPropertyChanged(() => this.ValueNpsk);
                break;
            case ConfigurationProperties.CommentNpsk:
                this.OnPropertyChanged(() => this.CommentNpsk);
                break;

            // Each NPR direction maps to exactly one property, so only the changed direction is
            // refreshed.
            case ConfigurationProperties.ValueNprRearToRight:
                this.OnPropertyChanged(() => this.ValueNprRearToRight);
                break;
            case ConfigurationProperties.ValueNprRearToLeft:
                this.OnPropertyChanged(() => this.ValueNprRearToLeft);
                break;
            case ConfigurationProperties.ValueNprFrontToRight:
                this.OnPropertyChanged(() => this.ValueNprFrontToRight);
                break;
            case ConfigurationProperties.ValueNprFrontToLeft:
                this.OnPropertyChanged(() => this.ValueNprFrontToLeft);
                break;
            case ConfigurationProperties.CommentNpr:
                this.OnPropertyChanged(() => this.CommentNpr);
                break;

            case ConfigurationProperties.ValueWmP:
                this.OnPropertyChanged(() => this.ValueWmP);
                break;
            case ConfigurationProperties.CommentWmP:
                this.OnPropertyChanged(() => this.CommentWmP);
                break;

            case ConfigurationProperties.ValueWmKP:
                this.OnPropertyChanged(() => this.ValueWmKP);
                break;
            case ConfigurationProperties.CommentWmKP:
                this.OnPropertyChanged(() => this.CommentWmKP);
                break;

            case ConfigurationProperties.Sen1StartPosition:
                this.OnPropertyChanged(() => this.Sen1StartPosition);
                break;
            case ConfigurationProperties.Sen1StartAtNeedleIndex:
                this.OnPropertyChanged(() => this.Sen1StartAtNeedleIndex);
                break;
            // SensUsed and SenDistance live in ProjectConfigurationData, yet their notifications
            // arrive here through this instance's ConfigurationData.Changed like all others.
            case ConfigurationProperties.SensUsed:
                this.OnPropertyChanged(() => this.SensUsed);
                break;
            case ConfigurationProperties.SenDistance:
                this.OnPropertyChanged(() => this.SenDistance);
                break;

            case ConfigurationProperties.KnitYgHomeKe:
                this.OnPropertyChanged(() => this.KnitYgHomeKe);
                break;
            case ConfigurationProperties.YgForOpenNeckKe:
                this.OnPropertyChanged(() => this.YgForOpenNeckKe);
                break;

            // ProtectionRowsUsed is the id for UseProtectionRow.
            case ConfigurationProperties.ProtectionRowsUsed:
                this.OnPropertyChanged(() => this.UseProtectionRow);
                break;
            case ConfigurationProperties.ProtectionRowWithCombKe:
                this.OnPropertyChanged(() => this.ProtectionRowWithCombKe);
                break;
            case ConfigurationProperties.ProtectionRowWithoutCombKe:
                this.OnPropertyChanged(() => this.ProtectionRowWithoutCombKe);
                break;
            case ConfigurationProperties.ProtectionRowColorKey:
                this.OnPropertyChanged(() => this.ProtectionRowColorKey);
                break;
            case ConfigurationProperties.ProtectionRowKnotKe:
                this.OnPropertyChanged(() => this.ProtectionRowKnotKe);
                break;

            case ConfigurationProperties.ReducedCombHooks:
                this.OnPropertyChanged(() => this.CanReducedCombHooks);
                break;

            case ConfigurationProperties.ClampingDisableAfterKnitIn:
                this.OnPropertyChanged(() => this.IsClampingDisableAfterKnitIn);
                break;

            case ConfigurationProperties.UsedCombThreadType:
                this.OnPropertyChanged(() => this.UsedCombThreadType);
                break;
            case ConfigurationProperties.CombThreadOnePartKe:
                this.OnPropertyChanged(() => this.CombThreadOnePartKe);
                break;
            case ConfigurationProperties.CombThreadTwoPartsKe:
                this.OnPropertyChanged(() => this.CombThreadTwoPartsKe);
                break;

            // KnitInBeforeStartByKind is the id for the project-level KnitInBeforeStart.
            case ConfigurationProperties.KnitInBeforeStartByKind:
                this.OnPropertyChanged(() => this.KnitInBeforeStart);
                break;
            case ConfigurationProperties.KnitInOnePartKe:
                this.OnPropertyChanged(() => this.KnitInOnePartKe);
                break;
            case ConfigurationProperties.KnitInTwoPartsKe:
                this.OnPropertyChanged(() => this.KnitInTwoPartsKe);
                break;
            case ConfigurationProperties.KnitInBetweenPartsKe:
                this.OnPropertyChanged(() => this.KnitInBetweenPartsKe);
                break;

            case ConfigurationProperties.SintralPrintKeyRs17:
                this.OnPropertyChanged(() => this.SintralPrintKeyRs17);
                break;
            // CombBySintralPrint is the id for UseCombFromSintralPrint.
            case ConfigurationProperties.CombBySintralPrint:
                this.OnPropertyChanged(() => this.UseCombFromSintralPrint);
                break;
            // CombUsage is project-level but is announced by this configuration's data event.
            case ConfigurationProperties.CombUsage:
                this.OnPropertyChanged(() => this.CombUsage);
                break;

            case ConfigurationProperties.SeparatePatternAreasInstruction:
                this.OnPropertyChanged(() => this.SeparatePatternAreasInstruction);
                break;
            case ConfigurationProperties.DifferentStichLengthOnRows:
                this.OnPropertyChanged(() => this.CanHaveDifferentStichLengthOnRow);
                break;
            case ConfigurationProperties.DifferentStichLengthShapeEdge:
                this.OnPropertyChanged(() => this.CanHaveDifferentStichLengthShapeEdge);
                break;
            case ConfigurationProperties.ValueNpjP:
                this.OnPropertyChanged(() => this.ValueNpjP);
                break;
            case ConfigurationProperties.ValueNpjN:
                this.OnPropertyChanged(() => this.ValueNpjN);
                break;

            // The spelling SwitchOf in the id maps to IsSwitchOffFabriceSensorOnW0.
            case ConfigurationProperties.SwitchOfFabriceSensorOnW0:
                this.OnPropertyChanged(() => this.IsSwitchOffFabriceSensorOnW0);
                break;
            case ConfigurationProperties.YcCombineInstruction:
                this.OnPropertyChanged(() => this.YcCombineInstruction);
                break;

            case ConfigurationProperties.AdditionalDistanceForYcCorrection:
                this.OnPropertyChanged(() => this.AdditionalDistanceForYcCorrection);
                break;

            case ConfigurationProperties.KnittingInRackingCollect:
                this.OnPropertyChanged(() => this.KnittingInRackingCollect);
                break;
            case ConfigurationProperties.KnittingInRackingShiftNeedleAction:
                this.OnPropertyChanged(() => this.CanShiftNeedleActionWhileKnitInRacking);
                break;
            case ConfigurationProperties.KnittingInRacking:
                this.OnPropertyChanged(() => this.UseKnittingInRacking);
                break;

            // The Ylc ids map as follows: Wm to working mode, Cw to correction all wheels, Mdr to
            // max deviation per row, Co to correction original and Mdo to min distance original. A
            // trailing D marks the description string, and N marks the changed-needles value.
            case ConfigurationProperties.YlcWm:
                this.OnPropertyChanged(() => this.YarnLengthControlWorkingMode);
                break;
            case ConfigurationProperties.YlcWmD:
                this.OnPropertyChanged(() => this.YarnLengthControlWorkingModeDescription);
                break;
            case ConfigurationProperties.YlcCw:
                this.OnPropertyChanged(() => this.YarnLengthControlCorrectionAllWheels);
                break;
            case ConfigurationProperties.YlcCwD:
                this.OnPropertyChanged(() => this.YarnLengthControlCorrectionAllWheelsDescription);
                break;
            case ConfigurationProperties.YlcMdr:
                this.OnPropertyChanged(() => this.YarnLengthControlMaxDeviationPerRow);
                break;
            case ConfigurationProperties.YlcMdrD:
                this.OnPropertyChanged(() => this.YarnLengthControlMaxDeviationPerRowDescription);
                break;
            case ConfigurationProperties.YlcCo:
                this.OnPropertyChanged(() => this.YarnLengthControlCorrectionOriginal);
                break;
            case ConfigurationProperties.YlcCoD:
                this.OnPropertyChanged(() => this.YarnLengthControlCorrectionOriginalDescription);
                break;
            case ConfigurationProperties.YlcMdo:
                this.OnPropertyChanged(() => this.YarnLengthControlMinDistanceOriginal);
                break;
            case ConfigurationProperties.YlcMdoN:
                this.OnPropertyChanged(() => this.YarnLengthControlMinDistanceOriginalChangedNeedles);
                break;
            case ConfigurationProperties.YlcMdoD:
                this.OnPropertyChanged(() => this.YarnLengthControlMinDistanceOriginalDescription);
                break;

            case ConfigurationProperties.EqualizeRackingOnStroke:
                this.OnPropertyChanged(() => this.DoEqualizeRackingOnStroke);
                break;
            case ConfigurationProperties.EqualizeRackingOnStrokeInSingleBedKnitting:
                this.OnPropertyChanged(() => this.EqualizeRackingOnStrokeInSingleBedKnitting);
                break;
            case ConfigurationProperties.UseMiddleRacking:
                this.OnPropertyChanged(() => this.UseMiddleRacking);
                break;
            case ConfigurationProperties.OptimizeStrokeOnTechRun:
                this.OnPropertyChanged(() => this.DoOptimizeStrokeOnTechRun);
                break;
            case ConfigurationProperties.OptimizeStrokeOnSecondTechRun:
                this.OnPropertyChanged(() => this.DoOptimizeStrokeOnSecondTechRun);
                break;

            // YdOptimized is the id for DoOptimizeYd.
            case ConfigurationProperties.YdOptimized:
                this.OnPropertyChanged(() => this.DoOptimizeYd);
                break;
            case ConfigurationProperties.YdDistanceFirstYc:
                this.OnPropertyChanged(() => this.YdDistanceFirstYc);
                break;
            case ConfigurationProperties.YdDistanceYcStaggering:
                this.OnPropertyChanged(() => this.YdDistanceYcStaggering);
                break;
            case ConfigurationProperties.IkatNeedleCountForSystemSplit:
                this.OnPropertyChanged(() => this.IkatNeedleCountForSystemSplit);
                break;
            case ConfigurationProperties.FloatBindingDistance:
                this.OnPropertyChanged(() => this.FloatBindingDistance);
                break;
            // AllowOneNeedlePickUp is the id for CanPickUpOneNeedle.
            case ConfigurationProperties.AllowOneNeedlePickUp:
                this.OnPropertyChanged(() => this.CanPickUpOneNeedle);
                break;
            case ConfigurationProperties.JacquardIntarsiaStartKe:
                this.OnPropertyChanged(() => this.JacquardIntarsiaStartKe);
                break;
            case ConfigurationProperties.JacquardBlockStartKe:
                this.OnPropertyChanged(() => this.JacquardBlockStartKe);
                break;
            case ConfigurationProperties.JacquardBlockEndKe:
                this.OnPropertyChanged(() => this.JacquardBlockEndKe);
                break;
            case ConfigurationProperties.SintralFunctionBeforeStartKey:
                this.OnPropertyChanged(() => this.SintralFunctionBeforeStartKey);
                break;
            case ConfigurationProperties.SintralFunctionCombTheadKey:
                this.OnPropertyChanged(() => this.SintralFunctionCombTheadKey);
                break;
            case ConfigurationProperties.SintralFunctionCombThead2PieceKey:
                this.OnPropertyChanged(() => this.SintralFunctionCombThead2PieceKey);
                break;
            case ConfigurationProperties.SintralFunctionTransferKey:
                this.OnPropertyChanged(() => this.SintralFunctionTransferKey);
                break;
            case ConfigurationProperties.ProtectionRowColor2Key:
                this.OnPropertyChanged(() => this.ProtectionRowColor2Key);
                break;
            case ConfigurationProperties.IsCombThreadOnePartKePathDalranix:
                this.OnPropertyChanged(() => this.IsCombThreadOnePartKePathDalranix);
                break;
            case ConfigurationProperties.IsCombThreadTwoPartsKePathDalranix:
                this.OnPropertyChanged(() => this.IsCombThreadTwoPartsKePathDalranix);
                break;
            case ConfigurationProperties.IsClampingAtCastOff:
                this.OnPropertyChanged(() => this.IsClampingAtCastOff);
                break;
            // UseClamp reads from ProjectConfigurationData, so the value raised here is whatever
            // the parent collection holds at that moment.
            case ConfigurationProperties.UseClamp:
                this.OnPropertyChanged(() => this.UseClamp);
                break;
            case ConfigurationProperties.KnittingPieceTransitionKe:
                this.OnPropertyChanged(() => this.KnittingPieceTransitionKe);
                break;
            case ConfigurationProperties.KnittingPieceTransitionKe2Pieces:
                this.OnPropertyChanged(() => this.KnittingPieceTransitionKe2Pieces);
                break;
            case ConfigurationProperties.SintralFunctionKnittingPieceTransition:
                this.OnPropertyChanged(() => this.SintralFunctionKnittingPieceTransition);
                break;
            case ConfigurationProperties.SintralFunctionKnittingPieceTransition2Pieces:
                this.OnPropertyChanged(() => this.SintralFunctionKnittingPieceTransition2Pieces);
                break;
            case ConfigurationProperties.IsKnittingPieceTransitionModule:
                this.OnPropertyChanged(() => this.IsKnittingPieceTransitionModule);
                break;
            case ConfigurationProperties.IsKnittingPieceTransitionKePathDalranix:
                this.OnPropertyChanged(() => this.IsKnittingPieceTransitionKePathDalranix);
                break;
            case ConfigurationProperties.IsKnittingPieceTransition2PiecesKePathDalranix:
                this.OnPropertyChanged(() => this.IsKnittingPieceTransition2PiecesKePathDalranix);
                break;
            case ConfigurationProperties.KnitTuckWithNonLoopSunkenTuck:
                this.OnPropertyChanged(() => this.KnitTuckWithNonLoopSunkenTuck);
                break;
            case ConfigurationProperties.IsBorderFixationForMultipleYarnCarriersPerRow:
                this.OnPropertyChanged(() => this.IsBorderFixationForMultipleYarnCarriersPerRow);
                break;
            case ConfigurationProperties.IsLockYarnAreaFixationWeft:
                this.OnPropertyChanged(() => this.IsLockYarnAreaFixationWeft);
                break;
            // The multi-fabric ids use the property names unchanged.
            case ConfigurationProperties.IsMultiFabricPiecesActive:
                this.OnPropertyChanged(() => this.IsMultiFabricPiecesActive);
                break;
            case ConfigurationProperties.MultiFabricPiecesNumberOfRepeats:
                this.OnPropertyChanged(() => this.MultiFabricPiecesNumberOfRepeats);
                break;
            case ConfigurationProperties.MultiFabricPiecesDistanceFromMiddleNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceFromMiddleNeedles);
                break;
            case ConfigurationProperties.MultiFabricPiecesDistanceBetweenBordersNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceBetweenBordersNeedles);
                break;
            case ConfigurationProperties.MultiFabricPiecesByDesignDistanceFromMiddleNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceFromMiddleNeedles);
                break;
            case ConfigurationProperties.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles:
                this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles);
                break;
            case ConfigurationProperties.MultiFabricPiecesByDesignDistanceMode:
                this.OnPropertyChanged(() => this.MultiFabricPiecesByDesignDistanceMode);
                break;
            case ConfigurationProperties.MultiFabricPiecesDistanceMode:
                this.OnPropertyChanged(() => this.MultiFabricPiecesDistanceMode);
                break;
        }

        // Fired after PropertyChanged, so ConfigurationChanged handlers run once bindings have
        // been told. It sends a new EventArgs with the same id instead of passing e on, and it
        // fires even for ids that have no case above.
        this.configurationChangedEvent.FireEvent(this, new EventArgs<ConfigurationProperties>(e.Argument));
        // The parent collection receives the original event args last. The ?. skips this forward
        // when no parent is set.
        this.ParentPatternCollectionViewModel?.OnConfigurationPropertyChanged(this, e);
    }
}
