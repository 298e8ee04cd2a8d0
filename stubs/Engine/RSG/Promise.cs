// Stand-in for RSG promises (C-Sharp-Promise), as the RestClient returns them: a promise is resolved or rejected once;
// Then runs on resolve, Catch on reject, and an exception thrown in a handler rejects the promise they return. A
// rejection nothing handles is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<PromisedT>
    {
        IPromise Then(Action<PromisedT> onResolved);
    }

    enum PromiseState { Pending, Rejected, Resolved }

    public class Promise<PromisedT> : IPromise<PromisedT>
    {
        readonly List<KeyValuePair<Action<PromisedT>, Action<Exception>>> handlers = new List<KeyValuePair<Action<PromisedT>, Action<Exception>>>();
        PromisedT value;
        Exception error;

        PromiseState CurState;

        public void Resolve(PromisedT value)
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException("The promise is already " + CurState);
            this.value = value;
            CurState = PromiseState.Resolved;
            foreach (var h in handlers) h.Key(value);
            handlers.Clear();
        }

        public void Reject(Exception ex)
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException("The promise is already " + CurState);
            error = ex;
            CurState = PromiseState.Rejected;
            if (handlers.Count == 0) Debug.LogException(ex);
            foreach (var h in handlers) h.Value(ex);
            handlers.Clear();
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var result = new Promise();
            Action<PromisedT> resolved = v =>
            {
                try { onResolved(v); }
                catch (Exception ex) { result.Reject(ex); return; }
                result.Resolve();
            };
            if (CurState == PromiseState.Resolved) resolved(value);
            else if (CurState == PromiseState.Rejected) result.Reject(error);
            else handlers.Add(new KeyValuePair<Action<PromisedT>, Action<Exception>>(resolved, result.Reject));
            return result;
        }
    }

    public class Promise : IPromise
    {
        readonly List<KeyValuePair<Action, Action<Exception>>> handlers = new List<KeyValuePair<Action, Action<Exception>>>();
        Exception error;

        PromiseState CurState;

        public void Resolve()
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException("The promise is already " + CurState);
            CurState = PromiseState.Resolved;
            foreach (var h in handlers) h.Key();
            handlers.Clear();
        }

        public void Reject(Exception ex)
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException("The promise is already " + CurState);
            error = ex;
            CurState = PromiseState.Rejected;
            if (handlers.Count == 0) Debug.LogException(ex);
            foreach (var h in handlers) h.Value(ex);
            handlers.Clear();
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            Action<Exception> rejected = e =>
            {
                try { onRejected(e); }
                catch (Exception ex) { result.Reject(ex); return; }
                result.Resolve();
            };
            if (CurState == PromiseState.Resolved) result.Resolve();
            else if (CurState == PromiseState.Rejected) rejected(error);
            else handlers.Add(new KeyValuePair<Action, Action<Exception>>(result.Resolve, rejected));
            return result;
        }
    }
}
