/*
 * Code-behind for the offline start page. Its constructor only runs InitializeComponent to build
 * the UI declared in XAML. It sets no BindingContext in code, so OfflinePageViewModel and its
 * retry command are not attached to the page here.
 */
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Timers;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Services;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Infrastructure.Base.ViewModels;
using LordaVel.Models;
using LordaVel.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Zenvevel.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LordaVel.Infrastructure.Base.Pages.Start;

public partial class OfflinePage : BaseContentPage
{
	public OfflinePage()
	{
		InitializeComponent();
	}
}
