/*
 * Downloads a series of data sets from a device over a serial port and appends them to one .VDR
 * file. The constructor starts the exchange. Send builds each request frame from the current entry
 * in commands and the start/end window, logs it, writes it and starts a 5-second timer.
 * OnDataReceived runs on the serial thread: it splits the reply into packets, stores each through
 * SaveByteArrayToFile and decodes it, then either narrows end (or, for command index 3, moves
 * start back) or moves to the next command. TimeOut repeats or advances when no reply arrives, and
 * the fields current, start, end, changeStart, carNo and fileName carry state between these calls.
 */
using BelmeNia.Wpf.Helper;
using BelmeNia.Wpf.Model;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace BelmeNia.Wpf
{
    /// <summary>
    /// DownloadDueWindow.xaml 的互動邏輯
    /// </summary>
    public partial class DownloadDueWindow : Window
    {
        /// <summary>
        /// StartDownload replaces this unopened instance with a configured port; this one only
        /// makes the first IsOpen check false.
        /// </summary>
        SerialPort serial = new SerialPort();
        /// <summary>
        /// Command codes sent in this order, indexed by current; index 5 sends "10".
        /// </summary>
        private List<string> commands = new List<string>() { "00", "01", "02", "03", "04", "10" };
        private int total;
        private int percent_base;
        /// <summary>
        /// Index into commands of the request in progress; it is -1 before the first Send and is
        /// set back to -1 once the last command finishes.
        /// </summary>
        private int current = -1;
        private string path = new MyProxy().DownloadPath;
        private string fileName = "";
        private DateTime downloadTime;
        private string carNo = "未知車牌";
        private string start;
        private string end;
        private string commandStr = "";
        private MyProxy proxy = (MyProxy)Application.Current.Resources["proxy"];
        /// <summary>
        /// Calls TimeOut if no reply arrives within 5 s of a send; OnDataReceived stops it as soon
        /// as any data comes in.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(5000);
        /// <summary>
        /// Counts DataReceived events that overlap during the settle delay so that only the most
        /// recent one reads the port.
        /// </summary>
        int receivingCount = 0;

        /* 記錄用 */
        private string record_path = $"{AppDomain.CurrentDomain.BaseDirectory}Asset\\Log\\DB9_{DateTime.Now.ToString("yyyyMMddHHmmss")}.txt";


        /// <summary>
        /// Earlier start used only by command index 3 when the device returns no activity records;
        /// OnDataReceived moves it back one hour per empty reply.
        /// </summary>
        private DateTime? changeStart;
        public DownloadDueWindow()
        {
            // With six commands percent_base is 100 / 6 = 16, so the bar steps 16, 32 ... 96 and
            // Send sets 100 on completion.
            total = commands.Count;
            percent_base = 100 / total;

            timer.Elapsed += TimeOut;
            timer.AutoReset = true;

            // InitializeComponent has to run before StartDownload because Send updates the
            // progress controls.
            InitializeComponent();

            StartDownload();

            successBtn.Visibility = Visibility.Collapsed;
            progressBar.Visibility = Visibility.Visible;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            serial.Close();
            timer.Stop();
            // current is -1 both after the last command and when no command was ever sent, so the
            // folder opens in either case.
            if (current == -1)
            {
                System.Diagnostics.Process.Start("explorer.exe", path);
            }
        }

        private void StartDownload()
        {
            try
            {
                // If the port or either bound is missing, no request is sent and the window stays
                // in its initial state.
                if (proxy.DownloadPort == null || proxy.DownloadStart == null || proxy.DownloadEnd == null)
                {
                    return;
                }

                if (!serial.IsOpen)
                {
                    // 115200 baud, odd parity, 8 data bits, one stop bit and two-minute read and
                    // write timeouts; ReceivedBytesThreshold 1 raises DataReceived as soon as a
                    // byte arrives.
                    serial = new SerialPort()
                    {
                        PortName = proxy.DownloadPort,
                        BaudRate = 115200,
                        Handshake = Handshake.None,
                        Parity = Parity.Odd,
                        DataBits = 8,
                        StopBits = StopBits.One,
                        ReadTimeout = 120000,
                        WriteTimeout = 120000,
                        RtsEnable = true,
                        DtrEnable = true,
                        ReceivedBytesThreshold = 1,
                    };
                    serial.Open();
                    serial.DiscardOutBuffer();
                    serial.DiscardInBuffer();

                    // The handler is attached only when a new port is opened here, so it is
                    // registered once per window.
                    serial.DataReceived += OnDataReceived;
                }

                // Both bounds are 14-digit yyyyMMddHHmmss strings that go straight into the
                // request frame.
                start = proxy.DownloadStart?.ToString("yyyyMMddHHmmss") ?? "";
                end = proxy.DownloadEnd?.ToString("yyyyMMddHHmmss") ?? "";

                downloadTime = DateTime.Now;
                // carNo still holds its placeholder at this point; the technical-data reply
                // (command index 2) renames the file to the real plate.
                fileName = $"D{downloadTime.ToString("yyyyMMdd_HHmmss_")}{carNo}";
                // A leftover file with the same name is removed so SaveByteArrayToFile takes its
                // create branch and writes the time header first.
                if (File.Exists(path + fileName + ".VDR"))
                {
                    File.Delete(path + fileName + ".VDR");
                }

                Send();
            }
            catch (Exception ex)
            {
                // If Open failed, the port is still closed, so that case is reported as a busy
                // port.
                if (!serial.IsOpen)
                {
                    MessageBox.Show("連接埠正在使用中，請關閉連接後再重試。");
                }
                else
                {
                    MessageBox.Show("發生不可預期的錯誤，請通知管理員。\n(" + ex.Message + ")");
                }
            }
        }

        private void Send(bool nextSend = true, DateTime? changeStart = null)
        {
            // The parameter hides the field of the same name; a null value restores the configured
            // start.
            if (changeStart != null)
            {
                start = changeStart?.ToString("yyyyMMddHHmmss") ?? "";
            }
            else
            {
                start = proxy.DownloadStart?.ToString("yyyyMMddHHmmss") ?? "";
            }

            // The command index stays and end keeps its narrowed value only when nextSend is false
            // and either end (yyyyMMddHHmmss rewritten as yyyy-MM-dd HH:mm:ss for DateTime.Parse)
            // is before DownloadStart or start equals end; every other call moves to the next
            // command and resets end to DownloadEnd.
            if (!nextSend &&
                (DateTime.Parse(end.Insert(4, "-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")) < proxy.DownloadStart ||
                start == end))
            {
            }
            else
            {
                current++;

                end = proxy.DownloadEnd?.ToString("yyyyMMddHHmmss") ?? "";
            }

            // current reaching commands.Count (6) means every command has been sent.
            if (current + 1 > commands.Count)
            {
                current = -1;
                // Send is also called from the timer and serial threads, so controls are only
                // touched through the Dispatcher.
                this.Dispatcher.Invoke(() =>
                {
                    btn_finish.Content = "關閉並開啟資料夾";
                    downloadText.Text = "下載完成";
                    progressBar.Value = 100;

                    progressText.Text = $"({total}/{total})";
                    successBtn.Visibility = Visibility.Visible;
                    progressBar.Visibility = Visibility.Collapsed;
                });
                return;
            }

            // Frame text: AA75, the two-digit command code, six zeros, then start and end.
            commandStr = $"AA75{commands[current]}000000{start}{end}";

            List<byte> b = DecodeHelper.String2Byte(commandStr);
            // The check byte is computed over the whole frame before it is inserted at index 6.
            byte bb = GetNumberParity(b);
            b.Insert(6, bb);
            string text = DecodeHelper.Byte2Hex(b.ToArray());

            string record = string.Empty;
            if (!Directory.Exists(record_path.Substring(0, record_path.LastIndexOf('\\'))))
            {
                Directory.CreateDirectory(record_path.Substring(0, record_path.LastIndexOf('\\')));
            }

            // Each send rewrites the log in full: the old contents are read back and one
            // timestamped hex line of the frame is appended.
            if (File.Exists(record_path))
            {
                record = File.ReadAllText(record_path);
            }
            File.WriteAllText(record_path, $"{record}{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss\t")}{text}{Environment.NewLine}");

            serial.Write(b.ToArray(), 0, b.Count);
            timer.Start();

            Dispatcher.Invoke(() =>
            {
                ProgressBarChange(current);
            });
        }

        // 傳送時時間檢查
        public void TimeOut(Object source, ElapsedEventArgs e)
        {
            // AutoReset is on, so the timer is stopped before resending so that it cannot fire
            // again while Send runs; Send starts it again.
            timer.Stop();
            Send(false);
        }

        // 取得檢查碼
        private byte GetNumberParity(List<byte> b)
        {
            // Counts set bits across all bytes; an even total selects "01", an odd total "00". For
            // bytes AA and 75 there are 4 + 5 = 9 ones, so "00" is used.
            int ones = 0;

            foreach (byte item in b)
            {
                string bits = Convert.ToString(item, 2).PadLeft(8, '0');

                for (int k = 0; k < bits.Length; k++)
                {
                    if (bits[k] == '1')
                    {
                        ones++;
                    }
                }
            }

            return DecodeHelper.String2Byte(ones % 2 == 0 ? "01" : "00")[0];
        }

        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // Any incoming data cancels the pending timeout.
                timer.Stop();

                if (serial.IsOpen)
                {
                    int thisReceiving = Interlocked.Increment(ref receivingCount);

                    // Waits for the rest of the reply; if another event arrived meanwhile,
                    // receivingCount has moved past thisReceiving and this call leaves the read to
                    // that later one.
                    Thread.Sleep(1152);

                    if (receivingCount > 1 && thisReceiving != receivingCount)
                    {
                        return;
                    }
                    receivingCount = 0;

                    int bytesToRead = serial.BytesToRead;
                    byte[] data = new byte[bytesToRead];
                    serial.Read(data, 0, bytesToRead);

                    if (data.Length == 0)
                    {
                        return;
                    }

                    // Skips leading 3F bytes: z ends at the first other byte, so 3F 3F 55 7A gives
                    // z = 2 and data starts at 55. If every byte is 3F, only the last one is kept.
                    var x = "3F";
                    int z = -1;
                    while (x == "3F" && z + 1 < data.Length)
                    {
                        x = BitConverter.ToString(new byte[] { data[z = z + 1] });
                    }

                    if (z > 0)
                    {
                        data = data.Skip(z).ToArray();
                        bytesToRead = data.Length;
                    }

                    // Hex text without separators has two characters per byte, so a text index
                    // divided by 2 is a byte index.
                    var value = BitConverter.ToString(data).Replace("-", "");

                    // Reply headers are 557A followed by 00-04, 10 or FA; the check below throws
                    // if one read holds two different headers.
                    MatchCollection matchCollection = Regex.Matches(value, "557A0[0-4]|557A10|557AFA");

                    Match matched = matchCollection.Count > 0 ? matchCollection[0] : null;

                    if (matchCollection.Count > 1 && matchCollection.Select(x => x.Value).Distinct().Count() != 1)
                    {
                        throw new Exception("同時回傳557A兩次以上，不可解析");
                    }

                    if (matched != null && matched.Success)
                    {
                        bool resend = false;

                        // A 557AFA header stores nothing, and the window moves on to the next
                        // command.
                        if (matched.Value != "557AFA")
                        {
                            var indexOfArr = AllIndexesOf(value, matched.Value).ToList();
                            for (var i = 0; i < indexOfArr.Count; i++)
                            {
                                var index = indexOfArr[i];
                                // Each packet runs from its header to the next header of the same
                                // kind, or to the end of the data. For example, headers at text
                                // positions 0 and 200 in 150 bytes give bytes 0-99 and 100-149.
                                int packetEnd = indexOfArr.Count == 1 || i + 1 >= indexOfArr.Count ? bytesToRead : indexOfArr[i + 1] / 2;
                                byte[] packetArray = data;

                                if (index > 0 || packetEnd != bytesToRead)
                                {
                                    int eventStart = index / 2;
                                    packetArray = data.Skip(eventStart).Take(packetEnd - eventStart).ToArray();
                                }

                                byte[] b = SaveByteArrayToFile(packetArray);
                                // Null means a header with a length but no payload, so that packet
                                // is skipped.
                                if (b == null)
                                {
                                    continue;
                                }

                                Main packet = DecodeHelper.DecodeByte(b);
                                string newEnd = string.Empty;
                                // For each command, newEnd becomes the earliest time in the
                                // returned records, mostly one second earlier, so that a resend
                                // covers the part of the window not yet received.
                                switch (current)
                                {
                                    // Uses the earliest event start in the list, one second
                                    // earlier.
                                    case 0:
                                        DateTime datetime = DateTime.MaxValue;
                                        if (packet.EventError.EventErrorList.Count > 0)
                                        {
                                            foreach (EventErrors item in packet.EventError.EventErrorList)
                                            {
                                                if (item.StartDateDT < datetime)
                                                {
                                                    datetime = item.StartDateDT;
                                                }
                                            }
                                        }

                                        if (datetime < DateTime.MaxValue)
                                        {
                                            newEnd = datetime.AddSeconds(-1).ToString("yyyyMMddHHmmss");
                                        }

                                        break;
                                    // Uses the first speed record's time as it is, without
                                    // subtracting a second.
                                    case 1:
                                        if (packet.Speed.Count > 0)
                                        {
                                            newEnd = packet.Speed.SpeedList.First().DateDT.ToString("yyyyMMddHHmmss");
                                        }

                                        break;
                                    // Uses the smallest of the last PreDate of each of the four
                                    // adjustment lists, one second earlier.
                                    case 2:
                                        DateTime min = DateTime.MaxValue;

                                        if (packet.Tech.AdjustMile.Count > 0)
                                        {
                                            min = DateTime.Parse(packet.Tech.AdjustMile.Last().PreDate);
                                        }

                                        if (packet.Tech.AdjustDate.Count > 0)
                                        {
                                            DateTime tmp = DateTime.Parse(packet.Tech.AdjustDate.Last().PreDate);

                                            if (tmp < min)
                                            {
                                                min = tmp;
                                            }
                                        }

                                        if (packet.Tech.AdjustDriving.Count > 0)
                                        {
                                            DateTime tmp = DateTime.Parse(packet.Tech.AdjustDriving.Last().PreDate);

                                            if (tmp < min)
                                            {
                                                min = tmp;
                                            }
                                        }

                                        if (packet.Tech.AdjustRest.Count > 0)
                                        {
                                            DateTime tmp = DateTime.Parse(packet.Tech.AdjustRest.Last().PreDate);

                                            if (tmp < min)
                                            {
                                                min = tmp;
                                            }
                                        }

                                        if (min < DateTime.MaxValue)
                                        {
                                            newEnd = min.AddSeconds(-1).ToString("yyyyMMddHHmmss");
                                        }

                                        // Once the technical data names the vehicle, the file on
                                        // disk and fileName switch from the current carNo to that
                                        // name, and carNo is updated so later packets match.
                                        if (!fileName.EndsWith(packet.Tech.CarNo))
                                        {
                                            string oldPath = path + fileName + ".VDR";
                                            fileName = fileName.Replace(carNo, packet.Tech.CarNo);

                                            string newPath = path + fileName + ".VDR";
                                            File.Move(oldPath, newPath);
                                            carNo = packet.Tech.CarNo;
                                        }

                                        break;
                                    // Records dated year 1 are ignored. When no records come back,
                                    // changeStart steps one hour back from DownloadStart per
                                    // reply; once it is more than 24 h before it (after 25 steps),
                                    // the next empty reply stops stepping, sets no newEnd, and the
                                    // command advances.
                                    case 3:
                                        DateTime min2 = DateTime.MaxValue;
                                        bool hasData = false;

                                        if (packet.Activity.ActivityList.Count > 0)
                                        {
                                            foreach (Activitys a in packet.Activity.ActivityList)
                                            {
                                                if (a.DateDT.Year > 1 && a.DateDT < min2)
                                                {
                                                    min2 = a.DateDT;
                                                }
                                            }

                                            // Records found after stepping back: changeStart is
                                            // cleared and this reply does not narrow end, so the
                                            // command advances.
                                            if (changeStart != null)
                                            {
                                                changeStart = null;
                                                hasData = true;
                                            }
                                        }
                                        else
                                        {
                                            DateTime st = (DateTime)proxy.DownloadStart;

                                            if (changeStart != null && (st - changeStart.Value).TotalHours > 24)
                                            {
                                                break;
                                            }
                                            changeStart = (changeStart ?? st).AddHours(-1);
                                            resend = true;
                                        }

                                        if (!hasData && min2 < DateTime.MaxValue)
                                        {
                                            newEnd = min2.AddSeconds(-1).ToString("yyyyMMddHHmmss");
                                        }

                                        break;
                                    // Uses the first position record's time, one second earlier.
                                    case 4:
                                        if (packet.Position.PositionList.Count > 0)
                                        {
                                            newEnd = packet.Position.PositionList.First().TimeDT.AddSeconds(-1).ToString("yyyyMMddHHmmss");
                                        }

                                        break;
                                    // Index 5 is command 10; uses the first mileage record's time
                                    // as it is.
                                    case 5:
                                        if (packet.Mile.MileList.Count > 0)
                                        {
                                            newEnd = packet.Mile.MileList.First().DateDT.ToString("yyyyMMddHHmmss");
                                        }

                                        break;
                                }

                                // end changes, and a resend is requested, only when a non-empty
                                // newEnd differs from it.
                                if (!(newEnd != "" && end == newEnd))
                                {
                                    if (!string.IsNullOrEmpty(newEnd) && end != newEnd)
                                    {
                                        end = newEnd;
                                        resend = true;
                                    }
                                }
                            }
                        }

                        // A resend passes nextSend false, so the check in Send decides whether the
                        // same command repeats.
                        if (resend)
                        {
                            Send(false, changeStart);
                        }
                        else
                        {
                            Send();
                        }
                    }
                    else
                    {
                        // No recognizable header, so Send(false) is called with the current
                        // changeStart field.
                        Send(false, changeStart);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an error the timer stays stopped and this handler sends no further
                // command.
                MessageBox.Show("發生錯誤，請關閉下載視窗後重新下載。\n(" + ex.Message + ")");
            }
        }

        /// <summary>
        /// buffer needs at least six bytes. Removing indexes 5, 2, 1 and 0 in descending order
        /// keeps each index on its original byte, so device starts with the original bytes 3 and 4
        /// (big-endian length) and then byte 6.
        /// </summary>
        public byte[] SaveByteArrayToFile(byte[] buffer)
        {
            var device = buffer.ToList();

            device.RemoveAt(5);
            device.RemoveAt(2);
            device.RemoveAt(1);
            device.RemoveAt(0);

            byte[] lengthBytes = new byte[] { device[0], device[1] };
            int length = Convert.ToInt32(BitConverter.ToString(lengthBytes).Replace("-", ""), 16);
            // The byte's hex digits are read as a decimal number, so 0x10 gives 10, which matches
            // the last case below.
            int commandCode = int.Parse(BitConverter.ToString(new byte[] { device[2] }).Replace("-", ""));

            // Three header bytes with a nonzero length means the payload is absent; null tells the
            // caller to skip the packet.
            if (device.Count == 3 && length > 0)
            {
                return null;
            }

            // The length becomes a record count by dividing by the record size for the command;
            // for example, command 1 with length 304 gives 2. Unlisted codes and a zero length
            // give 0.
            int blockNum = 0;
            if (length > 0)
            {
                switch (commandCode)
                {
                    case 0: blockNum = length / 56; break;
                    case 1: blockNum = length / 152; break;
                    case 2: blockNum = length / 256; break;
                    case 3: blockNum = length / 51; break;
                    case 4: blockNum = length / 690; break;
                    case 10: blockNum = length / 271; break;
                }
            }

            // The count replaces the length as two big-endian bytes; a 16-bit length divided by at
            // least 51 always fits in four hex digits.
            lengthBytes = HexToByte(blockNum.ToString("X").PadLeft(4, '0'));
            device[0] = lengthBytes[0];
            device[1] = lengthBytes[1];

            byte[] sendData = device.ToArray();
            // 下載時間(檔頭)
            byte[] timeData = DecodeHelper.String2Byte(downloadTime.ToString("yyyyMMddHHmmss")).ToArray();

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // The first write creates the file with the download-time header; later packets are
            // appended without it.
            string filePath = path + fileName + ".VDR";
            if (File.Exists(filePath))
            {
                using (var stream = new FileStream(filePath, FileMode.Append))
                {
                    stream.Write(sendData, 0, sendData.Length);
                }
            }
            else
            {
                using (var stream = File.Create(filePath))
                {
                    stream.Write(timeData, 0, timeData.Length);
                    stream.Write(sendData, 0, sendData.Length);
                }
            }

            // The caller decodes the header plus the packet, the same layout as the start of the
            // file.
            return timeData.Concat(sendData).ToArray();
        }

        /// <summary>
        /// Parses each pair of hex digits into one byte, so "0002" gives 00 02; with an odd-length
        /// string the last Substring throws.
        /// </summary>
        public static byte[] HexToByte(string hexString)
        {
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hexString.Substring(i, 2), 16);
            }

            return bytes;
        }

        private void ProgressBarChange(int current)
        {
            // val is (current + 1) * 16, for example 48 while command index 2 is sent; the text
            // shows current itself, the number of commands already finished.
            int val = (current + 1) * percent_base;
            string tmp = "";
            switch (current)
            {
                case 0:
                    tmp = "(00H)事件及故障資料";
                    break;
                case 1:
                    tmp = "(01H)詳細車速資料";
                    break;
                case 2:
                    tmp = "(02H)技術資料";
                    break;
                case 3:
                    tmp = "(03H)駕駛活動類型資料";
                    break;
                case 4:
                    tmp = "(04H)定位資料";
                    break;
                case 5:
                    tmp = "(10H)里程資料";
                    break;
            }

            progressBar.Value = val;
            progressText.Text = $"({current}/{total})";
            downloadText.Text = "正在下載 " + tmp + "...";
        }
        /// <summary>
        /// Yields match positions in the hex text, each search resuming after the previous match so
        /// matches never overlap.
        /// </summary>
        private IEnumerable<int> AllIndexesOf(string str, string searchstring)
        {
            int minIndex = str.IndexOf(searchstring);
            while (minIndex != -1)
            {
                yield return minIndex;
                minIndex = str.IndexOf(searchstring, minIndex + searchstring.Length);
            }
        }
    }
}
