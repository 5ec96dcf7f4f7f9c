using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

/// <summary>
/// A choice-list entry for short values. It holds either an enum member or a numeric value,
/// depending on which constructor is used.
/// </summary>
public class ComboBoxHelperItemViewModel : UI.BasicControls.BaseClasses.BindingBase
{
    private Color? color;
    private bool hasValue;
    private string iconResource;
    private bool isEmpty;
    private short maxValue;
    private short minValue;
    private string translationKey;
    private short? value;
    private string translationText;

    /// <summary>
    /// Value stays null for enum entries. The enum entry is fixed once it is built.
    /// </summary>
    public ComboBoxHelperItemViewModel(System.Enum enumValue)
    {
        this.EnumValue = enumValue;
    }

    /// <summary>
    /// Sets the field directly, so no change notification fires during construction. HasValue is
    /// left false whatever is passed in.
    /// </summary>
    public ComboBoxHelperItemViewModel(short value)
    {
        this.value = value;
    }

    /// <summary>
    ///     Gets or sets the color.
    /// </summary>
    public Color? Color
    {
        get => color;

        set
        {
            if (Color != value)
            {
                color = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether [has value].
    /// </summary>
    public bool HasValue
    {
        get => hasValue;

        set
        {
            if (HasValue != value)
            {
                hasValue = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets the enum value.
    /// </summary>
    public System.Enum EnumValue { get; }

    /// <summary>
    ///     Gets or sets the icon resource.
    /// </summary>
    public string IconResource
    {
        get => iconResource;

        set
        {
            if (IconResource != value)
            {
                iconResource = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether the empty element is of the type set.
    /// </summary>
    public bool IsEmpty
    {
        get => isEmpty;

        set
        {
            if (IsEmpty != value)
            {
                isEmpty = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets the max value.
    /// </summary>
    public short MaxValue
    {
        get => maxValue;

        set
        {
            if (MaxValue != value)
            {
                maxValue = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets the minimum value.
    /// </summary>
    public short MinValue
    {
        get => minValue;

        set
        {
            if (MinValue != value)
            {
                minValue = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets the translation key.
    /// </summary>
    public string TranslationKey
    {
        get => translationKey;

        set
        {
            if (TranslationKey != value)
            {
                translationKey = value;
                // The translated text is refreshed before TranslationKey is announced as changed.
                // Setting a null or empty key leaves the old text in place.
                OnLanguageChange();
                OnAutoPropertyChanged();
            }
        }
    }

    public string TranslationText
    {
        get => translationText;
        set
        {
            if (TranslationText != value)
            {
                translationText = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Gets or sets the calculated predefined value
    /// </summary>
    public short? Value
    {
        get => value;
        set
        {
            if (this.value != value)
            {
                this.value = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Does nothing when there is no key. Callers run it again after a language switch to re-read
    /// the text.
    /// </summary>
    public void OnLanguageChange()
    {
        if (!string.IsNullOrEmpty(TranslationKey))
        {
            TranslationText = Translation[TranslationKey].ToString();
        }
    }
}
