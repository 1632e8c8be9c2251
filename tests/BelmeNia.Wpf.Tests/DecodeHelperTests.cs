/*
 * Checks DecodeHelper against byte arrays built by VdrFile. Each test assembles a download time
 * and blocks of records, decodes them through the byte-array or file-path overload and asserts on
 * the resulting Main. Together they fix the record layouts and show how empty or invalid entries
 * are dropped. They also show how overlapping time ranges merge with the later record winning, and
 * how speed samples borrow driver, activity and mileage data. The last tests cover how raw
 * recorder packets with a 55 7A start code are checked. T, 08:00 on a fixed day, anchors most
 * expected times.
 */
using BelmeNia.Wpf.Helper;
using BelmeNia.Wpf.Model;
using static BelmeNia.Wpf.Tests.VdrFile;

namespace BelmeNia.Wpf.Tests;

public class DecodeHelperTests
{
    private static readonly DateTime T = new(2026, 3, 5, 8, 0, 0);

    /// <summary>
    /// Uses the byte-array overload and drops the null check, so a null result would surface as a
    /// NullReferenceException rather than a failed assertion.
    /// </summary>
    private static Main Decode(byte[] data) => DecodeHelper.DecodeByte(data)!;

    [Fact]
    public void OpensVdrFileHoldingSeveralKindsOfRecords()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".VDR");
        // One block per record kind. The EventError record has both a fault and an event
        // occurrence, so it yields two list entries; Speed gives 120 samples, and Position and
        // Mile give 60 each.
        System.IO.File.WriteAllBytes(path, File(T.AddDays(1),
            Block(EventError(1, 10, T, T.AddMinutes(1), 1, 5, T, T.AddMinutes(1), 1)),
            Block(Speed(T, 120, i => 60)),
            Block(Activity("王小明", 1, T)),
            Block(Position(T, "00250330", "01215654", "0012", 60)),
            Block(Mile(T, i => "00001000"))));

        Main? main = DecodeHelper.DecodeByte(path);

        Assert.NotNull(main);
        Assert.Equal(T.AddDays(1), main.DownloadTime);
        Assert.Equal(2, main.EventError.EventErrorList.Count);
        Assert.Equal(120, main.Speed.SpeedList.Count);
        Assert.Equal("王小明", Assert.Single(main.Activity.ActivityList).Driver);
        Assert.Equal(60, main.Position.PositionList.Count);
        Assert.Equal(60, main.Mile.MileList.Count);
        // Opening with FileShare.None throws if anything still holds the file open, so this passes
        // only if DecodeByte released it.
        using (System.IO.File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
    }

    [Fact]
    public void DataWithoutDownloadTimeInFrontIsNotAVdrFile()
    {
        // The first seven bytes here are the block count and the activity code, 00 01 03 00 00 00
        // 00, which cannot be read as a date, so FormatException is expected.
        Assert.Throws<FormatException>(() => Decode(Block(Activity("王小明", 1, T))));
    }

    [Fact]
    public void EventErrorRecordHoldsAFaultThenAnEvent()
    {
        // Fault type 1 and event type 13 map to the names checked below. The event times are two
        // minutes later, so the event's StartDate string can be told apart from the fault's.
        Main main = Decode(File(T, Block(EventError(1, 1, T, T.AddMinutes(1), 1, 13, T.AddMinutes(2), T.AddMinutes(3), 1))));

        EventErrors fault = Assert.Single(main.EventError.EventErrorList, x => x.Category == EventErrors.Categorys.故障);
        Assert.Equal("◎設備內部故障-GPS模組故障", fault.Type);
        Assert.Equal(T, fault.StartDateDT);
        Assert.Equal(T.AddMinutes(1), fault.EndDateDT);
        EventErrors ev = Assert.Single(main.EventError.EventErrorList, x => x.Category == EventErrors.Categorys.事件);
        Assert.Equal("超速", ev.Type);
        Assert.Equal("2026/03/05 08:02:00", ev.StartDate);
    }

    [Fact]
    public void EventErrorsWithoutOccurrenceAreLeftOutAndSameTypesAreCounted()
    {
        // A zero occurrence byte drops that half of a record. The first two records keep only
        // their 超速 events, and the third keeps only its fault, whose type 99 has no name, giving 3
        // entries.
        Main main = Decode(File(T, Block(
            EventError(0, 1, T, T, 1, 13, T, T.AddMinutes(1), 9),
            EventError(0, 1, T, T, 1, 13, T.AddMinutes(5), T.AddMinutes(6), 9),
            EventError(1, 99, T.AddMinutes(7), T.AddMinutes(8), 0, 5, T, T, 0))));

        Assert.Equal(3, main.EventError.EventErrorList.Count);
        // SameCount comes from how many entries share a type, not from the record's last byte. The
        // 超速 pair shows 2 although that byte is 9, and the unnamed fault shows 1 although it is 0.
        Assert.All(main.EventError.EventErrorList.Where(x => x.Type == "超速"), x => Assert.Equal(2, x.SameCount));
        EventErrors unknown = Assert.Single(main.EventError.EventErrorList, x => x.Type == "◎查無編號");
        Assert.Equal(1, unknown.SameCount);
    }

    [Fact]
    public void SpeedRecordsGiveHalfSecondSamplesAndOverlapsReplaceEarlierOnes()
    {
        // The first record has an all-zero start time and is discarded. The second covers T to
        // T+59.5 s in half-second steps, and the third covers T+30 s to T+89.5 s.
        Main main = Decode(File(T, Block(
            Speed(DateTime.MinValue, 120, i => 99),
            Speed(T, 120, i => i),
            Speed(T.AddSeconds(30), 120, i => 200))));

        // 120 + 120 samples minus the 60 that overlap between T+30 s and T+59.5 s gives 180. Count
        // keeps the 240 samples of the two dated records before merging.
        Assert.Equal(180, main.Speed.SpeedList.Count);
        Assert.Equal(240, main.Speed.Count);
        Assert.Equal(200, main.Speed.MaxSpeed);
        Assert.Equal(T, main.Speed.StartDateDT);
        // EndDateDT is the start of the last record, T+30 s, not the time of its last sample.
        Assert.Equal(T.AddSeconds(30), main.Speed.EndDateDT);
        // At T+2.5 s the second record's index is 5, and its speed function returns the index, so
        // the speed is 5.
        Assert.Equal(5, main.Speed.SpeedList.Single(x => x.DateDT == T.AddSeconds(2.5)).Speed);
        Assert.Equal(200, main.Speed.SpeedList.Single(x => x.DateDT == T.AddSeconds(30)).Speed);
        Assert.DoesNotContain(main.Speed.SpeedList, x => x.Speed == 99);
    }

    [Fact]
    public void SpeedsAreIndexedByDate()
    {
        DateTime beforeMidnight = new(2026, 3, 5, 23, 59, 30);
        Main main = Decode(File(T, Block(Speed(beforeMidnight, 120, i => 10))));

        // DateRangeIndex is keyed by yyyy/MM/dd and gives inclusive SpeedList indexes. From
        // 23:59:30, samples 0 to 59 fall before midnight and 60 to 119 on the next day.
        SpeedRange first = main.Speed.DateRangeIndex[beforeMidnight.ToString("yyyy/MM/dd")];
        SpeedRange second = main.Speed.DateRangeIndex[beforeMidnight.AddDays(1).ToString("yyyy/MM/dd")];
        Assert.Equal((0, 59), (first.Start, first.End));
        Assert.Equal((60, 119), (second.Start, second.End));
    }

    [Fact]
    public void SpeedsTakeTheDriverActivityAndMileageOfTheirTime()
    {
        // Mileages are 1000 + i tenths of a kilometre, except second 10, which reads zero. No Tech
        // block is given, so no car number is known.
        Main main = Decode(File(T,
            Block(Speed(T, 120, i => 50)),
            Block(Activity("王小明", 1, T.AddSeconds(10)), Activity("王小明", 3, T.AddSeconds(20))),
            Block(Mile(T, i => i == 10 ? "00000000" : (1000 + i).ToString("D8")))));

        Speeds At(double seconds) => main.Speed.SpeedList.Single(x => x.DateDT == T.AddSeconds(seconds));
        // Before the first activity record at T+10 s, a sample gets the default driver and
        // activity names.
        Assert.Equal(("未知駕駛", "車停中"), (At(5).Driver, At(5).Activity));
        // Activity code 1 from T+10 s gives 行駛中, and ActivityTime is the time since that activity
        // began: 15.5 − 10 = 5.5 s.
        Assert.Equal(("王小明", "行駛中", "5.5秒"), (At(15.5).Driver, At(15.5).Activity, At(15.5).ActivityTime));
        // Code 3 from T+20 s gives 休息中 and takes over from the earlier activity: 25 − 20 = 5 s.
        Assert.Equal(("王小明", "休息中", "5秒"), (At(25).Driver, At(25).Activity, At(25).ActivityTime));
        Assert.Equal("未知車牌", At(25).CarNo);
        // Second 20 reads 1020 tenths, so 102.0 km.
        Assert.Equal(102.0, At(20).Mile);
        // The zero reading at second 10 is replaced by second 9's 100.9 km. The replacement is
        // kept in MileList too, not only in the speed sample.
        Assert.Equal(100.9, At(10).Mile);
        Assert.Equal(100.9, main.Mile.MileList[10].Mile);
        // A half-second sample takes its whole second's mileage: 59.5 s uses second 59, which is
        // 1059 tenths.
        Assert.Equal(105.9, At(59.5).Mile);
    }

    [Fact]
    public void TechRecordGivesTheRecorderAndItsAdjustments()
    {
        byte[] Adjust(string pre, string cur) => [.. Time(DateTime.Parse(pre)), .. Time(DateTime.Parse(cur))];
        // Field order: maker name and address (36 Big5 bytes each), an 8-byte BCD serial, a 4-byte
        // software number, the install time, a 4-byte year, an 8-byte certificate and a 17-byte
        // car number. Then comes a 2-byte mileage adjustment count of 1 with a name, old and new
        // BCD mileage and two times, then three slots that each start with one byte.
        byte[] tech = Record(2, Big5("行車記錄器公司", 36), Big5("台北市", 36), Bcd("0102030405060708"),
            "V1.2"u8.ToArray(), Time(T), "2025"u8.ToArray(), "CERT0001"u8.ToArray(), Big5("ABC-1234", 17),
            [0x00, 0x01], Big5("陳校正", 36), Bcd("00012345"), Bcd("00012400"), Adjust("2026-01-01 10:00", "2026-01-01 11:00"),
            [0x00], Adjust("2026-01-02 10:00", "2026-01-02 11:00"),
            [0x01], Adjust("2026-01-03 10:00", "2026-01-03 11:00"), Bcd("0400"), Bcd("0430"),
            [0x02], Adjust("2026-01-04 10:00", "2026-01-04 11:00"), Bcd("0030"), Bcd("0045"));

        Tech t = Decode(File(T, Block(tech))).Tech;

        Assert.Equal(("行車記錄器公司", "台北市", "0102030405060708"), (t.FactoryName, t.FactoryAddr, t.SerialNo));
        Assert.Equal(("V1.2", "2026/03/05 08:00:00", "2025"), (t.SoftwareNo, t.InstallDate, t.ManufacturedDate));
        Assert.Equal(("CERT0001", "ABC-1234"), (t.CertificateNo, t.CarNo));
        AdjustMile mile = Assert.Single(t.AdjustMile);
        // Mileage BCD is in tenths of a kilometre: 00012345 gives 1234.5 and 00012400 gives
        // 1240.0.
        Assert.Equal(("陳校正", 1234.5, 1240.0), (mile.Name, mile.PreMile, mile.Mile));
        Assert.Equal(("2026/01/01 10:00:00", "2026/01/01 11:00:00"), (mile.PreDate, mile.Date));
        // The slot led by 00 yields no date adjustment, while the slots led by 01 and 02 each
        // yield one driving and one rest entry. Their thresholds are kept as BCD digit strings.
        Assert.Empty(t.AdjustDate);
        AdjustThreshold driving = Assert.Single(t.AdjustDriving);
        Assert.Equal(("2026/01/03 10:00:00", "0400", "0430"), (driving.PreDate, driving.PreThreshold, driving.Threshold));
        AdjustThreshold rest = Assert.Single(t.AdjustRest);
        Assert.Equal(("2026/01/04 11:00:00", "0030", "0045"), (rest.Date, rest.PreThreshold, rest.Threshold));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(4)]
    [InlineData(10)]
    public void ARecordWithABadDateIsSkippedWholeAndTheNextBlockStillDecodes(int code)
    {
        // Month 13, day 99 is not a valid date. Each case puts it where that record kind holds a
        // time; for code 2 that comes after 84 bytes of maker name, address, serial and software
        // number.
        byte[] bad = Bcd("20261399000000");
        byte[] Fill(int size) => Enumerable.Repeat((byte)0x11, size).ToArray();
        byte[] record = code switch
        {
            0 => Record(0, [0x01, 0x01], bad, Time(T), [0x01, 0x05], Time(T), Time(T), [0x01]),
            1 => Record(1, [0x00, 0x78], bad, Fill(120)),
            2 => Record(2, Fill(84), bad, Fill(142)),
            4 => Record(4, bad, Fill(660)),
            _ => Record(10, [0x01], bad, Fill(240)),
        };

        // The second block is a system event block: one control record, then 00 00 for no driver
        // entries and the 00 end byte. Its decoding shows that the bad record was skipped at its
        // full length.
        Main main = Decode(File(T, Block(record), [.. Block(Control(3, T)), 0x00, 0x00, 0x00]));

        Assert.Equal("ACC開", Assert.Single(main.System.Control.List).Event);
    }

    [Fact]
    public void ActivityRecordsAreSortedByTimeAndNamed()
    {
        // Records given out of order come back sorted by time, with activity code 2 named 待班中 and
        // code 3 named 休息中. DateList holds one yyyy-MM-dd entry for the single day here.
        Main main = Decode(File(T, Block(Activity("李四", 3, T.AddHours(1)), Activity("張三", 2, T))));

        Assert.Equal(new[] { ("張三", "待班中", "2026/03/05 08:00:00"), ("李四", "休息中", "2026/03/05 09:00:00") },
            main.Activity.ActivityList.Select(a => (a.Driver, a.Name, a.Date)));
        Assert.Equal(["2026-03-05"], main.Activity.DateList);
    }

    [Fact]
    public void PositionRecordsGiveOnePositionAMinuteAndOverlapsReplaceEarlierOnes()
    {
        // There are 60 one-minute positions from T and 60 from T+30 min. The 30 overlapping
        // minutes take the later record, which leaves 90.
        Main main = Decode(File(T, Block(
            Position(T, "00250330", "01215654", "0012", 60),
            Position(T.AddMinutes(30), "00240000", "01200000", "0345", 80))));

        Assert.Equal(90, main.Position.PositionList.Count);
        Positions first = main.Position.PositionList[0];
        // Coordinates are BCD in ten-thousandths of a degree: 00250330 gives 25.033 and 01215654
        // gives 121.5654. Altitude 0012 gives 12.
        Assert.Equal((25.033, 121.5654, 12, 60), (first.Latitude, first.Longitude, first.Altitude, first.Speed));
        Positions replaced = main.Position.PositionList.Single(x => x.TimeDT == T.AddMinutes(45));
        Assert.Equal((24.0, 120.0, 345, 80), (replaced.Latitude, replaced.Longitude, replaced.Altitude, replaced.Speed));
        // The last position is the second record's 60th minute: 08:30 + 59 min = 09:29.
        Assert.Equal("2026/03/05 09:29:00", main.Position.PositionList[^1].Time);
    }

    [Fact]
    public void MileRecordsGiveOneMileageASecondAndOverlapsReplaceEarlierOnes()
    {
        Mile mile = Decode(File(T, Block(
            Mile(T, i => (123450 + i).ToString("D8")),
            Mile(T.AddSeconds(30), i => (200000 + i).ToString("D8"))))).Mile;

        // Count is the number of mile records, 2, not the number of readings.
        Assert.Equal((2, T), (mile.Count, mile.StartDateDT));
        Assert.Equal(90, mile.MileList.Count);
        // Reading 9 of the first record is 123459 tenths, which is 12345.9 km, at 08:00:09.
        Assert.Equal((12345.9, "2026/03/05 08:00:09"), (mile.MileList[9].Mile, mile.MileList[9].Date));
        // At T+59 s the later record wins: its index 29 gives 200029 tenths, which is 20002.9 km.
        Assert.Equal(20002.9, mile.MileList.Single(x => x.DateDT == T.AddSeconds(59)).Mile);
    }

    [Fact]
    public void SystemEventBlockGivesControlEventsAndDriverTimes()
    {
        // These are eighteen 4-byte values, 1 to 18, read in pairs as hours and minutes, giving
        // three periods of driving, waiting and rest.
        byte[] times = Enumerable.Range(1, 18).SelectMany(n => (byte[])[0, 0, 0, (byte)n]).ToArray();
        // Control records come out of time order, then 00 01 for one driver, an 18-byte Big5 name,
        // the times and the end byte.
        byte[] block = [.. Block(Control(4, T.AddHours(2)), Control(3, T), Control(99, T.AddHours(1))),
            0x00, 0x01, .. Big5("王小明", 18), .. times, 0x00];

        SystemEvent system = Decode(File(T, block)).System;

        Assert.Equal(3, system.Control.Count);
        // Controls are sorted by time. Event 3 is ACC開, 4 is ACC關, and the unknown 99 gets a
        // fallback name.
        Assert.Equal(["ACC開", "查無控制項目名稱", "ACC關"], system.Control.List.Select(x => x.Event));
        Assert.Equal((T, T.AddHours(2)), (system.Control.StartDateDT, system.Control.EndDateDT));
        DriverDetail driver = Assert.Single(system.ActivityLog);
        Assert.Equal("王小明", driver.Driver);
        // The first three pairs, (1,2), (3,4) and (5,6), fill LastWeek; the last pair, (17,18), is
        // Today's rest.
        Assert.Equal(("1時2分", "3時4分", "5時6分"), (driver.LastWeek.Driving.Time, driver.LastWeek.Wait.Time, driver.LastWeek.Rest.Time));
        Assert.Equal("17時18分", driver.Today.Rest.Time);
    }

    [Fact]
    public void AnUnknownCommandCodeEndsTheDecodeKeepingWhatCameBefore()
    {
        // Command code 05 is not decoded, so decoding stops there, but the activity block before
        // it is kept.
        Main main = Decode(File(T, Block(Activity("王小明", 1, T)), Block(Record(5))));

        Assert.Single(main.Activity.ActivityList);
    }

    [Fact]
    public void PacketFromTheRecorderIsCheckedBeforeItIsDecoded()
    {
        // A raw packet: two 3F bytes ahead of the 55 7A start code, command code 03, then 00 01
        // 00, the download time, one activity record and an end byte.
        byte[] packet = [0x3F, 0x3F, 0x55, 0x7A, 0x03, 0x00, 0x01, 0x00, .. Time(T), .. Activity("王小明", 1, T), 0x00];

        Main main = DecodeHelper.DecodeByte(packet, "20260305")!;

        Assert.Equal(T, main.DownloadTime);
        Assert.Single(main.Activity.ActivityList);
    }

    [Theory]
    [InlineData("557AFA0000000000")]
    [InlineData("5578030001002026030508000000")]
    [InlineData("557A03")]
    public void PacketWithAnErrorOrAWrongStartCodeDecodesToNothing(string hex)
    {
        // Code FA, a 55 78 start code and a packet cut short after the code all yield an empty
        // Main instead of null or an exception. The empty Main is marked by a DownloadTime of
        // MaxValue.
        Main main = DecodeHelper.DecodeByte(Bcd(hex), "20260305")!;

        Assert.Equal(DateTime.MaxValue, main.DownloadTime);
        Assert.Empty(main.Activity.ActivityList);
    }

    [Fact]
    public void String2ByteReadsHexPairsAndRefusesAnOddLength()
    {
        // Pairs are read as hex in either case, so 0f gives 0x0F.
        Assert.Equal([0xAA, 0x75, 0x0f], DecodeHelper.String2Byte("AA750f"));
        // An odd number of digits must throw exactly Exception, since Assert.Throws does not
        // accept a subclass.
        Assert.Throws<Exception>(() => DecodeHelper.String2Byte("AA7"));
    }
}
