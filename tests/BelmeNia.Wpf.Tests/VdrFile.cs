/*
 * Builds .VDR byte arrays for the decoder tests. Times and numeric fields are packed as BCD by
 * reading decimal digit strings as hex, and names are written as fixed-width Big5. Each record
 * kind has a helper that lays out its fields after Record's common header. Block wraps records
 * with a count and an end byte, and File puts the download time in front.
 */
using System.Text;

namespace BelmeNia.Wpf.Tests;

/// <summary>Builds .VDR bytes as the recorder writes them: BCD times, records of command code + 18 bytes + 4-byte length + data.</summary>
internal static class VdrFile
{
    /// <summary>
    /// Big5 is not available in .NET until the code-pages provider is registered, and the static
    /// constructor does this before any helper runs.
    /// </summary>
    static VdrFile() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    /// <summary>
    /// Each pair of decimal digits becomes one byte, so "2026" gives 0x20 0x26. An odd-length
    /// string makes FromHexString throw.
    /// </summary>
    public static byte[] Bcd(string digits) => Convert.FromHexString(digits);

    /// <summary>
    /// Gives 7 bytes: the year in two, then month, day, hour, minute and second.
    /// </summary>
    public static byte[] Time(DateTime dt) => Bcd(dt.ToString("yyyyMMddHHmmss"));

    public static byte[] Big5(string text, int size)
    {
        // The text is padded with zero bytes up to size; text longer than size in Big5 makes
        // CopyTo throw.
        byte[] b = new byte[size];
        Encoding.GetEncoding("big5").GetBytes(text).CopyTo(b, 0);
        return b;
    }

    /// <summary>
    /// The code is written as two decimal digits, so 10 becomes 0x10 and 11 becomes 0x11. The 18
    /// header bytes and the 4 length bytes are left zero.
    /// </summary>
    public static byte[] Record(int code, params byte[][] parts) =>
        [.. Bcd(code.ToString("D2")), .. new byte[18], .. new byte[4], .. parts.SelectMany(p => p)];

    /// <summary>A block: 2-byte record count, the records, an end byte.</summary>
    public static byte[] Block(params byte[][] records) =>
        [(byte)(records.Length >> 8), (byte)records.Length, .. records.SelectMany(r => r), 0x00];

    public static byte[] File(DateTime downloadTime, params byte[][] blocks) =>
        [.. Time(downloadTime), .. blocks.SelectMany(b => b)];

    /// <summary>
    /// The data is 33 bytes: occurrence and type bytes plus start and end times for the fault, the
    /// same for the event, and a last byte.
    /// </summary>
    public static byte[] EventError(int faultNum, int faultType, DateTime faultStart, DateTime faultEnd,
        int eventNum, int eventType, DateTime eventStart, DateTime eventEnd, int same) =>
        Record(0, [(byte)faultNum, (byte)faultType], Time(faultStart), Time(faultEnd),
            [(byte)eventNum, (byte)eventType], Time(eventStart), Time(eventEnd), [(byte)same]);

    /// <summary>
    /// Always writes 120 speed bytes, whatever count says. DateTime.MinValue writes a time of seven
    /// zero bytes.
    /// </summary>
    public static byte[] Speed(DateTime start, int count, Func<int, int> speed) =>
        Record(1, [(byte)(count >> 8), (byte)count], start == DateTime.MinValue ? new byte[7] : Time(start),
            Enumerable.Range(0, 120).Select(i => (byte)speed(i)).ToArray());

    /// <summary>
    /// An activity record carries 00 01, an 18-byte driver name, the activity code and its time.
    /// </summary>
    public static byte[] Activity(string driver, int activity, DateTime at) =>
        Record(3, [0x00, 0x01], Big5(driver, 18), [(byte)activity], Time(at));

    /// <summary>60 positions, one a minute; longitude/latitude as 8 BCD digits of 1/10000 degree.</summary>
    public static byte[] Position(DateTime start, string lng, string lat, string alt, int speed) =>
        Record(4, Time(start), Enumerable.Range(0, 60).SelectMany(_ => (byte[])[.. Bcd(lng), .. Bcd(lat), .. Bcd(alt), (byte)speed]).ToArray());

    /// <summary>60 mileages, one a second, as 8 BCD digits of 1/10 km.</summary>
    public static byte[] Mile(DateTime start, Func<int, string> mile) =>
        Record(10, [0x01], Time(start), Enumerable.Range(0, 60).SelectMany(i => Bcd(mile(i))).ToArray());

    /// <summary>
    /// A control record carries the event number byte and its time.
    /// </summary>
    public static byte[] Control(int eventNo, DateTime at) => Record(11, [(byte)eventNo], Time(at));
}
