/*
 * Maps a push notification's action string to a PushAction and broadcasts it to every
 * ActionTriggered subscriber.
 */
using LordaVel.Infrastructure.Base.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LordaVel.Services
{
    public class PushNotificationActionService
    {
        /// <summary>
        /// Uses the default string comparer, so the keys are case-sensitive and "Message" does not
        /// match.
        /// </summary>
        private readonly Dictionary<string, PushAction> _actionMappings = new ()
        {
            { "action_a", PushAction.ActionA },
            { "action_b", PushAction.ActionB },
            { "message", PushAction.Message }
        };

        public event EventHandler<PushNotificationActionEvent> ActionTriggered = delegate { };

        public void TriggerAction(string action, IDictionary<string, string>? data)
        {
            // Unknown actions are dropped silently and no handler runs.
            if (!_actionMappings.TryGetValue(action, out var actionType))
                return;

            var exceptions = new List<Exception>();
            // Handlers are called one by one, so a throwing handler does not stop the rest, and
            // the failures are rethrown together afterwards. DynamicInvoke wraps each handler's
            // exception in a TargetInvocationException.
            foreach (Delegate del in ActionTriggered.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                try
                {
                    del.DynamicInvoke(this, new PushNotificationActionEvent
                    {
                        Action = actionType,
                        Data = data
                    });
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Any())
                throw new AggregateException(exceptions);
        }
    }
}
