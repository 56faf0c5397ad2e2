/*
 * Resolves page names to Page types found by reflection and navigates the MAUI app through Shell
 * routes, the Shell navigation stack, modal pushes, or by replacing the first window's page. A
 * single lazily created instance holds a name-to-type map built once from the executing assembly.
 * The navigation methods run their UI work through MainThreadHelper, prefer Shell routing where it
 * applies, and otherwise build pages with GetPage, which calls the parameterless constructor and
 * hands the parameters to BaseContentPage instances. Errors are generally caught, logged through
 * ServiceLocator.Logger and reported as false.
 */
using System.Linq;
using System.Reflection;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base.Pages;
using Zenvevel.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.DependencyInjection;

namespace LordaVel.Infrastructure.Base.Navigation;

public class NavigationService
{
    /// <summary>
    /// Lazy with its default thread-safety mode builds the instance on first access to Instance, so
    /// the assembly scan in the private constructor runs once per process.
    /// </summary>
    private static readonly Lazy<NavigationService> _instance = new(() => new NavigationService());
    public static NavigationService Instance => _instance.Value;

    /// <summary>
    /// Keys are type names after RemoveEnd("Page"); GetPage passes requested names through the same
    /// call, so both sides are normalized identically.
    /// </summary>
    private readonly Dictionary<string, Type> _pageTypes;

    private NavigationService()
    {
        _pageTypes = GetAssemblyPageTypes();
    }

    /// <summary>
    /// Collects concrete Page subclasses whose namespace begins with
    /// LordaVel.Infrastructure.Base.Pages; pages declared elsewhere in the assembly cannot be
    /// created by name.
    /// </summary>
    private static Dictionary<string, Type> GetAssemblyPageTypes()
    {
        var pageTypes = Assembly.GetExecutingAssembly()
            .GetTypes()
            .Where(t => t != null &&
                       t.IsClass &&
                       !t.IsAbstract &&
                       t.IsSubclassOf(typeof(Page)))
            .Where(v => v.Namespace?.StartsWith("LordaVel.Infrastructure.Base.Pages") ?? false)
            .ToArray();

        var pagesDict = new Dictionary<string, Type>();
        foreach (var pageType in pageTypes)
        {
            var name = pageType.Name.RemoveEnd("Page");
            // On a duplicate key the warning is logged and the indexer assignment below overwrites
            // the earlier entry, so the last type enumerated wins.
            if (pagesDict.ContainsKey(name))
            {
                ServiceLocator.Logger?.LogWarning($"Duplicate page name: {name}");
            }

            pagesDict[name] = pageType;
        }

        return pagesDict;
    }

    /// <summary>
    /// Returns a new instance on every call, or null when the name is unknown, the type lacks a
    /// public parameterless constructor, or SetNavigationParameters throws; these failures are
    /// logged, not rethrown.
    /// </summary>
    private Page? GetPage(string pageName, Dictionary<string, object>? parameters)
    {
        try
        {
            // Удаляем суффикс "Page" для поиска в словаре
            var cleanPageName = pageName.RemoveEnd("Page");
            // An unknown name throws here only to reach the catch below, so callers see null
            // instead of an exception.
            if (!_pageTypes.TryGetValue(cleanPageName, out var pageType))
                throw new KeyNotFoundException($"Page {pageName} not found");
            
            // Activator.CreateInstance needs a public parameterless constructor; data reaches the
            // page afterwards through SetNavigationParameters, not through the constructor.
            var instance = Activator.CreateInstance(pageType) as Page
                           ?? throw new InvalidOperationException("Failed to create page instance");

            switch (instance)
            {
                // Only BaseContentPage subclasses receive the parameters, which may be null; other
                // Page types are returned without them.
                case BaseContentPage baseContentPage:
                    baseContentPage.SetNavigationParameters(parameters);
                    break;
                case null:
                    throw new KeyNotFoundException($"Page {pageName} not found");
            }

            return instance;
        }
        catch (Exception e)
        {
            ServiceLocator.Logger?.LogError("GetPage error", e);
        }

        return null;
    }

