// Stand-in for Silverlight 4's System.Windows.Clipboard: the text is kept in memory, in this
// process only.
namespace System.Windows
{
    public static class Clipboard
    {
        static string _text = string.Empty;

        public static bool ContainsText()
        {
            return !string.IsNullOrEmpty(_text);
        }

        public static string GetText()
        {
            return _text;
        }

        public static void SetText(string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            _text = text;
        }
    }
}
