using System;
using Phx.Components.Infrastructure;
using Phx.Translation;
// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base 
{
  /// <summary>
  ///   Represents the standard context menu list item that has a header string and an icon.
  /// </summary>
  public class ContextMenuItemStandardViewModel : ContextMenuActiveItemViewModel, ICleanup
  {
    #region Constructors

    public ContextMenuItemStandardViewModel()
    {
      // Subscribes to a static event, which keeps this item alive and retranslating until Cleanup
      // unsubscribes.
      TranslationManager.LanguageChanged += this.TranslationManagerOnLanguageChanged;
      // TranslationKey is still null here, so this only has an effect if a derived override does
      // something. Such an override runs before the derived constructor body.
      this.SetLanguageDependentProperties();
    }

    #endregion // Constructors

    #region Properties

    /// <summary>
    ///   Gets or sets the display text.
    /// </summary>
    public string DisplayText { get; set; }

    /// <summary>
    ///   Gets or sets the icon resource.
    /// </summary>
    public string IconResource { get; set; }

    private string translationKey;
    /// <summary>
    ///   Gets or sets the translation key.
    /// </summary>
    public string TranslationKey
    {
      get { return this.translationKey; }
      set
      {
        // Setting a key translates the text immediately.
        if (this.TranslationKey != value)
        {
          this.translationKey = value;
          this.SetLanguageDependentProperties();
          this.OnAutoPropertyChanged("TranslationKey");
        }
      }
    }

    #endregion // Properties

    #region Methods

    public virtual void ChangeLanguage()
    {
      this.SetLanguageDependentProperties();
    }

    protected virtual void SetLanguageDependentProperties()
    {
      if (!string.IsNullOrEmpty(this.TranslationKey))
      {
        // With a null or empty key, DisplayText keeps its previous value. DisplayText itself
        // raises no change notification.
        this.DisplayText = TranslationManager.Translation[this.TranslationKey].ToString();
      }
    }

    #endregion // Methods

    #region Event Handling

    private void TranslationManagerOnLanguageChanged(Object sender, EventArgs e)
    {
      this.ChangeLanguage();
    }

    #endregion // Event Handling

    #region ICleanup

    public virtual void Cleanup()
    {
      TranslationManager.LanguageChanged -= TranslationManagerOnLanguageChanged;
    }

    #endregion // ICleanup
  }
}
