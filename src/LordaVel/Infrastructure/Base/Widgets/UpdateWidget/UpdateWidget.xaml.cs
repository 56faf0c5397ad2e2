/*
 * Builds the update widget: it loads its XAML, binds a view model from the service locator and
 * starts that view model's data loading. It then sets up the widget service with the update and
 * version services.
 */
using LordaVel.Infrastructure.Base.Models;
using LordaVel.Infrastructure.Base.Widgets.UpdateWidget.Services;
using LordaVel.Services;

namespace LordaVel.Infrastructure.Base.Widgets.UpdateWidget;

public partial class UpdateWidget : BaseWidget
{
    public UpdateWidget()
    {
        InitializeComponent();
        var viewModel = ServiceLocator.GetService<UpdateWidgetViewModel>();
        BindingContext = viewModel;
        viewModel.StartLoadData();
        // the widget's update state (UpdateStateManager), checked again by its service
        var updateWidgetService = ServiceLocator.GetService<IUpdateWidgetService>();
        updateWidgetService.Initialize(ServiceLocator.GetService<AppUpdateService>(), ServiceLocator.GetService<IVersionService>());
        // The returned task is discarded, so the constructor does not wait for it, and exceptions
        // from it are not observed here.
        _ = updateWidgetService.InitializeWidgetAsync();
    }
}
