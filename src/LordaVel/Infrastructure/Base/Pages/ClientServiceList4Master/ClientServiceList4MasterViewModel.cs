/*
 * Lets the user pick one or more services of a master and carries the selection on to the slot
 * list. Services are loaded for the MasterId received through navigation. Each item's change
 * events refresh the selection flag and the totals, which are computed from the currently selected
 * items each time they are read. The continue command rejects an empty selection; otherwise it
 * sends the ids, the joined names, the formatted totals, and the master's id and name.
 */
using System.Windows.Input;
using Beauty;
using Zenvevel.Extensions;

namespace LordaVel.Infrastructure.Base.Pages.ClientServiceList4Master;

public class ClientServiceList4MasterViewModel : TemplateViewModels.RefreshingCollectionViewModel<ServiceModel>
{
    #region Properties
    private Guid _masterId = Guid.Empty;
    private string _masterName = string.Empty;
    /// <summary>
    /// This query runs again on every access, so HasSelectedItems and both totals are recomputed
    /// from Collection each time they are read; nothing is cached.
    /// </summary>
    private IEnumerable<ServiceModel> SelectedItems => Collection.Where(x => x.IsSelected);
    public bool HasSelectedItems => SelectedItems.Any();
    /// <summary>
    /// Minutes are summed as a double and passed through TimeSpan.FromMinutes before formatting.
    /// For example, 30 and 45 minutes give 75, which becomes TimeSpan 01:15. With nothing selected,
    /// both sums are zero.
    /// </summary>
    public string FormatTotalTime => ViewModels.Helper.FormatDuration(SelectedItems.Sum(v => v.Duration.TotalMinutes).Func(TimeSpan.FromMinutes));
    public string FormatTotalPrice => ViewModels.Helper.FormatPrice(SelectedItems.Sum(v => v.Price));

    #endregion

    #region Commands

    public ICommand ContinueCommand { get; }

    #endregion

    #region Constructor

    public ClientServiceList4MasterViewModel()
    {
        ContinueCommand = new Command(NavigateToSchedule);
    }

    #endregion

    #region Set navigation parameters.

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _masterId = this.ReadParam<Guid>("MasterId");
        _masterName = this.ReadParam<string>("MasterName");
    }

    #endregion

    #region LoadData

    protected override async Task CollectionLoadData()
    {
        var response = await this.CallApiPost<Mobile_Service_List4Service_Result[]>(
            "/api/service/list/4/service",
            new Mobile_Service_List4Service_Model { MasterId = _masterId }
        );

        ViewModels.Helper.UpdateCollection<Mobile_Service_List4Service_Result, ServiceModel>(response.Data, Collection,
            (item, read) =>
            {
                item.Id = read.ServiceId!.Value;
                item.Name = read.Name;
                item.Description = read.Description;
                item.Price = read.Price!.Value;
                item.Duration = read.Duration!.Value;
                // Each filled item is reset to unselected, so after a load the totals start again
                // from zero.
                item.IsSelected = false;
                // Any property change on an item, such as a tap toggling IsSelected, makes the
                // bound flag and the totals read their values again.
                item.PropertyChanged += (_, _) =>
                {
                    OnPropertyChanged(nameof(HasSelectedItems));
                    OnPropertyChanged(nameof(FormatTotalTime));
                    OnPropertyChanged(nameof(FormatTotalPrice));
                };
            });
        
        // These are raised once more after filling, so the totals update even when the list comes
        // back empty and no item event fires.
        OnPropertyChanged(nameof(FormatTotalTime));
        OnPropertyChanged(nameof(FormatTotalPrice));
    }

    #endregion

    #region Navigation

    private async void NavigateToSchedule()
    {
        if (!SelectedItems.Any())
        {
            await ShowAlertOk("Внимание", "Пожалуйста, выберите хотя бы одну услугу");
            return;
        }

        var navigationParams = new Dictionary<string, object>
        {
            { "MasterId", _masterId },
            { "ServiceIds", SelectedItems.Select(v => v.Id).ToArray() },
            { "ServiceName", SelectedItems.Select(v => v.Name).Join(", ") },
            { "TotalDuration", FormatTotalTime },
            { "TotalPrice", FormatTotalPrice },
            { "MasterName", _masterName } 
        };

        await Navigation.NavigationService.Instance.NavigateTo("ClientSlotListPage", navigationParams);
    }

    #endregion
}

public class ServiceModel : ViewModels.ItemPropertyChanged
{
    public Guid? Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public TimeSpan Duration { get; set; }
    public string FormatDuration => ViewModels.Helper.FormatDuration(Duration);
    public float Price { get; set; }
    public string FormatPrice => ViewModels.Helper.FormatPrice(Price);
}
