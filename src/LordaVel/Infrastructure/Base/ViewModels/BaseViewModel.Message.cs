/*
 * Central error reporting for view models. Both overloads log the error with the calling file and
 * member, which are filled in at the call site, on a fire-and-forget task. They can then notify
 * the user: an alert for exceptions, a toast for plain messages.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base.Navigation;
using LordaVel.Infrastructure.Base.Services;
using LordaVel.Infrastructure.Base.TemplateViewModels;
using LordaVel.Models;
using LordaVel.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Zenvevel.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LordaVel.Infrastructure.Base.ViewModels;

public partial class BaseViewModel
{
	protected async Task WrapException(Exception exception, bool alert = false, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
	{
		// Not awaited: logging runs in the background and is skipped if TokenCancel is already
		// cancelled, so this returns without waiting for it.
		Task.Run(delegate
		{
			ServiceLocator.Logger.LogError("ERROR: " + exception.Message);
			ServiceLocator.Logger.LogError("PLACE: " + filePath + "-" + methodName);
			ServiceLocator.Logger.LogError("STACK: " + exception.StackTrace);
		}, TokenCancel);
		if (alert)
		{
			await ShowAlertOk("Ошибка", exception.Message);
		}
	}

	protected async Task WrapException(string message, bool alert = false, [CallerFilePath] string filePath = null, [CallerMemberName] string methodName = null)
	{
		Task.Run(delegate
		{
			ServiceLocator.Logger.LogError("ERROR: " + message);
			ServiceLocator.Logger.LogError("PLACE: " + filePath + "-" + methodName);
		}, TokenCancel);
		if (alert)
		{
			// If the toast itself fails, ShowToast calls WrapException without alert, so it cannot
			// recurse.
			await ShowToast(message);
		}
	}
}
