/*
 * Supported languages; the value picks the column in each text entry, e.g. Polish is 8.
 */
namespace Localization
{
    public enum Language
    {
        English,
        German,
        Spanish,
        French,
        Ukrainian,
        Portuguese,
        Chinese,
        Japanese,
        Polish,
        Turkish,
        Swedish,
        Italian
    }
}
