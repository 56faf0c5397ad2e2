/*
 * Collects a new contact's alias, phone, gender and comment, and posts them to
 * /api/contact/create/4/master. The Alias and PhoneNumber setters rewrite what the user types
 * before storing it, then run ValidateCanSave. That check keeps CanSave true only for a non-blank
 * alias and a phone that is empty or 11 characters starting with "89". IsMale drives GenderIcon
 * and four button colours, and the two gender commands only set IsMale. The constructor sets
 * IsMale to true so that this styling is applied from the start.
 */
using System;
using System.Linq;
using Zenvevel.Extensions;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.ViewModels;
using Beauty;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LordaVel.Infrastructure.Base.Pages.MasterContactAdd;

/// <summary>
/// 
///     
///  Добавление нового контакта в разделе контактов панели мастера (страница MasterContactAddPage).
///  Есть псевдоним, телефон, пол и комментарий. Телефон либо пустой, либо имеет формат 89#########.
///  
///  Кнопка "Добавить контакт"
/// 
///  
/// </summary>
public class MasterContactAddViewModel : BaseViewModel
{
    private string _alias = string.Empty;
    private string _phoneNumber = string.Empty;
    private bool _isMale;
    private string _comment = string.Empty;
    /// <summary>
    /// Default icon, matching the male default that the constructor applies.
    /// </summary>
    private string _genderIcon = "👨"; // По умолчанию мужской
    private bool _canSave = false;
    /// <summary>
    /// All four colours start Transparent and get real values only when IsMale changes, which the
    /// constructor triggers.
    /// </summary>
    private Color _maleBackgroundColor = Colors.Transparent;
    private Color _maleTextColor = Colors.Transparent;
    private Color _femaleBackgroundColor = Colors.Transparent;
    private Color _femaleTextColor = Colors.Transparent;

    /// <summary>
    /// 
    ///    
    ///  Псевдоним
    /// 
    ///    
    /// </summary>
    public string Alias
    {
        get => _alias;
        set
        {
            // Each space-separated piece is passed through ToUpperFirstChar, a null result becomes
            // an empty string, and the pieces are rejoined with single spaces. Runs of spaces
            // therefore survive as empty pieces.
            var val = value.Split(' ')
                .Select(v => v.ToUpperFirstChar() ?? string.Empty)
                .Join(" ");
            SetProperty(ref _alias, val, ValidateCanSave);
        }
    }

    /// <summary>
    /// 
    ///    
    ///  Телефон
    /// 
    ///    
    /// </summary>
    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            // "+7" is replaced by "8" first, so an entry typed with the +7 prefix can reach the 89
            // form. The string is then passed to ClearWithOut with the character set
            // "+1234567890".
            var val = value.Replace("+7", "8").ClearWithOut("+1234567890");
            SetProperty(ref _phoneNumber, val ?? string.Empty, ValidateCanSave);
        }
    }

    /// <summary>
    /// 
    ///    
    ///  Мужской/Женский
    /// 
    ///    
    /// </summary>
    public bool IsMale
    {
        get => _isMale;
        set
        {
            // SetProperty returns false when the value is unchanged, so the icon and colours are
            // recomputed only on a real change.
            if (!SetProperty(ref _isMale, value))
                return;
                
            GenderIcon = _isMale ? "👨" : "👩";
            
            // Обновляем цвета в зависимости от выбранного пола
            if (_isMale)
            {
                MaleBackgroundColor = Colors.Gold;
                MaleTextColor = Colors.White;
                FemaleBackgroundColor = Colors.Transparent;
                // The unselected button uses the TextPrimary resource, with Colors.Black given as
                // the default argument.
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

    /// <summary>
    /// 
    ///    
    ///  Комментарий
    /// 
    ///    
    /// </summary>
    public string Comment
    {
        get => _comment;
        // The comment is not part of validation, so this setter has no callback.
        set => SetProperty(ref _comment, value);
    }

    /// <summary>
    /// 
    ///    
    ///  Иконка пола
    /// 
    ///    
    /// </summary>
    public string GenderIcon
    {
        get => _genderIcon;
        private set => SetProperty(ref _genderIcon, value);
    }

    /// <summary>
    /// 
    ///    
    ///  Кнопка сохранения активна
    /// 
    ///    
    /// </summary>
    public bool CanSave
    {
        get => _canSave;
        private set => SetProperty(ref _canSave, value);
    }

    /// <summary>
    /// 
    ///    
    ///  Цвет фона кнопки "Мужской"
    /// 
    ///    
    /// </summary>
    public Color MaleBackgroundColor
    {
        get => _maleBackgroundColor;
        private set => SetProperty(ref _maleBackgroundColor, value);
    }

    /// <summary>
    /// 
    ///    
    ///  Цвет текста кнопки "Мужской"
    /// 
    ///    
    /// </summary>
    public Color MaleTextColor
    {
        get => _maleTextColor;
        private set => SetProperty(ref _maleTextColor, value);
    }

    /// <summary>
    /// 
    ///    
    ///  Цвет фона кнопки "Женский"
    /// 
    ///    
    /// </summary>
    public Color FemaleBackgroundColor
    {
        get => _femaleBackgroundColor;
        private set => SetProperty(ref _femaleBackgroundColor, value);
    }

    /// <summary>
    /// 
    ///    
    ///  Цвет текста кнопки "Женский"
    /// 
    ///    
    /// </summary>
    public Color FemaleTextColor
    {
        get => _femaleTextColor;
        private set => SetProperty(ref _femaleTextColor, value);
    }

    public System.Windows.Input.ICommand SaveContactCommand { get; }
    public System.Windows.Input.ICommand SelectMaleGenderCommand { get; }
    public System.Windows.Input.ICommand SelectFemaleGenderCommand { get; }

    /// <summary>
    /// Called by the Alias and PhoneNumber setters. Example: "89123456789" has 11 characters and
    /// starts with "89", so it passes; "8912345678" has 10 and fails; an empty phone always passes.
    /// </summary>
    private void ValidateCanSave()
    {
        // Validate that phone number has exactly 11 digits starting with 89 (when not empty)
        var hasValidPhone = string.IsNullOrWhiteSpace(PhoneNumber) ||
                           PhoneNumber is { Length: 11 } && PhoneNumber.StartsWith("89");

        CanSave = !string.IsNullOrWhiteSpace(Alias) && hasValidPhone;
    }

    public MasterContactAddViewModel()
    {
        SaveContactCommand = new Command(SaveContact);
        SelectMaleGenderCommand = new Command(() => IsMale = true);
        SelectFemaleGenderCommand = new Command(() => IsMale = false);

        // Set default gender
        IsMale = true;
    }

    private async void SaveContact()
    {
        try
        {
            IsLoading = true;

            // Send contact data to API
            var result = await CallApiPost<Mobile_Contact_Create4Master_Result>("/api/contact/create/4/master", new Mobile_Contact_Create4Master_Model
            {
                Alias = Alias.Trim(),
                Phone = PhoneNumber,
                Male = IsMale,
                Comment = Comment
            });

            var data = result.Data;
            // A response without a non-null Id becomes an exception, so it ends in the same alert
            // as a failed request.
            if (data is { Id: not null })
            {

                // Возвращаемся назад
                await NavigationService.Instance.NavigateBack();
            }
            else
            {
                throw new Exception("Не удалось создать контакт");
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
