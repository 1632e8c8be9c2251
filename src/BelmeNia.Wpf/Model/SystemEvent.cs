/*
 * System event data: control events with a count, a time span, a detail list and a date list, plus
 * per-driver totals of driving, waiting and rest time for last week, this week and today.
 * StartDate, EndDate, Event, Date and Time are computed from other properties, and their empty
 * setters discard input, so they always follow the underlying values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelmeNia.Wpf.Model
{
    /// <summary>
    /// 系統事件
    /// </summary>
    public class SystemEvent
    {
        /// <summary>
        /// 控制事件
        /// </summary>
        public Controls Control { get; set; } = new();

        /// <summary>
        /// 駕駛狀態
        /// </summary>
        public ObservableCollection<DriverDetail> ActivityLog { get; set; } = new();
    }

    /// <summary>
    /// 控制事件比數
    /// </summary>
    public class Controls
    {
        public int Count { get; set; }
        /// <summary>
        /// The defaults are reversed extremes: every real date is later than this start and earlier
        /// than the MinValue end.
        /// </summary>
        public DateTime StartDateDT { get; set; } = DateTime.MaxValue;
        public DateTime EndDateDT { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Before any date is set this shows 9999/12/31 23:59:59, and EndDate shows 0001/01/01
        /// 00:00:00.
        /// </summary>
        public string StartDate
        {
            get { return StartDateDT.ToString("yyyy/MM/dd HH:mm:ss"); }
            set { }
        }

        public string EndDate
        {
            get { return EndDateDT.ToString("yyyy/MM/dd HH:mm:ss"); }
            set { }
        }

        public ObservableCollection<ControlDetail> List = new();
        public List<string> DateList = new();
    }

    /// <summary>
    /// 控制事件明細
    /// </summary>
    public class ControlDetail
    {
        public int EventNo { get; set; }
        public DateTime DateDT { get; set; } = DateTime.MinValue;

        public ControlDetail(int EventNo, DateTime DateDT)
        {
            this.EventNo = EventNo;
            this.DateDT = DateDT;
        }

        public string Event
        {
            get
            {
                // Codes 1 to 12 cover power connected and removed, ACC on and off, calibrator
                // login and logout, three print actions, data download, system initialization and
                // software upgrade; any other code gives the not-found label.
                return EventNo switch
                {
                    1 => "永電接上紀錄",  
                    2 => "永電移除紀錄",    
                    3 => "ACC開",   
                    4 => "ACC關",      
                    5 => "校正者登入紀錄",  
                    6 => "校正者登出紀錄",  
                    7 => "列印駕駛活動",    
                    8 => "列印事件及故障",   
                    9 => "列印技術資料",    
                    10 => "資料下載紀錄",    
                    11 => "系統初始化紀錄",  
                    12 => "軟體升級完成紀錄",  
                    _ => "查無控制項目名稱",   
                };
            }

            set { }
        }

        public string Date
        {
            get { return DateDT.ToString("yyyy/MM/dd HH:mm:ss"); }
            set { }
        }
    }

    /// <summary>
    /// 駕駛狀態
    /// </summary>
    public class DriverDetail
    {
        public string Driver { get; set; } = string.Empty;
        /// <summary>
        /// Each period keeps separate driving, waiting and rest totals.
        /// </summary>
        public TimeItem LastWeek { get; set; } = new();
        public TimeItem ThisWeek { get; set; } = new();
        public TimeItem Today { get; set; } = new();
    }

    public class TimeItem
    {
        public TimeDetail Driving { get; set; } = new();
        public TimeDetail Wait { get; set; } = new();
        public TimeDetail Rest { get; set; } = new();
    }

    public class TimeDetail
    {
        /// <summary>
        /// Joins the numbers without padding, so 1 hour and 5 minutes reads 1時5分, not 01時05分.
        /// </summary>
        public string Time { get { return Hour + "時" + Minute + "分"; } set { } }
        public int Hour { get; set; }
        public int Minute { get; set; }
    }
}
