/*
 * Shows one master's card and leads on to that master's services. OnSetNavigationParams stores
 * MasterId and the passed name, and sets fixed texts for the photo, specialty, rating, experience
 * and description. LoadData then fetches the master and replaces only the name, using the server's
 * name and surname. Of the three commands, only the services command navigates; the location and
 * portfolio commands show an information alert.
 */
using System.Windows.Input;
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.ClientMasterDetails;

public class ClientMasterDetailsViewModel : ViewModels.BaseViewModel
{
    #region Properties

    private Guid _masterId;

    /// <summary>
    /// Only MasterName raises change notification, and it is also the only value LoadData rewrites.
    /// The other properties are set once, in OnSetNavigationParams.
    /// </summary>
    public string MasterName { get; private set => SetProperty(ref field, value); }
    public string MasterPhotoUrl { get; private set; }
    public string MasterSpecialty { get; private set; }
    public string MasterRating { get; private set; }
    public string MasterExperience { get; private set; }
    public string MasterDescription { get; private set; }

    #endregion

    #region Commands

    public ICommand NavigateToLocationCommand { get; }
    public ICommand NavigateToServicesCommand { get; }
    public ICommand NavigateToPortfolioCommand { get; }

    #endregion

    #region Constructor

    public ClientMasterDetailsViewModel()
    {
        // Инициализация команд
        NavigateToLocationCommand = new Command(NavigateToLocation);
        NavigateToServicesCommand = new Command(NavigateToServices);
        NavigateToPortfolioCommand = new Command(NavigateToPortfolio);
    }

    #endregion

    #region Параметры навигации

    protected override Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _masterId = this.ReadParam<Guid>("MasterId");
        // When ReadParam returns null, the name falls back to "Мастер", so the header has text
        // before the server reply arrives.
        MasterName = this.ReadParam<string>("MasterName") ?? "Мастер";

        MasterPhotoUrl = "default_master.jpg";
        MasterSpecialty = "Специалист";
        MasterRating = "⭐⭐⭐⭐⭐";
        MasterExperience = "5+ лет";
        MasterDescription =
            "Опытный мастер с многолетним опытом работы. Предоставляю качественные услуги и индивидуальный подход к каждому клиенту. Постоянно повышаю свою квалификацию и слежу за последними тенденциями в индустрии красоты.";
        return Task.CompletedTask;
    }

    #endregion

    #region Data load

    protected override async Task LoadData()
    {
        try
        {
            // IsLoading is raised only when this is not a refresh, because a refresh already shows
            // IsRefreshing. The finally block clears both flags whether the call succeeds or
            // fails.
            if (!IsRefreshing)
            {
                IsLoading = true;
            }

            var response = await this.CallApiPost<Mobile_Master_Read4Service_Result>(
                "/api/master/read/4/service",
                new Mobile_Master_Read4Service_Model
                {
                    MasterId = _masterId
                });
            
            // When the server returns no data, the name passed through navigation stays in place.
            if (response.Data != null)
            {
                MasterName = $"{response.Data.Name} {response.Data.Surname}";
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsLoading = false;
            IsRefreshing = false;
        }
    }

    #endregion

    #region Command Handlers

    private async void NavigateToLocation()
    {
        await ShowAlertOk("Информация", "Функция 'Как добраться?' будет реализована в следующей версии");
    }

    /// <summary>
    /// Passes the current MasterName to the service list. After a successful LoadData, that is the
    /// server's name and surname.
    /// </summary>
    private async void NavigateToServices()
    {
        var parameters = new Dictionary<string, object>
        {
            { "MasterId", _masterId },
            { "MasterName", MasterName },
        };
        await Navigation.NavigationService.Instance.NavigateTo("ClientServiceList4MasterPage", parameters);
    }

    private async void NavigateToPortfolio()
    {
        await ShowAlertOk("Информация", "Функция 'Портфолио' будет реализована в следующей версии");
    }

    #endregion
}
