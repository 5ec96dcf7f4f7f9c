using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
namespace Phx.Components.UI.BasicControls.Helpers.PopupConfig
{
    /// <summary>
    /// shows one button for executing an action
    /// </summary>
    public class PopupConfigPartActionButton : PopupConfigPartBase
    {
        private string buttonImage;
        private bool showButton = true;

        public PopupConfigPartActionButton()
        {
            // Each part type uses its own group name, so parts of the same type share one column
            // width across rows.
            SharedSizeGroup = "PopupConfigPartActionButton";
        }

        public ActionCommand ButtonCommand { get; set; }

        public string ToolTipText { get; set; }

        public bool ShowButton
        {
            get => showButton;
            set
            {
                // Notification is raised only when the value actually changes.
                if (showButton != value)
                {
                    showButton = value;
                    OnAutoPropertyChanged(nameof(ShowButton));
                }
            }
        }

        public string ButtonImage
        {
            get => buttonImage;
            set
            {
                if (buttonImage != value)
                {
                    buttonImage = value;
                    OnAutoPropertyChanged(nameof(ButtonImage));
                }
            }
        }
    }
    /// <summary>
    /// Base class for all popup config elements that should be displayed besides each other.
    /// For horizontal alignment each channel has its own shared size group, so the inherited classes must define theirs in their constructor
    /// So to make the alignment work all items need to have the same sharedsizegroup, so don't define this directly in the derived classes
    /// </summary>
    public abstract class PopupConfigPartBase : BindingBase
    {
        /// <summary>
        /// Parts have no IsEnabled equality check, so every assignment raises a notification, even
        /// one that keeps the same value.
        /// </summary>
        private bool isEnabled = true;
        private string sharedSizeGroup;
        /// <summary>
        /// Left at the enum default, which is Visibility.Visible, so a new part is shown.
        /// </summary>
        private Visibility visibility;
        /// <summary>
        /// HorizontalAlignment is a plain property without notification, so it must be set before
        /// the view reads it.
        /// </summary>
        protected PopupConfigPartBase() => HorizontalAlignment = HorizontalAlignment.Stretch;

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public bool IsEnabled
        {
            get => this.isEnabled;
            set
            {
                this.isEnabled = value;
                OnAutoPropertyChanged(nameof(IsEnabled));
            }
        }

        public string SharedSizeGroup
        {
            get => this.sharedSizeGroup;
            set
            {
                this.sharedSizeGroup = value;
                OnAutoPropertyChanged(nameof(SharedSizeGroup));
            }
        }

        public string Tag { get; set; }

        public Visibility Visibility
        {
            get => this.visibility;
            set
            {
                this.visibility = value;
                OnAutoPropertyChanged(nameof(Visibility));
            }
        }
    }
    public class PopupConfigPartCheckBox : PopupConfigPartBase
    {
        private bool isChecked;

        /// <summary>
        /// The initial state is written to the field, so construction raises no notification.
        /// </summary>
        public PopupConfigPartCheckBox(bool isChecked)
        {
            SharedSizeGroup = "PopupConfigPartCheckBox";
            this.isChecked = isChecked;
        }

        public bool IsChecked
        {
            get => this.isChecked;
            set
            {
                if (isChecked != value)
                {
                    this.isChecked = value;
                    OnAutoPropertyChanged(nameof(IsChecked));
                }
            }
        }
    }
    /// <summary>
    /// shows color picker
    /// </summary>
    public class PopupConfigPartColorPicker : PopupConfigPartBase
    {
        private Color initialColor;
        private Color selectedColor;

        public PopupConfigPartColorPicker()
        {
            SharedSizeGroup = "PopupConfigPartColorPicker";
        }

        public Color InitialColor
        {
            get => this.initialColor;
            set
            {
                this.initialColor = value;
                OnAutoPropertyChanged(nameof(InitialColor));
            }
        }

