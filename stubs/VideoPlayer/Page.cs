// Stand-in for the VideoPlayer control library's VideoPlayer.Page (no registry serves it): a UserControl holding a
// MediaElement that keeps the address (Source) or stream (SetSource) it is given; nothing plays.
using System;
using System.IO;
using System.Windows.Controls;

namespace VideoPlayer;

public class Page : UserControl
{
    public Page() => Content = Media = new MediaElement();

    internal MediaElement Media { get; }

    public Uri Source { get => Media.Source; set => Media.Source = value; }

    public void SetSource(Stream stream) => Media.SetSource(stream);
}
