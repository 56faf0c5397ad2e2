/*
 * Three push action kinds: ActionA, ActionB and Message.
 */
namespace LordaVel.Infrastructure.Base.Models;

public enum PushAction
{
    ActionA,
    ActionB,
    Message
}
