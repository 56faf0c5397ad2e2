/*
 * Shows the service categories returned by the server and opens the group list for the category
 * the user picks. The refreshing base class fills Collection through CollectionLoadData, and
 * OnSelectItemCommand passes the picked Id on as CategoryId.
 */
using Beauty;

namespace LordaVel.Infrastructure.Base.Pages.ClientCategoryList;

public class ClientCategoryListViewModel : TemplateViewModels.RefreshingCollectionViewModel<ServiceCategoryItem>
{
    #region Загрузка данных

    protected override async Task CollectionLoadData()
    {
        var apiResponse = await this.CallApiPost<Mobile_Category_List4Service_Result[]>(
            "/api/category/list/4/service", new Mobile_Category_List4Service_Model()
        );

        ViewModels.Helper.UpdateCollection<Mobile_Category_List4Service_Result, ServiceCategoryItem>(apiResponse.Data,
            Collection,
            (item, read) =>
            {
                item.Id = read.CategoryId!.Value;
                item.Name = read.Name;
                // A null description becomes an empty string, so the bound text never receives
                // null. CategoryId is read with .Value and throws if the server leaves it out.
                item.Description = read.Description ?? string.Empty;
            }
        );
    }

    #endregion

    #region Command Handlers

    protected override async void OnSelectItemCommand(ServiceCategoryItem category)
    {
        var parameters = new Dictionary<string, object>
        {
            { "CategoryId", category.Id }
        };
        await Navigation.NavigationService.Instance.NavigateTo("ClientGroupListPage", parameters);
    }

    #endregion
}

public class ServiceCategoryItem
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}
