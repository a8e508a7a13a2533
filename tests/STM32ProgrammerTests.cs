/*
 * Writes an Intel HEX file and runs a Python bootloader stub that prints the port to open, then
 * reports what it received. STM32Programmer must be opened, loaded and run in that order, each
 * step returning 1 on success; the second test checks the codes returned for a missing file and a
 * missing port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

public class STM32ProgrammerTests
{
    // an Intel HEX record, with its two's complement checksum
    static string Record(int address, int type, byte[] data)
    {
        // Only the low byte of the sum matters: the address's high byte also appears inside
        // address as a multiple of 256, which drops out. For count 2, address 0, type 4 and data
        // 08 00 the sum is 14, so the checksum is 0xF2.
        int sum = data.Length + (address >> 8) + address + type;
        string line = ":" + ((byte)data.Length).ToString("X2") + ((ushort)address).ToString("X4") + ((byte)type).ToString("X2");
        foreach (byte b in data)
        {
            line += b.ToString("X2");
            sum += b;
        }
        return line + ((byte)-sum).ToString("X2");
    }

    [Fact]
    public void ProgramsAHexFileThroughTheBootloader()
    {
        string hex_path = Path.GetTempFileName();
        List<string> lines = new List<string>();
        List<int> progress = new List<int>();
        STM32Programmer programmer = new STM32Programmer();
        ProcessStartInfo start = new ProcessStartInfo("python3", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/stm32_bootloader.py"));

        // the upper half of the address, then 256 bytes, every value once, in consecutive records
        lines.Add(Record(0, 4, new byte[] { 0x08, 0x00 }));
        // Sixteen records of 16 bytes each, at offsets 0x100 to 0x1F0, carrying the values 0 to
        // 255.
        for (int record = 0; record < 16; record++)
        {
            byte[] data = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                data[i] = (byte)(record * 16 + i);
            }
            /// <summary>
            /// With the type 4 record's upper half 0x0800, these addresses become 0x08000100
            /// onward.
            /// </summary>
            lines.Add(Record(0x100 + record * 16, 0, data));
        }
        // Type 1 is the end-of-file record and carries no data.
        lines.Add(Record(0, 1, new byte[0]));
        File.WriteAllLines(hex_path, lines);

        start.UseShellExecute = false;
        start.RedirectStandardOutput = true;
        Process bootloader = Process.Start(start);
        try
        {
            programmer.OnProgressUpdate += (value) => progress.Add(value);
            // The stub's first output line is the name of the port it serves.
            Assert.Equal(1, programmer.OpenPort(bootloader.StandardOutput.ReadLine(), 115200));
            Assert.Equal(1, programmer.LoadFirmware(hex_path));
            Assert.Equal(1, programmer.ProgramDevice());

            // The last progress report is 100.
            Assert.Equal(100, progress[progress.Count - 1]);
            Assert.Equal("go 0x08000100", bootloader.StandardOutput.ReadLine());
            // The stub reports the 256 bytes written starting at the file's lowest address.
            Assert.Equal("0x08000100 256", bootloader.StandardOutput.ReadLine());
        }
        finally
        {
            // The port is closed before the stub is killed.
            programmer.Close();
            bootloader.Kill();
        }
    }

    [Fact]
    public void MissingFileAndPortReturnTheirCodes()
    {
        STM32Programmer programmer = new STM32Programmer();

        // A missing hex file returns 10 and a port that cannot be opened returns 3.
        Assert.Equal(10, programmer.LoadFirmware("/nonexistent/firmware.hex"));
        Assert.Equal(3, programmer.OpenPort("/dev/nonexistent-port", 115200));
    }
}
