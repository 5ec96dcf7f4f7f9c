/*
 * Pairs a grading sub-control that only declares two bindable values with a view model holding a
 * stitch density width and height. The control's values are a co-dependent width defaulting to 0.0
 * and a co-dependence flag defaulting to false. The view model clamps both densities to at least
 * 1.0, fires StitchDensityChanged when either one changes, and derives a hand-knitting height that
 * is half the stored height. Its header and hand-knitting flag are computed from
 * GradingPropertiesData, which raises no notification itself, so callers refresh them through
 * UpdateHandKnittingMode, OnLanguageChanged or Load. Load and Save move the two densities through
 * Width and Height XML attributes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape.SubControls
{
    #region GksStitchDensityControl.xaml.cs

    public partial class GksStitchDensityControl : UserControl
    {
        #region Constructors and Destructor

        public GksStitchDensityControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        public double CoDependentStitchDensityWidth
        {
            get
            {
                return (double)this.GetValue(GksStitchDensityControl.CoDependentStitchDensityWidthProperty);
            }

            set
            {
                this.SetValue(GksStitchDensityControl.CoDependentStitchDensityWidthProperty, value);
            }
        }

        public bool IsStitchDensityWidthCoDependent
        {
            get
            {
                return (bool)this.GetValue(GksStitchDensityControl.IsStitchDensityWidthCoDependentProperty);
            }

            set
            {
                this.SetValue(GksStitchDensityControl.IsStitchDensityWidthCoDependentProperty, value);
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// These registered dependency properties back the two wrapper properties above so they can
        /// be bound or styled from XAML; nothing in this class reacts to their changes.
        /// </summary>
        public static readonly DependencyProperty CoDependentStitchDensityWidthProperty = DependencyProperty.Register(
            "CoDependentStitchDensityWidth", typeof(double), typeof(GksStitchDensityControl), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IsStitchDensityWidthCoDependentProperty = DependencyProperty.Register(
            "IsStitchDensityWidthCoDependent", typeof(bool), typeof(GksStitchDensityControl), new PropertyMetadata(false));
        #endregion
    }

    #endregion

    #region GksStitchDensityControlViewModel.cs

    public class GksStitchDensityViewModel : BindingBase
    {
        #region Construction

        #endregion

        #region Public Events

        /// <summary>
        /// Handlers are kept in stitchDensityChangedEvent rather than a delegate field and are
        /// invoked only through OnStitchDensityChanged, which both density setters call.
        /// </summary>
        public event EventHandler<EventArgs> StitchDensityChanged
        {
            add
            {
                this.stitchDensityChangedEvent.Add(value);
            }

            remove
            {
                this.stitchDensityChangedEvent.Remove(value);
            }
        }

        #endregion

        #region Properties

        /// <summary> description of table </summary>
        public string Description
        {
            get
            {
                // A null key is replaced with the empty string before the translation lookup.
                return TranslationManager.Translation[this.DescriptionTranslationKey ?? string.Empty].ToString();
            }
        }

        /// <summary> translation key for the description [instead of getting the Translated Text Creating the VM] </summary>
        public string DescriptionTranslationKey
        {
            get
            {
                return this.descriptionTranslationKey;
            }

            set
            {
                // There is no equality check, so every assignment raises notifications for the key
                // and the translated description.
                this.descriptionTranslationKey = value;
                this.OnAutoPropertyChanged();
                this.OnPropertyChanged(() => this.Description);
            }
        }

        public IGradingPropertiesData GradingPropertiesData { get; set; }

        /// <summary>
        /// Gets the header of the slider
        /// </summary>
        public string Header
        {
            get
            {
                // Without grading data there is no target density to show, so the header is empty
                // rather than just the translated text.
                if (this.GradingPropertiesData is null)
                {
                    return string.Empty;
                }

                var header = new System.Text.StringBuilder(TranslationManager.Translation[this.HeaderTranslationKey ?? string.Empty].ToString());

                header.Append(" [");

                if (this.GradingPropertiesData.UserInputUnit == ShapeInputUnit.cm)
                {
                    header.Append(Math.Round(this.GradingPropertiesData.StitchDensityTo, 1).ToString() + " ");
                    header.Append(TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Cm"] + "]");
                }
                else
                {
                    // Inch mode divides StitchDensityTo by 2.54 and keeps two decimals, so 10
                    // shows as 3.94, while cm mode would show 10 rounded to one decimal; ToString
                    // uses the current culture's decimal separator.
                    header.Append(Math.Round(this.GradingPropertiesData.StitchDensityTo / 2.54, 2).ToString() + " ");
                    header.Append(TranslationManager.Translation["OptionsDlgGradingControl_RadioButton_Inch"] + "]");
                }

                return header.ToString();
            }
        }

        /// <summary> translation key for the header [instead of getting the Translated Text Creating the VM] </summary>
        public string HeaderTranslationKey
        {
            get
            {
                return this.headerTranslationKey;
            }

            set
            {
                this.headerTranslationKey = value;
                this.OnAutoPropertyChanged();
                this.OnPropertyChanged(() => this.Header);
            }
        }

        public bool IsHandKnittingMode
        {
            get
            {
                // This is false when no grading data is set; because GradingPropertiesData
                // notifies nothing, bindings see a change only after one of the refresh methods
                // raises this property.
                return this.GradingPropertiesData != null && this.GradingPropertiesData.IsHandKnittingMethod;
            }
        }

        public Brush ItemColor { get; set; }

        public string ItemKey { get; set; }

        public double StitchDensityHeight
        {
            get
            {
                return this.stitchDensityHeight;
            }

            set
            {
                // The difference check runs on the incoming value before clamping; anything below
                // 1.0 is stored as 1.0, so the density never drops below the field's initial
                // value.
                if (Math.Abs(this.StitchDensityHeight - value) > double.Epsilon)
                {
                    if (value < 1.0)
                    {
                        value = 1.0;
                    }
                    this.stitchDensityHeight = value;
                    this.OnStitchDensityChanged();
                    this.OnAutoPropertyChanged();
                    // The knitting-mode height is derived from this one, so its binding is
                    // refreshed here too.
                    this.OnPropertyChanged(() => this.StitchDensityHeightKnittingMode);
                }
            }
        }

        public double StitchDensityHeightKnittingMode
        {
            get
            {
                return this.StitchDensityHeight / 2;
            }

            set
            {
                // Knitting mode shows half the stored height, so the entered value is doubled:
                // entering 3 stores 6, and with the 1.0 floor the smallest knitting value is 0.5.
                var dbl = value * 2;

                if (Math.Abs(this.StitchDensityHeight - dbl) > double.Epsilon)
                {
                    // Routing through StitchDensityHeight applies its clamping, event and
                    // notifications.
                    this.StitchDensityHeight = dbl;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public double StitchDensityWidth
        {
            get
            {
                return this.stitchDensityWidth;
            }

            set
            {
                if (Math.Abs(this.StitchDensityWidth - value) > double.Epsilon)
                {
                    if (value < 1.0)
                    {
                        value = 1.0;
                    }
                    this.stitchDensityWidth = value;
                    this.OnStitchDensityChanged();
                    this.OnAutoPropertyChanged();
                }
            }
        }

        #endregion
        #region BasicMethodes

        public void Load(System.Xml.Linq.XElement fromElement)
        {
            // Both attributes must be present, since Value is read without a null check, and
            // parsing uses the invariant culture, so a decimal point is expected whatever the UI
            // language is. Width is set before Height and each setter may fire
            // StitchDensityChanged, so one load can raise the event twice.
            this.StitchDensityWidth = Convert.ToDouble(fromElement.Attribute("Width").Value, System.Globalization.NumberFormatInfo.InvariantInfo);
            this.StitchDensityHeight = Convert.ToDouble(fromElement.Attribute("Height").Value, System.Globalization.NumberFormatInfo.InvariantInfo);
            this.OnPropertyChanged(() => this.IsHandKnittingMode);
        }

        public void OnLanguageChanged()
        {
            // Raising the computed properties makes bindings re-read the translations, and the
            // header also re-reads the unit choice and target density.
            this.OnPropertyChanged(() => this.Description);
            this.OnPropertyChanged(() => this.IsHandKnittingMode);
            this.OnPropertyChanged(() => this.Header);
        }
        public void Save(System.Xml.Linq.XElement toElement)
        {
            // SetAttributeValue converts the doubles through XmlConvert, which writes
            // culture-independent text that Load's invariant parsing reads back.
            toElement.SetAttributeValue("Width", this.StitchDensityWidth);
            toElement.SetAttributeValue("Height", this.StitchDensityHeight);
        }

        #endregion

        #region other Methodes
        public void UpdateHandKnittingMode()
        {
            // Call this after GradingPropertiesData or its hand-knitting flag changes, so bindings
            // re-read the flag and both height views.
            this.OnPropertyChanged(() => this.IsHandKnittingMode);
            this.OnPropertyChanged(() => this.StitchDensityHeight);
            this.OnPropertyChanged(() => this.StitchDensityHeightKnittingMode);
        }

        #endregion methoods
        #region private methods

        /// <summary>
        /// StitchDensityChanged event
        /// </summary>
        private void OnStitchDensityChanged()
        {
            this.stitchDensityChangedEvent.FireEvent(this, EventArgs.Empty);
        }

        #endregion
        #region Fields

        private string descriptionTranslationKey;

        private string headerTranslationKey;

        /// <summary>
        /// Both densities start at 1, the same floor the setters clamp to.
        /// </summary>
        private double stitchDensityHeight = 1;

        private double stitchDensityWidth = 1;

        /// <summary>
        /// <![CDATA[The stitch density changed which contains weak event members needed to call a method if the value of the corresponding label has changed]]>
        /// </summary>
        private readonly UiWeakEvent stitchDensityChangedEvent = new UiWeakEvent();

        #endregion
    }

    #endregion
}
