/*
 * Gathers the data read from one VDR file: a download time plus one sub-model per section, each
 * created empty so that no member starts out null.
 */
using ScottPlot.Statistics;
using System;
using System.Windows;
using System.Windows.Forms;

namespace BelmeNia.Wpf.Model
{
    /// <summary>
    /// VDR模型
    /// </summary>
    public class Main
    {
        public DateTime DownloadTime = DateTime.MaxValue;
        public EventError EventError = new();
        public Speed Speed = new();
        public Tech Tech = new();
        public Activity Activity = new();
        public Position Position = new();
        public Mile Mile = new();
        public SystemEvent System = new();
    }
}
