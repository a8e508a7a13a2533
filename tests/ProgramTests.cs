/*
 * Builds framed packets in memory and feeds them to ReadPackets through a MemoryStream, checking
 * that a good packet fills consecutive registers and decodes their data items, and that a bad
 * checksum leaves both at zero.
 */
using System;
using System.IO;
using Xunit;

public class ProgramTests
{
    // a packet as the sensor frames it: 's' 'n' 'p', descriptor, address, words high byte first,
    // then the sum of those bytes, high byte first, plus checksum_error
    static byte[] Packet(byte address, int checksum_error, params uint[] words)
    {
        MemoryStream packet = new MemoryStream();
        int sum = 0;

        // The word count goes in from bit 2 of the descriptor: three words give 0xCC.
        packet.Write(new byte[] { (byte)'s', (byte)'n', (byte)'p', (byte)(0xC0 | (words.Length << 2)), address }, 0, 5);
        foreach (uint word in words)
        {
            packet.Write(new byte[] { (byte)(word >> 24), (byte)(word >> 16), (byte)(word >> 8), (byte)word }, 0, 4);
        }
        // The sum covers every byte written so far, including 's' 'n' 'p', the descriptor and the
        // address.
        foreach (byte b in packet.ToArray())
        {
            sum += b;
        }
        sum += checksum_error;
        packet.Write(new byte[] { (byte)(sum >> 8), (byte)sum }, 0, 2);
        return packet.ToArray();
    }

    [Fact]
    public void BatchPacketUpdatesRegistersAndItems()
    {
        FirmwareDefinition firmware = FirmwareDefinitionTests.LoadExample();
        // 0x0001FFFF gives Accel X 1 and Accel Y 0xFFFF, which is -1 as a short; the three words
        // fill registers 16, 17 and 18.
        byte[] packet = Packet(16, 0, 0x0001FFFF, FirmwareDefinitionTests.FloatBits(2.5f), 42);
        MemoryStream stream = new MemoryStream();
        // The 24-bit sync window slides past the stray 's' bytes and matches only at the real 's'
        // 'n' 'p'.
        stream.Write(new byte[] { 0x00, (byte)'s', (byte)'s' }, 0, 3);    // noise before the packet
        stream.Write(packet, 0, packet.Length);
        stream.Position = 0;

        ElmeRio.Program.ReadPackets(stream, firmware);

        Assert.Equal(42u, firmware.GetRegister(18).Contents);
        Assert.Equal(1, firmware.GetDataItem(1).GetIntData());
        Assert.Equal(-1, firmware.GetDataItem(2).GetIntData());
        Assert.Equal(2.5f, firmware.GetDataItem(3).GetFloatData());
        Assert.Equal(42u, firmware.GetDataItem(4).GetUIntData());
    }

    [Fact]
    public void PacketWithWrongChecksumChangesNothing()
    {
        FirmwareDefinition firmware = FirmwareDefinitionTests.LoadExample();

        // A checksum off by one drops the packet, so registers keep their zero from loading.
        ElmeRio.Program.ReadPackets(new MemoryStream(Packet(18, 1, 42)), firmware);

        Assert.Equal(0u, firmware.GetRegister(18).Contents);
        Assert.Equal(0u, firmware.GetDataItem(4).GetUIntData());
    }
}
