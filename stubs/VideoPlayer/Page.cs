// Stand-in for the VideoPlayer control library's VideoPlayer.Page (no registry serves it): a UserControl that keeps
// the address (Source) it is given; nothing plays.
using System;
using System.IO;
using System.Windows.Controls;

namespace VideoPlayer;

public class Page : UserControl
{
    public Uri Source { get; set; }

    public void SetSource(Stream stream)
    {
    }
}
