/*
 * Speed section of a file: maximum speed, a count, start and end dates, an index from date string
 * to a Start/End pair, and an observable list of samples. Each sample carries a speed, its time,
 * mileage, driver ID, activity and plate number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelmeNia.Wpf.Model
{
    public class Speed
    {
        public double MaxSpeed;
        public int Count;
        public List<string> DateList = new();
        public Dictionary<string, SpeedRange> DateRangeIndex = new();
        public string StartDate = string.Empty;
        public DateTime StartDateDT = DateTime.MinValue;
        public string EndDate = string.Empty;
        public DateTime EndDateDT = DateTime.MinValue;
        public ObservableCollection<Speeds> SpeedList = new();
    }

    public class SpeedRange
    {
        public int Start { get; set; }
        public int End { get; set; }
    }

    public class Speeds
    {
        public double Speed { get; set; }
        public double Date { get; set; }

        /// <summary>
        /// Always computed from DateDT with one digit of fractional seconds; the empty setter
        /// ignores any value assigned to it.
        /// </summary>
        public string DateStr { get { return DateDT.ToString("yyyy/MM/dd HH:mm:ss.f"); } set { } }
        public DateTime DateDT { get; set; } = DateTime.MinValue;
        public double Mile { get; set; }
        /// <summary>
        /// 駕駛人ID
        /// </summary>
        public string Driver { get; set; } = string.Empty;
        /// <summary>
        /// 行駛中、待班中、休息中
        /// </summary>
        public string Activity { get; set; } = string.Empty;
        public string ActivityTime { get; set; } = string.Empty;
        /// <summary>
        /// 車牌號碼
        /// </summary>
        public string CarNo { get; set; } = string.Empty;
    }
}
