/*
 * A navigation parameter key for forcing a reload, plus the page navigation modes.
 */
namespace LordaVel.Infrastructure.Base.Navigation
{
    public static class NavigationParameters
    {
        public const string ForceReload = "forceReload";
    }

    public enum PageNavigationMode
    {
        Normal,
        Modal,
        RootPage,
        ShellRoot,
    }
}
