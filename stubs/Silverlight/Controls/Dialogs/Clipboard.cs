// Stand-in for Silverlight 4's System.Windows.Clipboard: the text is kept in memory, in this process only.
namespace System.Windows;

public static class Clipboard
{
    static string _text = "";

    public static string GetText() => _text;

    public static void SetText(string text) => _text = text;
}
