/*
 * Tracks which document window is active and exposes, for binding, its 16-pixel icon path and a
 * display name for the title. Assigning CurrentDocumentViewModelBase checks the runtime interface
 * of the document. It picks the one inner view model that document carries (module, pattern
 * element, color arrangement, module arrangement, single pattern or Mc Jacquard temporary), stores
 * it in the matching property and nulls the other five. Each of these properties raises its own
 * change notification, and the setter then raises one for SourceName, which joins the names of the
 * non-null references. Cleanup drops all references.
 */
using System.Windows.Controls;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.Base.BasicControls.RelayCommandBase;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl
{
    /// <summary>
    /// ActiveDocumentWindowTitleControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ActiveDocumentWindowTitleControl : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ActiveDocumentWindowTitleControl()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// View model for the document manager window title.
    /// </summary>
    public class ActiveDocumentWindowTitleControlViewModel : BindingBase, ICleanup
    {        
        /// <summary>
        /// After the CurrentDocumentViewModelBase setter runs, at most one of the six active view
        /// model fields below is non-null; which one depends on the interface type of the document.
        /// </summary>
        IDocumentWindowViewModelBase                                                currentDocumentViewModelBase;
        ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel     currentActiveSinglePatternDataViewModel;
        ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel                currentActivePatternElementLocalViewModel;
        ViewModelFactory.PatternProject.RepositoryCollection.Elements.IModuleViewModelBase                    currentActiveModuleViewModelBase;
        ViewModelFactory.PatternProject.ColorArrangeElementCollection.IColorArrangementLocalViewModel         currentActiveColorArrangementViewModel;
        ViewModelFactory.PatternProject.KnittingArrangeElementCollection.IModuleArrangementLocalViewModel     currentActiveModuleArrangementLocalViewModel;
        ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementMcJacquardLocalTemporaryViewModel currentActiveMcJacquardLocalTemporaryViewModel;

        /// <summary>
        /// Returns the current active module view view model.
        /// </summary>
        public ViewModelFactory.PatternProject.RepositoryCollection.Elements.IModuleViewModelBase CurrentActiveModuleViewModelBase
        {
            get => currentActiveModuleViewModelBase;
            private set
            {
                // Interface-typed operands compare by reference, so a change notification is
                // raised only when a different object or null is assigned, not when the same one
                // is set again.
                if(CurrentActiveModuleViewModelBase != value)
                {
                    currentActiveModuleViewModelBase = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the current active pattern element view view model.
        /// </summary>
        public ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementLocalViewModel CurrentActivePatternElementLocalViewModel
        {
            get => currentActivePatternElementLocalViewModel;
            private set
            {
                // Set only from the pattern element branch of the document setter, taking the
                // element held in edit mode; other branches and Cleanup reset it to null.
                if (CurrentActivePatternElementLocalViewModel != value)
                {
                    currentActivePatternElementLocalViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the current active color arrangement element view view model.
        /// </summary>
        public ViewModelFactory.PatternProject.ColorArrangeElementCollection.IColorArrangementLocalViewModel CurrentActiveColorArrangementViewModel
        {
            get => currentActiveColorArrangementViewModel;
            private set
            {
                // Set only from the color arrangement branch of the document setter; every other
                // branch and Cleanup reset it to null.
                if (CurrentActiveColorArrangementViewModel != value)
                {
                    currentActiveColorArrangementViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current active module arrangement local view model.
        /// </summary>
        public ViewModelFactory.PatternProject.KnittingArrangeElementCollection.IModuleArrangementLocalViewModel CurrentActiveModuleArrangementLocalViewModel
        {
            get => currentActiveModuleArrangementLocalViewModel;
            private set
            {
                // Set only from the module arrangement branch of the document setter; every other
                // branch and Cleanup reset it to null.
                if(CurrentActiveModuleArrangementLocalViewModel != value)
                {
                    currentActiveModuleArrangementLocalViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current active pattern element Mc Jacquard local temporary view model. (This is the one for the CADBridgedUnmanagedView)
        /// </summary>
        public ViewModelFactory.PatternProject.PatternElementCollection.IPatternElementMcJacquardLocalTemporaryViewModel CurrentActiveMcJacquardLocalTemporaryViewModel
        {
            get => currentActiveMcJacquardLocalTemporaryViewModel;
            private set
            {
                // Set only from the Jacquard branch of the document setter, taking its Mc Jacquard
                // unmanaged view model; every other branch and Cleanup reset it to null.
                if (CurrentActiveMcJacquardLocalTemporaryViewModel != value)
                {
                    currentActiveMcJacquardLocalTemporaryViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns the current active single pattern data view model.
        /// </summary>
        public ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel CurrentActiveSinglePatternDataViewModel
        {
            get => currentActiveSinglePatternDataViewModel;
            private set
            {
                // Set only from the pattern view branch of the document setter; every other branch
                // and Cleanup reset it to null.
                if (CurrentActiveSinglePatternDataViewModel != value)
                {
                    currentActiveSinglePatternDataViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Returns or sets the current document view model.
        /// </summary>
        public IDocumentWindowViewModelBase CurrentDocumentViewModelBase
        {
            get => currentDocumentViewModelBase;
            // This setter has no equality check and raises no notification for itself. Every
            // assignment re-runs the type switch and always ends by raising SourceName.
            set
            {
                currentDocumentViewModelBase = value;
                // The icon path follows the document; a null document gives a null ImageSource.
                ImageSource = currentDocumentViewModelBase?.Icon16;

                // Type patterns are tried from top to bottom, so if a document implemented more
                // than one of these interfaces, the earlier case would win. For example, a
                // document that is both a pattern element view and a pattern view would fill only
                // CurrentActivePatternElementLocalViewModel. A null document matches no type
                // pattern and falls to default.
                switch (currentDocumentViewModelBase)
                {
                    case IDocumentWindowModuleViewViewModel moduleViewViewModel:
                        CurrentActiveModuleViewModelBase = moduleViewViewModel.ModuleViewModelBase;
                        CurrentActivePatternElementLocalViewModel = null;
                        CurrentActiveSinglePatternDataViewModel = null;
                        CurrentActiveColorArrangementViewModel = null;
                        CurrentActiveModuleArrangementLocalViewModel = null;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = null;
                        break;

                    case IDocumentWindowPatternElementViewViewModelBase patternElementViewViewModel:
                        CurrentActivePatternElementLocalViewModel = patternElementViewViewModel.PatternElementLocalInEditModeViewModel;
                        CurrentActiveModuleViewModelBase = null;
                        CurrentActiveSinglePatternDataViewModel = null;
                        CurrentActiveColorArrangementViewModel = null;
                        CurrentActiveModuleArrangementLocalViewModel = null;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = null;
                        break;

                    case IDocumentWindowCaViewViewModel caViewViewModel:
                        CurrentActiveColorArrangementViewModel = caViewViewModel.ColorArrangementLocalViewModel;
                        CurrentActiveModuleViewModelBase = null;
                        CurrentActiveSinglePatternDataViewModel = null;
                        CurrentActivePatternElementLocalViewModel = null;
                        CurrentActiveModuleArrangementLocalViewModel = null;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = null;
                        break;

                    case IDocumentWindowMaViewViewModel maViewViewModel:
                        CurrentActiveColorArrangementViewModel = null;
                        CurrentActiveModuleViewModelBase = null;
                        CurrentActiveSinglePatternDataViewModel = null;
                        CurrentActivePatternElementLocalViewModel = null;
                        CurrentActiveModuleArrangementLocalViewModel = maViewViewModel.ModuleArrangementLocalViewModel;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = null;
                        break;

                    case IDocumentWindowPatternViewViewModelBase patternViewViewModel:
                        CurrentActiveSinglePatternDataViewModel = patternViewViewModel.SinglePatternDataViewModel;
                        CurrentActivePatternElementLocalViewModel = null;
                        CurrentActiveModuleViewModelBase = null;
                        CurrentActiveColorArrangementViewModel = null;
                        CurrentActiveModuleArrangementLocalViewModel = null;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = null;
                        break;

                    case IDocumentWindowJacquardViewViewModel jacquardViewViewModel:
                        CurrentActiveSinglePatternDataViewModel = null;
                        CurrentActivePatternElementLocalViewModel = null;
                        CurrentActiveModuleViewModelBase = null;
                        CurrentActiveColorArrangementViewModel = null;
                        CurrentActiveModuleArrangementLocalViewModel = null;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = jacquardViewViewModel.PatternElementMcJacquardUnmanagedViewModel;
                        break;

                    // Any other document type, null included, clears all six references, so
                    // SourceName becomes empty; ImageSource still holds whatever Icon16 gave.
                    default:
                        CurrentActiveSinglePatternDataViewModel = null;
                        CurrentActivePatternElementLocalViewModel = null;
                        CurrentActiveModuleViewModelBase = null;
                        CurrentActiveModuleArrangementLocalViewModel = null;
                        CurrentActiveColorArrangementViewModel = null;
                        CurrentActiveMcJacquardLocalTemporaryViewModel = null;
                        break;
                }

                // When no document is active, every reference and the icon path are null after
                // this block, so the title shows no icon and an empty name.
                if(currentDocumentViewModelBase == null)
                {
                    CurrentActiveSinglePatternDataViewModel = null;
                    CurrentActivePatternElementLocalViewModel = null;
                    CurrentActiveModuleViewModelBase = null;
                    CurrentActiveModuleArrangementLocalViewModel = null;
                    CurrentActiveColorArrangementViewModel = null;
                    CurrentActiveMcJacquardLocalTemporaryViewModel = null;

                    ImageSource = null;
                }

                // SourceName is computed from the six references and has no setter, so bindings
                // learn its new value only through this explicit notification. It is raised once,
                // after all references are settled.
                OnPropertyChanged(() => SourceName);
            }
        }

        string imageSource;
        /// <summary>
        /// Gets or sets the image source (16x16)
        /// </summary>
        public string ImageSource
        {
            get => imageSource;
            // This setter has no equality check, so each assignment raises a notification even
            // when the value is unchanged.
            set
            {
                imageSource = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Returns the documents source name.
        /// </summary>
        public string SourceName
        {
            get
            {
                // The order of this array fixes the order of the parts in the joined name.
                string[] names = new string[6]
                {
                    CurrentActiveModuleViewModelBase?.Name,
                    CurrentActivePatternElementLocalViewModel?.Name,
                    CurrentActiveColorArrangementViewModel?.Name,
                    CurrentActiveModuleArrangementLocalViewModel?.Name,
                    CurrentActiveSinglePatternDataViewModel?.Name,
                    CurrentActiveMcJacquardLocalTemporaryViewModel?.Name
                };

                // Null, empty and whitespace-only names are dropped before joining. With a module
                // name "Body" and all others null the result is "Body"; two names "A" and "B" give
                // "A - B"; with no names it is an empty string.
                return string.Join(" - ", names.Where(name => !string.IsNullOrWhiteSpace(name)));
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Cleanup()
        {
            // The document field is cleared directly, so the switch, the ImageSource update and
            // the SourceName notification in its setter do not run. The six references go through
            // their setters and notify for each one that was non-null.
            currentDocumentViewModelBase = null;
            CurrentActiveModuleViewModelBase = null;
            CurrentActivePatternElementLocalViewModel = null;
            CurrentActiveSinglePatternDataViewModel = null;
            CurrentActiveColorArrangementViewModel = null;
            CurrentActiveModuleArrangementLocalViewModel = null;
            CurrentActiveMcJacquardLocalTemporaryViewModel = null;
        }
    }
}