    /// <summary>
    /// Navigate to a page using its name
    /// </summary>
    /// <param name="toName">Name or key of the page</param>
    /// <param name="parameters">key-value parameters</param>
    /// <param name="mode">Navigation type</param>
    /// <param name="withAnimation">Animation flag</param>
    /// <returns>Navigation result</returns>
    public async Task<bool> NavigateTo(
        string toName,
        Dictionary<string, object>? parameters,
        PageNavigationMode mode = PageNavigationMode.Normal,
        bool withAnimation = true,
        bool useNavigationPage = true)
    {
        // Remove "Page" suffix for Shell routing if present
        string cleanPageName = toName.EndsWith("Page") ? toName[..^4] : toName;
        
        // The route used below is // plus toName with a trailing four-character Page removed, so
        // ProfilePage gives the absolute Shell route //Profile.
        switch (mode)
        {
            case PageNavigationMode.Normal:
                // Both the route attempt and the fallback run in the main-thread callback because
                // they touch Shell and page objects.
                return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        // Try Shell navigation first
                        await Shell.Current.GoToAsync($"//{cleanPageName}", parameters);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // A routing failure is logged and then handled by creating the page and
                        // pushing it onto the Shell navigation stack instead.
                        ServiceLocator.Logger?.LogError($"Navigation error: {ex.Message}");
                        // Fallback to creating page instance
                        try
                        {
                            // GetPage receives the original toName, not the stripped route name,
                            // and does its own suffix handling.
                            var page = GetPage(toName, parameters);
                            if (page == null) return false;
                            
                            await Shell.Current.Navigation.PushAsync(page, withAnimation);
                            return true;
                        }
                        catch(Exception e)
                        {
                            ServiceLocator.Logger?.LogError($"Navigation error: {e.Message}");
                        }

                        return false;
                    }
                });
            case PageNavigationMode.Modal:
                return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        var page = GetPage(toName, parameters);
                        if (page == null) return false;

                        // The modal page is always wrapped in a new NavigationPage here, giving it
                        // its own navigation stack; the other overload wraps only when
                        // newNavigationStack is set.
                        await Shell.Current.Navigation.PushModalAsync(new NavigationPage(page), withAnimation);
                    }
                    catch(Exception ex)
                    {
                        
                        ServiceLocator.Logger?.LogError($"Navigation error: {ex.Message}");
                        return false;
                    }
                    return true;
                });
            case PageNavigationMode.RootPage:
                return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                {
                    try
                    {
                        // With a Shell present, RootPage is a plain Shell route with no push
                        // fallback and useNavigationPage has no effect; a routing exception
                        // returns false.
                        if (Shell.Current != null)
                        {
                            await Shell.Current.GoToAsync($"//{cleanPageName}", parameters);
                        }
                        else if (Application.Current?.Windows.Count > 0)
                        {
                            var page = GetPage(toName, parameters);
                            if (page == null) return false;

                            // Without a Shell, the first window's page is replaced outright,
                            // discarding the previous hierarchy; useNavigationPage decides whether
                            // the new root gets a NavigationPage wrapper.
                            Application.Current.Windows[0].Page = useNavigationPage 
                                ? new NavigationPage(page!) 
                                : page;
                        }
                    }
                    catch(Exception ex)
                    {
                        ServiceLocator.Logger?.LogError($"Navigation error: {ex.Message}");
                        return false;
                    }

                    // Also reached when there is neither a Shell nor an open window, in which case
                    // nothing changed and true is returned.
                    return true;
                });
            default:
                // Mode values outside the three handled cases end here without navigating.
                ServiceLocator.Logger?.LogDebug("Navigation error: DEFAULT");
                return false;
        }
    }

    /// <summary>
    /// Navigate back to previous page
    /// </summary>
    /// <param name="forceReload">Force reload of the page</param>
    /// <param name="withAnimation">Animation flag</param>
    /// <returns>Navigation result</returns>
    public async Task<bool> NavigateBack(bool forceReload = true, bool withAnimation = true)
    {
        try
        {
            ServiceLocator.Logger?.LogDebug($"[NAVIGATION] NavigateBack called with forceReload={forceReload}, withAnimation={withAnimation}");
            
            // Pops the top page of the current Shell's navigation stack on the main thread; any
            // exception from the pop is logged and reported as false.
            await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                await Shell.Current.Navigation.PopAsync(withAnimation));
            
            ServiceLocator.Logger?.LogDebug("[NAVIGATION] NavigateBack completed successfully");
            return true;
        }
        catch (Exception ex)
        {
            ServiceLocator.Logger?.LogError($"[NAVIGATION ERROR] Navigation back error: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Navigate to a page and clear the entire navigation stack
    /// </summary>
    /// <param name="toName">Name of the page to navigate to</param>
    /// <param name="parameters">Navigation parameters</param>
    /// <param name="withAnimation">Animation flag</param>
    /// <returns>Navigation result</returns>
    public async Task<bool> NavigateToRoot(string toName, Dictionary<string, object>? parameters = null, bool withAnimation = true)
    {
        try
        {
            // Remove "Page" suffix for Shell routing if present
            if (toName.EndsWith("Page"))
            {
                // A name such as SettingsPage becomes Settings before the lookup.
                toName = toName[..^4];
            }
            
            // Сначала переходим на новую страницу
            return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
            {
                // The page is created before any Shell handling, so an unknown name returns false
                // without touching the current window.
                var page = GetPage(toName, parameters);
                if (page == null) return false;

                // 1. Сначала находим или создаем главную страницу (AppShell)
                if (Shell.Current is not AppShell shell)
                {
                    // When the current Shell is missing or is not an AppShell, a new AppShell
                    // becomes the first window's page before the push.
                    shell = new AppShell();
                    Application.Current.Windows[0].Page = shell;
                }

                // 2. Добавляем новую страницу на вершину стека
                await Shell.Current.Navigation.PushAsync(page, withAnimation);

                // 3. Удаляем все предыдущие страницы (кроме только что добавленной наверху)
                var navigationStack = shell.Navigation.NavigationStack.ToList();

                // Начинаем с предпоследней страницы (индекс Count-2), поднимаемся к началу стека
                for (int i = navigationStack.Count - 2; i >= 0; i--)
                {
                    // ToList copied the stack, so removals do not shift the indexes being walked;
                    // walking from Count-2 down to 0 keeps only the page just pushed, e.g. [A, B,
                    // New] removes B, then A.
                    shell.Navigation.RemovePage(navigationStack[i]);
                }
                return true;
            });
        }
        catch (Exception ex)
        {
            ServiceLocator.Logger?.LogError($"Navigation error: {ex.Message}");
            return false;
        }
    }
    
    /// <summary>
    /// Navigate to a page using its name
    /// </summary>
    /// <param name="toName">Name of the page type (without "Page" suffix)</param>
    /// <param name="mode">Navigation algorithm</param>
    /// <param name="toTitle">Title for RootPage mode (optional)</param>
    /// <param name="navParams">Navigation parameters</param>
    /// <param name="newNavigationStack">Flag to push the target page onto a new navigation stack</param>
    /// <param name="withAnimation">Flag indicating whether the navigation should use an animation</param>
    /// <param name="withBackButton">Whether to show back button</param>
    /// <param name="count">Count of popping pages</param>
    /// <param name="useNavigationPage">Wrap RootPage in NavigationPage (default: true)</param>
    /// <returns>Navigation result</returns>
    public async Task<bool> NavigateTo(
        string toName,
        string? fromName = null,
        PageNavigationMode mode = PageNavigationMode.Normal,
        string? toTitle = null,
        FxcDictSo? navParams = null,
        bool newNavigationStack = false,
        bool withAnimation = true,
        bool withBackButton = false,
        int count = 1,
        bool useNavigationPage = true
        )
    {
        try
        {
            // navParams entries are copied into a new Dictionary, and a null navParams gives an
            // empty one, so Shell routing and GetPage always receive a non-null parameter set.
            var parameters = navParams?.ToDictionary(k => k.Key, v => v.Value) ?? [];
            
            // Remove "Page" suffix for Shell routing if present
            string cleanPageName = toName.EndsWith("Page") ? toName[..^4] : toName;
            
            switch (mode)
            {
                case PageNavigationMode.Normal:
                {
                    return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                    {
                        try
                        {
                            await Shell.Current.GoToAsync($"//{cleanPageName}", parameters);
                        }
                        catch
                        {
                            // Unlike the other overload, the routing exception is swallowed
                            // without logging; an exception from this fallback push is not caught
                            // inside the lambda and can reach the outer handler.
                            var page = GetPage(toName, parameters);
                            if (page == null) return false;
                            await Shell.Current.Navigation.PushAsync(page, withAnimation);
                        }
                        return true;
                    });
                }
                case PageNavigationMode.Modal:
                {
                    return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                    {
                        var page = GetPage(toName, parameters);
                        if (page == null) return false;

                        // Only with newNavigationStack is the modal page wrapped in a
                        // NavigationPage; otherwise the bare page is pushed modally.
                        if (newNavigationStack)
                        {
                            page = new NavigationPage(page);
                        }

                        await Shell.Current.Navigation.PushModalAsync(page, withAnimation);
                        return true;
                    });
                }
                case PageNavigationMode.RootPage:
                {
                    return await MainThreadHelper.InvokeOnMainThreadAsync(async () =>
                    {
                        // Same Shell-first rule as the other overload; toTitle is applied only on
                        // the non-Shell path.
                        if (Shell.Current is not null)
                        {
                            await Shell.Current.GoToAsync($"//{cleanPageName}", parameters);
                        }
                        else if (Application.Current?.Windows.Count > 0)
                        {
                            var page = GetPage(toName, parameters);
                            if (page == null) return false;
                            Application.Current.Windows[0].Page = useNavigationPage 
                                ? new NavigationPage(page!) 
                                : page;
                            // The title is set on the window's new page itself, which is the
                            // NavigationPage wrapper when useNavigationPage is true, not the inner
                            // content page.
                            var currentPage = Application.Current.Windows[0].Page;
                            if (currentPage is not null)
                            {
                                currentPage.Title = toTitle;
                            }
                        }
                        return true;
                    });
                }
            }
            return true;
        }
        catch (Exception ex)
        {
            // Exceptions that reach this method, including a failed fallback push or parameter
            // copy, are logged with their stack trace and reported as false.
            ServiceLocator.Logger?.LogError($"Navigation error: {ex.Message}\n" +
                                            $"stack: {ex.StackTrace}");
            return false;
        }
    }
}
