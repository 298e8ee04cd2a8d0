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

        // Runs the handler that fits once the promise is settled (at once when it already is).
        protected void Done(Action<PromisedT> onResolved, Action<Exception> onRejected)
        {
            if (CurState == PromiseState.Resolved) onResolved(value);
            else if (CurState == PromiseState.Rejected) onRejected(error);
            else handlers.Add(new KeyValuePair<Action<PromisedT>, Action<Exception>>(onResolved, onRejected));
        }

        public IPromise Then(Action<PromisedT> onResolved)
        {
            var result = new Promise();
            Done(v => result.Settle(() => onResolved(v)), result.Reject);
            return result;
        }
    }

    public class Promise : Promise<object>, IPromise
    {
        public void Resolve() { Resolve(null); }

        // Resolves after the handler ran, or rejects with what it threw.
        internal void Settle(Action handler)
        {
            try { handler(); }
            catch (Exception ex) { Reject(ex); return; }
            Resolve();
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var result = new Promise();
            Done(v => result.Resolve(), e => result.Settle(() => onRejected(e)));
            return result;
        }
    }
}
