using System.Reflection;
using LordaVel.Infrastructure.Base.ViewModels;

namespace LordaVel.Infrastructure.Base.Pages;

/// <summary>
/// Base of the app's pages: creates the page's view model by name (XxxPageViewModel or XxxViewModel) through the app's
/// services, hands it the navigation parameters (from NavigationService and from Shell) and forwards appearing and
/// disappearing to it.
/// </summary>
public class BaseContentPage : ContentPage, IQueryAttributable
{
    public BaseContentPage()
    {
        // This runs in the base constructor, before a derived page's InitializeComponent, so XAML
        // bindings already see the BindingContext. GetType() is the derived page type.
        var viewModelType = FindViewModelType(GetType());
        if (viewModelType != null)
        {
            // ActivatorUtilities returns a registered service if there is one. Otherwise it
            // constructs the type, resolving constructor arguments from the provider.
            BindingContext = ActivatorUtilities.GetServiceOrCreateInstance(
                ServiceLocator.GetService<IServiceProvider>()!, viewModelType);
        }
    }

    /// <summary>The page's bottom bar (set in XAML).</summary>
    public View? BottomTemplate { get; set; }

    public void SetNavigationParameters(Dictionary<string, object>? parameters) =>
        (BindingContext as BaseViewModel)?.SetNavigationParameters(parameters!);

    /// <summary>
    /// Shell query attributes are copied and take the same path as NavigationService parameters.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query) =>
        SetNavigationParameters(new Dictionary<string, object>(query));

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (BindingContext is BaseViewModel viewModel)
        {
            // This is called on every appearance, not only the first, and before OnAppearing is
            // awaited.
            viewModel.StartLoadData();
            await viewModel.OnAppearing();
        }
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        if (BindingContext is BaseViewModel viewModel)
        {
            await viewModel.OnDisappearing();
        }
    }

    private static Type? FindViewModelType(Type pageType)
    {
        string[] names = [pageType.Name + "ViewModel", pageType.Name.RemoveEnd("Page") + "ViewModel"];
        // For a page named XxxPage it accepts XxxPageViewModel or XxxViewModel. A match in the
        // page's own namespace is preferred.
        return pageType.Assembly.GetTypes()
            .Where(t => !t.IsAbstract && t.IsSubclassOf(typeof(BaseViewModel)) && names.Contains(t.Name))
            .OrderBy(t => t.Namespace == pageType.Namespace ? 0 : 1)
            .FirstOrDefault();
    }
}
