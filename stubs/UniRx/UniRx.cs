// Stand-in for UniRx: Observable.Timer fires its subscribers once, after that much game time, in
// the engine's frame. UniRx.Triggers is here only so the scripts' using of it resolves.
using System;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new TimerObservable(dueTime);
        }

        sealed class TimerObservable : IObservable<long>
        {
            readonly TimeSpan _dueTime;

            public TimerObservable(TimeSpan dueTime)
            {
                _dueTime = dueTime;
            }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                var subscription = new Subscription();
                Engine.AddTimer(_dueTime.TotalSeconds, () =>
                {
                    if (!subscription.disposed)
                    {
                        observer.OnNext(0);
                        observer.OnCompleted();
                    }
                });
                return subscription;
            }
        }

        sealed class Subscription : IDisposable
        {
            public bool disposed;

            public void Dispose()
            {
                disposed = true;
            }
        }

        sealed class ActionObserver<T> : IObserver<T>
        {
            readonly Action<T> _onNext;

            public ActionObserver(Action<T> onNext)
            {
                _onNext = onNext;
            }

            public void OnNext(T value) { _onNext(value); }
            public void OnError(Exception error) { throw error; }
            public void OnCompleted() { }
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }
}

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
    }
}
