/*
 * Runs delegates on the UI main thread, calling them directly when already there and queuing them
 * through MainThread otherwise. Every variant catches exceptions from the delegate and logs only
 * the message, so callers never see the failure. The variants that return a value give default(T)
 * instead. ShowAlert builds on the async variant to log an alert and then display it on the first
 * window's page.
 */
using LordaVel.Infrastructure.Base;
using System.Threading.Tasks;

namespace LordaVel.Helpers
{
    public static class MainThreadHelper
    {
        /// <summary>
        /// Fire-and-forget. On the main thread the action finishes before this returns; from
        /// another thread it is only queued, so the caller cannot tell when or whether it ran.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (MainThread.IsMainThread)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Logger.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Logger.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                    }
                });
            }
        }

        /// <summary>
        /// In both branches the returned task completes after the action's task finishes, and a
        /// faulting action still produces a successfully completed task.
        /// </summary>
        public static async Task InvokeOnMainThreadAsync(Func<Task> asyncAction)
        {
            if (MainThread.IsMainThread)
            {
                try
                {
                    await asyncAction();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Logger.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                }
            }
            else
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        await asyncAction();
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Logger.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                    }
                });
            }
        }

        public static async Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> asyncFunc)
        {
            if (MainThread.IsMainThread)
            {
                try
                {
                    return await asyncFunc();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Logger?.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                    // A failure returns default(T), such as null for a reference type or 0 for
                    // int, which the caller cannot tell apart from a real default result.
                    return default(T);
                }
            }
            else
            {
                return await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        return await asyncFunc();
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Logger?.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                        return default(T);
                    }
                });
            }
        }

        public static async Task ShowAlert(string title, string message, string cancel = "OK")
        {
            await InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // Log alert for debugging
                    ServiceLocator.Logger.LogDebug($"[ALERT]: {title} - {message}");
                    
                    // The alert is shown only when a window exists and its Page is set; otherwise
                    // only the log entry is written, and the returned task still completes.
                    if (Application.Current?.Windows.Count > 0 && Application.Current.Windows[0].Page != null)
                    {
                        await Application.Current.Windows[0].Page.DisplayAlertAsync(title, message, cancel);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.Logger.LogDebug($"[ALERT ERROR]: {ex.Message}");
                }
            });
        }

        /// <summary>
        /// Synchronous variant. Off the main thread it blocks the calling thread with GetResult
        /// until the main thread has run func.
        /// </summary>
        public static T InvokeOnMainThread<T>(Func<T> func)
        {
            if (MainThread.IsMainThread)
            {
                try
                {
                    return func();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Logger.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                    return default(T);
                }
            }
            else
            {
                // The lambda captures result, so if func throws, result stays default(T) and that
                // is what is returned.
                T result = default(T);
                MainThread.InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Logger?.LogDebug($"[MAIN THREAD ERROR]: {ex.Message}");
                    }
                }).GetAwaiter().GetResult();
                return result;
            }
        }
    }
}
