/*
 * Payloads for navigation push and pop requests. Each one carries a TaskCompletionSource that the
 * handler can complete to tell the requester that navigation has finished.
 */
using LordaVel.Infrastructure.Base.Navigation;

namespace LordaVel.Helpers
{
    public class NavigationPushInfo
    {
        public string To { get; set; } = string.Empty;
        public string From { get; set; } = string.Empty;
        public bool NewNavigationStack { get; set; } = false;
        public PageNavigationMode Mode { get; set; } = PageNavigationMode.Normal;
        /// <summary>
        /// Parameter keys are matched case-insensitively through FxcDictSo.
        /// </summary>
        public FxcDictSo NavigationParams { get; set; } = new();
        public TaskCompletionSource<bool> OnCompletedTask { get; set; } = new();
        public int Count { get; set; } = 1;
    }

    public class NavigationPopInfo
    {
        public PageNavigationMode Mode { get; set; } = PageNavigationMode.Normal;
        public TaskCompletionSource<bool> OnCompletedTask { get; set; } = new();
    }
}
