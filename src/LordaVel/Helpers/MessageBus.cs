/*
 * Publish/subscribe between components, keyed by message strings and usually reached through one
 * lazily created shared instance; the public constructor also allows separate buses. Typed and
 * parameterless subscribers are kept in separate maps. A message sent with a parameter reaches
 * only typed subscribers, and one sent without a parameter reaches only parameterless ones.
 * Delivery is queued onto the main thread through MainThreadHelper, and each callback's exception
 * is logged so later subscribers still run.
 */
using System;
using System.Collections.Generic;

namespace LordaVel.Helpers
{
    /// <summary>
    /// Простая реализация шины сообщений для обмена данными между компонентами
    /// </summary>
    public class MessageBus
    {
        private static readonly Lazy<MessageBus> _instance = new(() => new MessageBus());
        /// <summary>
        /// Typed callbacks are stored as TypedCallback&lt;T&gt;.Invoke delegates, so one list under
        /// a key can hold handlers for different T.
        /// </summary>
        private readonly Dictionary<string, List<Action<object>>> _subscribers = new();
        private readonly Dictionary<string, List<Action>> _subscribersNoParam = new();

        public static MessageBus Instance => _instance.Value;

        public MessageBus() { }

        /// <summary>
        /// Подписаться на сообщения определенного типа
        /// </summary>
        public void Subscribe<T>(string message, Action<T> callback)
        {
            if (!_subscribers.ContainsKey(message))
            {
                _subscribers[message] = new List<Action<object>>();
            }
            
            // Each subscription wraps the callback in a new object, so subscribing the same
            // callback twice adds two entries, and both run on send.
            _subscribers[message].Add(new TypedCallback<T>(callback).Invoke);
        }

        /// <summary>
        /// Подписаться на сообщения без параметров
        /// </summary>
        public void Subscribe(string message, Action callback)
        {
            if (!_subscribersNoParam.ContainsKey(message))
            {
                _subscribersNoParam[message] = new List<Action>();
            }
            
            // A callback added twice is invoked twice, and each Unsubscribe call removes only one
            // occurrence.
            _subscribersNoParam[message].Add(callback);
        }

        /// <summary>
        /// Отписаться от сообщений без параметров
        /// </summary>
        public void Unsubscribe(string message, Action callback)
        {
            if (_subscribersNoParam.ContainsKey(message))
            {
                _subscribersNoParam[message].Remove(callback);
            }
        }

        /// <summary>
        /// Отписаться от сообщений с параметрами
        /// </summary>
        public void Unsubscribe<T>(string message, Action<T> callback)
        {
            if (_subscribers.ContainsKey(message))
            {
                // The stored delegate never equals callback itself, so the wrapper is found
                // through its Target and the original callback is compared. T must match the T
                // used to subscribe, and only the first match is removed.
                var index = _subscribers[message].FindIndex(a => a.Target is TypedCallback<T> typed && typed.Callback == callback);
                if (index >= 0)
                {
                    _subscribers[message].RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// Отправить сообщение подписчикам
        /// </summary>
        public void SendMessage<T>(string message, T parameter)
        {
            LordaVel.Helpers.MainThreadHelper.BeginInvokeOnMainThread(() =>
            {
                if (_subscribers.ContainsKey(message))
                {
                    // The ToArray snapshot lets a callback subscribe or unsubscribe during
                    // delivery without breaking the enumeration.
                    foreach (var callback in _subscribers[message].ToArray())
                    {
                        try
                        {
                            // If a subscriber's T does not fit the sent parameter, the cast in
                            // TypedCallback.Invoke throws. That exception is logged here, and the
                            // loop moves on to the next subscriber.
                            callback(parameter);
                        }
                        catch (System.Exception ex)
                        {
                            LordaVel.Infrastructure.Base.ServiceLocator.Logger?.LogError($"[MESSAGE BUS ERROR] {message}: {ex.Message}", ex);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Отправить сообщение без параметров
        /// </summary>
        public void SendMessage(string message)
        {
            LordaVel.Helpers.MainThreadHelper.BeginInvokeOnMainThread(() =>
            {
                if (_subscribersNoParam.TryGetValue(message, out var callbacksNoParam))
                {
                    foreach (var callback in callbacksNoParam.ToArray())
                    {
                        try
                        {
                            callback();
                        }
                        catch (System.Exception ex)
                        {
                            LordaVel.Infrastructure.Base.ServiceLocator.Logger?.LogError($"[MESSAGE BUS ERROR] {message}: {ex.Message}", ex);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Очистить все подписки
        /// </summary>
        public void Clear()
        {
            // Unsubscribing leaves empty lists under their keys. Clear drops both maps entirely.
            _subscribers.Clear();
            _subscribersNoParam.Clear();
        }

        private sealed class TypedCallback<T>
        {
            public TypedCallback(Action<T> callback) => Callback = callback;

            public Action<T> Callback { get; }

            public void Invoke(object obj) => Callback((T)obj);
        }
    }
}