        public Color SelectedColor
        {
            get => this.selectedColor;
            set
            {
                this.selectedColor = value;
                OnAutoPropertyChanged(nameof(SelectedColor));
            }
        }
    }
    /// <summary>
    /// shows a combobox for selecting one item out of a list
    /// </summary>
    public class PopupConfigPartComboBox : PopupConfigPartBase
    {
        private object selectedItem;
        private bool showAsPopupConfig;

        public PopupConfigPartComboBox()
        {
            SharedSizeGroup = "PopupConfigPartComboBox";
            this.showAsPopupConfig = false;
        }

        /// <summary>
        /// Fields are assigned directly, so an initial selection raises neither PropertyChanged nor
        /// SelectedItemChanged.
        /// </summary>
        public PopupConfigPartComboBox(IEnumerable items, object selectedItem = null)
        {
            SharedSizeGroup = "PopupConfigPartComboBox";
            this.showAsPopupConfig = false;
            this.Items = items;
            this.selectedItem = selectedItem;
        }

        /// <summary>
        /// Items raises no notification, so it must be filled before the combobox is shown.
        /// </summary>
        public IEnumerable Items { get; set; }

        public object SelectedItem
        {
            get => this.selectedItem;
            set
            {
                // This is a reference comparison on object, so a newly boxed value type counts as
                // a change even when it holds an equal value.
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;
                    OnAutoPropertyChanged(nameof(SelectedItem));
                    // The event fires after PropertyChanged and passes null EventArgs, so handlers
                    // must not read their second argument.
                    SelectedItemChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Limits IsDropDownOpen to true and sets IsEditable to false.
        /// In this mode the ComboBox has the same behavior as any other popup config part
        /// </summary>
        public bool ShowAsPopupConfig
        {
            get => this.showAsPopupConfig;
            set
            {
                this.showAsPopupConfig = value;
                OnAutoPropertyChanged(nameof(ShowAsPopupConfig));
            }
        }

        public event EventHandler SelectedItemChanged;
    }
    /// <summary>
    /// A part that contains a custom ContentControl to display user defined content
    /// </summary>
    public class PopupConfigPartContentControl : PopupConfigPartBase
    {
        private ContentControl content;

        public PopupConfigPartContentControl()
        {
            SharedSizeGroup = "PopupConfigPartContentControl";
        }

        /// <summary>
        /// The contained element must implement a DataContext which needs to a <IPhxPopupContentContainer>.
        /// </summary>
        /// <param name="content"></param>
        public PopupConfigPartContentControl(ContentControl content)
        {
            SharedSizeGroup = "PopupConfigPartContentControl";
            // The content is stored as given; a null argument leaves Content null.
            this.content = content;
        }

        public ContentControl Content
        {
            get => this.content;
            set
            {
                if (this.content != value)
                {
                    this.content = value;
                    OnAutoPropertyChanged(nameof(Content));
                }
            }
        }
    }
    /// <summary>
    /// Simple image
    /// </summary>
    public class PopupConfigPartImage : PopupConfigPartBase
    {
        /// <summary>
        /// Width and height default to 16 by 16 unless they are set.
        /// </summary>
        private double height = 16.0;
        private double width = 16.0;
        private Brush drawingBrush;
        private bool isUsed;

        public PopupConfigPartImage(Brush brush = null)
        {
            SharedSizeGroup = "PopupConfigPartImage";
            this.drawingBrush = brush;
        }

        public Brush Brush
        {
            get => this.drawingBrush;
            set
            {
                this.drawingBrush = value;
                OnAutoPropertyChanged(nameof(Brush));
            }
        }

        public bool IsUsed
        {
            get => isUsed;
            set
            {
                isUsed = value;
                OnAutoPropertyChanged(nameof(IsUsed));
            }
        }

        public double Width
        {
            get => width;
            set
            {
                width = value;
                OnAutoPropertyChanged(nameof(Width));
            }
        }

        public double Height
        {
            get => height;
            set
            {
                height = value;
                OnAutoPropertyChanged(nameof(Height));
            }
        }

