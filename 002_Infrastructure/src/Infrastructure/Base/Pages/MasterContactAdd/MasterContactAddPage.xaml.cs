using LordaVel.Infrastructure.Base.Components.Button;
using LordaVel.Infrastructure.Base.Components.Entry;
using LordaVel.Infrastructure.Base.Cells;
using LordaVel.Infrastructure.Base.Components.Stepper;
using LordaVel.Infrastructure.Base.Navigation;
using CommunityToolkit.Maui.Markup;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using static Beauty.Helpers;
using Body = Beauty.Body;
using ListViewModel = Beauty.ListViewModels.ListViewModel;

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
    public MasterContactAddPage()
    {
        InitializeComponent();
    }
}
