/*
 * Measures elapsed time against DateTime.UtcNow ticks taken at construction, so a change to the
 * system clock shifts the reading and can even make it negative.
 */
using System;

namespace Tekla.DataSharing.Facade
{
    public class DsStopwatch
    {
        private readonly long _startTicks;

        public DsStopwatch()
        {
            _startTicks = DateTime.UtcNow.Ticks;
        }

        public static DsStopwatch StartNew()
        {
            return new DsStopwatch();
        }

        public long ElapsedTicks
        {
            get { return DateTime.UtcNow.Ticks - _startTicks; }
        }

        public TimeSpan Elapsed
        {
            get { return TimeSpan.FromTicks(ElapsedTicks); }
        }

        public long ElapsedMilliseconds
        {
            // The cast truncates: 25,000 ticks is 2.5 ms, which yields 2.
            get { return (long)Elapsed.TotalMilliseconds; }
        }
    }
}
