/*
 * Supplies the ribbon commands used by the print text-formatting controls, and attaches ribbon
 * labels to standard WPF editing and clipboard commands. Each RibbonCommand is created on the
 * first read of its property and cached in a static field, so every caller shares one instance per
 * command. RegisterUIProvidersForNonRibbonCommands does not depend on those properties; it gives
 * the built-in commands fixed English labels for any ribbon control bound to them.
 */
using System.Windows.Documents;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using Phx.Translation;
using ImageLibrary = Phx.ImageLibrary;

namespace Phx.Components.UI
{
  internal class PrintApplicationCommands
  {
    #region Private static varaibles
    /// <summary>
    /// These backing fields stay null until the matching property is first read.
    /// </summary>
    private static RibbonCommand applyBackground;
    private static RibbonCommand applyDefaultBackground;
    private static RibbonCommand applyDefaultForeground;
    private static RibbonCommand applyForeground;
    private static RibbonCommand clearFormatting;
    private static RibbonCommand fontFamily;
    private static RibbonCommand fontSize;
    private static RibbonCommand toggleStrikethrough;
    #endregion

    #region RegisterUIProvidersForNonRibbonCommands
    /// <summary>
    /// These labels are literal strings, unlike the translated labels of the colour commands below.
    /// </summary>
    public static void RegisterUIProvidersForNonRibbonCommands()
    {
      RibbonCommandUIManager.Register(EditingCommands.IncreaseFontSize, new RibbonCommandUIProvider("Grow Font"));
      RibbonCommandUIManager.Register(EditingCommands.DecreaseFontSize, new RibbonCommandUIProvider("Shrink Font"));

      RibbonCommandUIManager.Register(EditingCommands.ToggleBold, new RibbonCommandUIProvider("Bold"));
      RibbonCommandUIManager.Register(EditingCommands.ToggleItalic, new RibbonCommandUIProvider("Italic"));
      RibbonCommandUIManager.Register(EditingCommands.ToggleUnderline, new RibbonCommandUIProvider("Underline"));

      RibbonCommandUIManager.Register(ApplicationCommands.Copy, new RibbonCommandUIProvider("Copy"));
      RibbonCommandUIManager.Register(ApplicationCommands.Cut, new RibbonCommandUIProvider("Cut"));
      RibbonCommandUIManager.Register(ApplicationCommands.Paste, new RibbonCommandUIProvider("Paste"));
    }
    #endregion

    #region Public property getters for commands
    public static RibbonCommand ApplyBackground
    {
      get
      {
        // Each colour command carries a translated label and an image loaded from the library.
        if (applyBackground == null)
          applyBackground = new RibbonCommand("ApplyBackground", typeof(Ribbon), TranslationManager.Translation["Printing_TextHighlightColor"].ToString(), null, ImageLibrary.LoadBitmap("Resources/Images/TextHighlightColor16.png"));

        return applyBackground;
      }
    }

    public static RibbonCommand ApplyDefaultBackground
    {
      get
      {
        // Uses the same label and image as ApplyBackground, so only the command name tells the two
        // apart.
        if (applyDefaultBackground == null)
          applyDefaultBackground = new RibbonCommand("ApplyDefaultBackground", typeof(Ribbon), TranslationManager.Translation["Printing_TextHighlightColor"].ToString(), null, ImageLibrary.LoadBitmap("Resources/Images/TextHighlightColor16.png"));

        return applyDefaultBackground;
      }
    }

    public static RibbonCommand ApplyDefaultForeground
    {
      get
      {
        // Uses the same label and image as ApplyForeground, so only the command name tells the two
        // apart.
        if (applyDefaultForeground == null)
          applyDefaultForeground = new RibbonCommand("ApplyDefaultForeground", typeof(Ribbon), TranslationManager.Translation["Printing_FontColor"].ToString(), null, ImageLibrary.LoadBitmap("Resources/Images/FontColor16.png"));

        return applyDefaultForeground;
      }
    }

    public static RibbonCommand ApplyForeground
    {
      get
      {
        if (applyForeground == null)
          applyForeground = new RibbonCommand("ApplyForeground", typeof(Ribbon), TranslationManager.Translation["Printing_FontColor"].ToString(), null, ImageLibrary.LoadBitmap("Resources/Images/FontColor16.png"));

        return applyForeground;
      }
    }

    public static RibbonCommand ClearFormatting
    {
      get
      {
        // Created with only a name and an owner type, so this command carries no label or image of
        // its own.
        if (clearFormatting == null)
          clearFormatting = new RibbonCommand("ClearFormatting", typeof(Ribbon));

        return clearFormatting;
      }
    }

    public static RibbonCommand FontFamily
    {
      get
      {
        // Like ClearFormatting, created with only a name and an owner type.
        if (fontFamily == null)
          fontFamily = new RibbonCommand("FontFamily", typeof(Ribbon));

        return fontFamily;
      }
    }

    public static RibbonCommand FontSize
    {
      get
      {
        // Like ClearFormatting, created with only a name and an owner type.
        if (fontSize == null)
          fontSize = new RibbonCommand("FontSize", typeof(Ribbon));

        return fontSize;
      }
    }

    public static RibbonCommand ToggleStrikethrough
    {
      get
      {
        // Like ClearFormatting, created with only a name and an owner type.
        if (toggleStrikethrough == null)
          toggleStrikethrough = new RibbonCommand("ToggleStrikethrough", typeof(Ribbon));

        return toggleStrikethrough;
      }
    }
    #endregion
  }
}
