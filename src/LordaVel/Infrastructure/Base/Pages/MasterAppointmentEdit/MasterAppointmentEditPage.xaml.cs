/*
 * Code-behind for the master appointment edit page; its constructor only builds the page from its
 * XAML layout.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;

// ReSharper disable once CheckNamespace
namespace LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;

public partial class MasterAppointmentEditPage : BaseContentPage
{
    public MasterAppointmentEditPage()
    {
        InitializeComponent();
    }
}
