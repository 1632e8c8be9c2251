/*
 * Watches WMI for Plug and Play devices being created or deleted and raises InsertEvent or
 * RemoveEvent only when the number of serial port names has changed. CreateUSBWatcher takes the
 * first snapshot of port names in Ports and starts both watchers. Each handler then re-reads the
 * names, replaces the snapshot and forwards the raw WMI event. StopUSBWatcher stops both watchers.
 * Any failure during setup is swallowed, so callers get no error from CreateUSBWatcher.
 */
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;

namespace BelmeNia.Wpf.Helper
{
    public class SerialPortHelper
    {
        public event EventHandler<EventArrivedEventArgs>? InsertEvent; // 泛型委派
        public event EventHandler<EventArrivedEventArgs>? RemoveEvent; // 泛型委派

        /// <summary>
        /// Starts as an unconfigured watcher, so the field is never null before CreateUSBWatcher
        /// replaces it.
        /// </summary>
        ManagementEventWatcher USBInsert = new ManagementEventWatcher();
        ManagementEventWatcher USBRemove = new ManagementEventWatcher();


        /// <summary>
        /// The handlers compare only the length of this snapshot, not the names in it.
        /// </summary>
        private string[] Ports = null!;
        /// <summary>
        /// 實現WMI監控USB端口改變功能
        /// </summary>
        public void CreateUSBWatcher()
        {
            try
            {
                Ports = SerialPort.GetPortNames();   // 獲取當前串口
                ManagementScope objMScope = new ManagementScope(@"root\CIMV2");
                objMScope.Options.EnablePrivileges = true;

                try
                {
                    // The 2-second interval is how often WMI polls for new instances.
                    // Win32_PnPEntity matches any device, not only serial ports, which is why the
                    // handlers check the port count.
                    WqlEventQuery InsertQuery = new WqlEventQuery("__InstanceCreationEvent", new TimeSpan(0, 0, 2), @"TargetInstance ISA 'Win32_PnPEntity'");    // 間隔時間類型為Uint32的時間值
                    USBInsert = new ManagementEventWatcher(objMScope, InsertQuery);
                    USBInsert.EventArrived += new EventArrivedEventHandler(USBInsert_EventArrived);
                    USBInsert.Start();
                }
                catch (Exception)
                {
                    // Rethrows to the outer catch, which swallows the error. If this watcher
                    // fails, the removal watcher is never created.
                    USBInsert?.Stop();
                    throw;
                }

                try
                {
                    WqlEventQuery RemoveQuery = new WqlEventQuery("__InstanceDeletionEvent", new TimeSpan(0, 0, 2), @"TargetInstance ISA 'Win32_PnPEntity'");
                    USBRemove = new ManagementEventWatcher(objMScope, RemoveQuery);
                    USBRemove.EventArrived += new EventArrivedEventHandler(USBRemove_EventArrived);
                    USBRemove.Start();
                }
                catch (Exception)
                {
                    USBRemove?.Stop();
                    throw;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 停止WMI監控USB端口
        /// </summary>
        public void StopUSBWatcher()
        {
            USBInsert.Stop();
            USBRemove.Stop();
        }

        public static string GetPortNo(EventArrivedEventArgs e)
        {
            // The lookbehind and lookahead take the text between the first "(" and the last ")" of
            // the device Name, so "USB Serial Device (COM3)" gives "COM3". A name with no brackets
            // returns null.
            Match match = Regex.Match(((ManagementBaseObject)e.NewEvent["TargetInstance"])["Name"]?.ToString() ?? "", @"(?<=\().*(?=\))");
            if (!match.Success)
                return null!;
            return match.Value;
        }

        public List<string> GetAllPortNo()
        {
            // Returns a new list, or an empty one if no snapshot has been taken yet.
            return Ports?.ToList() ?? new List<string>();
        }

        private void USBInsert_EventArrived(object sender, EventArrivedEventArgs e)
        {
            string[] ports = SerialPort.GetPortNames();
            // WMI raises EventArrived on a background thread. If the count is equal, no event is
            // raised, even when the port names themselves differ.
            if (ports.Length == Ports?.Length)
                return;

            Ports = ports;
            InsertEvent?.Invoke(this, e);
        }

        private void USBRemove_EventArrived(object sender, EventArrivedEventArgs e)
        {

            string[] ports = SerialPort.GetPortNames();
            // A removed device that was not a serial port leaves the count unchanged and is
            // ignored here.
            if (ports.Length == Ports?.Length)
                return;

            Ports = ports;
            RemoveEvent?.Invoke(this, e);
        }
    }
}
