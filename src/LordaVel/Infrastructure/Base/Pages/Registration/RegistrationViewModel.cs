/*
 * Collects a new user's name, surname, phone number and gender, normalizes the text as it is
 * entered, and creates the account on the server. Each text setter and the gender setter pass
 * FieldChange to SetProperty, which recomputes CanSave from the stored values and re-raises the
 * name properties. The gender flag also drives four colour properties, so only one of the two
 * gender buttons looks selected. SaveNameAndContinue posts the fields with the time-zone offset
 * from TimeZoneService. It resets navigation to the home page once the server returns both ids.
 */
using System.Windows.Input;
using LordaVel.Models;
using LordaVel.Services;
using Beauty;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;

namespace LordaVel.Infrastructure.Base.Pages.Registration
{
    public sealed class RegistrationViewModel : ViewModels.BaseViewModel
    {
        // 📌 Сервис часового пояса
        private readonly TimeZoneService _timeZoneService;

        #region Поля и свойства

        // 📌 Имя клиента
        private string name = string.Empty;

        public string Name
        {
            get => name;
            set
            {
                // The stored value is the transformed text, so it never keeps leading or trailing
                // spaces and may differ from what was typed.
                var preValue = value.ToUpperFirstChar().Trim();
                SetProperty(ref name, preValue, FieldChange);
            }
        }

        // 📌 Фамилия клиента
        private string surname = string.Empty;

        public string Surname
        {
            get => surname;
            set
            {
                var preValue = value.ToUpperFirstChar().Trim();
                SetProperty(ref surname, preValue, FieldChange);
            }
        }

        // 📌 Номер телефона
        private string phoneNumber = string.Empty;
        public string PhoneNumber
        {
            get => phoneNumber;
            set
            {
                // 📌 Сначала заменяем +7 на 8
                var preValue = value.Replace("+7", "8").ClearWithOut("+1234567890") ?? string.Empty;

                // A null result of ClearWithOut becomes an empty string, so FieldChange never sees
                // a null phone. Example: typed "+79123456789" becomes "89123456789" before
                // ClearWithOut runs.
                SetProperty(ref phoneNumber, preValue, FieldChange);
            }
        }

        // 📌 Пол
        private bool male = false;
        public bool Male
        {
            get => male;
            set
            {
                // Colours are recomputed only on a change. That is why the constructor's Male =
                // true, set against a false default, is what gives the buttons their first
                // colours.
                if (SetProperty(ref male, value, FieldChange))
                {
                    if (male)
                    {
                        // Gold with white text marks the chosen button. The other button gets a
                        // transparent background and the TextPrimary resource colour, with
                        // Colors.Black passed as fallback.
                        MaleBackgroundColor = Colors.Gold;
                        MaleTextColor = Colors.White;

                        FemaleBackgroundColor = Colors.Transparent;
                        FemaleTextColor = Resource<Color>("TextPrimary", Colors.Black);
                    }
                    else
                    {
                        MaleBackgroundColor = Colors.Transparent;
                        MaleTextColor = Resource<Color>("TextPrimary", Colors.Black);

                        FemaleBackgroundColor = Colors.Gold;
                        FemaleTextColor = Colors.White;
                    }
                }
            }
        }

        private bool canSave = false;
        /// <summary>
        /// Set only by FieldChange. Example: with name and surname filled, "89123456789" enables
        /// saving. "79123456789" (wrong prefix) and "8912345678" (ten characters) do not.
        /// </summary>
        public bool CanSave
        {
            get => canSave;
            set => SetProperty(ref canSave, value);
        }

        /// <summary>
        /// Изменение поля
        /// </summary>
        private void FieldChange()
        {
            // 📌 Активность кнопки сохранения зависит от имени, фамилии и телефона
            // Если есть имя, фамилия и валидный номер (11 цифр, начинается с 89), кнопка активна
            CanSave = !string.IsNullOrEmpty(Name) &&
                      !string.IsNullOrEmpty(Surname) &&
                      !string.IsNullOrEmpty(PhoneNumber) &&
                      PhoneNumber.Length == 11 && PhoneNumber.StartsWith("89");

            // Re-raising Name and Surname makes bound views re-read the stored, normalized text
            // after each edit.
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Surname));
        }

        // 📌 Цвет фона для мужской кнопки
        private Color maleBackgroundColor = Colors.Transparent;
        public Color MaleBackgroundColor
        {
            get => maleBackgroundColor;
            private set => SetProperty(ref maleBackgroundColor, value);
        }

        // 📌 Цвет текста для мужской кнопки
        private Color maleTextColor = Colors.Transparent;
        public Color MaleTextColor
        {
            get => maleTextColor;
            private set => SetProperty(ref maleTextColor, value);
        }

        // 📌 Цвет фона для женской кнопки
        private Color femaleBackgroundColor = Colors.Transparent;
        public Color FemaleBackgroundColor
        {
            get => femaleBackgroundColor;
            private set => SetProperty(ref femaleBackgroundColor, value);
        }

        // 📌 Цвет текста для женской кнопки
        private Color femaleTextColor = Colors.Transparent;
        public Color FemaleTextColor
        {
            get => femaleTextColor;
            private set => SetProperty(ref femaleTextColor, value);
        }

        #endregion

        #region Команды

        public ICommand SaveCommand { get; private set; }
        public ICommand SelectMaleGenderCommand { get; private set; }
        public ICommand SelectFemaleGenderCommand { get; private set; }
        
        #endregion

        #region Конструктор

        public RegistrationViewModel(TimeZoneService timeZoneService)
        {
            // Used only when saving, to send the device's current time-zone offset.
            _timeZoneService = timeZoneService;
            
            SaveCommand = new Command(SaveNameAndContinue);
            SelectMaleGenderCommand = new Command(() => Male = true);
            SelectFemaleGenderCommand = new Command(() => Male = false);

            // Assigned after the commands exist. Because the field starts false this counts as a
            // change, so the male button starts selected. FieldChange leaves CanSave false while
            // the fields are empty.
            Male = true;
        }

        /// <summary>
        /// Сохранение имени и продолжение
        /// </summary>
        private async void SaveNameAndContinue()
        {
            try
            {
                IsLoading = true;

                // Name and surname are trimmed again at send time, and the phone is sent exactly
                // as stored.
                var result = await CallApiPost<Mobile_User_Create_Result>("/api/user/create", new Mobile_User_Create_Model()
                {
                    Name = Name.Trim(),
                    Surname = Surname.Trim(),
                    Male = this.Male,
                    PhoneNumber = this.PhoneNumber,
                    TimeZone = _timeZoneService.GetCurrentTimeZoneOffset(),
                });

                // The app navigates to the root HomePage only when the result carries both UserId
                // and DeviceId. Otherwise the page stays open with no message.
                if (result.Data is { UserId: not null, DeviceId: not null })
                {
                    await Navigation.NavigationService.Instance.NavigateToRoot("HomePage");
                }
            }
            catch (Exception ex)
            {
                // Uses WrapException with its default arguments, unlike the profile handlers,
                // which pass false.
                await WrapException(ex);
            }
            finally
            {
                // finally clears IsLoading on every path, including when the ids were missing.
                IsLoading = false;
            }
        }
        
        #endregion
    }
}
