namespace ZaldeTia.UI.Updater;

// A FIFO queue for handling data update requests.
// This is primarily supposed to serialize data update requests for graphs
// that come in quick succession.
internal class DataUpdateQueue : IDisposable {

    // Queue target control on which the action should be called.
    private readonly Control _control;

    // The queue to hold the data.
    private readonly Queue<DataChangedEventArgs> _queue = new();

    // The update actions. Only one may be present at the same time.
    private readonly Action<DataChangedEventArgs>? _action;
    /// <summary>
    /// Each constructor sets exactly one of the two actions.
    /// </summary>
    private readonly Func<DataChangedEventArgs, Task>? _asyncAction;

    // Object for locking the queue thread.
    private readonly object _lock = new object();

    // If there is a function running already, use this variable
    // to avoid spawning another one.
    private bool _running = false;

    // Raised by Dispose, so a loop still awaiting an action when it was cleared leaves without
    // touching the queue or the flag of a loop started after it.
    private int _generation = 0;

    public DataUpdateQueue(Control control, Action<DataChangedEventArgs> updateAction) {
        _control = control;
        _action = updateAction;
    }

    public DataUpdateQueue(Control control, Func<DataChangedEventArgs, Task> action) {
        _control = control;
        _asyncAction = action;
    }

    // Clears and disposes of the queue.
    public void Clear() {
        Dispose();
    }

    public void Dispose() {
        lock (_lock)
        {
            _queue.Clear();
            // Resetting the flag lets a new request start a fresh loop; the running one stops after
            // its current action.
            _running = false;
            _generation++;
        }
    }

    // Adds a queue element to the queue and handles it.
    public void Process(DataChangedEventArgs e) {
        lock (_lock) {
            _queue.Enqueue(e);
            if (!_running) {
                // BeginInvoke posts Run to the control's UI thread. Several Runs may be posted
                // before one starts, and the check in Run drops the extras.
                _control.BeginInvoke(Run);
            }
        }
    }

    // Runs the data update action on the queue.
    private async void Run() {
        DataChangedEventArgs args;
        int generation;
        lock(_lock) {
            // A Run already looping picks up newly queued items, so a second Run must not start.
            if (_running || _queue.Count == 0) return;
            _running = true;
            args = _queue.Dequeue();
            generation = _generation;
        }

        // The lock is not held while the action runs, so Process can enqueue meanwhile. Requests
        // are handled one at a time in order.
        while (_running) {
            if (_action != null) {
                _action(args);
            } else if (_asyncAction != null) {
                // Awaiting resumes on the UI thread, so the next request starts only after this
                // one completes.
                await _asyncAction(args);
            }

            lock (_lock) {
                if (generation != _generation)
                    return;
                if (_queue.Count > 0) {
                    args = _queue.Dequeue();
                } else {
                    // Clearing the flag under the lock ensures a later Process posts a fresh Run.
                    _running = false;
                }
            }
        }
    }
}
