/*
 * Drives the profile page. It reads whether the current user is in master mode, lets them toggle
 * that mode on the server, log out, and open the master's schedule, services and contacts screens.
 * LoadData fetches the flag and assigns IsMasterStatus, whose setter rewrites the header,
 * description and button text together. DoSetMaster sends the inverted flag and, on success, calls
 * StartLoadData, so the state shown is re-read from the server rather than flipped locally. The
 * logout and toggle commands run only while IsLoading is false. Each of the three try blocks
 * reports failures through WrapException with false as second argument.
 */
using LordaVel.Models;
using System;
using System.Linq;
using System.Windows.Input;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;
using Microsoft.Extensions.Logging;

namespace LordaVel.Infrastructure.Base.Pages.Profile
{
    public class ProfilePageViewModel : BaseViewModel
    {
        #region Свойства

        // 📌 Статус мастера
        private bool isMasterStatus = false;
        public bool IsMasterStatus
        {
            get => isMasterStatus;
            set
            {
                // The texts change only on an actual change of the flag. The two string properties
                // raise their own notifications, but MasterButtonText is computed and has to be
                // raised explicitly.
                if (SetProperty(ref isMasterStatus, value))
                {
                    MasterStatusHeaderText = value
                        ? "👩‍💼 Вы в режиме мастера"
                        : "👩‍💼 Вы мастер или персонал?";

                    MasterStatusDescriptionText = value
                        ? "Вы можете управлять расписанием, услугами и клиентами"
                        : "Станьте мастером, чтобы управлять расписанием и услугами";

                    // Обновляем текст кнопки
                    OnPropertyChanged(nameof(MasterButtonText));
                }
            }
        }

        /// <summary>
        /// Текст кнопки (динамически меняется)
        /// </summary>
        public string MasterButtonText => IsMasterStatus ? "👩‍💼 Вернуться в режим клиента" : "👩‍💼 Стать мастером";

        /// <summary>
        /// Можно ли показывать кнопку "Стать мастером"
        /// </summary>
        public bool CanBecomeMaster => true;

        // 📌 Свойства для текста заголовка и описания
        private string _masterStatusHeaderText;
        private string _masterStatusDescriptionText;

        public string MasterStatusHeaderText
        {
            get => _masterStatusHeaderText;
            private set => SetProperty(ref _masterStatusHeaderText, value);
        }

        public string MasterStatusDescriptionText
        {
            get => _masterStatusDescriptionText;
            private set => SetProperty(ref _masterStatusDescriptionText, value);
        }

        #endregion

        #region Команды

        public ICommand LogoutCommand { get; private set; }
        public ICommand BecomeMasterCommand { get; private set; }
        public ICommand MasterSlotListCommand { get; private set; }
        public ICommand ServicesSetupCommand { get; private set; }
        public ICommand ContactsCommand { get; private set; }

        #endregion

        #region Конструктор

        public ProfilePageViewModel()
        {
            // 📌 Инициализация текстов статуса мастера
            _masterStatusHeaderText = "👩‍💼 Вы мастер или персонал?";
            // The constructor sets these fields directly to match IsMasterStatus' false default. A
            // load that returns false is then no change, and the setter leaves these texts as they
            // are.
            _masterStatusDescriptionText = "Станьте мастером, чтобы управлять расписанием и услугами";

            // 📌 Выход из аккаунта
            LogoutCommand = new Command(GoToRegister, () => !IsLoading);

            // 📌 Стать мастером
            BecomeMasterCommand = new Command(DoSetMaster, () => !IsLoading);


            // The three navigation commands are async void lambdas with no can-execute condition,
            // unlike logout and the toggle.
            MasterSlotListCommand = new Command(async void () =>
            {
                await NavigationService.Instance.NavigateTo(
                    "MasterSlotListPage",
                    mode: PageNavigationMode.Normal
                );
            });
            ServicesSetupCommand = new Command(async void () =>
            {
                await NavigationService.Instance.NavigateTo(
                    "MasterCategoryListPage",
                    mode: PageNavigationMode.Normal
                );
            });
            ContactsCommand = new Command(async void () =>
            {
                await NavigationService.Instance.NavigateTo(
                    "MasterContactListPage",
                    mode: PageNavigationMode.Normal
                );
            });
        }

        #endregion

        #region Методы

        /// <summary>
        /// Выход из аккаунта
        /// </summary>
        private async void GoToRegister()
        {
            try
            {
                IsLoading = true;

                // Preferences.Clear removes every stored preference key of the app before the
                // registration page is opened.
                Preferences.Clear();

                // 📌 Переход на страницу регистрации
                await NavigationService.Instance.NavigateTo("RegistrationPage",
                    mode: PageNavigationMode.Normal);
            }
            catch (Exception ex)
            {
                await WrapException(ex, false);
            }
            finally
            {
                // Reset in finally so the commands' !IsLoading condition can pass again, even
                // after a failed navigation.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Обработка клика на кнопку "Стать мастером"
        /// </summary>
        private async void DoSetMaster()
        {
            try
            {
                IsLoading = true;

                // IsMaster is the negation of the current flag, so this one command switches
                // master mode both ways. Example: with IsMasterStatus true, the request carries
                // false.
                var setMasterResponse = await CallApiPost<Mobile_Profile_SetMaster_Result>(
                    "/api/profile/set/master", new Mobile_Profile_SetMaster_Model()
                    {
                        IsMaster = !IsMasterStatus,
                    });

                // Results are checked before Data, and any error entry stops the method. The first
                // error's text is shown, or the fixed message through RetIfNullOrWhiteSpace when
                // that text is missing.
                if (setMasterResponse.Results.Any(r => r.IsError))
                {
                    string errorMessage = setMasterResponse.Results
                        .Where(v => v.IsError)
                        .Select(v => v.Text)
                        .FirstOrDefault()
                        .RetIfNullOrWhiteSpace("Не удалось обновить статус мастера.");

                    ServiceLocator.Logger.LogDebug("[MasterStatus] Error: " + errorMessage);
                    await ShowToast(errorMessage);
                    // Returning inside try still runs finally, so IsLoading is cleared.
                    return;
                }

                // "is true" treats a missing Data and Success false alike: no toast, no reload,
                // and the shown status stays.
                if (setMasterResponse.Data?.Success is true)
                {
                    await ShowToast("Статус мастера успешно обновлен.");
                    // Reloading instead of setting IsMasterStatus locally lets the server's stored
                    // value decide which texts appear.
                    StartLoadData();
                }
            }
            catch (Exception ex)
            {
                await WrapException(ex, false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion

        #region Низкоуровневые методы

        protected override async Task LoadData()
        {
            try
            {
                IsLoading = true;

                var getMasterResponse =
                    await CallApiPost<Mobile_Profile_GetMaster_Result>("/api/profile/get/master",
                        new Mobile_Profile_GetMaster_Model());

                // A missing Data falls back to false, which shows the non-master texts.
                IsMasterStatus = getMasterResponse.Data?.IsMaster ?? false;
            }
            catch (Exception ex)
            {
                await WrapException(ex, false);
            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion
    }
}
