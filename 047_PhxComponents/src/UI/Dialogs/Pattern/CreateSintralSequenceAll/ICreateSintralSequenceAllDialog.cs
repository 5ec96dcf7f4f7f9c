/*
 * Declares a dialog for creating Sintral sequences, set up from one pattern collection view model.
 */
using System.Runtime.InteropServices;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Pattern.CreateSintralSequenceAll
{
    [Guid("09F6BAA1-EB76-42F8-B64A-B9B395D0D546")]
    public interface ICreateSintralSequenceAllDialog : IDialogBase, ICleanup, IHotKeyClient
    {
        void Init(IPatternCollectionViewModel patternCollectionViewModel);
    }
}
