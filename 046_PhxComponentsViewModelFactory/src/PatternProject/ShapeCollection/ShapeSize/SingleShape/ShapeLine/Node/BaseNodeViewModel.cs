using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <seealso cref="Phx.Components.UI.BasicControls.BaseClasses.BindingBase" />
    /// <seealso cref="Phx.Components.Infrastructure.ICleanup" />
    public abstract class BaseNodeViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNodeViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="defaultShapeLineValuesViewModel">The default shape line values view model.</param>
        /// <exception cref="System.Exception">No ShapeElement assinged to this ShapeLine</exception>
        protected BaseNodeViewModel(TableItemShapeLineViewModel parentViewModel, IDefaultShapeLineValuesViewModel defaultShapeLineValuesViewModel)
        {
            // A null defaults view model throws, because every fallback value is read from it.
            if (defaultShapeLineValuesViewModel == null)
            {
                throw new Exception("No ShapeElement assinged to this ShapeLine");
            }
            ParentViewModel = parentViewModel;
            this.DefaultShapeLineValuesViewModel = defaultShapeLineValuesViewModel;
            if (ParentViewModel.IsSubLine)
            {
                // Looked up once during construction. If the main line is not present yet,
                // MainLine stays null for the life of this node.
                MainLine = ParentViewModel.ParentViewModel.GetMainLine(ParentViewModel);
            }
        }

        /// <summary>
        /// Gets the repository collection view model.
        /// </summary>
        internal IRepositoryCollectionViewModel RepositoryCollectionViewModel =>
            ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.ParentViewModel.RepositoryCollectionViewModel;

        /// <summary>
        /// Gets the default shape line values view model.
        /// </summary>
        internal IDefaultShapeLineValuesViewModel DefaultShapeLineValuesViewModel { get; }

        /// <summary>
        /// Gets the main line.
        /// </summary>
        [CanBeNull] internal TableItemShapeLineViewModel MainLine { get; }

        /// <summary>
        /// The line view model that owns this node. Its DataItem holds the stored values.
        /// </summary>
        internal TableItemShapeLineViewModel ParentViewModel { get; }

        /// <inheritdoc />
        public virtual void Cleanup()
        {
            // This handler is never attached in the shown code, so removing it does nothing when
            // it was never added.
            DefaultShapeLineValuesViewModel.ItemChanged -= OnDefaultValuesChanged;
        }

        /// <summary>
        /// Changes the language.
        /// </summary>
        internal void ChangeLanguage()
        {
            // Raises a change for Translation so bound texts are read again in the new language.
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Should the property changed be fired, because the MainLine has also property defaultValue changed or parentViewModel.
        /// Variant with value and one propertyChanged
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="propertyChanged"></param>
        /// <returns></returns>
        protected bool ShouldPropertyChangedByMainLineChanged<T>(T? value, Action propertyChanged) where T : struct
        {
            // A null value means the property inherits from the main line or the defaults, so a
            // change there changes what it shows. Returns true only in that case.
            if (value == null)
            {
                propertyChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Should the property changed be fired, because the MainLine has also property defaultValue changed or parentViewModel.
        /// Variant with value and 2 propertyChanged
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value">The value.</param>
        /// <param name="propertyChanged">The property changed.</param>
        /// <param name="property2Changed">The property2 changed.</param>
        /// <returns></returns>
        protected bool ShouldPropertyChangedByMainLineChanged<T>(T? value, Action propertyChanged, Action property2Changed) where T : struct
        {
            // The same as the one-callback overload, but two properties that depend on the
            // inherited value are notified.
            if (value == null)
            {
                propertyChanged();
                property2Changed();
                return true;
            }
            return false;
        }

        internal abstract void OnDefaultValuesChanged(object sender, EventArgs<DefaultShapeLineValueProperties> e);
    }
}
