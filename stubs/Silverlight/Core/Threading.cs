// Stand-in for Silverlight 4's System.Windows.Threading: Dispatcher, DispatcherOperation,
// DispatcherTimer. There is no message loop: BeginInvoke runs the action at once. A timer ticks
// from a System.Threading.Timer through the Dispatcher, holding Dispatcher.Gate so ticks never overlap.
using System.Threading;

namespace System.Windows.Threading;

public sealed class Dispatcher
{
    internal static Dispatcher Current { get; } = new Dispatcher();

    // Held while a tick runs; a host or test may hold it while it drives the UI.
    internal static readonly object Gate = new object();

    public DispatcherOperation BeginInvoke(Action a)
    {
        a();
        return new DispatcherOperation();
    }
}

public sealed class DispatcherOperation
{
}

public class DispatcherTimer
{
    Timer _timer;
    int _generation;

    public TimeSpan Interval { get; set; }

    public event EventHandler Tick;

    public void Start()
    {
        if (_timer != null)
            return;
        int generation = ++_generation;
        TimeSpan period = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
        _timer = new Timer(_ => OnTick(generation), null, period, period);
    }

    public void Stop()
    {
        _generation++;
        _timer?.Dispose();
        _timer = null;
    }

    void OnTick(int generation)
    {
        lock (Dispatcher.Gate)
            if (generation == _generation)
                Dispatcher.Current.BeginInvoke(() => Tick?.Invoke(this, EventArgs.Empty));
    }
}
