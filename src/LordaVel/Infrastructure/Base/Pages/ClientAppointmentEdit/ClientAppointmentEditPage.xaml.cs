/*
 * Code-behind for the client appointment edit page; its constructor only loads the XAML layout.
 */
using Microsoft.Extensions.DependencyInjection;

// ReSharper disable once CheckNamespace
namespace LordaVel.Infrastructure.Base.Pages.MasterAppointmentEdit;

public partial class ClientAppointmentEditPage : BaseContentPage
{
    public ClientAppointmentEditPage()
    {
        InitializeComponent();
    }
}
