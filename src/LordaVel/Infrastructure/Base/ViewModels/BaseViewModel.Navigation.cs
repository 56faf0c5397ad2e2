/*
 * Receives navigation parameters and stores them for ReadParam. It then hands them to
 * OnSetNavigationParams on a background task, so the setter returns at once and overrides run off
 * the UI thread. Errors in that hook are logged twice: once with the navigation tag and once
 * through WrapException.
 */
using System;
using System.Collections.Generic;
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
	public virtual void SetNavigationParameters(Dictionary<string, object> parameters)
	{
		try
		{
			// Stores the caller's dictionary itself, not a copy. Null becomes an empty dictionary,
			// so overrides and ReadParam never see null.
			_navigationParameters = parameters ?? new Dictionary<string, object>();
			ServiceLocator.Logger.LogDebug($"[NAVIGATION] {GetType().Name} - Navigation parameters set: {parameters?.Count ?? 0} parameters");
			Task.Run(async delegate
			{
				try
				{
					ServiceLocator.Logger.LogDebug("[NAVIGATION] " + GetType().Name + " - Processing navigation parameters");
					await OnSetNavigationParams(_navigationParameters);
					ServiceLocator.Logger.LogDebug("[NAVIGATION] " + GetType().Name + " - Navigation parameters processed successfully");
				}
				catch (Exception exception)
				{
					ServiceLocator.Logger.LogError("[NAVIGATION ERROR] " + GetType().Name + " - Error processing navigation parameters: " + exception.Message);
					await WrapException(exception);
				}
			}, TokenCancel);
		}
		catch (Exception ex)
		{
			ServiceLocator.Logger.LogError("[NAVIGATION ERROR] " + GetType().Name + " - Critical error in SetNavigationParameters: " + ex.Message);
			_ = WrapException(ex);
		}
	}

	protected T ReadParam<T>(string key)
	{
		// A missing key and a type mismatch both give default(T). For example, a boxed int read as
		// long returns 0, because the is-pattern does not convert. A null key throws from
		// TryGetValue.
		if (_navigationParameters.TryGetValue(key, out var value) && value is T result)
		{
			return result;
		}
		return default(T);
	}

	protected virtual async Task OnSetNavigationParams(Dictionary<string, object> parameters)
	{
		ServiceLocator.Logger.LogDebug($"[NAVIGATION] {GetType().Name} - OnSetNavigationParams called with {parameters.Count} parameters");
	}
}
