/*
 * Wraps one symbol item for a button in the symbol tabs. It carries the symbol, the shared select
 * command that receives this wrapper on a click, and a highlight flag. The owning view model's
 * change handler sets IsSelected, and a notification is raised only on a real change. The symbol
 * can be swapped from inside the assembly, which always notifies.
 */
using System.Diagnostics;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols
{
    /// <summary>
    /// The debugger shows the DebuggerDisplay text below instead of the type name.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class SymbolWrapperViewModel : BindingBase
    {
        private bool isSelected;
        /// <summary>
        /// Null is allowed; the owner's highlight update skips wrappers whose symbol is null.
        /// </summary>
        private ISymbolItemViewModel symbolViewModel;

        /// <summary>
        /// The command is stored as given, usually the owner's shared one; assigning the field
        /// directly raises no notification during construction.
        /// </summary>
        public SymbolWrapperViewModel(ActionCommand<SymbolWrapperViewModel> selectSymbolCommand, ISymbolItemViewModel symbolViewModel)
        {
            this.symbolViewModel = symbolViewModel;
            SelectSymbolCommand = selectSymbolCommand;
        }

        public string DebuggerDisplay
        {
            get { return $"{nameof(SymbolWrapperViewModel)} {nameof(SymbolViewModel)} : {SymbolViewModel}"; }
        }

        public ISymbolItemViewModel SymbolViewModel
        {
            get
            {
                return symbolViewModel;
            }
            // Raises a notification even when the same item is assigned again, because there is no
            // equality check.
            internal set
            {
                symbolViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public ActionCommand<SymbolWrapperViewModel> SelectSymbolCommand { get; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                // Skipping equal values avoids a notification on every attribute change, since the
                // owner reassigns IsSelected for each wrapper each time.
                if (IsSelected != value)
                {
                    isSelected = value;
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
