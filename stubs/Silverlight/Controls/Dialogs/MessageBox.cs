// Stand-in for Silverlight 4's System.Windows.MessageBox. The host has no screen, so the box
// speaks on the console: it writes the caption and the text to standard output; with OKCancel it
// reads one line from standard input ("ok" or "y" is OK, anything else or end of input is Cancel).
using System;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[MessageBox] " + caption + ": " + messageBoxText);
            if (button != MessageBoxButton.OKCancel)
                return MessageBoxResult.OK;

            Console.WriteLine("[MessageBox] ok/cancel?");
            string answer = Console.In.ReadLine();
            if (answer == null)
                return MessageBoxResult.Cancel;
            answer = answer.Trim().ToLowerInvariant();
            return (answer == "ok" || answer == "y") ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }
}
