/*
 * Edits an existing category's name and description and can also delete it. The category id comes
 * from the "CategoryId" navigation parameter, and LoadData then posts /api/category/read to fill
 * both fields. The loaded values are kept as a baseline, and CanSave is true only while Name or
 * Description differs from it. Save posts /api/category/update, and delete posts
 * /api/category/delete after a yes/no prompt. Both go back on success; on failure they raise an
 * exception that WrapException shows as an alert. IsRefreshing covers loading, and IsLoading
 * covers save and delete.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using Beauty;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Zenvevel.Extensions;

namespace LordaVel.Infrastructure.Base.Pages.MasterCategoryEdit;

/// <summary>
/// 
///     
///  Редактирование категории на странице MasterCategoryEditPage: название и описание.
///  Есть сохранение изменений и удаление категории, после чего возвращаемся к списку категорий.
/// 
///  
/// </summary>
public class MasterCategoryEditPageViewModel : BaseViewModel
{
    /// <summary>
    /// Key for the read, update and delete calls. It is Guid.Empty until OnSetNavigationParams
    /// runs.
    /// </summary>
    private System.Guid _categoryId;
    /// <summary>
    /// Baseline values that ModifyProperty compares against. Only LoadData overwrites them.
    /// </summary>
    private string _originalName = string.Empty;
    private string _originalDescription = string.Empty;
    private string _name = string.Empty;
    private string _description = string.Empty;

    /// <summary>
    /// Auto-property with no notification of its own, so ModifyProperty raises PropertyChanged for
    /// it by hand.
    /// </summary>
    public bool CanSave { get; set; }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value, ModifyProperty);
    }
    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value, ModifyProperty);
    }

    /// <summary>
    /// Runs as the SetProperty callback for Name and Description. Example: loaded "Hair", typed
    /// "Hairs" gives true, and typing "Hair" back gives false.
    /// </summary>
    private void ModifyProperty()
    {
        CanSave = Name != _originalName || Description != _originalDescription;
        OnPropertyChanged(nameof(CanSave));
    }

    public System.Windows.Input.ICommand SaveCommand { get; }
    public System.Windows.Input.ICommand DeleteCommand { get; }
    
    public MasterCategoryEditPageViewModel()
    {
        SaveCommand = new Command(async () => await SaveCategory());
        DeleteCommand = new Command(async () => await DeleteCategory());
    }

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _categoryId = ReadParam<Guid>("CategoryId");
    }

    protected override async Task LoadData()
    {
        try
        {
            IsRefreshing = true;

            var response = await CallApiPost<Mobile_Category_Read_Result>("/api/category/read", new Mobile_Category_Read_Model
            {
                CategoryId = _categoryId
            });

            // A null Data leaves the fields and the baseline as they were.
            if (response.Data != null)
            {
                // Each original is stored before its property is assigned, so the change callback
                // compares against the freshly loaded value rather than the previous one.
                _originalName = response.Data.Name ?? string.Empty;
                Name = response.Data.Name ?? string.Empty;
                _originalDescription = response.Data.Description ?? string.Empty;
                Description = response.Data.Description ?? string.Empty;
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    private async Task SaveCategory()
    {
        // With no change made, the save command does nothing and shows no alert.
        if (!CanSave) return;

        IsLoading = true;

        try
        {
            // A blank name fails before any request is sent. The exception reaches the same alert
            // path, and finally clears IsLoading.
            if (string.IsNullOrWhiteSpace(Name))
                throw new Exception("Название категории не может быть пустым");

            // A whitespace-only description is sent as null rather than as an empty string.
            var response = await CallApiPost<Mobile_Category_Update_Result>("/api/category/update", new Mobile_Category_Update_Model
            {
                CategoryId = _categoryId,
                Name = Name,
                Description = string.IsNullOrWhiteSpace(Description) ? null : Description
            });

            var data = response.Data;
            // Success is judged only by a non-null Id in the response. Anything else is turned
            // into an exception so that it is shown as an alert.
            if (data is { Id: not null })
            {

                // Возвращаемся к списку категорий
                await NavigationService.Instance.NavigateBack();
            }
            else
            {
                throw new Exception("Не удалось обновить категорию.");
            }
        }
        catch (Exception ex)
        {
            await WrapException(ex, alert: true);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task DeleteCategory()
    {
        // Declining the prompt returns without touching IsLoading or calling the API.
        var confirm = await ShowAlertYesNo("Удаление категории", "Вы действительно хотите удалить эту категорию? Это действие нельзя будет отменить.");
        
        if (confirm)
        {
            try
            {
                IsLoading = true;

                var response = await CallApiPost<Mobile_Category_Delete_Result>("/api/category/delete", new Mobile_Category_Delete_Model
                {
                    CategoryId = _categoryId
                });

                var data = response.Data;
                // Same success rule as in SaveCategory: a non-null Id navigates back, and anything
                // else becomes an alert.
                if (data is { Id: not null })
                {

                    // Возвращаемся к списку категорий
                    await NavigationService.Instance.NavigateBack();
                }
                else
                {
                    throw new Exception("Не удалось удалить категорию");
                }
            }
            catch (Exception ex)
            {
                await WrapException(ex, alert: true);
            }
            finally
            {
               IsLoading = false;
            }
        }
    }
}

public partial class MasterCategoryEditPage : BaseContentPage
{
    public MasterCategoryEditPage()
    {
        InitializeComponent();
    }
}
