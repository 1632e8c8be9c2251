// Stand-in for the digital tachograph (行車記錄器) that 下載 (DownloadDueWindow) talks to over a serial port:
// a plain device, not the real one. It takes its records from a .VDR file and answers each download command
// with all the records of that command code (at most what a 2-byte length holds); it ignores the time range.
// Usage: VdrDevice <serial port> <file.VDR>
using System.IO.Ports;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: VdrDevice <serial port> <file.VDR>");
    return 1;
}

// record sizes by command code, as in DownloadDueWindow.SaveByteArrayToFile
var sizes = new Dictionary<byte, int> { [0x00] = 56, [0x01] = 152, [0x02] = 256, [0x03] = 51, [0x04] = 690, [0x10] = 271 };
var records = sizes.Keys.ToDictionary(code => code, _ => new List<byte[]>());

// the file: the download time (7 bytes), then blocks of a 2-byte record count, the records and an end byte
byte[] file = File.ReadAllBytes(args[1]);
for (int i = 7; i < file.Length; i++)
{
    int count = file[i] << 8 | file[i + 1];
    i += 2;
    for (int r = 0; r < count; r++)
    {
        if (!sizes.TryGetValue(file[i], out int size))
            throw new InvalidDataException($"record code {file[i]:X2} at byte {i} is not one that the download asks for");
        records[file[i]].Add(file[i..(i + size)]);
        i += size;
    }
}
Console.WriteLine(string.Join(", ", records.Select(r => $"{r.Key:X2}: {r.Value.Count}")));

using var port = new SerialPort(args[0], 115200, Parity.Odd, 8, StopBits.One);
port.Open();
Console.WriteLine($"listening on {args[0]}");
byte[] command = new byte[19];
while (true)
{
    // a command: AA 75, the command code, 00 00 00, a parity byte, the start and end times (7 bytes each)
    if (port.ReadByte() != 0xAA || port.ReadByte() != 0x75)
        continue;
    for (int read = 0; read < command.Length;)
        read += port.Read(command, read, command.Length - read);
    byte code = command[0];

    // the reply: 55 7A, the command code, the 2-byte length of the records, one byte, the records, an end byte
    byte[] data = records.TryGetValue(code, out var list) ? list.Take(0xFFFF / sizes[code]).SelectMany(r => r).ToArray() : [];
    byte[] reply = [0x55, 0x7A, code, (byte)(data.Length >> 8), (byte)data.Length, 0x00, .. data, 0x00];
    port.Write(reply, 0, reply.Length);
    Console.WriteLine($"command {code:X2}: {data.Length} bytes of records");
}
