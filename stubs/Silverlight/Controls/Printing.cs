// Stand-in for Silverlight 4's System.Windows.Printing.PrintDocument and its event arguments. The
// printer is a device the host does not have: Print raises BeginPrint, then PrintPage until a
// handler leaves HasMorePages false, then EndPrint; nothing is put on paper. Each page's visual is
// kept (internal PrintedPages) and a line per page is written to standard output.
using System;
using System.Collections.Generic;

namespace System.Windows.Printing
{
    public sealed class BeginPrintEventArgs : EventArgs
    {
        internal BeginPrintEventArgs()
        {
        }
    }

    public sealed class EndPrintEventArgs : EventArgs
    {
        internal EndPrintEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }

    public sealed class PrintPageEventArgs : EventArgs
    {
        internal PrintPageEventArgs(Size printableArea, Thickness pageMargins)
        {
            PrintableArea = printableArea;
            PageMargins = pageMargins;
        }

        public UIElement PageVisual { get; set; }

        public bool HasMorePages { get; set; }

        public Size PrintableArea { get; }

        public Thickness PageMargins { get; }
    }

    public class PrintDocument : DependencyObject
    {
        /// <summary>A letter page at 96 dpi less quarter-inch margins.</summary>
        static readonly Size PageArea = new Size(768, 1008);
        static readonly Thickness Margins = new Thickness(24);

        readonly List<UIElement> _printedPages = new List<UIElement>();

        public int PrintedPageCount { get; private set; }

        /// <summary>The page visuals of the last Print, in order.</summary>
        internal IReadOnlyList<UIElement> PrintedPages => _printedPages;

        public event EventHandler<BeginPrintEventArgs> BeginPrint;
        public event EventHandler<PrintPageEventArgs> PrintPage;
        public event EventHandler<EndPrintEventArgs> EndPrint;

        public void Print(string documentName)
        {
            _printedPages.Clear();
            PrintedPageCount = 0;
            Exception error = null;
            try
            {
                BeginPrint?.Invoke(this, new BeginPrintEventArgs());
                bool more = true;
                while (more)
                {
                    var args = new PrintPageEventArgs(PageArea, Margins);
                    PrintPage?.Invoke(this, args);
                    _printedPages.Add(args.PageVisual);
                    PrintedPageCount++;
                    Console.WriteLine("[PrintDocument] " + documentName + ": page " + PrintedPageCount + " (" + (args.PageVisual?.GetType().Name ?? "empty") + ")");
                    more = args.HasMorePages && PrintPage != null;
                }
            }
            catch (Exception ex)
            {
                error = ex;
            }
            EndPrint?.Invoke(this, new EndPrintEventArgs(error));
        }
    }
}
