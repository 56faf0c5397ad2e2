/*
 * Lets the user pick one or more services for a contact passed in navigation, showing the running
 * total time and price of the picked ones. Each loaded service is reset to unselected and reports
 * selection changes back here. That refreshes the totals and the enabled state of ContinueCommand.
 * Continue passes the contact, the joined service names, the ids and the totals on to the slot
 * selection page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Zenvevel.Extensions;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterSelectServiceList;

public class MasterSelectServiceListViewModel : RefreshingCollectionViewModel<ServiceViewModel>
{
    private Guid _clientId;
    
    /// <summary>
    /// Deferred LINQ that re-runs on every read, so HasSelectedItems and the totals always reflect
    /// the current selection but never raise change notifications on their own.
    /// </summary>
    private IEnumerable<ServiceViewModel> SelectedItems => Collection.Where(v => v.IsSelected);
    public bool HasSelectedItems => SelectedItems.Any();
    
    /// <summary>
    /// Sums total minutes as a double and turns the sum back into a TimeSpan. For example, 30 and
    /// 45 minute services give 75 minutes, a TimeSpan of 1:15. With nothing selected the sum is 0,
    /// giving TimeSpan.Zero.
    /// </summary>
    public TimeSpan TotalTime => SelectedItems.Sum(v => v.Duration.TotalMinutes).Func(TimeSpan.FromMinutes);

    public string FormatTotalTime => Helper.FormatDuration(TotalTime);
    
    public string FormatTotalPrice => Helper.FormatPrice(SelectedItems.Sum(v => v.Price));
    
    public ICommand ContinueCommand { get; }
    
    private string _clientName = string.Empty;

    public MasterSelectServiceListViewModel()
    {
        // The can-execute check is re-queried only when ChangeCanExecute is called, which the
        // selection handler does.
        ContinueCommand = new Command(ContinueToSlotSelection, () => HasSelectedItems);
    }
    
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _clientId = ReadParam<Guid>("ContactId");
        _clientName = ReadParam<string>("ContactName");
    }
    
    protected override async Task CollectionLoadData()
    {
        try
        {
            var response = await CallApiPost<Mobile_Service_List4Service_Result[]>("/api/service/list/4/master", new Mobile_Service_List4Service_Model());

            Helper.UpdateCollection<Mobile_Service_List4Service_Result, ServiceViewModel>(response.Data, Collection, (item, read) => 
            {
                item.Id = read.ServiceId!.Value;
                item.Name = read.Name;
                item.Price = read.Price!.Value;
                item.Duration = read.Duration!.Value;
                item.IsSelected = false;
                // Selection changes happen inside each item, so this handler is how the totals and
                // the command learn of them.
                item.OnSelectionChanged += (_, _) =>
                {
                    OnPropertyChanged(nameof(HasSelectedItems));
                    OnPropertyChanged(nameof(FormatTotalTime));
                    OnPropertyChanged(nameof(FormatTotalPrice));
                    ((Command)ContinueCommand).ChangeCanExecute();
                };
            });
            
            // Raised after a load because every loaded item is reset to unselected, which changes
            // the totals.
            OnPropertyChanged(nameof(FormatTotalTime));
            OnPropertyChanged(nameof(FormatTotalPrice));
        }
        catch (Exception e)
        {
            await WrapException(e);
        }
    }
    
    private async void ContinueToSlotSelection()
    {
        // These keys match what the slot selection page reads in its OnSetNavigationParams.
        // TotalPrice goes as the already formatted string, and ServiceName is the names joined
        // with ", ", e.g. "A, B".
        await NavigationService.Instance.NavigateTo("MasterSelectSlotListPage", new Dictionary<string, object>
        {
            ["ContactId"] = _clientId,
            ["ContactName"] = _clientName,
            ["ServiceName"] = SelectedItems.Select(v => v.Name).Join(", "),
            ["ServiceIds"] = SelectedItems.Select(v => v.Id).ToArray(),
            ["TotalTime"] = TotalTime,
            ["TotalPrice"] = FormatTotalPrice
        });
    }
}
