/*
 * Declares a knitting element selector contract that is configured through allowed element types
 * and subtypes, visibility flags and folder Guids, together with Init and LoadFolder calls. The
 * choice comes back as KeyOrId, a nullable UnionKeKeyOrId, and SelectionChanged passes each new
 * value, which may be null. IsPatternElementSelected and IsColorArrangementSelected report the
 * kind of the choice, and their Initially variants are settable. View exposes a WPF
 * FrameworkElement.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Common.KnittingElementSelector;

[Guid("3F85313F-1D32-4A71-88C2-F018022CAF6F")]
public interface IKnittingElementSelectorDialog : IDialogBase, ICleanup, IHotKeyClient
{
    IList<ModuleTypes> AllowedKnittingElementTypes { get; set; }

    bool ShowPatternElements { get; set; }

    bool ShowColorArrangements { get; set; }

    IList<ModuleSubTypes> AllowedKnittingElementSubTypes { get; set; }

    bool IsKnittingElementFromDataBase { get; }

    UnionKeKeyOrId? KeyOrId { get; set; }

    Guid LastDataBaseFolder { get; set; }

    bool ShowEmptyEntry { get; set; }

    FrameworkElement View { get; }

    Guid VisibleRootId { get; set; }

    Guid FolderId { get; set; }

    bool IsAutomaticAllowed { get; set; }

    bool DoFilterLocalKnittingElementsByUsed { get; set; }

    bool IsPatternElementSelected { get; }

    bool IsColorArrangementSelected { get; }

    bool IsPatternElementSelectedInitially { get; set; }

    bool IsColorArrangementSelectedInitially { get; set; }

    string? CurrentFolderPath { get; set; }

    bool IsBreadcrumbVisible { get; set; }

    /// <summary>
    /// The event is declared nullable: with no handlers attached it is null, so an implementer must
    /// check it before raising it.
    /// </summary>
    event EventHandler<UnionKeKeyOrId?>? SelectionChanged;

    void LoadFolder();

    bool ShowLocalElements { get; set; }

    void Init(IPatternProjectDataViewModel patternProjectDataViewModel);
}
