// The phone's UI thread: one thread running queued work (Device.BeginInvokeOnMainThread, Essentials MainThread, async continuations).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AndroidHost
{
    sealed class MainLooper : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object)> local = new ConcurrentQueue<(SendOrPostCallback, object)>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        long lastWork;
        int operations;
        volatile bool stopping;

        public Thread Thread { get; private set; }
        public Action<Exception> Crashed;
        public int Operations => Volatile.Read(ref operations);   // async void methods started on the UI thread and not yet finished
        public int Requests => HttpRequests.InFlight;             // HTTP requests the app has sent and not yet had answered
        public TimeSpan Quiet => clock.Elapsed - TimeSpan.FromTicks(Interlocked.Read(ref lastWork));

        public void Start()
        {
            _ = HttpRequests.InFlight; // listen before the app sends its first request
            var ready = new ManualResetEventSlim();
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                Device.SetMainThread(Thread.CurrentThread);
                Xamarin.Essentials.MainThread.Dispatcher = Device.BeginInvokeOnMainThread;
                ready.Set();
                while (!stopping) Step();
            }) { IsBackground = true, Name = "main" };
            Thread.Start();
            ready.Wait();
        }

        public void Stop() => stopping = true;

        void Step()
        {
            bool ran = false;
            try
            {
                while (local.TryDequeue(out var w)) { ran = true; w.Item1(w.Item2); }
                ran |= Device.RunOne(TimeSpan.FromMilliseconds(15));
            }
            catch (Exception e) { ran = true; Crashed?.Invoke(e); }
            if (ran) Interlocked.Exchange(ref lastWork, clock.Elapsed.Ticks);
        }

        // From the UI thread work is queued here; from other threads it goes to Device's main-thread queue.
        public override void Post(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) local.Enqueue((d, state));
            else Device.BeginInvokeOnMainThread(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public T Invoke<T>(Func<T> f)
        {
            if (Thread.CurrentThread == Thread) return f();
            var tcs = new TaskCompletionSource<T>();
            Device.BeginInvokeOnMainThread(() => { try { tcs.SetResult(f()); } catch (Exception e) { tcs.SetException(e); } });
            return tcs.Task.GetAwaiter().GetResult();
        }

        // Runs the loop until the app is idle: no work for 300 ms and no async void method pending, or 5 s without work; at most `cap`.
        public void Settle(TimeSpan cap)
        {
            var start = clock.Elapsed;
            Thread.Sleep(30);
            while (clock.Elapsed - start < cap)
            {
                var quiet = Quiet;
                if (quiet > TimeSpan.FromMilliseconds(300) && Requests <= 0 && (Operations <= 0 || quiet > TimeSpan.FromSeconds(5))) return;
                Thread.Sleep(30);
            }
        }
    }

    // Counts the app's HTTP requests in flight through the runtime's HttpClient diagnostics (every HttpClient reports its requests there).
    static class HttpRequests
    {
        static int inFlight;
        public static int InFlight => Volatile.Read(ref inFlight);

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        static HttpRequests()
        {
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name != "HttpHandlerDiagnosticListener") return;
                listener.Subscribe(new Observer<System.Collections.Generic.KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref inFlight);
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref inFlight);
                }));
            }));
        }
    }
}
