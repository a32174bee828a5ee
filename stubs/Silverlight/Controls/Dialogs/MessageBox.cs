// Stand-in for Silverlight 4's MessageBox. There is no screen: Show writes caption and text to standard output;
// with OKCancel it reads a line from standard input ("ok" or "y" is OK, anything else or end of input is Cancel).
namespace System.Windows;

public enum MessageBoxButton
{
    OK = 0,
    OKCancel = 1,
}

public enum MessageBoxResult
{
    OK = 1,
    Cancel = 2,
}

public static class MessageBox
{
    public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, "", MessageBoxButton.OK);

    public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
    {
        Console.WriteLine("[MessageBox] " + caption + ": " + messageBoxText);
        if (button == MessageBoxButton.OK)
            return MessageBoxResult.OK;
        Console.WriteLine("[MessageBox] ok/cancel?");
        string answer = Console.In.ReadLine()?.Trim().ToLowerInvariant();
        return answer == "ok" || answer == "y" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
    }
}
