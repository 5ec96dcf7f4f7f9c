/*
 * Names language codes; TranslationManager converts the chosen one to its integer value and stores
 * that in the registry.
 */
namespace Phx;

/// <summary>
/// https://docs.microsoft.com/en-us/windows/win32/intl/language-identifier-constants-and-strings
/// </summary>
public enum LanguageId
{
    /// <summary>
    /// Values are fixed numbers rather than positions, so 23 and 26 are skipped; changing one
    /// changes what gets written to the registry.
    /// </summary>
    LangArabic = 1,
    LangBulgarian = 2,
    LangCatalan = 3,
    LangChinese = 4,
    LangCzech = 5,
    LangDanish = 6,
    LangGerman = 7,
    LangGreek = 8,
    LangEnglish = 9,
    LangSpanish = 10,
    LangFinnish = 11,
    LangFrench = 12,
    LangHebrew = 13,
    LangHungarian = 14,
    LangIcelandic = 15,
    LangItalian = 16,
    LangJapanese = 17,
    LangKorean = 18,
    LangDutch = 19,
    LangNorwegian = 20,
    LangPolish = 21,
    LangPortuguese = 22,
    LangRomanian = 24,
    LangRussian = 25,
    LangSlovak = 27,
    LangAlbanian = 28,
    LangSwedish = 29,
    LangThai = 30,
    LangTurkish = 31,
}
