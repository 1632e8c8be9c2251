/*
 * Mileage data: a count and start date for the section, plus an observable list of readings that
 * each hold a distance and a date as both a display string and a DateTime.
 */
using System;
using System.Collections.ObjectModel;

namespace BelmeNia.Wpf.Model
{
    public class Mile
    {
        public int Count;
        public string StartDate = string.Empty;
        public DateTime StartDateDT = DateTime.MinValue;
        public ObservableCollection<Miles> MileList = new();
    }

    public class Miles
    {
        public double Mile { get; set; }
        public string Date { get; set; } = string.Empty;
        public DateTime DateDT = DateTime.MinValue;
    }
}
