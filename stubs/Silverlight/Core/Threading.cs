// Stand-in for Silverlight 4's System.Windows.Threading.Dispatcher, DispatcherOperation and
// DispatcherTimer. There is one Dispatcher and no message loop: BeginInvoke runs the action at once
// on the calling thread. A DispatcherTimer ticks from a System.Threading.Timer, each Tick handed
// through the Dispatcher while holding Dispatcher.Gate, so ticks never overlap.
using System;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal static Dispatcher Current { get; } = new Dispatcher();

        /// <summary>Held while a timer tick runs; a host or test may hold it too while it drives the UI.</summary>
        internal static readonly object Gate = new object();

        Dispatcher()
        {
        }

        public DispatcherOperation BeginInvoke(Action a)
        {
            a();
            return new DispatcherOperation();
        }
    }

    public sealed class DispatcherOperation
    {
        internal DispatcherOperation()
        {
        }
    }

    public class DispatcherTimer
    {
        Timer _timer;
        TimeSpan _interval;
        int _generation;

        public TimeSpan Interval
        {
            get => _interval;
            set
            {
                if (value < TimeSpan.Zero)
                    throw new ArgumentOutOfRangeException(nameof(value));
                _interval = value;
                if (IsEnabled)
                    Restart();
            }
        }

        public bool IsEnabled { get; private set; }

        public event EventHandler Tick;

        public void Start()
        {
            if (IsEnabled)
                return;
            IsEnabled = true;
            Restart();
        }

        public void Stop()
        {
            IsEnabled = false;
            Interlocked.Increment(ref _generation);
            _timer?.Dispose();
            _timer = null;
        }

        void Restart()
        {
            _timer?.Dispose();
            int generation = Interlocked.Increment(ref _generation);
            TimeSpan period = _interval > TimeSpan.Zero ? _interval : TimeSpan.FromMilliseconds(1);
            _timer = new Timer(_ => OnTimer(generation), null, period, period);
        }

        void OnTimer(int generation)
        {
            lock (Dispatcher.Gate)
            {
                // A tick queued before Stop (or a restart) does not run.
                if (!IsEnabled || generation != Volatile.Read(ref _generation))
                    return;
                Dispatcher.Current.BeginInvoke(() => Tick?.Invoke(this, EventArgs.Empty));
            }
        }
    }
}
