/*
 * Exposes, as bindable dependency properties of a content control, a set of switches, image
 * sources and commands for a global status with front and rear variants, for deleting it and for
 * showing or hiding sub items, plus a translation dictionary. The class holds no logic of its own:
 * no property has a change callback, coercion or validation, so the values take effect only
 * through whatever template, style or binding reads them. Each public property is a plain wrapper
 * over GetValue and SetValue, which matters because WPF bindings and styles set the dependency
 * property directly and never call these accessors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid
{
    /// <summary>
    /// No DefaultStyleKey override is made, so unless a Style is set, the default style key stays
    /// that of ContentControl.
    /// </summary>
    public class TableStructure : ContentControl
    {
        #region DependencyProperties
        /// <summary>
        /// No default metadata is given, so the translation dictionary is null until set or bound.
        /// </summary>
        public static readonly DependencyProperty TranslationProperty = DependencyProperty.Register(nameof(Translation), typeof(Phx.TranslationDictionary), typeof(TableStructure));

        /// <summary>
        /// Every bool switch in this block defaults to false, so each feature is off unless turned
        /// on explicitly.
        /// </summary>
        public static readonly DependencyProperty IsSupportGlobalStatusProperty = DependencyProperty.Register(nameof(IsSupportGlobalStatus), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSupportOnlyDeleteGlobalStatusProperty = DependencyProperty.Register(nameof(IsSupportOnlyDeleteGlobalStatus), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSupportSubItemsProperty = DependencyProperty.Register(nameof(IsSupportSubItems), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsSupportGlobalStatusFrontAndRearProperty = DependencyProperty.Register(nameof(IsSupportGlobalStatusFrontAndRear), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDefaultGlobalStateActiveProperty = DependencyProperty.Register(nameof(IsDefaultGlobalStateActive), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDefaultGlobalStateRearActiveProperty = DependencyProperty.Register(nameof(IsDefaultGlobalStateRearActive), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsRemoveGlobalStatusActiveProperty = DependencyProperty.Register(nameof(IsRemoveGlobalStatusActive), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        public static readonly DependencyProperty IsRemoveGlobalStatusRearActiveProperty = DependencyProperty.Register(nameof(IsRemoveGlobalStatusRearActive), typeof(bool), typeof(TableStructure), new PropertyMetadata(false));

        /// <summary>
        /// Image sources have no default and stay null until set; front and rear, default and
        /// delete each get their own image.
        /// </summary>
        public static readonly DependencyProperty GlobalStateDefaultImageSourceProperty = DependencyProperty.Register(nameof(GlobalStateDefaultImageSource), typeof(ImageSource), typeof(TableStructure));

        public static readonly DependencyProperty GlobalStateDefaultRearImageSourceProperty = DependencyProperty.Register(nameof(GlobalStateDefaultRearImageSource), typeof(ImageSource), typeof(TableStructure));

        public static readonly DependencyProperty GlobalStateDeleteImageSourceProperty = DependencyProperty.Register(nameof(GlobalStateDeleteImageSource), typeof(ImageSource), typeof(TableStructure));

        public static readonly DependencyProperty GlobalStateDeleteRearImageSourceProperty = DependencyProperty.Register(nameof(GlobalStateDeleteRearImageSource), typeof(ImageSource), typeof(TableStructure));

        /// <summary>
        /// Command properties default to null; the class never executes them itself, so nothing
        /// happens unless a template or binding invokes them.
        /// </summary>
        public static readonly DependencyProperty GlobalStateDefaultCommandProperty = DependencyProperty.Register(nameof(GlobalStateDefaultCommand), typeof(ICommand), typeof(TableStructure));

        public static readonly DependencyProperty GlobalStateRearDefaultCommandProperty = DependencyProperty.Register(nameof(GlobalStateRearDefaultCommand), typeof(ICommand), typeof(TableStructure));

        public static readonly DependencyProperty GlobalStateDeleteCommandProperty = DependencyProperty.Register(nameof(GlobalStateDeleteCommand), typeof(ICommand), typeof(TableStructure));

        public static readonly DependencyProperty GlobalStateRearDeleteCommandProperty = DependencyProperty.Register(nameof(GlobalStateRearDeleteCommand), typeof(ICommand), typeof(TableStructure));

        /// <summary>
        /// Commands for showing and hiding all sub items, stored apart from IsSupportSubItems,
        /// which only carries the flag.
        /// </summary>
        public static readonly DependencyProperty ShowAllSubItemsCommandProperty = DependencyProperty.Register(nameof(ShowAllSubItemsCommand), typeof(ICommand), typeof(TableStructure));

        public static readonly DependencyProperty HideAllSubItemsCommandProperty = DependencyProperty.Register(nameof(HideAllSubItemsCommand), typeof(ICommand), typeof(TableStructure));
        #endregion

        #region Public Properties

        public ICommand GlobalStateDefaultCommand
        {
            get => (ICommand)GetValue(GlobalStateDefaultCommandProperty);
            set => SetValue(GlobalStateDefaultCommandProperty, value);
        }

        public ImageSource GlobalStateDefaultImageSource
        {
            get => (ImageSource)GetValue(GlobalStateDefaultImageSourceProperty);
            set => SetValue(GlobalStateDefaultImageSourceProperty, value);
        }

        public ImageSource GlobalStateDefaultRearImageSource
        {
            get => (ImageSource)GetValue(GlobalStateDefaultRearImageSourceProperty);
            set => SetValue(GlobalStateDefaultRearImageSourceProperty, value);
        }

        public ICommand GlobalStateDeleteCommand
        {
            get => (ICommand)GetValue(GlobalStateDeleteCommandProperty);
            set => SetValue(GlobalStateDeleteCommandProperty, value);
        }

        public ImageSource GlobalStateDeleteImageSource
        {
            get => (ImageSource)GetValue(GlobalStateDeleteImageSourceProperty);
            set => SetValue(GlobalStateDeleteImageSourceProperty, value);
        }

        public ImageSource GlobalStateDeleteRearImageSource
        {
            get => (ImageSource)GetValue(GlobalStateDeleteRearImageSourceProperty);
            set => SetValue(GlobalStateDeleteRearImageSourceProperty, value);
        }

        public ICommand GlobalStateRearDefaultCommand
        {
            get => (ICommand)GetValue(GlobalStateRearDefaultCommandProperty);
            set => SetValue(GlobalStateRearDefaultCommandProperty, value);
        }

        public ICommand GlobalStateRearDeleteCommand
        {
            get => (ICommand)GetValue(GlobalStateRearDeleteCommandProperty);
            set => SetValue(GlobalStateRearDeleteCommandProperty, value);
        }

        public ICommand HideAllSubItemsCommand
        {
            get => (ICommand)GetValue(HideAllSubItemsCommandProperty);
            set => SetValue(HideAllSubItemsCommandProperty, value);
        }

        /// <summary>
        /// Front default-state switch; its rear counterpart IsDefaultGlobalStateRearActive is
        /// stored independently.
        /// </summary>
        public bool IsDefaultGlobalStateActive
        {
            get => (bool)GetValue(IsDefaultGlobalStateActiveProperty);
            set => SetValue(IsDefaultGlobalStateActiveProperty, value);
        }

        public bool IsDefaultGlobalStateRearActive
        {
            get => (bool)GetValue(IsDefaultGlobalStateRearActiveProperty);
            set => SetValue(IsDefaultGlobalStateRearActiveProperty, value);
        }

        /// <summary>
        /// Front delete-state switch; it is not linked to IsDefaultGlobalStateActive, so both can
        /// be true at once.
        /// </summary>
        public bool IsRemoveGlobalStatusActive
        {
            get => (bool)GetValue(IsRemoveGlobalStatusActiveProperty);
            set => SetValue(IsRemoveGlobalStatusActiveProperty, value);
        }

        public bool IsRemoveGlobalStatusRearActive
        {
            get => (bool)GetValue(IsRemoveGlobalStatusRearActiveProperty);
            set => SetValue(IsRemoveGlobalStatusRearActiveProperty, value);
        }

        public bool IsSupportGlobalStatus
        {
            get => (bool)GetValue(IsSupportGlobalStatusProperty);
            set => SetValue(IsSupportGlobalStatusProperty, value);
        }

        /// <summary>
        /// Stored separately from IsSupportGlobalStatus; the class enforces no relation between the
        /// two.
        /// </summary>
        public bool IsSupportOnlyDeleteGlobalStatus
        {
            get => (bool)GetValue(IsSupportOnlyDeleteGlobalStatusProperty);
            set => SetValue(IsSupportOnlyDeleteGlobalStatusProperty, value);
        }

        /// <summary>
        /// The rear images and commands are stored whether or not this switch is set.
        /// </summary>
        public bool IsSupportGlobalStatusFrontAndRear
        {
            get => (bool)GetValue(IsSupportGlobalStatusFrontAndRearProperty);
            set => SetValue(IsSupportGlobalStatusFrontAndRearProperty, value);
        }

        public bool IsSupportSubItems
        {
            get => (bool)GetValue(IsSupportSubItemsProperty);
            set => SetValue(IsSupportSubItemsProperty, value);
        }

        public ICommand ShowAllSubItemsCommand
        {
            get => (ICommand)GetValue(ShowAllSubItemsCommandProperty);
            set => SetValue(ShowAllSubItemsCommandProperty, value);
        }

        /// <summary>
        /// Typed as Phx.TranslationDictionary; the dependency property system rejects a value of
        /// another type passed to SetValue.
        /// </summary>
        public Phx.TranslationDictionary Translation
        {
            get => (Phx.TranslationDictionary)GetValue(TranslationProperty);
            set => SetValue(TranslationProperty, value);
        }

        #endregion
    }
}
