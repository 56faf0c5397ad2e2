/*
 * Code-behind for the master's schedule page; the constructor only builds the view defined in
 * XAML.
 */
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Pages.MasterSlotList
{
    /// <summary>
    /// Страница управления расписанием мастера
    /// </summary>
    public partial class MasterSlotListPage : BaseContentPage
    {
        public MasterSlotListPage()
        {
            InitializeComponent();
        }
    }
}