        /// <summary>
        /// DrawingBrush for viewing SpotcolorPatch in PopupConfig
        /// </summary>
        public bool IsColorPatch { get; set; } = false;
    }
    /// <summary>
    /// numbers for usage in Popup Config
    /// </summary>
    public class PopupConfigPartNumberControl : PopupConfigPartBase
    {
        /// <summary>
        /// With the parameterless constructor the range is 0 to int.MaxValue.
        /// </summary>
        private int maximum = int.MaxValue;
        private int minimum;
        private int value;

        public PopupConfigPartNumberControl()
        {
            SharedSizeGroup = "PopupConfigPartNumberControl";
        }

        public PopupConfigPartNumberControl(int value, int minimum, int maximum)
        {
            SharedSizeGroup = "PopupConfigPartNumberControl";
            this.value = value;
            this.minimum = minimum;
            this.maximum = maximum;
        }

        /// <summary>
        /// No setter clamps Value into the Minimum to Maximum range or checks that Minimum does not
        /// exceed Maximum.
        /// </summary>
        public int Value
        {
            get => this.value;
            set
            {
                if (value != this.value)
                {
                    this.value = value;
                    OnAutoPropertyChanged(nameof(Value));
                }
            }
        }

        public int Minimum
        {
            get => this.minimum;
            set
            {
                if (value != this.minimum)
                {
                    this.minimum = value;
                    OnAutoPropertyChanged(nameof(Minimum));
                }
            }
        }

        public int Maximum
        {
            get => this.maximum;
            set
            {
                if (value != this.maximum)
                {
                    this.maximum = value;
                    OnAutoPropertyChanged(nameof(Maximum));
                }
            }
        }
    }
    public class PopupConfigPartRadioButton : PopupConfigPartBase
    {
        private bool isChecked;

        public PopupConfigPartRadioButton(bool isChecked, string groupName)
        {
            SharedSizeGroup = "PopupConfigPartRadioButton";
            this.isChecked = isChecked;
            // GroupName is set once here and raises no notification.
            GroupName = groupName;
        }
        /// <summary>
        /// The UI shows the checked value, the view model doesn't care about the other options for the same grouping
        /// </summary>
        public bool IsChecked
        {
            get => this.isChecked;
            set
            {
                // Unlike the checkbox part, this setter raises a notification on every assignment,
                // even one with an unchanged value.
                this.isChecked = value;
                OnAutoPropertyChanged(nameof(IsChecked));
            }
        }
        /// <summary>
        /// The PopupConfigPartConstants.GroupName is collected by the popupconfig view model, the radiobuttons don't know this value in code before setting.
        /// Apparently it doesn't work to use binding overwise
        /// </summary>
        public string GroupName { get; set; }
    }
    /// <summary>
    /// simple spacer without content
    /// </summary>
    public class PopupConfigPartSpacer : PopupConfigPartBase
    {
        private double width;

        /// <summary>
        /// No SharedSizeGroup is assigned, so a spacer stays out of every shared column and takes
        /// only its own width.
        /// </summary>
        public PopupConfigPartSpacer(double width)
        {
            this.width = width;
        }

        public double Width
        {
            get => width;
            set
            {
                width = value;
                OnAutoPropertyChanged(nameof(Width));
            }
        }
    }
    /// <summary>
    /// shows a text element
    /// </summary>
    public class PopupConfigPartTextBlock : PopupConfigPartBase
    {
        private bool isItalic;
        private string text = string.Empty;

        public PopupConfigPartTextBlock(string text)
        {
            SharedSizeGroup = "PopupConfigPartTextBlock";
            // The argument replaces the empty default, so passing null leaves Text null.
            this.text = text;
        }

        public string Text
        {
            get => text;
            set
            {
                // String inequality compares contents, so assigning an equal string raises
                // nothing.
                if (text != value)
                {
                    text = value;
                    OnAutoPropertyChanged(nameof(Text));
                }
            }
        }

