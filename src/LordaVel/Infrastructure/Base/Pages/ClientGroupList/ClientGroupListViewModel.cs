/*
 * Lists the service groups of one category and opens the master list for the chosen group.
 * OnSetNavigationParams stores the CategoryId from the category list, and CollectionLoadData sends
 * it with the request. The picked group's Id is passed on as GroupId.
 */
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.ClientGroupList;

public class ClientGroupListViewModel : TemplateViewModels.RefreshingCollectionViewModel<GroupItem>
{
    private Guid _categoryId;
    
    #region Параметры навигации

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _categoryId = this.ReadParam<Guid>("CategoryId");
    }

    #endregion

    #region Загрузка данных

    protected override async Task CollectionLoadData()
    {
        var apiResponse = await this.CallApiPost<Mobile_Group_List4Service_Result[]>(
            "/api/group/list/4/service",
            new Mobile_Group_List4Service_Model { CategoryId = _categoryId }
        );

        ViewModels.Helper.UpdateCollection<Mobile_Group_List4Service_Result, GroupItem>(apiResponse.Data, Collection,
            (item, read) =>
            {
                item.Id = read.GroupId!.Value;
                item.Name = read.Name;
                // Unlike the category list, this keeps a null description as null instead of
                // replacing it with an empty string.
                item.Description = read.Description;
            });
    }

    #endregion

    #region Command Handlers

    protected override async void OnSelectItemCommand(GroupItem group)
    {
        var parameters = new Dictionary<string, object>
        {
            { "GroupId", group.Id }
        };
        await Navigation.NavigationService.Instance.NavigateTo("ClientMastersListPage", parameters);
    }

    #endregion
}

public class GroupItem
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// CollectionLoadData does not fill this, so it stays null unless something else sets it.
    /// </summary>
    public string CategoryName { get; set; }
}
