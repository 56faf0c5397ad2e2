/*
 * Offers two ways on from a chosen service group: the master list or a service list. The GroupId
 * received through navigation is kept in _groupId and handed unchanged to whichever page the user
 * picks.
 */
using System.Windows.Input;

namespace LordaVel.Infrastructure.Base.Pages.ClientSelectionPath;

public class ClientSelectionPathViewModel : ViewModels.BaseViewModel
{
    #region Commands

    public ICommand NavigateToMastersListCommand { get; private set; }
    public ICommand NavigateToServicesListCommand { get; private set; }

    #endregion

    #region Properties
    /// <summary>
    /// Starts as Guid.Empty until OnSetNavigationParams replaces it. Both commands send whatever
    /// value it holds when they run.
    /// </summary>
    private Guid _groupId = Guid.Empty;
    #endregion
    
    #region Constructor

    public ClientSelectionPathViewModel()
    {
        NavigateToMastersListCommand = new Command(GoToMasterList);
        NavigateToServicesListCommand = new Command(GoToServiceList);
    }

    #endregion

    #region Navigation

    private async void GoToServiceList()
    {
        var parameters = new Dictionary<string, object>
        {
            { "GroupId", _groupId }
        };
        // The services path passes only GroupId, because no master has been chosen at this point.
        await Navigation.NavigationService.Instance.NavigateTo("MasterServiceListPage", parameters);
    }
    private async void GoToMasterList()
    {
        var parameters = new Dictionary<string, object>
        {
            { "GroupId", _groupId }
        };
        await Navigation.NavigationService.Instance.NavigateTo("ClientMastersListPage", parameters);
    }
    
    #endregion

    #region Параметры навигации

    // Метод для получения параметров
    // Этот метод используется для передачи данных между страницами
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _groupId = this.ReadParam<Guid>("GroupId");
    }

    #endregion
}
