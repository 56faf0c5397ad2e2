/*
 * Extension helpers for view models. One refills an ObservableCollection from an array by mapping
 * each element into a new item. The rest format durations, prices, dates, times and initials as
 * display strings, with fixed unit labels and the current culture's formats.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using LordaVel.Infrastructure.Base.Services;
using Zenvevel.Extensions;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Core;

namespace LordaVel.Infrastructure.Base.ViewModels;

public static class Helper
{

    public static ObservableCollection<TR> UpdateCollection<T, TR>(this T[] enumerable, ObservableCollection<TR> collection, Action<TR, T> updateAction) where TR : new()
    {
        // Cleared first, so null or empty input leaves the collection empty. Null elements are
        // skipped, and the same collection is returned.
        collection.Clear();
        if(enumerable == null || enumerable.Length < 1)
            return collection;
        foreach (T item in enumerable)
        {
            if(item == null)
                continue;
            TR newItem = new TR();
            updateAction(newItem, item);
            collection.Add(newItem);
        }
        return collection;
    }

    /// <summary>
    /// Форматирует продолжительность для отображения (например: "1 ч 30 мин")
    /// </summary>
    public static string FormatDuration(this TimeSpan duration)
    {
        // Fractional minutes are truncated: 90.7 minutes becomes 90, shown as 1 hour and 30
        // minutes, while 45 minutes has no hour part. A negative span such as -90 minutes gives
        // hours -1 and minutes -30, so only the minute part is shown.
        int totalMinutes = (int) duration.TotalMinutes;
        int hours = totalMinutes / 60;
        int minutes = totalMinutes % 60;

        return hours > 0 ? $"{hours} ч {minutes} мин" : $"{minutes} мин";
    }

    /// <summary>
    /// Форматирует цену для отображения
    /// </summary>
    public static string FormatPrice(this float price)
    {
        return $"{price} ₽";
    }

    /// <summary>
    /// Форматирует дату и время для отображения
    /// </summary>
    public static string FormatDateTime(this DateTime dateTime)
    {
        return $"{dateTime:dd MMMM yyyy, ddd} в {dateTime:HH:mm}".RemoveStart("0");
    }
    
    public static string FormatDate(this DateTime dateTime)
    {
        return $"{dateTime:dd MMMM yyyy, ddd}";
    } 
    
    public static string FormatTime(this DateTime dateTime)
    {
        return $"{dateTime:HH:mm}";
    }

    public static string FormatTime(this TimeSpan timeSpan)
    {
        // The days component is dropped: 26 hours 5 minutes prints as 02:05.
        return $"{timeSpan:hh\\:mm}";
    }

    public static string FormatInitials(this string userName)
    {
        return userName.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(x => new string(x.FirstOrDefault(), 1).ToUpper()).Join();
    }
}
