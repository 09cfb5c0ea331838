using System.Text.RegularExpressions;

namespace CraftCards
{
    /// <summary>
    /// Turns a designer's card description into TextMeshPro rich text:
    /// **word** becomes bold and *word* italic; everything else is left as it is.
    /// </summary>
    public static class TextFormatter
    {
        private static readonly Regex Bold = new Regex(@"\*\*(.+?)\*\*");
        private static readonly Regex Italic = new Regex(@"\*(.+?)\*");

        public static string Format(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            return Italic.Replace(Bold.Replace(text, "<b>$1</b>"), "<i>$1</i>");
        }
    }
}
