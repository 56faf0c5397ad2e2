/*
 * Carries a mapped push action and its optional string key-value payload to subscribers.
 */
using LordaVel.Infrastructure.Base.Models;

namespace LordaVel.Services
{
    public class PushNotificationActionEvent
    {
        public PushAction Action { get; set; }
        public IDictionary<string, string>? Data { get; set; }
    }
}
