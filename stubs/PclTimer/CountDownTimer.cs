// Stand-in for the Amoenus.PclTimer library, which no registry serves: a count-down timer that
// raises ReachedZero once its time has run out, as PointSummaryBacnetHandler uses it.
using System;
using System.Threading;

namespace Amoenus.PclTimer
{
    public class CountDownTimer
    {
        private Timer _timer;
        private readonly object _lock = new object();

        public CountDownTimer(TimeSpan time)
        {
            CurrentTime = time;
        }

        public TimeSpan CurrentTime { get; set; }

        public event EventHandler ReachedZero;

        public void Start()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = new Timer(_ => { Stop(); ReachedZero?.Invoke(this, EventArgs.Empty); }, null, CurrentTime, Timeout.InfiniteTimeSpan);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }
    }
}
