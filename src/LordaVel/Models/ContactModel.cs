using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Infrastructure.Base.Pages.MasterContactComing;

namespace LordaVel.Models
{
    /// <summary>
    /// Модель контакта (ViewModel для отображения)
    /// </summary>
    public class ContactModel: BasePropertyChanged
    {
        private Guid _userId;
        private string _phone = string.Empty;
        private string _name = string.Empty;
        private string _surname = string.Empty;
        /// <summary>
        /// False is shown as female by Gender and GenderIcon; there is no unset value.
        /// </summary>
        private bool _male;
        private TimeSpan _timeZone;
        private string _alias = string.Empty;
        private bool _blackList;
        private bool _isSelected;

        /// <summary>
        /// Id пользователя
        /// </summary>
        public Guid UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }

        /// <summary>
        /// Телефон
        /// </summary>
        public string Phone
        {
            get => _phone;
            set => SetProperty(ref _phone, value);
        }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Фамилия
        /// </summary>
        public string Surname
        {
            get => _surname;
            set => SetProperty(ref _surname, value);
        }

        /// <summary>
        /// Пол (мужской/женский)
        /// </summary>
        public bool Male
        {
            get => _male;
            set => SetProperty(ref _male, value);
        }

        /// <summary>
        /// Временная зона
        /// </summary>
        public TimeSpan TimeZone
        {
            get => _timeZone;
            set => SetProperty(ref _timeZone, value);
        }

        /// <summary>
        /// Псевдоним
        /// </summary>
        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        /// <summary>
        /// В черном списке или нет
        /// </summary>
        public bool BlackList
        {
            get => _blackList;
            set => SetProperty(ref _blackList, value);
        }

        /// <summary>
        /// Выбран в UI
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The parent is notified only when the value really changes. ParentViewModel is an
                // untyped object, and only a MasterContactComingPageViewModel gets notified; any
                // other value, or null, is ignored.
                if (SetProperty(ref _isSelected, value))
                {
                    // Уведомляем родительскую ViewModel о изменении состояния выбора
                    if (ParentViewModel is MasterContactComingPageViewModel parentVm)
                    {
                        // Предотвращаем рекурсию, проверяя, не выполняется ли уже переключение всех элементов
                        if (!parentVm.IsTogglingSelectAll)
                        {
                            parentVm.UpdateSelectAllState();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Полное имя (Имя + Фамилия или псевдоним)
        /// </summary>
        public string FullName
        {
            get
            {
                // With Name and Surname both empty this is a single space, which counts as
                // whitespace and falls back to Alias. Example: Name "Ann", Surname "" gives "Ann
                // ", trimmed to "Ann".
                var fullName = Name + " " + Surname;
                if (string.IsNullOrWhiteSpace(fullName))
                {
                    // If Alias is blank as well, the trimmed result is an empty string.
                    fullName = Alias;
                }

                return fullName.Trim();
            }
        }

        /// <summary>
        /// Пол для отображения
        /// </summary>
        public string Gender => Male ? "Мужской" : "Женский";

        /// <summary>
        /// Иконка пола
        /// </summary>
        public string GenderIcon => Male ? "👨" : "👩";

        /// <summary>
        /// Номер телефона для отображения
        /// </summary>
        public string PhoneNumber => Phone;

        /// <summary>
        /// Есть ли псевдоним
        /// </summary>
        public bool HasAlias => !string.IsNullOrWhiteSpace(Alias);

        /// <summary>
        /// Ссылка на родительскую ViewModel для обновления состояния "Выбрать все"
        /// </summary>
        public object? ParentViewModel { get; set; }
    }
}
