/*
 * Lists the selectable themes, each pairing a Guid with a theme name, and names a default theme id
 * for shape, pattern, knitting and create contexts. The Default...Theme properties look up their
 * id in Themes on every access. GetThemeById resolves any Guid and falls back to the pattern
 * default. ThemeInfo is a small immutable value carrying the name that ThemeLoader applies.
 */
using System;
using System.Linq;

namespace Phx.Components.UI.Theme
{
    public static class SupportedThemes
    {
        /// <summary>
        /// These are public mutable fields, so assigning a new Guid changes what the matching
        /// Default...Theme property returns on its next read.
        /// </summary>
        public static Guid DefaultShapeThemeId = new Guid("F0551CF0-0410-4CD5-9F55-E56E943E4B0F"); //Office Green
        public static Guid DefaultPatternThemeId = new Guid("A7B8022D-1EAE-4C02-8DA8-F4206D739A55"); //Office Blue
        public static Guid DefaultKnittingThemeId = new Guid("A7B8022D-1EAE-4C02-8DA8-F4206D739A55"); //Office Blue
        public static Guid DefaultCreateThemeId = new Guid("A7B8022D-1EAE-4C02-8DA8-F4206D739A55"); //Office Blue

        /// <summary>
        /// If the id is not in Themes, FirstOrDefault yields default(ThemeInfo): Guid.Empty with
        /// null ThemeName and DisplayName.
        /// </summary>
        public static ThemeInfo DefaultShapeTheme => Themes.FirstOrDefault(theme => theme.Id == DefaultShapeThemeId);
        public static ThemeInfo DefaultPatternTheme => Themes.FirstOrDefault(theme => theme.Id == DefaultPatternThemeId);
        public static ThemeInfo DefaultKnittingTheme => Themes.FirstOrDefault(theme => theme.Id == DefaultKnittingThemeId);
        public static ThemeInfo DefaultCreateTheme => Themes.FirstOrDefault(theme => theme.Id == DefaultCreateThemeId);

        /// <summary>
        /// Built once when the class is initialized; every entry uses the two-argument constructor,
        /// so DisplayName equals ThemeName. With duplicate ids, lookups return the earlier entry.
        /// </summary>
        public static ThemeInfo[] Themes { get; } = new[]
        {
            new ThemeInfo(new Guid("897D4CC5-4729-4E26-93FF-32E9DC406115"), "MetroLight"),
            new ThemeInfo(new Guid("5F80315E-7EEF-4F53-ABE1-138A3A2668B8"), "MetroWhite"),
            new ThemeInfo(new Guid("0FF1E64C-C33A-441F-80D6-FA2E573FE6C9"), "MetroDark"),
            new ThemeInfo(new Guid("FEB207CE-6DD2-44FE-B04F-655CB9BCA222"), "MetroBlack"),
            new ThemeInfo(new Guid("A7B8022D-1EAE-4C02-8DA8-F4206D739A55"), "OfficeColorfulBlue"),
            new ThemeInfo(new Guid("9F345510-5FF9-43FD-A7DF-615F04582B7B"), "OfficeColorfulTeal"),
            new ThemeInfo(new Guid("F0551CF0-0410-4CD5-9F55-E56E943E4B0F"), "OfficeColorfulGreen"),
            new ThemeInfo(new Guid("06D59592-1F77-493D-9DCC-8F74555AFAD6"), "OfficeColorfulOrange"),
            new ThemeInfo(new Guid("2D13DBB5-942A-4E4F-8558-790ECA091FB0"), "OfficeColorfulPink"),
            new ThemeInfo(new Guid("A62EB291-D96B-4CF4-88F8-C4F8747DE8F8"), "OfficeColorfulPurple"),
            new ThemeInfo(new Guid("DE9049F8-BF97-416D-9FD0-8D96F7902865"), "OfficeColorfulRed"),
            new ThemeInfo(new Guid("A0D46318-7356-4273-865E-C864998FB8AD"), "OfficeColorfulIndigo"),
            new ThemeInfo(new Guid("BCB046F8-026F-44C8-918E-B7BD5DCB84E5"), "OfficeColorfulYellow"),
            new ThemeInfo(new Guid("AEFF4DCC-746F-4CB6-AD7B-8ADAB05218AA"), "OfficeWhiteBlue"),
            new ThemeInfo(new Guid("6E6FB9AA-B926-4468-B2D1-0EFC22BADF0E"), "OfficeWhiteTeal"),
            new ThemeInfo(new Guid("54DC7086-B199-41E5-BE1E-F48E4C754CF5"), "OfficeWhiteGreen"),
            new ThemeInfo(new Guid("DC8C5EF4-F8FB-479B-963D-CEEC11B86DEB"), "OfficeWhiteOrange"),
            new ThemeInfo(new Guid("5288A14E-18BF-49DF-BD94-EE465109788B"), "OfficeWhitePink"),
            new ThemeInfo(new Guid("F49661E9-5714-4E1B-8985-F49EB466AE2A"), "OfficeWhitePurple"),
            new ThemeInfo(new Guid("486E9A00-3FE3-46AB-98F1-8467B81DEEC0"), "OfficeWhiteRed"),
            new ThemeInfo(new Guid("E7F74600-B868-4A34-A2BA-AAFD0DD425E4"), "OfficeWhiteIndigo"),
            new ThemeInfo(new Guid("3E633433-45DA-4884-B782-81A6BD2C555A"), "OfficeWhiteYellow"),
            new ThemeInfo(new Guid("486A6B84-B9E9-4174-A7A7-DF4778937EDD"), "Black"),
            new ThemeInfo(new Guid("810AEEE0-6FC4-4600-8626-A88A09493FA4"), "White"),
            new ThemeInfo(new Guid("0C7F9F7D-935C-4BBA-8D6D-8A4037195C4C"), "Dark"),
            new ThemeInfo(new Guid("508CFCAF-C8E5-46FC-9D9A-5C9C1EAADDE3"), "Light"),
        };

        /// <summary>
        /// Scans Themes twice, once to test and once to fetch. Example: an unknown Guid fails the
        /// Any check and returns DefaultPatternTheme, which with the shown ids is the
        /// OfficeColorfulBlue entry.
        /// </summary>
        public static ThemeInfo GetThemeById(Guid id)
        {
            if (Themes.Any(theme => theme.Id == id))
                return Themes.First(theme => theme.Id == id);
            return DefaultPatternTheme;
        }
    }
    /// <summary>
    /// Immutable value type; comparing or copying it copies all three fields.
    /// </summary>
    public struct ThemeInfo
    {
        /// <summary>
        /// The string that ThemeLoader.LoadTheme assigns to ThemeManager.CurrentTheme.
        /// </summary>
        public readonly string ThemeName;

        //Name for Visualization
        public readonly string DisplayName;

        //ID
        public readonly Guid Id;

        /// <summary>
        /// Use when the shown name should differ from the theme name.
        /// </summary>
        public ThemeInfo(Guid id, string themeName, string displayName)
        {
            ThemeName = themeName;
            DisplayName = displayName;
            Id = id;
        }

        /// <summary>
        /// Reuses the theme name as the display name.
        /// </summary>
        public ThemeInfo(Guid id, string themeName)
        {
            ThemeName = themeName;
            DisplayName = themeName;
            Id = id;
        }
    }
}
