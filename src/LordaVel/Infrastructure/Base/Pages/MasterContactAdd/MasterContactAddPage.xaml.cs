using LordaVel.Infrastructure.Base.Navigation;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterContactAdd;

/// <summary>
/// 
///     
///  Добавление нового контакта в разделе контактов панели мастера.
///  Есть псевдоним, телефон, пол и комментарий. Телефон либо пустой, либо имеет формат 89#########.
///  
///  Кнопка "Добавить контакт"
/// 
///  
/// </summary>
public partial class MasterContactAddPage : BaseContentPage
{
    /// <summary>
    /// This code-behind only loads the XAML layout.
    /// </summary>
    public MasterContactAddPage()
    {
        InitializeComponent();
    }
}
