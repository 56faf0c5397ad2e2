/*
 * Backs the form that creates a category: it posts the name and an optional description, then goes
 * back with a reload once the server returns an id.
 */
using System.Windows.Input;
using Beauty;
using Microsoft.Maui.Controls;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Infrastructure.Base.Navigation;

// ReSharper disable once CheckNamespace
namespace LordaVel.Infrastructure.Base.Pages.MasterCategoryAdd;

public class MasterCategoryAddPageViewModel : BaseViewModel
{
    public string Name
    {
        get => _name;
        // CanSave is computed from Name, so its change is announced here for bindings.
        set => SetProperty(ref _name, value, () => OnPropertyChanged(nameof(CanSave)));
    }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }
    
    public ICommand SaveCommand { get; }
    
    private string _name = string.Empty;
    private string _description = string.Empty;
    
    public MasterCategoryAddPageViewModel()
    {
        // The command has no can-execute predicate, so SaveCategory checks CanSave itself.
        SaveCommand = new Command(async () => await SaveCategory());
    }

    public bool CanSave => !string.IsNullOrWhiteSpace(Name);

    private async Task SaveCategory()
    {
        if (!CanSave)
            return;
        
        try
        {
            IsLoading = true;
            
            var response = await CallApiPost<Mobile_Category_Create_Result>(
                "/api/category/create",
                new Mobile_Category_Create_Model
                {
                    Name = Name,
                    Description = string.IsNullOrWhiteSpace(Description) ? null : Description
                });
            
            var result = response.Data;
            // Success is judged by a non-null Id; otherwise the thrown exception goes through
            // WrapException, and finally resets IsLoading either way.
            if (result is { Id: not null })
            {
                await NavigationService.Instance.NavigateBack(forceReload: true);
            }
            else
            {
                throw new Exception("Не удалось создать категорию");
            }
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
