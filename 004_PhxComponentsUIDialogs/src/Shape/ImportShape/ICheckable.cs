using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using Dalranix.Cps.DataBasics;
using Dalranix.Cps.Dialogs.Communication;
using Dalranix.Cps.Dialogs.Communication.FilePresentation;
using Dalranix.Cps.Dialogs.Panel.Shape;
using Dalranix.Cps.DialogsUtilities;
using Dalranix.Cps.KnittingDomain.Common;
using Dalranix.Cps.KnittingDomain.PatternBase;
using Dalranix.Cps.WhatColor;
using Phx.Components.VmControlList;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.Dialogs.Pattern.ApplyShapes;
using Phx.Components.UI.Dialogs.Common.InputImageFiles;
using Phx.Components.UI.Dialogs.Common.CustomVisualHints;

namespace Phx.Components.UI.Dialogs.Shape.ImportShape
{
    /// <summary>
    /// Nullable, so an item can show a third, undecided state besides checked and unchecked, as in
    /// a parent whose children are mixed.
    /// </summary>
    public interface ICheckable { bool? IsChecked { get; set; } }
}
