namespace LordaVel.Infrastructure.Base.Pages.ClientCategoryList;

/// <summary>
/// Страница списка категорий услуг
/// </summary>
public partial class ClientCategoryListPage : BaseContentPage
{
    /// <summary>
    /// The view model is found by name in BaseContentPage.
    /// </summary>
    public ClientCategoryListPage()
    {
        InitializeComponent();
    }
}
