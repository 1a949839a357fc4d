// Stand-in for the RSG Promise library (Promise classes over src/RSG's interfaces).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace RSG
{
    /// <summary>
    /// A promise without a value. Only the members this project uses are declared: Catch (called by
    /// src), and Then/Progress, through which the Promise classes follow a promise they did not make.
    /// </summary>
    public interface IPromise
    {
        IPromise Then(Action onResolved, Action<Exception> onRejected);
        IPromise Catch(Action<Exception> onRejected);
        IPromise Progress(Action<float> onProgress);
    }

    /// <summary>
    /// A promise of a value. Callbacks run synchronously when it settles, or at once if it already
    /// has. What a callback throws rejects the promise returned by the method it was given to; only
    /// Done lets an exception (or an unhandled rejection) escape, to whoever settled the promise.
    /// </summary>
    public class Promise<T> : IPromise<T>, IPendingPromise<T>, IPromiseInfo
    {
        private List<Action> settledHandlers = new List<Action>();
        private List<Action<float>> progressHandlers = new List<Action<float>>();
        private T value;
        private Exception error;

        public Promise()
        {
            Id = Promise.NextId();
            Name = "Promise #" + Id;
        }

        public Promise(Action<Action<T>, Action<Exception>> resolver) : this()
        {
            try { resolver(Resolve, Reject); }
            catch (Exception ex) { if (CurState == PromiseState.Pending) Reject(ex); }
        }

        public int Id { get; }
        public string Name { get; private set; }
        public PromiseState CurState { get; private set; }

        public static Promise<T> Resolved(T value) { var p = new Promise<T>(); p.Resolve(value); return p; }
        public static Promise<T> Rejected(Exception ex) { var p = new Promise<T>(); p.Reject(ex); return p; }

        // ---- write side ----

        public void Resolve(T value) => Settle(PromiseState.Resolved, value, null);

        public void Reject(Exception ex) =>
            Settle(PromiseState.Rejected, default, ex ?? throw new ArgumentNullException(nameof(ex)));

        /// <summary>Passes progress (0 to 1) to the progress callbacks; ignored once settled.</summary>
        public void ReportProgress(float progress)
        {
            // Reporting progress on a settled promise returns quietly in this stub, while RSG
            // throws a PromiseStateException.
            if (CurState != PromiseState.Pending) return;
            foreach (var handler in progressHandlers.ToArray()) handler(progress);
        }

        private void Settle(PromiseState state, T result, Exception ex)
        {
            // A second settle throws InvalidOperationException here, while RSG throws its own
            // PromiseStateException.
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException($"{Name} is already {CurState}; it cannot become {state}.");
            CurState = state;
            value = result;
            error = ex;
            var handlers = settledHandlers;
            settledHandlers = null;
            progressHandlers = null;
            // Every handler runs even if one throws (from a Done); the first exception is rethrown.
            Exception first = null;
            foreach (var handler in handlers)
            {
                try { handler(); }
                catch (Exception e) { first ??= e; }
            }
            if (first != null) ExceptionDispatchInfo.Capture(first).Throw();
        }

        /// <summary>Raw subscription: nothing is caught, so what the callbacks throw reaches the settler.</summary>
        internal void Subscribe(Action<T> resolved, Action<Exception> rejected, Action<float> progress)
        {
            if (CurState == PromiseState.Pending)
            {
                if (progress != null) progressHandlers.Add(progress);
                settledHandlers.Add(() => Subscribe(resolved, rejected, null));
            }
            else if (CurState == PromiseState.Resolved) resolved(value);
            else rejected(error);
        }

        /// <summary>
        /// The one combinator the rest is built on: the result follows the promise returned by the
        /// callback for this promise's outcome. With no rejection callback the rejection passes on.
        /// </summary>
        internal Promise<C> Chain<C>(Func<T, IPromise<C>> resolved, Func<Exception, IPromise<C>> rejected,
            Action<float> progress)
        {
            var result = new Promise<C>();
            Subscribe(
                v => Forward(() => resolved(v), result),
                ex => { if (rejected == null) result.Reject(ex); else Forward(() => rejected(ex), result); },
                p => { progress?.Invoke(p); result.ReportProgress(p); });
            return result;
        }

        private static void Forward<C>(Func<IPromise<C>> next, Promise<C> result)
        {
            IPromise<C> promise;
            try { promise = next() ?? throw new InvalidOperationException("A promise callback returned null."); }
            catch (Exception ex) { result.Reject(ex); return; }
            Listen(promise, result.Resolve, result.Reject, result.ReportProgress);
        }

        private static void Listen<C>(IPromise<C> promise, Action<C> resolved, Action<Exception> rejected,
            Action<float> progress)
        {
            if (promise is Promise<C> own) { own.Subscribe(resolved, rejected, progress); return; }
            promise.Progress(progress);
            promise.Then(resolved, rejected);
        }

        /// <summary>Turns an Action rejection callback into one that handles the error (the result resolves).</summary>
        private static Func<Exception, IPromise<object>> Handled(Action<Exception> onRejected) =>
            onRejected == null ? null : ex => { onRejected(ex); return Promise<object>.Resolved(null); };

        // ---- read side (IPromise<T>) ----

        public IPromise<T> WithName(string name) { Name = name; return this; }

        public void Done(Action<T> onResolved, Action<Exception> onRejected) =>
            Subscribe(v => onResolved?.Invoke(v), ex =>
            {
                // A rejection with no callback is rethrown here to the code that settled the
                // promise, as is anything Done's callbacks throw. RSG does not throw in that case:
                // it passes the exception to the static Promise.UnhandledException event.
                if (onRejected == null) ExceptionDispatchInfo.Capture(ex).Throw();
                onRejected(ex);
            }, null);

        public void Done(Action<T> onResolved) => Done(onResolved, null);
        public void Done() => Done(null, null);

        public IPromise Catch(Action<Exception> onRejected) => Then((Action<T>)null, onRejected, null);

        public IPromise<T> Catch(Func<Exception, T> onRejected) =>
            Chain<T>(v => Resolved(v), ex => Resolved(onRejected(ex)), null);

        public IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved) => Chain(onResolved, null, null);

        public IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved, Func<Exception, IPromise<C>> onRejected) =>
            Chain(onResolved, onRejected, null);

        public IPromise<C> Then<C>(Func<T, IPromise<C>> onResolved, Func<Exception, IPromise<C>> onRejected,
            Action<float> onProgress) => Chain(onResolved, onRejected, onProgress);

        public IPromise<C> Then<C>(Func<T, C> transform) => Chain<C>(v => Promise<C>.Resolved(transform(v)), null, null);

        public IPromise Then(Func<T, IPromise> onResolved) => Then(onResolved, null, null);

        public IPromise Then(Func<T, IPromise> onResolved, Action<Exception> onRejected) =>
            Then(onResolved, onRejected, null);

        public IPromise Then(Func<T, IPromise> onResolved, Action<Exception> onRejected, Action<float> onProgress) =>
            new Promise(Chain(v => Promise.Typed(onResolved(v)), Handled(onRejected), onProgress));

        public IPromise Then(Action<T> onResolved) => Then(onResolved, null, null);

        public IPromise Then(Action<T> onResolved, Action<Exception> onRejected) => Then(onResolved, onRejected, null);

        public IPromise Then(Action<T> onResolved, Action<Exception> onRejected, Action<float> onProgress) =>
            new Promise(Chain(v => { onResolved?.Invoke(v); return Promise<object>.Resolved(null); },
                Handled(onRejected), onProgress));

        public IPromise<IEnumerable<C>> ThenAll<C>(Func<T, IEnumerable<IPromise<C>>> chain) =>
            Chain<IEnumerable<C>>(v => Promise<C>.All(chain(v)), null, null);

        public IPromise ThenAll(Func<T, IEnumerable<IPromise>> chain) =>
            Then((Func<T, IPromise>)(v => Promise.All(chain(v))));

        public IPromise<C> ThenRace<C>(Func<T, IEnumerable<IPromise<C>>> chain) =>
            Chain<C>(v => Promise<C>.Race(chain(v)), null, null);

        public IPromise ThenRace(Func<T, IEnumerable<IPromise>> chain) =>
            Then((Func<T, IPromise>)(v => Promise.Race(chain(v))));

        public IPromise<T> Finally(Action onComplete) =>
            Chain<T>(v => { onComplete(); return Resolved(v); }, ex => { onComplete(); return Rejected(ex); }, null);

        public IPromise ContinueWith(Func<IPromise> onComplete) =>
            new Promise(Chain(_ => Promise.Typed(onComplete()), _ => Promise.Typed(onComplete()), null));

        public IPromise<C> ContinueWith<C>(Func<IPromise<C>> onComplete) =>
            Chain(_ => onComplete(), _ => onComplete(), null);

        public IPromise<T> Progress(Action<float> onProgress)
        {
            if (onProgress != null && CurState == PromiseState.Pending) progressHandlers.Add(onProgress);
            return this;
        }

        // ---- combining several promises ----

        /// <summary>Resolves with all values in order once all resolve; rejects with the first rejection.
        /// Progress is the average of the promises' progress.</summary>
        public static Promise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            var list = promises.ToList();
            var result = new Promise<IEnumerable<T>>();
            var values = new T[list.Count];
            var progress = new float[list.Count];
            int remaining = list.Count;
            if (remaining == 0) result.Resolve(values);
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                Listen(list[i],
                    v =>
                    {
                        values[index] = v;
                        progress[index] = 1f;
                        if (--remaining == 0 && result.CurState == PromiseState.Pending) result.Resolve(values);
                    },
                    ex => { if (result.CurState == PromiseState.Pending) result.Reject(ex); },
                    p => { progress[index] = p; result.ReportProgress(progress.Average()); });
            }
            return result;
        }

        /// <summary>Settles like the first of the promises to settle. Progress is the highest progress.</summary>
        public static Promise<T> Race(IEnumerable<IPromise<T>> promises)
        {
            var list = promises.ToList();
            var result = new Promise<T>();
            // An empty list gives an already rejected promise in this stub, while RSG's Race
            // throws InvalidOperationException at once.
            if (list.Count == 0) result.Reject(new InvalidOperationException("Race needs at least one promise."));
            var progress = new float[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                Listen(list[i],
                    v => { if (result.CurState == PromiseState.Pending) result.Resolve(v); },
                    ex => { if (result.CurState == PromiseState.Pending) result.Reject(ex); },
                    p => { progress[index] = p; result.ReportProgress(progress.Max()); });
            }
            return result;
        }
    }

    /// <summary>A promise without a value; it is a Promise&lt;object&gt; whose value is ignored.</summary>
    public class Promise : IPromise, IPendingPromise, IPromiseInfo
    {
        private static int lastId;
        private readonly Promise<object> core;

        public Promise() : this(new Promise<object>()) { }

        public Promise(Action<Action, Action<Exception>> resolver) : this()
        {
            try { resolver(Resolve, Reject); }
            catch (Exception ex) { if (CurState == PromiseState.Pending) Reject(ex); }
        }

        internal Promise(Promise<object> core) { this.core = core; }

        public int Id => core.Id;
        public string Name => core.Name;
        public PromiseState CurState => core.CurState;

        public static Promise Resolved() { var p = new Promise(); p.Resolve(); return p; }
        public static Promise Rejected(Exception ex) { var p = new Promise(); p.Reject(ex); return p; }

        public static IPromise All(IEnumerable<IPromise> promises) =>
            Promise<object>.All(promises.Select(Typed)).Then(_ => { });

        public static IPromise Race(IEnumerable<IPromise> promises) =>
            Promise<object>.Race(promises.Select(Typed)).Then(_ => { });

        public Promise WithName(string name) { core.WithName(name); return this; }
        public void Resolve() => core.Resolve(null);
        public void Reject(Exception ex) => core.Reject(ex);
        public void ReportProgress(float progress) => core.ReportProgress(progress);

        public IPromise Then(Action onResolved) => core.Then(_ => onResolved());
        public IPromise Then(Action onResolved, Action<Exception> onRejected) => core.Then(_ => onResolved?.Invoke(), onRejected);
        public IPromise Catch(Action<Exception> onRejected) => core.Catch(onRejected);
        public IPromise Progress(Action<float> onProgress) { core.Progress(onProgress); return this; }
        public void Done() => core.Done();

        internal static int NextId() => Interlocked.Increment(ref lastId);

        /// <summary>Views any IPromise as a Promise&lt;object&gt;, so the generic code can follow it.</summary>
        internal static IPromise<object> Typed(IPromise promise)
        {
            if (promise is Promise own) return own.core;
            var result = new Promise<object>();
            promise.Progress(result.ReportProgress);
            promise.Then(() => result.Resolve(null), result.Reject);
            return result;
        }
    }
}
