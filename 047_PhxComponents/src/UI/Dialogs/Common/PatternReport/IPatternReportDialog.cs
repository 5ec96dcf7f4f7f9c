/*
 * Declares a pattern report dialog contract and an enum of statistic item kinds; Init takes the
 * pattern project view model, a title and a predicate, and SelectedItems returns a
 * SelectedPatternReportItems.
 */
using System;
using System.Runtime.InteropServices;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.UI.Dialogs.Common.PatternReport;

[Guid("9437F608-0FE9-4447-A3ED-F21AC1B838F0")]
public interface IPatternReportDialog : IDialogBase, ICleanup, IHotKeyClient
{
    /// <summary>
    /// The Func receives one single pattern view model and returns a bool, so the caller supplies
    /// the availability rule.
    /// </summary>
    void Init(IPatternProjectDataViewModel patternProjectDataViewModel, string title, Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction);

    SelectedPatternReportItems SelectedItems { get; }
}

/// <summary>
/// Thirteen members, numbered 0 (YG) to 12 (MA) in declaration order.
/// </summary>
public enum StatisticItemType
{
    YG,
    YarnFeeding,
    TakeDown,
    YarnCarriers,
    StitchLength,
    Speed,
    CycleCounters,
    Racking,
    Fournisseur,
    PresserFoot,
    NeedleData,
    CA,
    MA
}
