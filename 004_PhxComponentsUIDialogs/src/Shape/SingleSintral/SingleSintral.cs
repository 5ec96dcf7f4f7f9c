using Phx.Components.VmControlList;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.ArtistDatabase;
using Dalranix.Cps.DynamicTemplates.Interfactes;
using Dalranix.Cps.TranslationMemories;
using System.Windows;
using Dalranix.Cps.Dialogs;
using Dalranix.Cps.Dialogs.Communication.FilePresentation;
using Phx.Components.UI.Dialogs.Utilities;
using Phx.Components.UI.Dialogs.Common.ColorPalette;
using Dalranix.Cps.MachinesModel;
using Dalranix.Cps.Common;
using Dalranix.Cps.DialogsUtilities;
using Phx.Components.UI.Dialogs.Common.ImageSelection;

namespace Phx.Components.UI.Dialogs.Shape.SingleSintral
{
}