        public bool IsItalic
        {
            get => isItalic;
            set
            {
                if (isItalic != value)
                {
                    isItalic = value;
                    OnAutoPropertyChanged(nameof(IsItalic));
                }
            }
        }
    }
    /// <summary>
    /// Shows a one line editable text field
    /// </summary>
    public class PopupConfigPartTextBox : PopupConfigPartBase
    {
        private string text = string.Empty;

        public PopupConfigPartTextBox(string text)
        {
            SharedSizeGroup = "PopupConfigPartTextBox";
            this.text = text;
        }

        public string Text
        {
            get => text;
            set
            {
                if (text != value)
                {
                    text = value;
                    OnAutoPropertyChanged(nameof(Text));
                }
            }
        }
    }
    /// <summary>
    /// Displays a part in a row of the popup config.
    /// </summary>
    public class PopupConfigRowContainerItem : BindingBase
    {
        private Brush background;
        private bool isChecked;
        /// <summary>
        /// Rows start enabled.
        /// </summary>
        private bool isEnable = true;
        private PopupConfigRowContainerItem toolTip;
        private Visibility visibility;
        /// <summary>
        /// a second Config if no toolTip exists. The view model checks for the existence before setting alternative, items won't change anymore
        /// </summary>
        public PopupConfigRowContainerItem Alternative { get; set; }

        /// <summary>
        /// When no Alternative is set, this falls back to the row's own Parts, so a binding always
        /// gets a list.
        /// </summary>
        public IList<PopupConfigPartBase> AlternativeParts
        {
            get
            {
                if (Alternative != null)
                {
                    return Alternative.Parts;
                }

                return Parts;
            }
        }

        public ICommand ApplyCommand { get; set; }

        public Brush Background
        {
            get => this.background;
            set
            {
                this.background = value;
                OnAutoPropertyChanged(nameof(Background));
            }
        }

        public ICommand CloseCommand { get; set; }
        /// <summary>
        /// can contain an Popup Config object that helps defining the popup config
        /// </summary>
        public object HelperObject { get; set; }

        public bool IsChecked
        {
            get => this.isChecked;
            set
            {
                if (IsChecked != value)
                {
                    this.isChecked = value;
                    OnAutoPropertyChanged(nameof(IsChecked));
                }
            }
        }
        /// <summary>
        /// overrides all parts disabling, usefull if only one element for this popup config exists, so the text is not needed anymore
        /// </summary>
        public bool IsEnable
        {
            get => this.isEnable;
            set
            {
                if (IsEnable != value)
                {
                    this.isEnable = value;
                    OnAutoPropertyChanged(nameof(IsEnable));
                }
            }
        }
        /// <summary>
        /// for determination of the style in the itemtemplate PopupConfigRowContainerItemTemplate
        /// </summary>
        public bool IsToolTip { get; set; }

        /// <summary>
        /// Parts is a plain List without collection notifications, so it should be filled before
        /// the row is displayed.
        /// </summary>
        public IList<PopupConfigPartBase> Parts { get; } = new List<PopupConfigPartBase>();

        public PopupConfigRowContainerItem ToolTip
        {
            get => toolTip;
            set
            {
                if (ToolTip != value)
                {
                    this.toolTip = value;
                    // Only the newly assigned item is marked; a replaced tooltip item keeps
                    // IsToolTip set to true.
                    if (toolTip != null)
                    {
                        // This is set before the change notification, so a template selected on
                        // IsToolTip already sees the flag.
                        toolTip.IsToolTip = true;
                    }
                    OnAutoPropertyChanged(nameof(ToolTip));
                }
            }
        }

        /// <summary>
        /// When no ToolTip is set, this falls back to the row's own Parts.
        /// </summary>
        public IList<PopupConfigPartBase> ToolTipParts
        {
            get
            {
                if (ToolTip != null)
                {
                    return ToolTip.Parts;
                }

                return Parts;
            }
        }

        public Visibility Visibility
        {
            get => this.visibility;
            set
            {
                if (Visibility != value)
                {
                    this.visibility = value;
                    OnAutoPropertyChanged(nameof(Visibility));
                }
            }
        }
    }
}
