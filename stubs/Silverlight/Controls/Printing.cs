// Stand-in for Silverlight 4's System.Windows.Printing.PrintDocument and its event arguments. There is no printer:
// Print raises BeginPrint, PrintPage until HasMorePages is false, then EndPrint (with the error a handler threw);
// each page visual is kept (internal static PrintedPages) and a line per page is written to standard output.
using System.Collections.Generic;

namespace System.Windows.Printing;

public sealed class BeginPrintEventArgs : EventArgs
{
}

public sealed class EndPrintEventArgs : EventArgs
{
    internal EndPrintEventArgs(Exception error) => Error = error;

    public Exception Error { get; }
}

public sealed class PrintPageEventArgs : EventArgs
{
    public UIElement PageVisual { get; set; }
    public bool HasMorePages { get; set; }
}

public class PrintDocument : DependencyObject
{
    // The printer's record of the last Print (cleared when Print starts).
    internal static readonly List<UIElement> PrintedPages = new();

    public event EventHandler<BeginPrintEventArgs> BeginPrint;
    public event EventHandler<PrintPageEventArgs> PrintPage;
    public event EventHandler<EndPrintEventArgs> EndPrint;

    public void Print(string documentName)
    {
        PrintedPages.Clear();
        Exception error = null;
        try
        {
            BeginPrint?.Invoke(this, new BeginPrintEventArgs());
            for (var page = new PrintPageEventArgs { HasMorePages = true }; page.HasMorePages && PrintPage != null;)
            {
                page = new PrintPageEventArgs();
                PrintPage(this, page);
                PrintedPages.Add(page.PageVisual);
                Console.WriteLine("[PrintDocument] " + documentName + ": page " + PrintedPages.Count + " (" + page.PageVisual?.GetType().Name + ")");
            }
        }
        catch (Exception ex)
        {
            error = ex;
        }
        EndPrint?.Invoke(this, new EndPrintEventArgs(error));
    }
}
