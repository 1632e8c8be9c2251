/*
 * Records a DateTime's calendar day as a "yyyy-MM-dd" string in the DateList of six model types,
 * using one identical extension method per type. Each method skips DateTime.MinValue and any day
 * already in the list, so every list holds each day at most once, in the order the days were first
 * added.
 */
namespace BelmeNia.Wpf.Helper;

public static class DateTimeExtensions
{
    public static void AddDate(this Model.EventError result, DateTime dt)
    {
        // Only DateTime.MinValue, which is also default(DateTime), can pass this test, so unset
        // timestamps are never listed.
        if (dt <= DateTime.MinValue) return;
        string Date = dt.ToString("yyyy-MM-dd");
        // Contains scans the whole list, so two timestamps from the same day produce one entry.
        if (!result.DateList.Contains(Date))
            result.DateList.Add(Date);
    }

    public static void AddDate(this Model.Speed result, DateTime dt)
    {
        if (dt <= DateTime.MinValue) return;
        string Date = dt.ToString("yyyy-MM-dd");
        if (!result.DateList.Contains(Date))
            result.DateList.Add(Date);
    }

    public static void AddDate(this Model.Tech result, DateTime dt)
    {
        if (dt <= DateTime.MinValue) return;
        string Date = dt.ToString("yyyy-MM-dd");
        if (!result.DateList.Contains(Date))
            result.DateList.Add(Date);
    }

    public static void AddDate(this Model.Activity result, DateTime dt)
    {
        if (dt <= DateTime.MinValue) return;
        string Date = dt.ToString("yyyy-MM-dd");
        if (!result.DateList.Contains(Date))
            result.DateList.Add(Date);
    }

    public static void AddDate(this Model.Position result, DateTime dt)
    {
        if (dt <= DateTime.MinValue) return;
        string Date = dt.ToString("yyyy-MM-dd");
        if (!result.DateList.Contains(Date))
            result.DateList.Add(Date);
    }

    public static void AddDate(this Model.Controls result, DateTime dt)
    {
        if (dt <= DateTime.MinValue) return;
        string Date = dt.ToString("yyyy-MM-dd");
        if (!result.DateList.Contains(Date))
            result.DateList.Add(Date);
    }
}
