// Stand-in for the game's localisation: texts by sheet and key. No language sheets ship here, so
// a text is its key.
namespace TeamCherry.Localization
{
    public static class Language
    {
        public static string Get(string key, string sheetTitle) => key;
    }

    public struct LocalisedString
    {
        public string Sheet;

        public string Key;

        public LocalisedString(string sheet, string key)
        {
            Sheet = sheet;
            Key = key;
        }

        public static implicit operator string(LocalisedString text) => Language.Get(text.Key, text.Sheet);
    }
}
