/*
 * Lookups shared by view models: the current app version from IVersionService, and typed values
 * from the application-wide resource dictionary. Both fall back to a value instead of throwing.
 */
using System;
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
	protected async Task<string> GetCurrentVersionAsync()
	{
		try
		{
			IVersionService versionService = ServiceLocator.GetService<IVersionService>();
			// Returns null if the service is not registered; the fixed "1.0.0" applies only when
			// an exception is thrown.
			return versionService?.GetCurrentVersion(true);
		}
		catch (Exception exception)
		{
			await WrapException(exception);
			return "1.0.0";
		}
	}

	protected static T Resource<T>(string key, T @default) where T : class
	{
		Application.Current.Resources.TryGetValue(key, out object value);
		// A missing key and a value of another type both yield the supplied default.
		return (value as T) ?? @default;
	}
}
