/*
 * Collects a new service's name, description, price and duration for the group passed in
 * navigation, and posts it to the service create endpoint. Name, Price and Duration each
 * re-evaluate CanSave through ModifyProperty, and SaveService does nothing while CanSave is false.
 * When the response carries both a service id and a link id, it returns to the previous page;
 * otherwise the failure goes to WrapException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterServiceAdd
{
    public class MasterServiceAddPageViewModel : BaseViewModel
    {
        private Guid _groupId;
        
        public string Name
        {
            get ;
            set => SetProperty(ref field, value, ModifyProperty);
        } = string.Empty;

        public string Description
        {
            get;
            set => SetProperty(ref field, value);
        } = string.Empty;

        public float Price
        {
            get;
            set => SetProperty(ref field, value, ModifyProperty);
        }

        /// <summary>
        /// Starting at TimeSpan.MinValue keeps CanSave false until a positive duration is entered.
        /// </summary>
        public TimeSpan Duration
        {
            get;
            set => SetProperty(ref field, value, ModifyProperty);
        } = TimeSpan.MinValue;
        
        private void ModifyProperty()
        {
            // All three must hold: name "Cut", price 15 and 30 minutes gives true, while the same
            // with price 0 gives false. Description plays no part.
            CanSave = !string.IsNullOrWhiteSpace(Name) && Duration > TimeSpan.Zero && Price > 0;
            OnPropertyChanged(nameof(CanSave));
        }

        public ICommand SaveCommand { get; }
        
        public MasterServiceAddPageViewModel()
        {
            SaveCommand = new Command(SaveService);
        }

        protected override async Task OnSetNavigationParams(Dictionary<string, object> parameters)
        {
            _groupId = ReadParam<Guid>("GroupId");
        }

        /// <summary>
        /// Stays false until ModifyProperty first runs.
        /// </summary>
        public bool CanSave { get; set; }
        
        private async void SaveService()
        {
            // The command has no can-execute check, so this guard is what stops a save with
            // invalid fields.
            if (!CanSave) return;

            try
            {
                IsLoading = true;
                var response = await CallApiPost<Mobile_Service_Create_Result>("/api/service/create", new Mobile_Service_Create_Model
                {
                    GroupId = _groupId,
                    Name = Name,
                    Description = string.IsNullOrWhiteSpace(Description) ? null : Description,
                    Price = Price,
                    Duration = Duration,
                    Active = true
                });
                var data = response.Data;

                // Both ids must come back; a response with only one of them is treated as a
                // failure.
                if (data is not null && data.ServiceId.HasValue && data.LinkId.HasValue)
                {
                    await NavigationService.Instance.NavigateBack();
                    return;
                }

                throw new Exception("Не удалось создать сервис.");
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
}
