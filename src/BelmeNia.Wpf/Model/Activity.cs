/*
 * Holds driver activity records: a list of date strings and an observable list of entries, each
 * built from a driver, an activity code and a timestamp, with the code turned into a display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Policy;

namespace BelmeNia.Wpf.Model
{
    public class Activity
    {
        public List<string> DateList = new();
        public ObservableCollection<Activitys> ActivityList = new();
    }

    public class Activitys
    {
        public int No;
        public string Driver { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;

        public DateTime DateDT { get; set; } = DateTime.MinValue;

        public Activitys(string Driver, int ActivityNo, DateTime Date)
        {
            this.Driver = Driver;
            this.DateDT = Date;
            // Display copy of the timestamp; DateDT keeps the DateTime value.
            this.Date = Date.ToString("yyyy/MM/dd HH:mm:ss");


            // Codes 0 to 3 map to stopped, driving, on standby and resting in that order; any
            // other code leaves Name empty.
            switch (ActivityNo)
            {
                case 0:
                    Name = "車停中";
                    break;
                case 1:
                    Name = "行駛中";
                    break;
                case 2:
                    Name = "待班中";
                    break;
                case 3:
                    Name = "休息中";
                    break;
            }
        }
    }
}
