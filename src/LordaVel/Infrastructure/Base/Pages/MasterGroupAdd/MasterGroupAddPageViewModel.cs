/*
 * Collects a name and optional description for a new group under the category passed in
 * navigation. It posts them to the group create endpoint and returns to the previous page when the
 * server answers with a new id. The category id arrives through OnSetNavigationParams and is held
 * until SaveCommand runs SaveGroup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterGroupAdd;

public class MasterGroupAddPageViewModel : BaseViewModel
{
    private Guid _categoryId;

    public string Name
    {
        get ;
        // CanSave is computed from Name, so each change of Name also raises a change notification
        // for CanSave.
        set => SetProperty(ref field, value, () => OnPropertyChanged(nameof(CanSave)));
    } = string.Empty;

    public string Description
    {
        get;
        set => SetProperty(ref field, value);
    } = string.Empty;

    public ICommand SaveCommand { get; }

    public MasterGroupAddPageViewModel()
    {
        SaveCommand = new Command(SaveGroup);
    }

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _categoryId = ReadParam<Guid>("CategoryId");
    }

    public bool CanSave => !string.IsNullOrWhiteSpace(Name);

    private async void SaveGroup()
    {
        try
        {
            IsLoading = true;
            // A blank or whitespace-only Description is sent as null rather than as text.
            var response = await CallApiPost<Mobile_Group_Create_Result>("/api/group/create", new Mobile_Group_Create_Model
            {
                CategoryId = _categoryId,
                Name = Name,
                Description = string.IsNullOrWhiteSpace(Description) ? null : Description
            });
            var data = response.Data;

            // Success needs both a result and an id on it. Otherwise the throw below lands in the
            // catch, WrapException handles it, and finally clears IsLoading.
            if (data is not null && data.Id.HasValue)
            {
                await NavigationService.Instance.NavigateBack();
                return;
            }

            throw new Exception("Создать группу не удалось.");
        }
        catch (Exception ex)
        {
            await WrapException(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }
}
