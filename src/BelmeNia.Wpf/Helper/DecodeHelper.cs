/*
 * Decodes a binary recorder download into a Main model by walking the byte array with a single
 * cursor, start, that every read pre-increments, so each field uses exactly its width in the order
 * read. An optional framed header is checked first, then comes a seven-byte download time, then
 * repeated groups of blocks. In each block a one-byte command code picks a fixed layout: events
 * and faults, speed, technical data, activity changes, positions, mileage or control events.
 * Decoded records go into Main's lists, which are then sorted by time and linked together: each
 * speed sample gets the driver, activity and mileage in force at its timestamp, and each error
 * gets a same-type count. The Byte2* helpers turn fixed-width byte groups into hex strings,
 * numbers, Big5 or ASCII text and dates.
 */
using System.Collections.ObjectModel;
using BelmeNia.Wpf.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace BelmeNia.Wpf.Helper
{
    /// <summary>
    /// Static helper with no fields: all decoding state (cursor, counters, lookup tables) lives in
    /// locals of DecodeByte, so separate calls do not share anything through this class.
    /// </summary>
    public static class DecodeHelper
    {
        /// <summary>
        /// 解碼檔案(傳入檔案路徑)
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Main? DecodeByte(string filePath = "")
        {
            // 確保所有編碼都已正確註冊
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The file is opened read-only, and its full length sizes the buffer, so the whole
            // recording is held in memory before any decoding starts.
            using var stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            byte[] bytes = new byte[stream.Length];
            // The count returned by Read is discarded; the array is passed on as sized from the
            // stream length.
            _ = stream.Read(bytes, 0, bytes.Length);
            // No saveFileDate is passed, so file input skips the framed-header check and decoding
            // starts with the download time at offset 0.
            return DecodeByte(data: bytes);
        }

        /// <summary>
        /// 解碼檔案(傳入position)
        /// </summary>
        /// <param name="data"></param>
        /// <param name="saveFileDate"></param>
        /// <returns></returns>
        public static Main? DecodeByte(byte[] data, string saveFileDate = "")
        {
            // 確保所有編碼都已正確註冊
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Created up front and returned even when header checks fail, so callers receive an
            // empty model on a rejected buffer rather than null.
            Main main = new();
            // Tallies decoded EventErrors by their Type across every event block; after all blocks
            // are read, the tallies are copied into each matching error's SameCount.
            Dictionary<string, int> dicErr = [];
            // Cursor convention: every read is data[++start], so start always points at the last
            // byte consumed. Starting at -1 makes the first read land on index 0.
            int start = -1; // 0開始
            // The block loop runs while start < end; the framed path lowers end by one more, which
            // keeps the final byte out of the block loop's range.
            int end = data.Length - 1;
            // Number of blocks in a group. In the framed path it is read once from the header and
            // reused for every group; otherwise it is read again before each group.
            int size = 0;
            // Only whether saveFileDate is empty matters; its content is never parsed. A non-empty
            // value selects the framed-reply layout with prefix, start code and block count.
            bool hadSaveFileDate = !string.IsNullOrEmpty(saveFileDate);

            // 驗證資訊碼是否正確
            int nowIndex = start;
            // Framed reply layout: any number of leading 0x3F bytes, the start code 55 7A, a
            // status byte, a two-byte block count and one more byte, all before the download time.
            if (hadSaveFileDate)
            {
                try
                {
                    // The loop reads bytes until one is not 0x3F, so a run of 0x3F padding of any
                    // length is skipped; if the buffer is all 0x3F, the read past the end throws
                    // and the catch returns the empty Main.
                    string not3F = "3F";
                    while (not3F == "3F")
                    {
                        byte[] bytes_TryVerify = new byte[1];
                        bytes_TryVerify[0] = data[++nowIndex];
                        not3F = BitConverter.ToString(bytes_TryVerify).Replace("-", "");
                    }
                    // The loop body runs at least once, so nowIndex is at least 0 here and the
                    // branch is taken; it marks where the real frame begins.
                    if (nowIndex > -1)
                    {
                        // Backing up one slot lets the next ++start reread the first non-0x3F
                        // byte. Example: 3F 3F 55 7A gives nowIndex 2, start 1, and the start-code
                        // reads take indexes 2 and 3.
                        start = nowIndex -1;
                    }
                    // Buffers shorter than six bytes are rejected. This throw, like any
                    // out-of-range read below, is handled by the catch that returns the empty
                    // model.
                    if (data.Length < 6)
                    {
                        throw new Exception("長度太短");
                    }
                    byte[] bytes_StartCode = new byte[2];
                    bytes_StartCode[0] = data[++start];
                    bytes_StartCode[1] = data[++start];
                    string hexString_StartCode = BitConverter.ToString(bytes_StartCode).Replace("-", "");
                    // The two bytes after the padding must read as hex 557A; anything else ends
                    // decoding with the empty model.
                    if (hexString_StartCode != "557A")
                    {
                        throw new Exception("起始碼錯誤");
                    }
                    byte[] bytes_IsErr = new byte[1];
                    bytes_IsErr[0] = data[++start];
                    string hexString_IsErr = BitConverter.ToString(bytes_IsErr).Replace("-", "");
                    // A status byte of FA marks an error reply from the device, so nothing after
                    // it is decoded.
                    if (hexString_IsErr == "FA")
                    {
                        throw new Exception("回傳錯誤訊息");
                    }
                    byte[] bytes_BlockNum = new byte[2];
                    bytes_BlockNum[0] = data[++start];
                    bytes_BlockNum[1] = data[++start];
                    // The two bytes are joined as hex and parsed base 16, which is a big-endian
                    // unsigned value: 00 03 gives 3 blocks, 01 02 gives 258.
                    size = Convert.ToInt32(BitConverter.ToString(bytes_BlockNum).Replace("-", ""), 16);
                    byte[] bytes_BlockNum2 = new byte[1];
                    // One more header byte is read only to move the cursor past it; its hex text
                    // is not used in any decision.
                    bytes_BlockNum2[0] = data[++start];
                    string hexString_BlockNum2 = BitConverter.ToString(bytes_BlockNum2).Replace("-", "");
                    // Lowering end by one keeps the last byte of the framed reply outside the
                    // block loop's range.
                    end -= 1;
                    nowIndex = start + 1;
                }
                catch (Exception ex)
                {
                    // Any header failure, whether a thrown check or an out-of-range read, is
                    // written to the console and returns the empty Main without reading the
                    // download time.
                    Console.WriteLine(ex.Message);
                    return main;
                }
            }
            // Highest command code seen so far, shared across all groups; the ordering guard below
            // uses it to keep codes from going backwards.
            int index = 0;
            // Latest timestamp appended to either the position list or the mileage list; both
            // cases read and advance it. Starting at MinValue means the first record of either
            // kind is appended, not searched for.
            DateTime speedStartDate = DateTime.MinValue;
            // Maps each speed sample timestamp to its index in SpeedList, so a repeated timestamp
            // from an overlapping block overwrites the earlier sample instead of adding a
            // duplicate.
            Dictionary<DateTime, int> dTimeSpeedIndex = [];

            // 下載時間
            byte[] bytes_DownloadTime = new byte[7];
            // The download time is the seven bytes directly after the header, or the first seven
            // bytes of the buffer when there is no framed header.
            bytes_DownloadTime[0] = data[++start];
            bytes_DownloadTime[1] = data[++start];
            bytes_DownloadTime[2] = data[++start];
            bytes_DownloadTime[3] = data[++start];
            bytes_DownloadTime[4] = data[++start];
            bytes_DownloadTime[5] = data[++start];
            bytes_DownloadTime[6] = data[++start];
            main.DownloadTime = Byte2DateTime(bytes_DownloadTime);

            // Each pass decodes one group: block count (plain path only), size blocks, a closing
            // byte and, after a control block, the driver summary tail. Reading past the array
            // increments start before the index throws, so a truncated buffer leaves start beyond
            // end and the loop stops after the catch.
            while (start < end)
            {
                byte[] bytes_Code = new byte[1];
                // Starts at int.MinValue so a group with zero blocks never matches code 11 and
                // skips the driver summary tail.
                int commandCode = int.MinValue;
                try
                {
                    // In the plain layout every group begins with its own two-byte big-endian
                    // block count.
                    if (!hadSaveFileDate)
                    {
                        byte[] bytes_BlockNum = new byte[2];
                        bytes_BlockNum[0] = data[++start];
                        bytes_BlockNum[1] = data[++start];
                        size = Convert.ToInt32(BitConverter.ToString(bytes_BlockNum).Replace("-", ""), 16);
                        Console.WriteLine($"數據塊數量：{size}");
                        Console.WriteLine("---");
                    }
                    for (int i = 0; i < size; i++)
                    {
                        // The code byte's two hex digits are parsed as a decimal number: 0x10
                        // gives 10 and 0x11 gives 11. A byte with a letter digit such as 0x0A
                        // makes int.Parse throw, and the outer catch abandons the rest of the
                        // group.
                        bytes_Code[0] = data[++start];
                        commandCode = int.Parse(Byte2Hex(bytes_Code));
                        Console.WriteLine($"命令字代碼：{commandCode}");

                        // 確認命令字代碼是否正常 以免解到一半變成亂碼
                        if (commandCode > index)
                        {
                            // Codes are expected to be non-decreasing across the whole buffer, so
                            // the highest one is remembered for the check below.
                            index = commandCode;//檢查出來的碼執行 下個執行也不會小於這次執行的
                        }
                        else if (commandCode < index)
                        {
                            // A code lower than the highest seen is decoded with the highest
                            // code's layout. Example: codes 0, 1, 4, 2 are decoded as 0, 1, 4, 4.
                            commandCode = index;
                        }

                        // Every block starts with a fixed 18-byte body and a 4-byte length, 23
                        // bytes after the code byte is counted; the body is converted to hex and
                        // Big5 below only to be discarded.
                        byte[] bytes_Body = new byte[18];
                        bytes_Body[0] = data[++start];
                        bytes_Body[1] = data[++start];
                        bytes_Body[2] = data[++start];
                        bytes_Body[3] = data[++start];
                        bytes_Body[4] = data[++start];
                        bytes_Body[5] = data[++start];
                        bytes_Body[6] = data[++start];
                        bytes_Body[7] = data[++start];
                        bytes_Body[8] = data[++start];
                        bytes_Body[9] = data[++start];
                        bytes_Body[10] = data[++start];
                        bytes_Body[11] = data[++start];
                        bytes_Body[12] = data[++start];
                        bytes_Body[13] = data[++start];
                        bytes_Body[14] = data[++start];
                        bytes_Body[15] = data[++start];
                        bytes_Body[16] = data[++start];
                        bytes_Body[17] = data[++start];
                        _ = Byte2Hex(bytes_Body);// 內容總數據
                        _ = Byte2Chinese(bytes_Body);
                        byte[] bytes_DataLen = new byte[4];
                        bytes_DataLen[0] = data[++start];
                        bytes_DataLen[1] = data[++start];
                        bytes_DataLen[2] = data[++start];
                        bytes_DataLen[3] = data[++start];
                        // The length is only logged; the cursor moves by the fixed layout of each
                        // case, not by this value.
                        int dataLen = Byte2Int(bytes_DataLen);
                        Console.WriteLine($"數據長度：{dataLen}");
                        // Cursor position right after the 23-byte block header. The catch handlers
                        // in the cases below use it to jump to the end of a record that failed
                        // partway.
                        int recordStart = start;
                        // Known codes are 0, 1, 2, 3, 4, 10 and 11; any other code throws from the
                        // default branch.
                        switch (commandCode)
                        {
                            case 0://事件資訊 及資訊錯誤資訊
                                // Code 0 holds two sub-records in order, a fault (errIdx 0) and
                                // then an event (errIdx 1), each with its own try so one failing
                                // does not lose the other.
                                for (int errIdx = 0; errIdx < 2; errIdx++)
                                {
                                    try
                                    {
                                        EventErrors.Categorys errCategory = errIdx == 0 ? EventErrors.Categorys.故障 : EventErrors.Categorys.事件;
                                        byte[] bytes_OccurrenceNum = new byte[1];
                                        bytes_OccurrenceNum[0] = data[++start];
                                        // The occurrence count decides below whether this
                                        // sub-record becomes a list entry; its bytes are consumed
                                        // either way.
                                        int occurrenceNum = Byte2Int(bytes_OccurrenceNum);
                                        Console.WriteLine($"{errCategory}發生次數：{occurrenceNum}");
                                        byte[] bytes_ErrCode = new byte[1];
                                        bytes_ErrCode[0] = data[++start];
                                        int errCategoryCode = Byte2Int(bytes_ErrCode);
                                        Console.WriteLine($"{errCategory}類型：{errCategoryCode}");

                                        // 開始時間
                                        byte[] bytes_DateTimeStart = new byte[7];
                                        bytes_DateTimeStart[0] = data[++start];
                                        bytes_DateTimeStart[1] = data[++start];
                                        bytes_DateTimeStart[2] = data[++start];
                                        bytes_DateTimeStart[3] = data[++start];
                                        bytes_DateTimeStart[4] = data[++start];
                                        bytes_DateTimeStart[5] = data[++start];
                                        bytes_DateTimeStart[6] = data[++start];
                                        DateTime startDate = Byte2DateTime(bytes_DateTimeStart);
                                        // Start and end dates are both passed to AddDate whether
                                        // or not the sub-record is later added to the list.
                                        main.EventError.AddDate(startDate);
                                        Console.WriteLine($"{errCategory}開始時間：{startDate:yyyy/MM/dd HH:mm:ss}");

                                        // 結束時間
                                        byte[] bytes_DateTimeEnd = new byte[7];
                                        bytes_DateTimeEnd[0] = data[++start];
                                        bytes_DateTimeEnd[1] = data[++start];
                                        bytes_DateTimeEnd[2] = data[++start];
                                        bytes_DateTimeEnd[3] = data[++start];
                                        bytes_DateTimeEnd[4] = data[++start];
                                        bytes_DateTimeEnd[5] = data[++start];
                                        bytes_DateTimeEnd[6] = data[++start];
                                        DateTime endDate = Byte2DateTime(bytes_DateTimeEnd);
                                        main.EventError.AddDate(endDate);
                                        Console.WriteLine($"{errCategory}結束時間：{endDate:yyyy/MM/dd HH:mm:ss}");

                                        // 同類型事件發生次數
                                        int nowSame = 0;
                                        // Only the event sub-record has the extra same-type count
                                        // byte, so a fault sub-record is 16 bytes and an event
                                        // sub-record is 17.
                                        if (errIdx == 1)
                                        {
                                            byte[] bytes_SameOccurrenceNum = new byte[1];
                                            bytes_SameOccurrenceNum[0] = data[++start];
                                            nowSame = Byte2Int(bytes_SameOccurrenceNum);
                                            Console.WriteLine($"同類型事件發生次數：{nowSame}");
                                        }
                                        // A sub-record with zero occurrences is read to keep the
                                        // cursor aligned but is not added to EventErrorList or to
                                        // the tally.
                                        if (occurrenceNum > 0)
                                        {
                                            EventErrors? eErr = null;
                                            switch (errIdx)
                                            {
                                                case 0:
                                                    // Faults pass the type code as the fourth
                                                    // constructor argument and leave the event code and
                                                    // same count null; events do the reverse and also
                                                    // pass nowSame.
                                                    eErr = new(errCategory, startDate, endDate, errCategoryCode, null, null);
                                                    main.EventError.EventErrorList.Add(eErr);
                                                    break;
                                                case 1:
                                                    eErr = new(errCategory, startDate, endDate, null, errCategoryCode, nowSame);
                                                    main.EventError.EventErrorList.Add(eErr);
                                                    break;
                                            }
                                            if (eErr != null)
                                            {
                                                // Counts entries per Type across all blocks; this
                                                // tally, not the nowSame byte, is what later fills
                                                // SameCount.
                                                if (dicErr.ContainsKey(eErr.Type))
                                                {
                                                    dicErr[eErr.Type]++;
                                                }
                                                else
                                                {
                                                    dicErr.Add(eErr.Type, 1);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("【解包錯誤】事件及故障資料：" + ex.Message);
                                        // On failure the cursor jumps to the end of the failed
                                        // sub-record: 16 = 1 + 1 + 7 + 7 bytes for the fault, 33 =
                                        // 16 + 17 for both, so the event sub-record still starts
                                        // at the right byte after a fault error.
                                        start = recordStart + (errIdx == 0 ? 16 : 33);
                                    }
                                }
                                break;

                            case 1:// 速度資料
                                try
                                {
                                    byte[] bytes_NullCount = new byte[2];
                                    bytes_NullCount[0] = data[++start];
                                    bytes_NullCount[1] = data[++start];
                                    // Added to Speed.Count below only when this block has a real
                                    // start time.
                                    int nullCount = Byte2Int(bytes_NullCount);
                                    byte[] bytes_StartDate = new byte[7];
                                    bytes_StartDate[0] = data[++start];
                                    bytes_StartDate[1] = data[++start];
                                    bytes_StartDate[2] = data[++start];
                                    bytes_StartDate[3] = data[++start];
                                    bytes_StartDate[4] = data[++start];
                                    bytes_StartDate[5] = data[++start];
                                    bytes_StartDate[6] = data[++start];
                                    // Start time of the block's first sample; seven zero bytes
                                    // give DateTime.MinValue, which marks the block empty. Its 120
                                    // speed bytes are still consumed, but none are stored.
                                    DateTime preDate = Byte2DateTime(bytes_StartDate);
                                    string preDateStr = preDate.ToString("yyyy/MM/dd HH:mm:ss");
                                    bool notEmpty = preDate != DateTime.MinValue;
                                    if (notEmpty)
                                    {
                                        main.Speed.Count += nullCount;
                                        main.Speed.AddDate(preDate);
                                        // The first non-empty speed block fixes StartDate; later
                                        // blocks leave it as it is.
                                        if (string.IsNullOrEmpty(main.Speed.StartDate))
                                        {
                                            main.Speed.StartDate = preDateStr;
                                            main.Speed.StartDateDT = preDate;
                                        }
                                    }
                                    // 120 one-byte samples half a second apart cover one minute.
                                    // Example: sample 3 is stamped preDate + 1.5 s.
                                    for (int sIdx = 0; sIdx < 120; sIdx++)// 速度資料
                                    {
                                        byte[] bytes_Speed = new byte[1];
                                        bytes_Speed[0] = data[++start];
                                        int speed = Byte2Int(bytes_Speed);
                                        DateTime now = preDate.AddSeconds(0.5 * sIdx);
                                        double date = now.ToOADate();
                                        if (notEmpty)
                                        {
                                            // A timestamp not seen yet is appended and its list
                                            // index recorded; a timestamp seen before updates the
                                            // existing sample in place.
                                            if (!dTimeSpeedIndex.TryGetValue(now, out int value))
                                            {
                                                main.Speed?.SpeedList.Add(new Speeds()
                                                {
                                                    Speed = speed,
                                                    Date = date,
                                                    DateDT = now,
                                                });
                                                // The new sample is the last element, so Count - 1
                                                // is its index.
                                                dTimeSpeedIndex.Add(now, main.Speed!.SpeedList.Count - 1);
                                            }
                                            else
                                            {
                                                // Overlapping blocks overwrite speed and OA date;
                                                // DateDT already equals now, so it is left as it is.
                                                Speeds? speeds = main.Speed?.SpeedList[value];
                                                if (speeds != null)
                                                {
                                                    speeds.Speed = speed;
                                                    speeds.Date = date;
                                                }
                                            }
                                        }
                                    }
                                    if (main.Speed != null)
                                    {
                                        // Each block overwrites EndDate, so after the loop it
                                        // holds the start time of the last speed block decoded,
                                        // not the last sample time.
                                        main.Speed.EndDate = preDateStr;
                                        main.Speed.EndDateDT = preDate;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("【解包錯誤】詳細車速資料：" + ex.Message);
                                    // Recovery jumps past the whole record: 2-byte count + 7-byte
                                    // date + 120 samples = 129 bytes.
                                    start = recordStart + 129;
                                }
                                break;

                            case 2: // 技術資料
                                try
                                {
                                    // Technical record fields in order: maker name 36, maker
                                    // address 36, serial 8, software number 4, install time 7,
                                    // year 4, certificate 8, plate 17, then one calibration, time,
                                    // driving and rest adjustment entry.
                                    byte[] bytes_CarDataBlockManufacturer = new byte[36];
                                    bytes_CarDataBlockManufacturer[0] = data[++start];
                                    bytes_CarDataBlockManufacturer[1] = data[++start];
                                    bytes_CarDataBlockManufacturer[2] = data[++start];
                                    bytes_CarDataBlockManufacturer[3] = data[++start];
                                    bytes_CarDataBlockManufacturer[4] = data[++start];
                                    bytes_CarDataBlockManufacturer[5] = data[++start];
                                    bytes_CarDataBlockManufacturer[6] = data[++start];
                                    bytes_CarDataBlockManufacturer[7] = data[++start];
                                    bytes_CarDataBlockManufacturer[8] = data[++start];
                                    bytes_CarDataBlockManufacturer[9] = data[++start];
                                    bytes_CarDataBlockManufacturer[10] = data[++start];
                                    bytes_CarDataBlockManufacturer[11] = data[++start];
                                    bytes_CarDataBlockManufacturer[12] = data[++start];
                                    bytes_CarDataBlockManufacturer[13] = data[++start];
                                    bytes_CarDataBlockManufacturer[14] = data[++start];
                                    bytes_CarDataBlockManufacturer[15] = data[++start];
                                    bytes_CarDataBlockManufacturer[16] = data[++start];
                                    bytes_CarDataBlockManufacturer[17] = data[++start];
                                    bytes_CarDataBlockManufacturer[18] = data[++start];
                                    bytes_CarDataBlockManufacturer[19] = data[++start];
                                    bytes_CarDataBlockManufacturer[20] = data[++start];
                                    bytes_CarDataBlockManufacturer[21] = data[++start];
                                    bytes_CarDataBlockManufacturer[22] = data[++start];
                                    bytes_CarDataBlockManufacturer[23] = data[++start];
                                    bytes_CarDataBlockManufacturer[24] = data[++start];
                                    bytes_CarDataBlockManufacturer[25] = data[++start];
                                    bytes_CarDataBlockManufacturer[26] = data[++start];
                                    bytes_CarDataBlockManufacturer[27] = data[++start];
                                    bytes_CarDataBlockManufacturer[28] = data[++start];
                                    bytes_CarDataBlockManufacturer[29] = data[++start];
                                    bytes_CarDataBlockManufacturer[30] = data[++start];
                                    bytes_CarDataBlockManufacturer[31] = data[++start];
                                    bytes_CarDataBlockManufacturer[32] = data[++start];
                                    bytes_CarDataBlockManufacturer[33] = data[++start];
                                    bytes_CarDataBlockManufacturer[34] = data[++start];
                                    bytes_CarDataBlockManufacturer[35] = data[++start];
                                    // 36 bytes of Big5 text with NUL padding removed by
                                    // Byte2Chinese.
                                    string carDataBlockManufacturer = Byte2Chinese(bytes_CarDataBlockManufacturer);
                                    Console.WriteLine("車裝機體製造商名稱：" + carDataBlockManufacturer);

                                    byte[] bytes_CarDataBlockManufacturerAdr = new byte[36];
                                    bytes_CarDataBlockManufacturerAdr[0] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[1] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[2] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[3] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[4] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[5] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[6] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[7] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[8] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[9] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[10] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[11] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[12] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[13] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[14] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[15] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[16] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[17] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[18] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[19] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[20] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[21] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[22] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[23] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[24] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[25] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[26] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[27] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[28] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[29] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[30] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[31] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[32] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[33] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[34] = data[++start];
                                    bytes_CarDataBlockManufacturerAdr[35] = data[++start];
                                    string carDataBlockManufacturerAdr = Byte2Chinese(bytes_CarDataBlockManufacturerAdr);
                                    Console.WriteLine("車裝機體製造商地址：" + carDataBlockManufacturerAdr);

                                    byte[] bytes_CarDataBlockID = new byte[8];
                                    bytes_CarDataBlockID[0] = data[++start];
                                    bytes_CarDataBlockID[1] = data[++start];
                                    bytes_CarDataBlockID[2] = data[++start];
                                    bytes_CarDataBlockID[3] = data[++start];
                                    bytes_CarDataBlockID[4] = data[++start];
                                    bytes_CarDataBlockID[5] = data[++start];
                                    bytes_CarDataBlockID[6] = data[++start];
                                    bytes_CarDataBlockID[7] = data[++start];
                                    // The serial number is kept as 16 hex digits rather than
                                    // decoded as text.
                                    string carDataBlockID = Byte2Hex(bytes_CarDataBlockID);
                                    Console.WriteLine("車裝機體序號或設備編號：" + carDataBlockID);

                                    byte[] bytes_carDataBlockSoftwareSeq = new byte[4];
                                    bytes_carDataBlockSoftwareSeq[0] = data[++start];
                                    bytes_carDataBlockSoftwareSeq[1] = data[++start];
                                    bytes_carDataBlockSoftwareSeq[2] = data[++start];
                                    bytes_carDataBlockSoftwareSeq[3] = data[++start];
                                    // Software number, year and certificate are read as one ASCII
                                    // character per byte with NULs removed.
                                    string carDataBlockSoftwareSeq = Byte2ASCII(bytes_carDataBlockSoftwareSeq);
                                    Console.WriteLine("車裝機體軟體號碼：" + carDataBlockSoftwareSeq);
                                    byte[] bytes_CarDataBlockSoftwareVersionDateTime = new byte[7];
                                    bytes_CarDataBlockSoftwareVersionDateTime[0] = data[++start];
                                    bytes_CarDataBlockSoftwareVersionDateTime[1] = data[++start];
                                    bytes_CarDataBlockSoftwareVersionDateTime[2] = data[++start];
                                    bytes_CarDataBlockSoftwareVersionDateTime[3] = data[++start];
                                    bytes_CarDataBlockSoftwareVersionDateTime[4] = data[++start];
                                    bytes_CarDataBlockSoftwareVersionDateTime[5] = data[++start];
                                    bytes_CarDataBlockSoftwareVersionDateTime[6] = data[++start];
                                    DateTime carDataBlockSoftwareVersionDateTime = Byte2DateTime(bytes_CarDataBlockSoftwareVersionDateTime);
                                    // String copies are stored in the model; the DateTime values
                                    // are only used for logging.
                                    string carDataBlockSoftwareVersionDateTime_Str = carDataBlockSoftwareVersionDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"車裝機體軟體版本安裝日期時間：{carDataBlockSoftwareVersionDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_CarDataBlockYear = new byte[4];
                                    bytes_CarDataBlockYear[0] = data[++start];
                                    bytes_CarDataBlockYear[1] = data[++start];
                                    bytes_CarDataBlockYear[2] = data[++start];
                                    bytes_CarDataBlockYear[3] = data[++start];
                                    string carDataBlockYear = Byte2ASCII(bytes_CarDataBlockYear);
                                    Console.WriteLine("車裝機體製造年份：" + carDataBlockYear);
                                    byte[] bytes_CarDataBlockAuthentication = new byte[8];
                                    bytes_CarDataBlockAuthentication[0] = data[++start];
                                    bytes_CarDataBlockAuthentication[1] = data[++start];
                                    bytes_CarDataBlockAuthentication[2] = data[++start];
                                    bytes_CarDataBlockAuthentication[3] = data[++start];
                                    bytes_CarDataBlockAuthentication[4] = data[++start];
                                    bytes_CarDataBlockAuthentication[5] = data[++start];
                                    bytes_CarDataBlockAuthentication[6] = data[++start];
                                    bytes_CarDataBlockAuthentication[7] = data[++start];
                                    string carDataBlockAuthentication = Byte2ASCII(bytes_CarDataBlockAuthentication);
                                    Console.WriteLine("車裝機體認證號碼：" + carDataBlockAuthentication);
                                    byte[] bytes_CarDataBlockLicensePlateNumber = new byte[17];
                                    bytes_CarDataBlockLicensePlateNumber[0] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[1] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[2] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[3] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[4] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[5] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[6] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[7] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[8] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[9] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[10] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[11] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[12] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[13] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[14] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[15] = data[++start];
                                    bytes_CarDataBlockLicensePlateNumber[16] = data[++start];
                                    string carDataBlockLicensePlateNumber = Byte2Chinese(bytes_CarDataBlockLicensePlateNumber);
                                    Console.WriteLine("車牌號碼：" + carDataBlockLicensePlateNumber);
                                    byte[] bytes_adjustNum = new byte[2];
                                    bytes_adjustNum[0] = data[++start];
                                    bytes_adjustNum[1] = data[++start];
                                    // Two-byte big-endian count of calibration records; only one
                                    // calibration entry is present in the layout, and it is added
                                    // only when this count is above zero.
                                    int adjustNum = Byte2Int(bytes_adjustNum);
                                    Console.WriteLine($"校正紀錄筆數：{adjustNum}");
                                    byte[] bytes_calibratorName = new byte[36];
                                    bytes_calibratorName[0] = data[++start];
                                    bytes_calibratorName[1] = data[++start];
                                    bytes_calibratorName[2] = data[++start];
                                    bytes_calibratorName[3] = data[++start];
                                    bytes_calibratorName[4] = data[++start];
                                    bytes_calibratorName[5] = data[++start];
                                    bytes_calibratorName[6] = data[++start];
                                    bytes_calibratorName[7] = data[++start];
                                    bytes_calibratorName[8] = data[++start];
                                    bytes_calibratorName[9] = data[++start];
                                    bytes_calibratorName[10] = data[++start];
                                    bytes_calibratorName[11] = data[++start];
                                    bytes_calibratorName[12] = data[++start];
                                    bytes_calibratorName[13] = data[++start];
                                    bytes_calibratorName[14] = data[++start];
                                    bytes_calibratorName[15] = data[++start];
                                    bytes_calibratorName[16] = data[++start];
                                    bytes_calibratorName[17] = data[++start];
                                    bytes_calibratorName[18] = data[++start];
                                    bytes_calibratorName[19] = data[++start];
                                    bytes_calibratorName[20] = data[++start];
                                    bytes_calibratorName[21] = data[++start];
                                    bytes_calibratorName[22] = data[++start];
                                    bytes_calibratorName[23] = data[++start];
                                    bytes_calibratorName[24] = data[++start];
                                    bytes_calibratorName[25] = data[++start];
                                    bytes_calibratorName[26] = data[++start];
                                    bytes_calibratorName[27] = data[++start];
                                    bytes_calibratorName[28] = data[++start];
                                    bytes_calibratorName[29] = data[++start];
                                    bytes_calibratorName[30] = data[++start];
                                    bytes_calibratorName[31] = data[++start];
                                    bytes_calibratorName[32] = data[++start];
                                    bytes_calibratorName[33] = data[++start];
                                    bytes_calibratorName[34] = data[++start];
                                    bytes_calibratorName[35] = data[++start];
                                    string calibratorName = Byte2Chinese(bytes_calibratorName);
                                    Console.WriteLine($"調校者姓名：{calibratorName}");
                                    byte[] bytes_preMile = new byte[4];
                                    bytes_preMile[0] = data[++start];
                                    bytes_preMile[1] = data[++start];
                                    bytes_preMile[2] = data[++start];
                                    bytes_preMile[3] = data[++start];
                                    // Byte2Double puts a decimal point before the last hex digit:
                                    // bytes 00 12 34 56 give "0012345.6", parsed as 12345.6.
                                    double preMileData = Byte2Double(bytes_preMile);
                                    Console.WriteLine($"校正前里程數：{preMileData}");
                                    byte[] bytes_curMile = new byte[4];
                                    bytes_curMile[0] = data[++start];
                                    bytes_curMile[1] = data[++start];
                                    bytes_curMile[2] = data[++start];
                                    bytes_curMile[3] = data[++start];
                                    double curMileData = Byte2Double(bytes_curMile);
                                    Console.WriteLine($"校正後里程數：{curMileData}");
                                    byte[] bytes_preDateTime = new byte[7];
                                    bytes_preDateTime[0] = data[++start];
                                    bytes_preDateTime[1] = data[++start];
                                    bytes_preDateTime[2] = data[++start];
                                    bytes_preDateTime[3] = data[++start];
                                    bytes_preDateTime[4] = data[++start];
                                    bytes_preDateTime[5] = data[++start];
                                    bytes_preDateTime[6] = data[++start];
                                    DateTime preDateTime = Byte2DateTime(bytes_preDateTime);
                                    // The string copies are taken now because preDateTime and
                                    // curDateTime are reassigned by the later adjustment fields;
                                    // the entries built below use these copies.
                                    string preDateTime_Str = preDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"校正前日期時間：{preDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_curDateTime = new byte[7];
                                    bytes_curDateTime[0] = data[++start];
                                    bytes_curDateTime[1] = data[++start];
                                    bytes_curDateTime[2] = data[++start];
                                    bytes_curDateTime[3] = data[++start];
                                    bytes_curDateTime[4] = data[++start];
                                    bytes_curDateTime[5] = data[++start];
                                    bytes_curDateTime[6] = data[++start];
                                    DateTime curDateTime = Byte2DateTime(bytes_curDateTime);
                                    string curDateTime_Str = curDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"校正後日期時間：{curDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_timeNum = new byte[1];
                                    bytes_timeNum[0] = data[++start];
                                    int timeNum = Byte2Int(bytes_timeNum);
                                    Console.WriteLine($"時間調整紀錄筆數：{timeNum}");
                                    byte[] bytes_preDateTime_time = new byte[7];
                                    bytes_preDateTime_time[0] = data[++start];
                                    bytes_preDateTime_time[1] = data[++start];
                                    bytes_preDateTime_time[2] = data[++start];
                                    bytes_preDateTime_time[3] = data[++start];
                                    bytes_preDateTime_time[4] = data[++start];
                                    bytes_preDateTime_time[5] = data[++start];
                                    bytes_preDateTime_time[6] = data[++start];
                                    // Reusing preDateTime here is possible only because
                                    // preDateTime_Str was already captured for the calibration
                                    // entry.
                                    preDateTime = Byte2DateTime(bytes_preDateTime_time);
                                    string preDateTime_time_Str = preDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"調整前日期時間：{preDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_curDateTime_time = new byte[7];
                                    bytes_curDateTime_time[0] = data[++start];
                                    bytes_curDateTime_time[1] = data[++start];
                                    bytes_curDateTime_time[2] = data[++start];
                                    bytes_curDateTime_time[3] = data[++start];
                                    bytes_curDateTime_time[4] = data[++start];
                                    bytes_curDateTime_time[5] = data[++start];
                                    bytes_curDateTime_time[6] = data[++start];
                                    curDateTime = Byte2DateTime(bytes_curDateTime_time);
                                    string curDateTime_time_Str = curDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"調整後日期時間：{curDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_contTimeNum = new byte[1];
                                    bytes_contTimeNum[0] = data[++start];
                                    int contTimeNum = Byte2Int(bytes_contTimeNum);
                                    Console.WriteLine($"連續行駛時間門檻值調整紀錄筆數：{contTimeNum}");
                                    byte[] bytes_preDateTime_cont = new byte[7];
                                    bytes_preDateTime_cont[0] = data[++start];
                                    bytes_preDateTime_cont[1] = data[++start];
                                    bytes_preDateTime_cont[2] = data[++start];
                                    bytes_preDateTime_cont[3] = data[++start];
                                    bytes_preDateTime_cont[4] = data[++start];
                                    bytes_preDateTime_cont[5] = data[++start];
                                    bytes_preDateTime_cont[6] = data[++start];
                                    preDateTime = Byte2DateTime(bytes_preDateTime_cont);
                                    string preDateTime_cont_Str = preDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"調整前日期時間：{preDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_curDateTime_cont = new byte[7];
                                    bytes_curDateTime_cont[0] = data[++start];
                                    bytes_curDateTime_cont[1] = data[++start];
                                    bytes_curDateTime_cont[2] = data[++start];
                                    bytes_curDateTime_cont[3] = data[++start];
                                    bytes_curDateTime_cont[4] = data[++start];
                                    bytes_curDateTime_cont[5] = data[++start];
                                    bytes_curDateTime_cont[6] = data[++start];
                                    curDateTime = Byte2DateTime(bytes_curDateTime_cont);
                                    string curDateTime_cont_Str = curDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"調整後日期時間：{curDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_preFreemaxCont = new byte[2];
                                    bytes_preFreemaxCont[0] = data[++start];
                                    bytes_preFreemaxCont[1] = data[++start];
                                    // Thresholds are stored as raw hex text, so bytes 01 2C are
                                    // kept as "012C", not as a number.
                                    string hexString_contentPre = Byte2Hex(bytes_preFreemaxCont);
                                    Console.WriteLine($"調整前門檻值：{hexString_contentPre}");
                                    byte[] bytes_curFreemaxCont = new byte[2];
                                    bytes_curFreemaxCont[0] = data[++start];
                                    bytes_curFreemaxCont[1] = data[++start];
                                    string hexString_contentCur = Byte2Hex(bytes_curFreemaxCont);
                                    Console.WriteLine($"調整後門檻值：{hexString_contentCur}");
                                    byte[] bytes_contRecNum = new byte[1];
                                    bytes_contRecNum[0] = data[++start];
                                    int contRecNum = Byte2Int(bytes_contRecNum);
                                    Console.WriteLine($"累計休息時間門檻值調整紀錄筆數：{contRecNum}");
                                    byte[] bytes_preDateTime_cont2 = new byte[7];
                                    bytes_preDateTime_cont2[0] = data[++start];
                                    bytes_preDateTime_cont2[1] = data[++start];
                                    bytes_preDateTime_cont2[2] = data[++start];
                                    bytes_preDateTime_cont2[3] = data[++start];
                                    bytes_preDateTime_cont2[4] = data[++start];
                                    bytes_preDateTime_cont2[5] = data[++start];
                                    bytes_preDateTime_cont2[6] = data[++start];
                                    preDateTime = Byte2DateTime(bytes_preDateTime_cont2);
                                    string preDateTime_cont2_Str = preDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"調整前日期時間：{preDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_curDateTime_cont2 = new byte[7];
                                    bytes_curDateTime_cont2[0] = data[++start];
                                    bytes_curDateTime_cont2[1] = data[++start];
                                    bytes_curDateTime_cont2[2] = data[++start];
                                    bytes_curDateTime_cont2[3] = data[++start];
                                    bytes_curDateTime_cont2[4] = data[++start];
                                    bytes_curDateTime_cont2[5] = data[++start];
                                    bytes_curDateTime_cont2[6] = data[++start];
                                    curDateTime = Byte2DateTime(bytes_curDateTime_cont2);
                                    string curDateTime_cont2_Str = curDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                                    Console.WriteLine($"調整後日期時間：{curDateTime:yyyy/MM/dd HH:mm:ss}");
                                    byte[] bytes_preFreemaxCont2 = new byte[2];
                                    bytes_preFreemaxCont2[0] = data[++start];
                                    bytes_preFreemaxCont2[1] = data[++start];
                                    string hexString_contentPre2 = Byte2Hex(bytes_preFreemaxCont2);
                                    Console.WriteLine($"調整前門檻值：{hexString_contentPre2}");
                                    byte[] bytes_curFreemaxCont2 = new byte[2];
                                    bytes_curFreemaxCont2[0] = data[++start];
                                    bytes_curFreemaxCont2[1] = data[++start];
                                    string hexString_contentCur2 = Byte2Hex(bytes_curFreemaxCont2);
                                    Console.WriteLine($"調整後門檻值：{hexString_contentCur2}");
                                    // When Tech is null every value read above is dropped, but the
                                    // cursor has already moved past the full 233-byte record.
                                    if (main.Tech != null)
                                    {
                                        // Each technical block adds at most one entry to each of
                                        // the four adjustment lists, and only for counts above
                                        // zero.
                                        if (adjustNum > 0)
                                        {
                                            main.Tech.AdjustMile.Add(new AdjustMile()
                                            {
                                                Name = calibratorName,
                                                PreMile = preMileData,
                                                Mile = curMileData,
                                                PreDate = preDateTime_Str,
                                                Date = curDateTime_Str,
                                            });
                                        }
                                        if (timeNum > 0)
                                        {
                                            main.Tech.AdjustDate.Add(new AdjustDate()
                                            {
                                                PreDate = preDateTime_time_Str,
                                                Date = curDateTime_time_Str,
                                            });
                                        }
                                        if (contTimeNum > 0)
                                        {
                                            main.Tech.AdjustDriving.Add(new AdjustThreshold()
                                            {
                                                PreDate = preDateTime_cont_Str,
                                                Date = curDateTime_cont_Str,
                                                PreThreshold = hexString_contentPre,
                                                Threshold = hexString_contentCur,
                                            });
                                        }
                                        if (contRecNum > 0)
                                        {
                                            main.Tech.AdjustRest.Add(new AdjustThreshold()
                                            {
                                                PreDate = preDateTime_cont2_Str,
                                                Date = curDateTime_cont2_Str,
                                                PreThreshold = hexString_contentPre2,
                                                Threshold = hexString_contentCur2,
                                            });
                                        }
                                        // Identity fields are overwritten by every technical
                                        // block, so the last one decoded wins.
                                        main.Tech.FactoryName = carDataBlockManufacturer;
                                        main.Tech.FactoryAddr = carDataBlockManufacturerAdr;
                                        main.Tech.SerialNo = carDataBlockID;
                                        main.Tech.SoftwareNo = carDataBlockSoftwareSeq;
                                        main.Tech.InstallDate = carDataBlockSoftwareVersionDateTime_Str;
                                        main.Tech.ManufacturedDate = carDataBlockYear;
                                        main.Tech.CertificateNo = carDataBlockAuthentication;
                                        main.Tech.CarNo = carDataBlockLicensePlateNumber;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("【解包錯誤】技術資料：" + ex.Message);
                                    // Recovery offset 233 is the sum of all field widths in this
                                    // record, from the two 36-byte maker fields through the final
                                    // 2-byte threshold.
                                    start = recordStart + 233;
                                }
                                break;

                            case 3://活動類型 駕駛資料
                                try
                                {
                                    byte[] bytes_nullCount = new byte[2];
                                    bytes_nullCount[0] = data[++start];
                                    bytes_nullCount[1] = data[++start];
                                    // The change count is only logged; each code-3 block carries
                                    // exactly one change: 2 + 18 + 1 + 7 = 28 bytes.
                                    int nullCount = Byte2Int(bytes_nullCount);
                                    Console.WriteLine($"活動類型變更紀錄筆數：{nullCount}");
                                    byte[] bytes_driverName = new byte[18];
                                    bytes_driverName[0] = data[++start];
                                    bytes_driverName[1] = data[++start];
                                    bytes_driverName[2] = data[++start];
                                    bytes_driverName[3] = data[++start];
                                    bytes_driverName[4] = data[++start];
                                    bytes_driverName[5] = data[++start];
                                    bytes_driverName[6] = data[++start];
                                    bytes_driverName[7] = data[++start];
                                    bytes_driverName[8] = data[++start];
                                    bytes_driverName[9] = data[++start];
                                    bytes_driverName[10] = data[++start];
                                    bytes_driverName[11] = data[++start];
                                    bytes_driverName[12] = data[++start];
                                    bytes_driverName[13] = data[++start];
                                    bytes_driverName[14] = data[++start];
                                    bytes_driverName[15] = data[++start];
                                    bytes_driverName[16] = data[++start];
                                    bytes_driverName[17] = data[++start];
                                    string driverName = Byte2Chinese(bytes_driverName);
                                    Console.WriteLine("駕駛姓名：" + driverName);
                                    byte[] bytes_Activity = new byte[1];
                                    bytes_Activity[0] = data[++start];
                                    int activityCode = Byte2Int(bytes_Activity);
                                    string activityStr = string.Empty;
                                    // Codes 0 to 3 map to stopped, driving, waiting and resting
                                    // labels; any other code leaves the label empty, which only
                                    // affects the console line.
                                    switch (activityCode)
                                    {
                                        case 0:activityStr = "車停中";break;
                                        case 1:activityStr = "行駛中";break;
                                        case 2:activityStr = "待班中";break;
                                        case 3:activityStr = "休息中";break;
                                    }
                                    Console.WriteLine("變更後活動類型：" + activityStr);
                                    byte[] bytes_DateTime = new byte[7];
                                    bytes_DateTime[0] = data[++start];
                                    bytes_DateTime[1] = data[++start];
                                    bytes_DateTime[2] = data[++start];
                                    bytes_DateTime[3] = data[++start];
                                    bytes_DateTime[4] = data[++start];
                                    bytes_DateTime[5] = data[++start];
                                    bytes_DateTime[6] = data[++start];
                                    DateTime dateTime = Byte2DateTime(bytes_DateTime);
                                    main.Activity?.AddDate(dateTime);
                                    Console.WriteLine($"活動類型變更日期時間：{dateTime:yyyy/MM/dd HH:mm:ss}");
                                    // One Activitys entry per block; the list is sorted by time
                                    // later and walked alongside the speed samples.
                                    Activitys activityLog = new(driverName, activityCode, dateTime);
                                    main.Activity?.ActivityList.Add(activityLog);
                                }
                                catch (Exception ex)
                                {
                                    // This handler does not reposition the cursor, so a failure
                                    // leaves start wherever the failing read stopped.
                                    Console.WriteLine("【解包錯誤】駕駛活動類型資料：" + ex.Message);
                                }
                                break;

                            case 4://定位資料
                                try
                                {
                                    byte[] bytes_Datetime = new byte[7];
                                    bytes_Datetime[0] = data[++start];
                                    bytes_Datetime[1] = data[++start];
                                    bytes_Datetime[2] = data[++start];
                                    bytes_Datetime[3] = data[++start];
                                    bytes_Datetime[4] = data[++start];
                                    bytes_Datetime[5] = data[++start];
                                    bytes_Datetime[6] = data[++start];
                                    // Time of the first fix; each of the following fixes is one
                                    // minute later.
                                    DateTime dt = Byte2DateTime(bytes_Datetime);
                                    main.Position.AddDate(dt);
                                    Console.WriteLine($"開始日期時間：{dt:yyyy/MM/dd HH:mm:ss}");
                                    // 60 fixes of 11 bytes each (longitude 4, latitude 4, altitude
                                    // 2, speed 1) follow the 7-byte start time.
                                    for (int p = 0; p < 60; p++)
                                    {
                                        byte[] bytes_Longitude = new byte[4];
                                        bytes_Longitude[0] = data[++start];
                                        bytes_Longitude[1] = data[++start];
                                        bytes_Longitude[2] = data[++start];
                                        bytes_Longitude[3] = data[++start];
                                        // Coordinates are hex digits read as a decimal number
                                        // scaled by 0.0001: bytes 01 21 50 00 give 1215000 ×
                                        // 0.0001 = 121.5.
                                        double longitude = Byte2LatLng(bytes_Longitude);
                                        byte[] bytes_Latitude = new byte[4];
                                        bytes_Latitude[0] = data[++start];
                                        bytes_Latitude[1] = data[++start];
                                        bytes_Latitude[2] = data[++start];
                                        bytes_Latitude[3] = data[++start];
                                        double latitude = Byte2LatLng(bytes_Latitude);
                                        byte[] bytes_Altitude = new byte[2];
                                        bytes_Altitude[0] = data[++start];
                                        bytes_Altitude[1] = data[++start];
                                        // Altitude uses the same digits-as-decimal reading without
                                        // scaling: bytes 01 23 give 123; a letter digit throws.
                                        int altitude = Byte2Number(bytes_Altitude);
                                        byte[] bytes_Speed = new byte[1];
                                        bytes_Speed[0] = data[++start];
                                        int speed = Byte2Int(bytes_Speed);
                                        Console.WriteLine($"{p + 1}\t經度：{longitude}\t\t緯度：{latitude}\t\t海拔：{altitude}\t\t速度：{speed}");

                                        bool iscontinue = false;
                                        // A fix not later than the newest timestamp appended (by
                                        // either the position or the mileage case) may repeat an
                                        // existing minute, so the list is searched before
                                        // appending.
                                        if (speedStartDate >= dt)
                                        {
                                            // The match is on the minute only, comparing both
                                            // times formatted to minutes, and ToList copies the
                                            // list for each search.
                                            int? index1 = main.Position?.PositionList.ToList().FindIndex(x => x.TimeDT.ToString("yyyy-MM-dd HH:mm") == dt.ToString("yyyy-MM-dd HH:mm"));

                                            index1 = index1 ?? -1;
                                            // A missing match (null or -1) falls through to the
                                            // append branch below.
                                            if (index1 > -1)
                                            {
                                                Positions? positions = main.Position?.PositionList[index1.GetValueOrDefault()];
                                                if (positions != null)
                                                {
                                                    positions.TimeDT = dt;
                                                    positions.Time = dt.ToString("yyyy/MM/dd HH:mm:ss");
                                                    positions.Latitude = longitude;
                                                    positions.Longitude = latitude;
                                                    positions.Altitude = altitude;
                                                    positions.Speed = speed;
                                                }
                                                // A match is updated in place, and speedStartDate is
                                                // left as it is.
                                                iscontinue = true;
                                            }
                                        }
                                        if (!iscontinue)
                                        {
                                            // Appending moves speedStartDate forward, so later
                                            // fixes at or before this time are searched rather
                                            // than appended.
                                            speedStartDate = dt;
                                            main.Position?.PositionList.Add(new Positions()
                                            {
                                                TimeDT = dt,
                                                Time = dt.ToString("yyyy/MM/dd HH:mm:ss"),
                                                Latitude = longitude,
                                                Longitude = latitude,
                                                Altitude = altitude,
                                                Speed = speed,
                                            });
                                        }
                                        // Each fix is one minute after the previous one.
                                        dt = dt.AddMinutes(1);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("【解包錯誤】定位資料：" + ex.Message);
                                    // Recovery skips the whole record: 7 + 60 × 11 = 667 bytes.
                                    start = recordStart + 667;
                                }
                                break;

                            case 10://里程資料
                                try
                                {
                                    // Works on main.Mile, or on a new Mile object when that
                                    // property is null.
                                    var myMile = main.Mile ?? new Mile();
                                    byte[] bytes_StartDate = new byte[1];
                                    bytes_StartDate[0] = data[++start];
                                    // The first byte is read and discarded; Count is increased
                                    // once per mileage block, not per reading.
                                    _ = Byte2Int(bytes_StartDate);
                                    ++myMile.Count;
                                    byte[] bytes_Datetime = new byte[7];
                                    bytes_Datetime[0] = data[++start];
                                    bytes_Datetime[1] = data[++start];
                                    bytes_Datetime[2] = data[++start];
                                    bytes_Datetime[3] = data[++start];
                                    bytes_Datetime[4] = data[++start];
                                    bytes_Datetime[5] = data[++start];
                                    bytes_Datetime[6] = data[++start];
                                    DateTime dt = Byte2DateTime(bytes_Datetime);
                                    // The first mileage block decoded fixes StartDate.
                                    if (string.IsNullOrEmpty(myMile.StartDate))
                                    {
                                        myMile.StartDate = dt.ToString("yyyy/MM/dd HH:mm:ss");
                                        myMile.StartDateDT = dt;
                                    }
                                    // 60 four-byte readings one second apart follow the 7-byte
                                    // start time.
                                    for (int m = 0; m < 60; m++)
                                    {
                                        byte[] bytes_Mile = new byte[4];
                                        bytes_Mile[0] = data[++start];
                                        bytes_Mile[1] = data[++start];
                                        bytes_Mile[2] = data[++start];
                                        bytes_Mile[3] = data[++start];
                                        // Readings are hex digits read as a decimal number times
                                        // 0.1: bytes 00 01 23 45 give 12345 × 0.1 = 1234.5.
                                        double mileDecimal = Byte2Mile(bytes_Mile);
                                        DateTime timeDT = dt.AddSeconds(m);
                                        bool iscontinue = false;
                                        // Unlike positions, mileage readings are matched on the
                                        // exact second, not on the minute.
                                        if (speedStartDate >= timeDT)
                                        {
                                            int index1 = myMile.MileList.ToList().FindIndex(x => x.DateDT.Equals(timeDT));
                                            if (index1 > -1)
                                            {
                                                Miles? miles = myMile.MileList[index1];
                                                if (miles != null)
                                                {
                                                    miles.Mile = mileDecimal;
                                                    miles.DateDT = timeDT;
                                                    miles.Date = timeDT.ToString("yyyy/MM/dd HH:mm:ss");
                                                }
                                                iscontinue = true;
                                            }
                                        }
                                        if (!iscontinue)
                                        {
                                            // Shares speedStartDate with the position case, so
                                            // whichever kind was appended last decides whether the
                                            // other is searched or appended.
                                            speedStartDate = timeDT;
                                            myMile.MileList.Add(new Miles()
                                            {
                                                Mile = mileDecimal,
                                                DateDT = timeDT,
                                                Date = timeDT.ToString("yyyy/MM/dd HH:mm:ss"),
                                            });
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("【解包錯誤】里程資料：" + ex.Message);
                                    // Recovery skips the whole record: 1 + 7 + 60 × 4 = 248 bytes.
                                    start = recordStart + 248;
                                }
                                break;

                            case 11://系統警訊 控制
                                try
                                {
                                    var myEvent = main.System ?? new();
                                    byte[] bytes_SerialNum = new byte[1];
                                    bytes_SerialNum[0] = data[++start];
                                    // Serial number of the control event, stored with its time and
                                    // later used as the tie-breaker when sorting.
                                    int serialNum = Byte2Int(bytes_SerialNum);
                                    myEvent.Control.Count++;
                                    byte[] bytes_Datetime = new byte[7];
                                    bytes_Datetime[0] = data[++start];
                                    bytes_Datetime[1] = data[++start];
                                    bytes_Datetime[2] = data[++start];
                                    bytes_Datetime[3] = data[++start];
                                    bytes_Datetime[4] = data[++start];
                                    bytes_Datetime[5] = data[++start];
                                    bytes_Datetime[6] = data[++start];
                                    DateTime dt = Byte2DateTime(bytes_Datetime);
                                    // The control range is widened to take in dt, compared with
                                    // whatever start and end values the Control object already
                                    // holds.
                                    if (dt < myEvent.Control.StartDateDT)
                                    {
                                        myEvent.Control.StartDateDT = dt;
                                    }
                                    if (dt > myEvent.Control.EndDateDT)
                                    {
                                        myEvent.Control.EndDateDT = dt;
                                    }
                                    myEvent.Control.AddDate(dt);
                                    myEvent.Control.List.Add(new ControlDetail(serialNum, dt));
                                }
                                catch (Exception ex)
                                {
                                    // No cursor reset here either; a failed control record leaves
                                    // start where the read stopped.
                                    Console.WriteLine("【解包錯誤】里程資料：" + ex.Message);
                                }
                                break;
                            default:
                                // The outer catch handles this: the rest of the group is abandoned
                                // and the next pass reads whatever follows the 23 header bytes as
                                // the start of a new group.
                                throw new Exception($"【解包錯誤】：查無命令字代碼{commandCode}");
                        }
                        Console.WriteLine("---");
                    }
                    byte[] bytes_End = new byte[1];
                    // Each group ends with one closing byte that is read and discarded.
                    bytes_End[0] = data[++start];
                    _ = BitConverter.ToString(bytes_End).Replace("-", "");
                    // The driver summary tail follows a group only when its last decoded block was
                    // code 11 (after the ordering guard).
                    if (commandCode == 11)
                    {
                        byte[] bytes_OldEventNum = new byte[2];
                        bytes_OldEventNum[0] = data[++start];
                        bytes_OldEventNum[1] = data[++start];
                        // Two-byte big-endian number of driver summaries; each is 18 name bytes
                        // plus 72 bytes of totals.
                        int oldEventNum = Byte2Int(bytes_OldEventNum);
                        for (int i = 0; i < oldEventNum; i++)
                        {
                            byte[] bytes_Driver = new byte[18];
                            bytes_Driver[0] = data[++start];
                            bytes_Driver[1] = data[++start];
                            bytes_Driver[2] = data[++start];
                            bytes_Driver[3] = data[++start];
                            bytes_Driver[4] = data[++start];
                            bytes_Driver[5] = data[++start];
                            bytes_Driver[6] = data[++start];
                            bytes_Driver[7] = data[++start];
                            bytes_Driver[8] = data[++start];
                            bytes_Driver[9] = data[++start];
                            bytes_Driver[10] = data[++start];
                            bytes_Driver[11] = data[++start];
                            bytes_Driver[12] = data[++start];
                            bytes_Driver[13] = data[++start];
                            bytes_Driver[14] = data[++start];
                            bytes_Driver[15] = data[++start];
                            bytes_Driver[16] = data[++start];
                            bytes_Driver[17] = data[++start];
                            var driverName = Byte2Chinese(bytes_Driver);
                            var driverControls = new DriverDetail()
                            {
                                Driver = driverName
                            };
                            // Three periods (last week, this week, today), each with driving,
                            // waiting and resting totals, each total as a 4-byte hour and a 4-byte
                            // minute.
                            for (int tsIdx = 0; tsIdx <= 2; tsIdx++)
                            {
                                // The discard arm is never reached, because tsIdx only runs from 0
                                // to 2.
                                TimeItem ts = tsIdx switch
                                {
                                    0 => driverControls.LastWeek,
                                    1 => driverControls.ThisWeek,
                                    2 => driverControls.Today,
                                    _ => new(),
                                };
                                // driving
                                byte[] bytes_DrivingHour = new byte[4];
                                bytes_DrivingHour[0] = data[++start];
                                bytes_DrivingHour[1] = data[++start];
                                bytes_DrivingHour[2] = data[++start];
                                bytes_DrivingHour[3] = data[++start];
                                // Byte2Int reads the four bytes as a big-endian binary integer: 00
                                // 00 01 2C gives 300.
                                ts.Driving.Hour = Byte2Int(bytes_DrivingHour);
                                byte[] bytes_DrivingMinute = new byte[4];
                                bytes_DrivingMinute[0] = data[++start];
                                bytes_DrivingMinute[1] = data[++start];
                                bytes_DrivingMinute[2] = data[++start];
                                bytes_DrivingMinute[3] = data[++start];
                                ts.Driving.Minute = Byte2Int(bytes_DrivingMinute);
                                // idle
                                byte[] bytes_IdleHour = new byte[4];
                                bytes_IdleHour[0] = data[++start];
                                bytes_IdleHour[1] = data[++start];
                                bytes_IdleHour[2] = data[++start];
                                bytes_IdleHour[3] = data[++start];
                                ts.Wait.Hour = Byte2Int(bytes_IdleHour);
                                byte[] bytes_IdleMinute = new byte[4];
                                bytes_IdleMinute[0] = data[++start];
                                bytes_IdleMinute[1] = data[++start];
                                bytes_IdleMinute[2] = data[++start];
                                bytes_IdleMinute[3] = data[++start];
                                ts.Wait.Minute = Byte2Int(bytes_IdleMinute);
                                // Rest
                                byte[] bytes_RestHour = new byte[4];
                                bytes_RestHour[0] = data[++start];
                                bytes_RestHour[1] = data[++start];
                                bytes_RestHour[2] = data[++start];
                                bytes_RestHour[3] = data[++start];
                                ts.Rest.Hour = Byte2Int(bytes_RestHour);
                                byte[] bytes_RestMinute = new byte[4];
                                bytes_RestMinute[0] = data[++start];
                                bytes_RestMinute[1] = data[++start];
                                bytes_RestMinute[2] = data[++start];
                                bytes_RestMinute[3] = data[++start];
                                ts.Rest.Minute = Byte2Int(bytes_RestMinute);
                            }
                            // Appended directly to main.System, one summary per driver.
                            main.System.ActivityLog.Add(driverControls);
                        }
                        byte[] bytes_end2 = new byte[1];
                        // The tail ends with its own closing byte, also discarded.
                        bytes_end2[0] = data[++start];
                        _ = Byte2Hex(bytes_end2);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in a group is only logged; the loop then checks start against
                    // end again and carries on from the current cursor.
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }

            // 排序並確認數據處理完成
            main.EventError.EventErrorList = new ObservableCollection<Model.EventErrors>(main.EventError.EventErrorList.OrderBy(x => x.StartDateDT));
            // The Date strings use the fixed-width yyyy/MM/dd HH:mm:ss format, so sorting them as
            // text gives time order.
            main.Tech.AdjustMile = new ObservableCollection<AdjustMile>(main.Tech.AdjustMile.OrderBy(x => x.Date));
            main.Tech.AdjustDate = new ObservableCollection<AdjustDate>(main.Tech.AdjustDate.OrderBy(x => x.Date));
            main.Tech.AdjustDriving = new ObservableCollection<AdjustThreshold>(main.Tech.AdjustDriving.OrderBy(x => x.Date));
            main.Tech.AdjustRest = new ObservableCollection<AdjustThreshold>(main.Tech.AdjustRest.OrderBy(x => x.Date));
            // The passes below assume SpeedList, ActivityList and MileList are in time order, so
            // these sorts must come before them.
            main.Speed.SpeedList = new ObservableCollection<Speeds>(main.Speed.SpeedList.OrderBy(x => x.DateDT));
            main.Activity.ActivityList = new ObservableCollection<Activitys>(main.Activity.ActivityList.OrderBy(x => x.DateDT));
            main.Position.PositionList = new ObservableCollection<Positions>(main.Position.PositionList.OrderBy(x => x.TimeDT));
            main.Mile.MileList = new ObservableCollection<Miles>(main.Mile.MileList.OrderBy(x => x.DateDT));
            // Control events at the same time are ordered by event number; OrderBy is stable.
            main.System.Control.List = new ObservableCollection<ControlDetail>(main.System.Control.List.OrderBy(x => x.DateDT).ThenBy(x => x.EventNo));
            main.System.Control.DateList = new List<string>(main.System.Control.DateList.OrderBy(x => x));

            if (main == null) throw new Exception("崩潰錯誤");
            int tIndex = 1;

            // currentActivity starts at the first activity and nextActivity at the second; tIndex
            // always holds the index of nextActivity.
            var currentActivity = main.Activity.ActivityList.Count > 0 ? main.Activity.ActivityList[0] : null;
            var nextActivity = main.Activity.ActivityList.Count >= tIndex + 1 ? main.Activity.ActivityList[tIndex] : null;
            var speedList = main.Speed.SpeedList;
            var mileList = main.Mile.MileList ?? [];
            // Labels used for samples before the first activity, plus the driving and stopped
            // labels that get special handling when activities are advanced.
            string defaultActivity = "車停中";
            string driverStr = "未知駕駛";
            List<string> hadIgnoreString = ["行駛中", "車停中"];
            string driveString = "行駛中";
            if (speedList != null && speedList.Count > 0)
            {
                // Reference time for samples before the first activity: their ActivityTime is
                // measured from the first speed sample.
                DateTime preDT = speedList[0].DateDT;
                int mileIndex = 0;
                string currentDriver = string.Empty;
                int lastIndex = main.Speed.SpeedList.Count - 1;
                SpeedRange? speedRange = null;

                // 活動類型及速度
                for (int i = 0; i < speedList.Count; i++)
                {
                    Speeds item = speedList[i];
                    // MaxSpeed is only raised, so it ends at the largest sample speed.
                    if (main.Speed.MaxSpeed < item.Speed)
                    {
                        main.Speed.MaxSpeed = item.Speed;
                    }
                    DateTime itemDT = item.DateDT;
                    string strDate = itemDT.ToString("yyyy/MM/dd");

                    // date range index
                    if (main != null)
                    {
                        // Builds one index range per calendar day over the sorted samples.
                        // Example: 240 samples on one day followed by 120 on the next give Start
                        // 0, End 239 and Start 240, End 359.
                        if (!main.Speed.DateRangeIndex.TryGetValue(strDate, out var range))
                        {
                            _ = main.Speed.DateRangeIndex.TryAdd(strDate, new()
                            {
                                Start = i
                            });
                            if (speedRange != null)
                            {
                                // A new day closes the previous day's range at the index before
                                // it.
                                speedRange.End = i - 1;
                            }
                            speedRange = main.Speed.DateRangeIndex[strDate];
                        }
                        // The last sample closes the final day's range, which no later day would
                        // close.
                        if (i == lastIndex && speedRange != null)
                        {
                            speedRange.End = lastIndex;
                        }
                    }

                    // range activity
                    DateTime nowSpeedDT = itemDT;
                    // Every sample gets the plate number from the technical data, or the
                    // unknown-plate label when there is none.
                    item.CarNo = main != null ? main.Tech?.CarNo ?? "未知車牌" : "未知車牌";
                    // Samples before the first activity change are given the unknown driver and
                    // the stopped label.
                    if (currentActivity == null || nowSpeedDT < currentActivity.DateDT)
                    {
                        item.Driver = driverStr;
                        item.Activity = defaultActivity;
                        item.ActivityTime = TimeSpan2Str(nowSpeedDT - preDT);
                    }
                    else
                    {
                        if (currentActivity != nextActivity)
                        {
                            // 速度時間已到下個活動 往後推進活動
                            while (nextActivity != null && nowSpeedDT >= nextActivity.DateDT)
                            {
                                // True only when both activities have the same non-null Date
                                // value.
                                bool sameDate = currentActivity?.Date == nextActivity?.Date && currentActivity?.Date != null;
                                // current stays put only when the dates match, current is driving
                                // or stopped, and next is not driving. Example: current stopped,
                                // next waiting, same Date: current stays stopped, but next still
                                // moves on.
                                if (!sameDate || !hadIgnoreString.Contains(currentActivity?.Name ?? "") || nextActivity?.Name == driveString)
                                {
                                    currentActivity = nextActivity;
                                }
                                // tIndex is incremented even when the list runs out, which sets
                                // nextActivity to null and ends the walk.
                                nextActivity = main?.Activity?.ActivityList.Count > ++tIndex ? main.Activity?.ActivityList[tIndex] : null;

                                // The tracked driver is set the first time and again whenever the
                                // current activity is driving or stopped.
                                if (string.IsNullOrEmpty(currentDriver) || hadIgnoreString.Contains(currentActivity?.Name ?? ""))
                                {
                                    currentDriver = currentActivity?.Driver ?? "";
                                }

                                #region 判斷駕駛不同
                                // Skips later changes by a different driver unless they are
                                // driving or stopped. Example: with driver A current, B resting is
                                // skipped and B driving is kept.
                                while (nextActivity != null && currentDriver != nextActivity.Driver && !hadIgnoreString.Contains(nextActivity.Name ?? ""))
                                {
                                    nextActivity = main?.Activity?.ActivityList.Count > ++tIndex ? main.Activity?.ActivityList[tIndex] : null;
                                }
                                #endregion
                            }
                        }

                        // 開始判斷日期內哪個時間點的活動
                        if (currentActivity != null && currentActivity.DateDT <= itemDT)
                        {
                            // The current activity applies while there is no next activity or the
                            // sample is earlier than it; ActivityTime is the time elapsed since
                            // that change.
                            if (nextActivity?.DateDT == null || itemDT < nextActivity?.DateDT)
                            {
                                item.Driver = currentActivity.Driver;
                                item.Activity = currentActivity.Name;
                                item.ActivityTime = TimeSpan2Str(nowSpeedDT - currentActivity.DateDT);
                            }
                            else if (itemDT > nextActivity?.DateDT)
                            {
                                // Covers a sample past the next change that the advance loop did
                                // not take; elapsed time falls back to zero if next is missing.
                                item.Driver = nextActivity?.Driver!;
                                item.Activity = nextActivity?.Name!;
                                item.ActivityTime = TimeSpan2Str(nowSpeedDT - nextActivity?.DateDT ?? new());
                            }
                        }
                    }
                }

                // 里程=>計算總速度及填充速度
                double mileTemp = 0.0;
                // Second pass: gives each speed sample the mileage reading at or after its time,
                // walking both sorted lists with one mileIndex.
                for (int i = 0; i < speedList.Count; i++)
                {
                    Speeds item = speedList[i];
                    if (mileList.Count > 0)
                    {
                        // Once all readings are used up, every later sample takes the last
                        // reading's value.
                        if (mileIndex >= mileList.Count)
                        {
                            item.Mile = mileList[^1].Mile;
                        }
                        else
                        {
                            Miles itemMile = mileList[mileIndex];
                            // 填充速度
                            while (item.DateDT > itemMile.DateDT)
                            {
                                // Moves to the first reading not earlier than the sample; if the
                                // list runs out, itemMile stays on the last reading.
                                ++mileIndex;
                                if (mileIndex >= mileList.Count) break;
                                itemMile = mileList[mileIndex];
                            }
                            // A zero reading is replaced in the mileage list itself by the last
                            // positive reading. Example: 100.0, 0, 100.2 becomes 100.0, 100.0,
                            // 100.2.
                            if (itemMile.Mile > 0)
                            {
                                mileTemp = itemMile.Mile;
                            }
                            else if (itemMile.Mile == 0.0)
                            {
                                itemMile.Mile = mileTemp;
                            }
                            item.Mile = itemMile.Mile;
                        }
                    }
                }
            }

            // 將code加入錯誤次數
            foreach (var err in dicErr)
            {
                // Every error whose Type matches a tally key gets that tally as SameCount.
                // Example: two faults of the same Type both get 2.
                if (main?.EventError?.EventErrorList != null)
                {
                    if (main?.EventError?.EventErrorList.Count > 0)
                    {
                        foreach (var errorType in main.EventError.EventErrorList)
                        {
                            if (err.Key == errorType.Type)
                            {
                                errorType.SameCount = err.Value;
                            }
                        }
                    }
                }
            }
            return main;
        }

        /// <summary>
        /// 傳回時間與微秒 字串
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        private static string TimeSpan2Str(TimeSpan ts)
        {
            // Zero parts are left out except seconds: 1 day 2 h 3 min 4.5 s gives "1天2時3分4.5秒",
            // and a zero span gives "0秒".
            string day = ts.Days > 0 ? $"{ts.Days}天" : "";
            string hour = ts.Hours > 0 ? $"{ts.Hours}時" : "";
            string min = ts.Minutes > 0 ? $"{ts.Minutes}分" : "";
            // Seconds include milliseconds as a fraction, so 4 s 500 ms becomes 4.5.
            double sec = ts.Seconds + (ts.Milliseconds * 0.001);
            return $"{day}{hour}{min}{sec}秒";
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string Byte2Hex(byte[] b, string separator = "")
        {
            // Uppercase hex with two digits per byte: {0x55, 0x7A} gives "557A", or "55 7A" with a
            // space separator.
            return BitConverter.ToString(b).Replace("-", separator);
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private static string Byte2ASCII(byte[] b)
        {
            var hex = Byte2Hex(b);
            var toByte = "";
            // Turns each hex pair back into a char code, so each byte becomes one character: 31 32
            // 00 00 gives "12" once NULs are removed.
            for (int i = 0; i < hex.Length; i += 2)
            {
                var item = hex.Substring(i, 2);
                toByte += Convert.ToChar(Convert.ToUInt32(item, 16));
            }
            return toByte.Replace("\0", "");
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private static int Byte2Int(byte[] b)
        {
            // Base-16 parse of the joined hex, a big-endian integer of up to four bytes; FF FF FF
            // FF gives -1 because Convert reads it as two's complement.
            return Convert.ToInt32(Byte2Hex(b), 16);
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <param name="dotIndex"></param>
        /// <returns></returns>
        private static double Byte2Double(byte[] b, int dotIndex = 1)
        {
            var hex = Byte2Hex(b);
            // A decimal point is inserted dotIndex digits from the end and the hex digits are
            // parsed as a decimal number, so letter digits make double.Parse throw.
            return double.Parse(hex.Insert(hex.Length - dotIndex, "."));
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private static int Byte2Number(byte[] b)
        {
            // Reads the hex digits as a decimal number: 0x12 gives 12 here, where Byte2Int gives
            // 18.
            return int.Parse(Byte2Hex(b));
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private static string Byte2Chinese(byte[] b)
        {
            // Big5 needs the code-pages provider that DecodeByte registers at entry; NUL padding
            // is removed after decoding.
            return Encoding.GetEncoding("big5").GetString(b).Replace("\0", "");
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <param name="defaultNull"></param>
        /// <returns></returns>
        private static DateTime Byte2DateTime(byte[] b, string defaultNull = "00000000000000")
        {
            var hex = Byte2Hex(b);
            // The 14 hex digits of seven bytes are parsed as yyyyMMddHHmmss, so each byte holds
            // two decimal digits; all zeros give DateTime.MinValue, and any other invalid value
            // makes ParseExact throw.
            return hex != defaultNull ? DateTime.ParseExact(hex, "yyyyMMddHHmmss", null) : DateTime.MinValue;
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private static double Byte2LatLng(byte[] b)
        {
            // Digits-as-decimal times 0.0001, rounded to four places with midpoints away from
            // zero.
            return Math.Round((int.Parse(Byte2Hex(b)) * 0.0001), 4, MidpointRounding.AwayFromZero);// 真實讀數需要換算
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private static double Byte2Mile(byte[] b)
        {
            // Digits-as-decimal times 0.1, rounded to three places with midpoints away from zero.
            return Math.Round((int.Parse(Byte2Hex(b)) * 0.1), 3, MidpointRounding.AwayFromZero);// 真實讀數需要換算
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        private static byte[] Hex2Byte(string hex)
        {
            // Takes every even offset and parses two characters as one byte: "3F7A" gives {0x3F,
            // 0x7A}; an odd length makes the last Substring throw.
            return Enumerable.Range(0, hex.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(hex.Substring(x, 2), 16)).ToArray();
        }

        /// <summary>
        /// 解byte
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static List<byte> String2Byte(string hex)
        {
            // Maps a character to its value by subtraction: below 58 (digits) minus 48, below 97
            // (uppercase) minus 55, otherwise minus 87, so 'A' and 'a' both give 10. Other
            // characters are not rejected and map by the same rule.
            int GetHexVal(char s)
            {
                int val = s;
                return val - (val < 58 ? 48 : val < 97 ? 55 : 87);
            }

            // Each byte needs two characters, so an odd length is refused before any parsing.
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");

            // Shifting right by one halves the length: "1Fa0" needs 2 bytes.
            byte[] arr = new byte[hex.Length >> 1];

            for (int i = 0; i < hex.Length >> 1; ++i)
            {
                // The high nibble comes from the even character and the low nibble from the next
                // one: "1Fa0" gives {0x1F, 0xA0}.
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            }

            return arr.ToList();
        }
    }
}
