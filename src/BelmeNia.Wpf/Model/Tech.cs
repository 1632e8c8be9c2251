/*
 * Technical data for a recorder: maker, serial and software numbers, install and manufacture
 * dates, certificate number, plate, and observable histories of mileage, date, driving-threshold
 * and rest-threshold adjustments. Every adjustment type inherits a before/after pair of date
 * strings from AdjustDate and adds its own before/after values.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelmeNia.Wpf.Model
{
    public class Tech
    {
        public List<string> DateList { get; set; } = new();
        public string FactoryName { get; set; } = string.Empty;
        public string FactoryAddr { get; set; } = string.Empty;
        public string SerialNo { get; set; } = string.Empty;
        public string SoftwareNo { get; set; } = string.Empty;
        public string InstallDate { get; set; } = string.Empty;
        public string ManufacturedDate { get; set; } = string.Empty;
        public string CertificateNo { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to a label meaning the plate is unknown rather than to an empty string.
        /// </summary>
        public string CarNo { get; set; } = "未知車牌";
        public ObservableCollection<AdjustMile> AdjustMile { get; set; } = new();
        public ObservableCollection<AdjustDate> AdjustDate { get; set; } = new();
        public ObservableCollection<AdjustThreshold> AdjustDriving { get; set; } = new();
        public ObservableCollection<AdjustThreshold> AdjustRest { get; set; } = new();
    }


    /// <summary>
    /// Inherits PreDate and Date and adds a name and the mileage before and after.
    /// </summary>
    public class AdjustMile : AdjustDate
    {
        public string Name { get; set; } = string.Empty;
        public double PreMile { get; set; }
        public double Mile { get; set; }
    }


    public class AdjustDate
    {
        public string PreDate { get; set; } = string.Empty;
        public string Date { get; set; } = string.Empty;
    }

    /// <summary>
    /// The before and after thresholds are kept as strings.
    /// </summary>
    public class AdjustThreshold : AdjustDate
    {
        public string PreThreshold { get; set; } = string.Empty;
        public string Threshold { get; set; } = string.Empty;
    }
}
