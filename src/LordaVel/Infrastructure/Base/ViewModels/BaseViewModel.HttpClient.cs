/*
 * Sends POST requests through the ApiClientService resolved from ServiceLocator and retries
 * transient failures. When the call returns null or fails for good, a freshly created TResponse is
 * returned instead. Every failure, including ones that are retried, is logged through
 * WrapException. The shared TokenCancel both cancels the request and stops retries, and
 * CancelNetworkRequests trips it for the whole view model.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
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
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace LordaVel.Infrastructure.Base.ViewModels;

public partial class BaseViewModel
{
	protected async Task<ApiResponse<TResponse>> CallApiPost<TResponse>(string endpoint, object requestData = null, bool useConnectionHandler = true)
	{
		return await CallApiPostBase<ApiResponse<TResponse>>(endpoint, requestData, useConnectionHandler);
	}

	protected async Task<TResponse> CallApiPostBase<TResponse>(string endpoint, object requestData = null, bool useConnectionHandler = true)
	{
		int retryCount = 0;
		if (requestData == null)
		{
			requestData = new { };
		}
		// Trace: attempt 0 fails retryably, wait 1000 ms; attempt 1 fails, wait 2000 ms; attempt 2
		// fails, give up. That is at most three attempts and 3 s of waiting.
		while (retryCount <= 2)
		{
			try
			{
				ApiClientService service = ServiceLocator.GetService<LordaVel.Services.ApiClientService>();
				ServiceLocator.Logger.LogDebug("[API CALL] " + GetType().Name + " request to " + endpoint);
				TResponse response = await service?.PostAsync<TResponse>(endpoint, requestData, TokenCancel, useConnectionHandler);
				// A null result becomes a default-constructed TResponse, so TResponse needs a
				// public parameterless constructor.
				return response != null ? response : Activator.CreateInstance<TResponse>();
			}
			catch (Exception exception)
			{
				await WrapException(exception);
				// Once the shared token is cancelled, no failure is retried.
				bool isRetryable = IsRetryableError(exception) && !TokenCancel.IsCancellationRequested;
				if (!isRetryable || retryCount >= 2)
				{
					break;
				}
				retryCount++;
				int delayMs = 1000 * retryCount;
				ServiceLocator.Logger.LogDebug($"[API RETRY] {GetType().Name}: Will retry in {delayMs}ms (attempt {retryCount}/2)");
				// If the token is cancelled during this wait, Task.Delay throws out of the catch
				// block to the caller.
				await Task.Delay(delayMs, TokenCancel);
			}
		}
		return Activator.CreateInstance<TResponse>();
	}

	protected void CancelNetworkRequests()
	{
		// The source is created once and never replaced. After this call, every later request of
		// this view model starts already cancelled.
		_networkTokenSource.Cancel();
	}

	private bool IsRetryableError(Exception ex)
	{
		if (ex is TimeoutException || ex is TaskCanceledException)
		{
			return true;
		}
		if (ex is OperationCanceledException operationCanceledException)
		{
			// TaskCanceledException was matched above, so this branch sorts the remaining
			// cancellations by their message text.
			return !operationCanceledException.Message.Contains("canceled by caller", StringComparison.OrdinalIgnoreCase);
		}
		if (ex is HttpRequestException httpRequestException)
		{
			if (httpRequestException.StatusCode.HasValue)
			{
				switch (httpRequestException.StatusCode.Value)
				{
				case HttpStatusCode.ServiceUnavailable:
				case HttpStatusCode.TooManyRequests:
					return true;
				}
			}
		}
		return false;
	}
}
