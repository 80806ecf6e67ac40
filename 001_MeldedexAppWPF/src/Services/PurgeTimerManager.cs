/*
 * Counts an integer down once per second through a get delegate and a set delegate, so the count
 * is stored by the caller. After Start, each tick lowers a positive value by one. A tick that
 * reads zero or less stops the timer. OnPurgeTimerTick fires on every tick. For example, starting
 * from 2 the ticks give 1, then 0, and the third tick stops the timer.
 */
using System;
using System.Timers;

namespace Meldedex.App.WPF.Services
{
    public class PurgeTimerManager
    {
        private readonly System.Timers.Timer _timer;
        private readonly Func<int> _getTimer;
        private readonly Action<int> _setTimer;

        public event EventHandler<EventArgs>? OnPurgeTimerTick;
        public PurgeTimerManager(Func<int> getTimer, Action<int> setTimer)
        {
            _getTimer = getTimer;
            _setTimer = setTimer;

            _timer = new System.Timers.Timer(1000);
            _timer.Elapsed += OnTimedEvent;
            _timer.AutoReset = true;
            _timer.Enabled = false;
        }

        private void OnTimedEvent(Object? source, ElapsedEventArgs? e)
        {
            if (_getTimer() > 0)
            {
                _setTimer(_getTimer() - 1);
            }
            else
            {
                _timer.Stop();
            }
            // Raised with a null sender on a thread-pool thread, including on the final tick that
            // stops the timer.
            OnPurgeTimerTick?.Invoke(null, new EventArgs());
        }

        public void Start() => _timer.Start();
        public void Stop() => _timer.Stop();
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= OnTimedEvent;
                _timer.Dispose();
            }
        }
    }
}
