/*
 * Message names shared by MessageBus senders and subscribers, grouped into navigation, dialog and
 * data-load events. Both sides must use exactly the same string, because the bus's dictionaries
 * use default, case-sensitive key comparison.
 */
namespace LordaVel.Helpers
{
    /// <summary>
    /// Константы для сообщений в системе
    /// </summary>
    public static class MessageConstants
    {
        // Навигация
        public const string NavigationPushMessage = "NavigationPush";
        public const string NavigationPopMessage = "NavigationPop";

        // Диалоги
        public const string DialogShowLoadingMessage = "DialogShowLoading";
        public const string DialogHideLoadingMessage = "DialogHideLoading";
        public const string DialogAlertMessage = "DialogAlert";
        public const string DialogToastMessage = "DialogToast";

        // События данных
        public const string DataLoadStarted = "DataLoadStarted";
        public const string DataLoadCompleted = "DataLoadCompleted";
        public const string DataLoadFailed = "DataLoadFailed";
    }
}
