/*
 * Backs the offline start page with one retry command, which tries to leave the page by navigating
 * back through the shared NavigationService instance. If that navigation throws, the exception
 * goes to WrapException without the alert flag, so it is only logged and the user stays where they
 * are.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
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

public sealed class OfflinePageViewModel : BaseViewModel
{
	public ICommand RetryConnectionCommand { get; }

	public OfflinePageViewModel()
	{
		// The Command runs the async retry without awaiting it, so RetryConnection catches every
		// exception itself.
		RetryConnectionCommand = new Command(async delegate
		{
			await RetryConnection();
		});
	}

	private async Task RetryConnection()
	{
		try
		{
			await NavigationService.Instance.NavigateBack(true, true);
		}
		catch (Exception exception)
		{
			await WrapException(exception);
		}
	}
}
