/*
 * GPS track data: a list of dates and an observable list of fixes, each with its time as both
 * DateTime and string, latitude, longitude, integer altitude and integer speed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelmeNia.Wpf.Model
{
    public class Position
    {
        public List<string> DateList = new();
        public ObservableCollection<Positions> PositionList = new();
    }

    public class Positions
    {
        public DateTime TimeDT { get; set; } = DateTime.MinValue;
        public string Time { get; set; } = string.Empty;
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int Altitude { get; set; }
        public int Speed { get; set; }
    }
}
