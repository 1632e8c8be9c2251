/*
 * Models fault and event records: a container with a date list and an observable list, and a
 * detail type whose constructor formats the start and end times and turns a numeric code into a
 * display label. The listed fault codes are 1, 2, 3, 10 and 14, and the listed event codes are 4
 * to 9 and 11 to 13, so the two sets do not overlap.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelmeNia.Wpf.Model
{
    /// <summary>
    /// 故障事件
    /// </summary>
    public class EventError
    {
        public List<string> DateList = new();
        public ObservableCollection<EventErrors> EventErrorList = new();
    }

    /// <summary>
    /// 故障事件明細
    /// </summary>
    public class EventErrors
    {
        public enum Categorys
        {
            故障,
            事件
        }

        public Categorys Category { get; set; }
        public int TypeNo { get; set; }
        public string Type { get; set; } = string.Empty;
        public DateTime StartDateDT { get; set; } = DateTime.MinValue;
        public DateTime EndDateDT { get; set; } = DateTime.MinValue;
        public string StartDate { get; set; } = string.Empty;
        public string EndDate { get; set; } = string.Empty;

        public int SameCount { get; set; }

        /// <summary>
        /// Category is stored as given and does not choose the lookup table; which code argument
        /// has a value decides.
        /// </summary>
        public EventErrors(Categorys Category, DateTime StartDateDT, DateTime EndDateDT, int? ErrorTypeNo, int? EventTypeNo, int? SameCount = null)
        {
            this.Category = Category;

            this.StartDateDT = StartDateDT;
            this.EndDateDT = EndDateDT;
            this.StartDate = StartDateDT.ToString("yyyy/MM/dd HH:mm:ss");
            this.EndDate = EndDateDT.ToString("yyyy/MM/dd HH:mm:ss");


            // ErrorTypeNo wins when both codes are given, and Type stays empty when neither has a
            // value. Example: ErrorTypeNo 10 gives the printer-fault label, while ErrorTypeNo 5
            // gives the not-found label even though 5 is an event code.
            if (ErrorTypeNo.HasValue)
            {
                this.Type = ErrorTypeNo switch
                {
                    1 => "◎設備內部故障-GPS模組故障",
                    2 => "◎設備內部故障-3G/4G故障",
                    3 => "◎下載故障",
                    10 => "◎列印機故障",
                    14 => "◎VDR資料無法儲存",
                    _ => "◎查無編號"
                };
            }
            else if (EventTypeNo.HasValue)
            {
                // Event labels cover power loss, harsh acceleration, harsh braking, sharp turns,
                // collision, rollover, unauthorized login, fatigue and speeding.
                this.Type = EventTypeNo switch
                {
                    4 => "斷電",
                    5 => "急加速",
                    6 => "急減速",
                    7 => "急轉彎",
                    8 => "碰撞",
                    9 => "側翻",
                    11 => "非授權登入事件",
                    12 => "疲勞駕駛",
                    13 => "超速",
                    _ => "◎查無編號"
                };
            }
        }
    }
}
