/*
 * Edits an existing group: the group id comes in through navigation parameters, LoadData reads the
 * group from the server, and SaveCommand or DeleteCommand post an update or delete for that same
 * id. The loaded values are kept as originals, so CanSave turns true only when Name or Description
 * differs from what the server returned. Save and delete both go back to the previous page when
 * the response carries an id, and otherwise pass a failure to WrapException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterGroupEdit;

public class MasterGroupEditPageViewModel : BaseViewModel
{
    private Guid _groupId;
    /// <summary>
    /// Values from the last load; ModifyProperty compares the edited fields against them.
    /// </summary>
    private string _originalName = string.Empty;
    private string _originalDescription = string.Empty;

    public string Name
    {
        get ;
        set => SetProperty(ref field, value, ModifyProperty);
    } = string.Empty;

    public string Description
    {
        get;
        set => SetProperty(ref field, value, ModifyProperty);
    } = string.Empty;

    /// <summary>
    /// Runs after each change of Name or Description. The comparison is exact, so changing the
    /// description from empty to a single space counts as a change even though SaveGroup then sends
    /// it as null.
    /// </summary>
    private void ModifyProperty()
    {
        CanSave = Name != _originalName || Description != _originalDescription;
        OnPropertyChanged(nameof(CanSave));
    }
    
    public ICommand SaveCommand { get; }
    public ICommand DeleteCommand { get; }

    public MasterGroupEditPageViewModel()
    {
        SaveCommand = new Command(SaveGroup);
        DeleteCommand = new Command(DeleteGroup);
    }

    protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
    {
        _groupId = ReadParam<Guid>("GroupId");
    }

    /// <summary>
    /// Settable so that ModifyProperty can store the comparison; ModifyProperty also raises the
    /// change notification itself.
    /// </summary>
    public bool CanSave { get; set; }

    protected override async Task LoadData()
    {
        try
        {
            IsRefreshing = true;
            var response = await CallApiPost<Mobile_Group_Read_Result>("/api/group/read", new Mobile_Group_Read_Model
            {
                GroupId = _groupId
            });

            if (response.Data is not null)
            {
                // Each original is stored before its field is set, because setting the field runs
                // ModifyProperty. With server name "A": _originalName becomes "A", then Name = "A"
                // compares equal and CanSave stays false. In the opposite order, CanSave could be
                // left true with nothing edited.
                _originalName = response.Data.Name ?? string.Empty;
                Name = response.Data.Name ?? string.Empty;
                _originalDescription = response.Data.Description ?? string.Empty;
                Description = response.Data.Description ?? string.Empty;
                return;
            }

            // Reached only when no data came back; the catch hands it to WrapException and finally
            // clears IsRefreshing.
            throw new Exception("Не удалось загрузить группу.");
        }
        catch (Exception e)
        {
            await WrapException(e);
        }
        finally
        {
            IsRefreshing = false;
        }
    }
    
    private async void SaveGroup()
    {
        try
        {
            IsLoading = true;
            var response = await CallApiPost<Mobile_Group_Update_Result>("/api/group/update", new Mobile_Group_Update_Model
            {
                GroupId = _groupId,
                Name = Name,
                Description = string.IsNullOrWhiteSpace(Description) ? null : Description
            });
            var data = response.Data;

            // Success is judged by an id in the response, as in delete below.
            if (data is not null && data.Id.HasValue)
            {
                await NavigationService.Instance.NavigateBack();
                return;
            }

            throw new Exception("Сохранить изменения не удалось.");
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

    private async void DeleteGroup()
    {
        // The question is asked before the try, so a declined prompt returns without touching
        // IsLoading or calling the server.
        var confirm = await ShowAlertYesNo("Удаление группы", "Вы уверены, что хотите удалить эту группу?");
        if (!confirm) return;
        
        try
        {
            IsLoading = true;
            var response = await CallApiPost<Mobile_Group_Delete_Result>("/api/group/delete", new Mobile_Group_Delete_Model
            {
                GroupId = _groupId
            });
            
            var data = response.Data;
            if (data is not null && data.Id.HasValue)
            {
                await NavigationService.Instance.NavigateBack();
                return;
            }

            throw new Exception("Удаление группы не удалось.");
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
