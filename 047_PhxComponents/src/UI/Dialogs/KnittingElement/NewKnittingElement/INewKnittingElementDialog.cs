/*
 * Declares a dialog for creating a knitting element. It is set up with a default module type,
 * either globally or for local use with a pattern project view model. Afterwards the chosen module
 * and knitting-element types, and up to four kinds of element data, are read back through get-only
 * properties.
 */
using System.Runtime.InteropServices;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.KnittingElement.NewKnittingElement
{
    [Guid("97599C0F-6782-4684-A24A-F3EDC29AB8F5")]
    public interface INewKnittingElementDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        /// <summary>
        /// The four data properties are not nullable here, so which one holds the created element
        /// depends on the chosen types.
        /// </summary>
        IColorArrangementData ColorArrangementData { get; }
        IModuleData ModuleData { get; }
        IModuleArrangementData ModuleArrangementData { get; }
        IPatternElementData PatternElementData { get; }
        ModuleTypes SelectedModuleType { get; }
        KnittingElementTypes SelectedKnittingElementType { get; }
        void Init(ModuleTypes defaultType);
        /// <summary>
        /// Same as Init but also binds the dialog to one pattern project view model.
        /// </summary>
        void InitForLocalUsage(IPatternProjectDataViewModel patternProjectDataViewModel, ModuleTypes defaultType);
    }
}
