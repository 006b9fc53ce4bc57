/*
 * Stand-in for Dorssel.Utilities (not served by any registry here): a debouncer whose Debounced
 * event fires DebounceTimeout after the last Trigger, and never later than DebounceWindow after the
 * first Trigger of a burst. The event is raised on a timer thread; Dispose stops it.
 */
using System;
using System.Threading;

namespace Dorssel.Utilities;

public interface IDebouncer
{
    event EventHandler<DebouncedEventArgs>? Debounced;
    void Trigger();
}

public sealed class DebouncedEventArgs : EventArgs
{
}

public sealed class Debouncer : IDebouncer, IDisposable
{
    private readonly object _lock = new();
    private readonly Timer _timer;
    private DateTime? _burstStart;
    private bool _disposed;

    public Debouncer() => _timer = new Timer(_ => Fire());

    public TimeSpan DebounceTimeout { get; set; }
    public TimeSpan DebounceWindow { get; set; } = TimeSpan.MaxValue;

    public event EventHandler<DebouncedEventArgs>? Debounced;

    public void Trigger()
    {
        lock (_lock)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            var now = DateTime.UtcNow;
            _burstStart ??= now;
            var windowLeft = DebounceWindow - (now - _burstStart.Value);
            var due = windowLeft < DebounceTimeout ? windowLeft : DebounceTimeout;
            _timer.Change(due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
        }
    }

    private void Fire()
    {
        lock (_lock)
        {
            if (_disposed || _burstStart == null) return;
            _burstStart = null;
        }
        Debounced?.Invoke(this, new DebouncedEventArgs());
    }

    public void Dispose()
    {
        lock (_lock)
        {
            _disposed = true;
            _timer.Dispose();
        }
    }
}
