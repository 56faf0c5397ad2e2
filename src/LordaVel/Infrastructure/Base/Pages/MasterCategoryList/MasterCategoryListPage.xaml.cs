/*
 * Lists the master's categories as CategoryItem rows, refreshed by CollectionLoadData from
 * /api/category/list through Helper.UpdateCollection. Selecting a row opens MasterGroupListPage
 * with the category's id and name. EditCategoryCommand opens MasterCategoryEditPage with only the
 * id, under the "CategoryId" key that page reads. AddCommand opens MasterCategoryAddPage with no
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Zenvevel.Extensions;

namespace LordaVel.Infrastructure.Base.Pages.MasterCategoryList;

/// <summary>
/// 
///     
///  Список всех категорий мастера.
///  Нажав на категорию, мы переходим к списку групп этой категории.
///  Отдельной командой открывается страница редактирования категории, отдельной - добавление новой категории.
/// 
///  
/// </summary>
public class MasterCategoryListPageViewModel : RefreshingCollectionViewModel<CategoryItem>
{
    public System.Windows.Input.ICommand AddCommand { get; }
    public System.Windows.Input.ICommand EditCategoryCommand { get; }
    public MasterCategoryListPageViewModel()
    {
        AddCommand = new Command(AddCategory);
        EditCategoryCommand = new Command<CategoryItem>(EditCategory);
    }

    protected override async Task CollectionLoadData()
    {
        var response = await CallApiPost<Mobile_Category_List_Result[]>("/api/category/list", new Mobile_Category_List_Model());

        // Maps each API result onto a CategoryItem in the bound Collection, so that rows are
        // filled from the server fields below.
        Helper.UpdateCollection<Mobile_Category_List_Result, CategoryItem>(response.Data, Collection, (categoryItem, categoryResult) =>
        {
            // Every result must carry a CategoryId, since calling .Value on a null throws
            // InvalidOperationException. Name is copied as is, while a null Description becomes an
            // empty string.
            categoryItem.Id = categoryResult.CategoryId!.Value;
            categoryItem.Name = categoryResult.Name;
            categoryItem.Description = categoryResult.Description ?? string.Empty;
        });
    }

    private async void AddCategory()
    {
        // Переходим к странице добавления категории
        await NavigationService.Instance.NavigateTo("MasterCategoryAddPage");
    }

    private async void EditCategory(CategoryItem category)
    {
        // Переходим к странице редактирования категории
        await NavigationService.Instance.NavigateTo("MasterCategoryEditPage", parameters: new Dictionary<string, object>
        {
            { "CategoryId", category.Id }
        });
    }

    protected override async void OnSelectItemCommand(CategoryItem category)
    {
        // A null selection does nothing.
        if (category == null) return;

        // Переходим к странице списка групп этой категории
        await NavigationService.Instance.NavigateTo("MasterGroupListPage", parameters: new Dictionary<string, object>
        {
            { "CategoryId", category.Id },
            { "CategoryName", category.Name }
        });
    }

}

/// <summary>
/// Plain row model with no change notification of its own. Its values are set by the mapping in
/// CollectionLoadData.
/// </summary>
public class CategoryItem
{
    public System.Guid Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
}

public partial class MasterCategoryListPage : BaseContentPage
{
    public MasterCategoryListPage()
    {
        InitializeComponent();
    }
}
