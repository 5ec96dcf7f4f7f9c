using System.Windows.Media;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

/// <summary>
/// A byte counterpart of ComboBoxHelperItemViewModel, with the same rules, for parameters stored as
/// bytes (0 to 255).
/// </summary>
public class ComboBoxByteHelperItemViewModel : BindingBase
{
    private Color? color;
    private bool hasValue;
    private string iconResource;
    private bool isEmpty;
    private byte maxValue;
    private byte minValue;
    private string translationKey;
    private byte? value;
    private string translationText;

    public ComboBoxByteHelperItemViewModel(System.Enum enumValue)
    {
        EnumValue = enumValue;
    }

    /// <summary>
    /// Sets the field directly, so no notification fires. HasValue stays false, and EnumValue is
    /// null for numeric entries.
    /// </summary>
    public ComboBoxByteHelperItemViewModel(byte value)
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
    public byte MaxValue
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
    public byte MinValue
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
                // Refreshes the text before TranslationKey is announced as changed. A null or
                // empty key keeps the previous text.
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
    public byte? Value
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
    /// Safe to call again after a language change. Entries without a key are skipped.
    /// </summary>
    public void OnLanguageChange()
    {
        if (!string.IsNullOrEmpty(TranslationKey))
        {
            TranslationText = Translation[TranslationKey].ToString();
        }
    }
}
