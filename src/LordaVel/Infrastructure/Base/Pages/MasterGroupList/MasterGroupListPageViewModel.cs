/*
 * Lists the groups of one category, sending the category id from navigation parameters to the
 * group list endpoint on each collection load. Tapping an item opens that group's service list.
 * The edit command opens the group editor, and the add command opens the add page for the same
 * category. The add and edit pages read the same keys that are passed here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterGroupList;

public class MasterGroupListPageViewModel : RefreshingCollectionViewModel<GroupItem>
{
    private Guid _categoryId;
    
    public ICommand AddCommand { get; }
    public ICommand EditGroupCommand { get; }
    
    public MasterGroupListPageViewModel()
    {
        AddCommand = new Command(AddGroup);
        // Typed as Command<GroupItem>, so the bound item arrives as the command parameter.
        EditGroupCommand = new Command<GroupItem>(EditGroup);
    }
    
    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _categoryId = ReadParam<Guid>("CategoryId");
    }

    protected override async Task CollectionLoadData()
    {
        var response = await CallApiPost<Mobile_Group_List_Result[]>("/api/group/list", new Mobile_Group_List_Model
        {
            CategoryId = _categoryId
        });

        Helper.UpdateCollection<Mobile_Group_List_Result, GroupItem>(response.Data, Collection, (groupItem, groupResult) =>
        {
            // GroupId!.Value throws if the server omits the id. Name! only silences the nullable
            // warning, so a missing name stays null, while a missing description becomes an empty
            // string.
            groupItem.Id = groupResult.GroupId!.Value;
            groupItem.Name = groupResult.Name!;
            groupItem.Description = groupResult.Description ?? string.Empty;
        });
    }

    private async void AddGroup()
    {
        await NavigationService.Instance.NavigateTo("MasterGroupAddPage", new Dictionary<string, object>
        {
            ["CategoryId"] = _categoryId
        });
    }

    private async void EditGroup(GroupItem group)
    {
        await NavigationService.Instance.NavigateTo("MasterGroupEditPage", new Dictionary<string, object>
        {
            ["GroupId"] = group.Id
        });
    }
    
    /// <summary>
    /// Selecting an item passes its id under "GroupId" to the service list page.
    /// </summary>
    protected override async void OnSelectItemCommand(GroupItem group)
    {
        await NavigationService.Instance.NavigateTo("MasterServiceListPage", new Dictionary<string, object>
        {
            ["GroupId"] = group.Id
        });
    }
}
