/*
 * Implements INotifyPropertyChanged with equality-checked setters and optional batching. Setters
 * store the value at once but raise PropertyChanged through a main-thread dispatch. While a batch
 * is open, distinct names are queued, and EndBatchUpdate replays them after one all-properties
 * event. The pending list also serves as the lock guarding the suppression flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using LordaVel.Helpers;
using LordaVel.Infrastructure.Base.Services;
using LordaVel.Services;
using Zenvevel.Extensions;
using Microsoft.Maui.Controls;
using Microsoft.VisualBasic;

namespace LordaVel.Infrastructure.Base.ViewModels;

public class BasePropertyChanged : INotifyPropertyChanged
{
	private readonly List<string> _pendingNotifications = new List<string>();

	private bool _suppressNotifications;

	public event PropertyChangedEventHandler PropertyChanged;

	protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
	{
		if (EqualityComparer<T>.Default.Equals(backingStore, value))
		{
			return false;
		}
		backingStore = value;
		// The suppression check happens when this dispatched call runs, not at assignment time. A
		// change made just before StartBatchUpdate may therefore still end up queued.
		MainThreadHelper.BeginInvokeOnMainThread(delegate
		{
			OnPropertyChanged(propertyName);
		});
		return true;
	}

	protected bool SetProperty<T>(ref T backingStore, T value, Action onChanged, [CallerMemberName] string propertyName = "")
	{
		if (EqualityComparer<T>.Default.Equals(backingStore, value))
		{
			return false;
		}
		backingStore = value;
		// onChanged runs synchronously on the calling thread, before the notification is
		// dispatched.
		onChanged();
		MainThreadHelper.BeginInvokeOnMainThread(delegate
		{
			OnPropertyChanged(propertyName);
		});
		return true;
	}

	protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		lock (_pendingNotifications)
		{
			// A null name is never queued and always raises immediately.
			if (_suppressNotifications && propertyName != null)
			{
				if (!_pendingNotifications.Contains(propertyName))
				{
					_pendingNotifications.Add(propertyName);
				}
				return;
			}
		}
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	protected void StartBatchUpdate()
	{
		lock (_pendingNotifications)
		{
			_suppressNotifications = true;
			_pendingNotifications.Clear();
		}
	}

	protected void EndBatchUpdate()
	{
		string[] pendingNotifications;
		lock (_pendingNotifications)
		{
			_suppressNotifications = false;
			pendingNotifications = _pendingNotifications.ToArray();
			_pendingNotifications.Clear();
		}
		if (pendingNotifications.Length <= 0)
		{
			return;
		}
		// Example: if a batch changes A, then B, then A, the queue holds [A, B]. This raises an
		// empty-name event meaning all properties, then A, then B.
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		foreach (string pendingNotification in pendingNotifications)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pendingNotification));
		}
	}
}
