using System;
using System.IO.Ports;
using System.IO;

class HexEntry
{
    public byte[] data;

    public HexEntry() { data = new byte[255]; }
    private byte _RecordLength;
    public byte RecordLength
    {
        get { return _RecordLength; }
        set { _RecordLength = value; }
    }
    private uint _Address;
    public uint Address
    {
        get { return _Address; }
        set { _Address = value; }
    }
    private byte _RecordType;
    public byte RecordType
    {
        get { return _RecordType; }
        set { _RecordType = value; }
    }
    private byte _Checksum;
    public byte Checksum
    {
        get { return _Checksum; }
        set { _Checksum = value; }
    }

}

public delegate void FirmwareProgressEventHandler(int progress);
public delegate void FirmwareStatusEventHandler(string status);

class STM32Programmer : SerialPort
{
    // events for sending data back and forth
    public event FirmwareProgressEventHandler OnProgressUpdate;
    public event FirmwareStatusEventHandler OnStatusChange;

    byte[] RXBuffer;
    int RXBufPtr;

    HexEntry[] HexEntries;
    int HexEntryCount;

    int FirmwareSize;

    uint program_start_address;

    int SerialState;

    StreamReader hexFile;

    /// <summary>
    /// Firmware size in kilobytes (KB)
    /// </summary>
    public double FirmwareSizeKB
    {
        get { return FirmwareSize / 1024.0; }
    }

    public STM32Programmer()
    {
        RXBuffer = new byte[1000];
        RXBufPtr = 0;
        HexEntries = new HexEntry[10000];
        HexEntryCount = 0;
        FirmwareSize = 0;
    }

    protected void RaiseProgressUpdate(int progress)
    {
        FirmwareProgressEventHandler handler = OnProgressUpdate;
        if (handler != null)
        {
            handler(progress);
        }
    }

    protected void RaiseStatusChange(string status)
    {
        FirmwareStatusEventHandler handler = OnStatusChange;
        if (handler != null)
        {
            handler(status);
        }
    }

    /// <summary>
    /// Attempts to open the serial port of interest
    /// </summary>
    /// <param name="port_name"></param>
    /// <param name="baud_rate"></param>
    /// <returns></returns>
    public int OpenPort(string port_name, int baud_rate)
    {
        int retval = 1;

        BaudRate = baud_rate;
        // The bootloader link uses 8 data bits, even parity and one stop bit.
        Parity = Parity.Even;
        PortName = port_name;
        StopBits = StopBits.One;
        DataBits = 8;
        ReadTimeout = 2000;

        try
        {
            this.Open();
        }
        catch (System.Exception)
        {
            // Return codes used throughout are 1 for success, 2 for transmit failure, 3 for port
            // open failure, 6 for read failure, 7 for verify mismatch, 9 for no connection ACK, 10
            // for file open failure and 11 for NACK.
            return 3;    // serial port open failed
        }

        return retval;
    }

    /// <summary>
    /// Loads a Hex file from the specified path
    /// </summary>
    /// <param name="hexFilePath"></param>
    /// <returns></returns>
    public int LoadFirmware(String hexFilePath)
    {
        string line;
        HexEntry entry = null, lastEntry = null;
        uint ExtendedAddress;
        byte i;
        int first = 0;

        // Reloading resets both counters, so entries from a previous file are never mixed in.
        // program_start_address is set again only if the file contains a data record.
        FirmwareSize = 0;
        HexEntryCount = 0;

        try
        {
            hexFile = new StreamReader(hexFilePath);
        }
        catch (System.Exception)
        {
            return 10; // can't open file
        }

        try
        {
            line = hexFile.ReadLine();
            ExtendedAddress = 0x00000000;

            while (line != null)
            {
                entry = new HexEntry();
                entry.RecordLength = Convert.ToByte((line.Substring(1, 2)), 16);
                entry.Address = Convert.ToUInt16(line.Substring(3, 4), 16);
                entry.RecordType = Convert.ToByte((line.Substring(7, 2)), 16);
                for (i = 0; i < entry.RecordLength; i++)
                {
                    // A record with RecordLength 0 reads no data bytes, and its checksum sits at
                    // offset 9. A short or non-hex line throws here, and the exception is not caught
                    // inside LoadFirmware.
                    entry.data[i] = Convert.ToByte((line.Substring((i * 2) + 9, 2)), 16);
                }
                // The checksum is stored but never compared against the record contents.
                entry.Checksum = Convert.ToByte((line.Substring((entry.RecordLength * 2) + 9, 2)), 16);
                // OR works only because the extended value's low 16 bits are always zero, so the two
                // halves never overlap.
                entry.Address |= ExtendedAddress;

                // save the address where the application program is stored, so can jump to program later
                if ((first == 0) && (entry.RecordType == 0))
                {
                    program_start_address = entry.Address;
                    first = 1; // don't do this logic a 2nd time
                }

                if (HexEntryCount > 0)
                {
                    lastEntry = HexEntries[HexEntryCount - 1];

                    // if certain conditions are true, can just lump consecutive hex lines together
                    // This helps speed up programming the firmware
                    if ((lastEntry.RecordType == 0) && // last entry is data
                        (entry.RecordType == 0) && // this entry is data
                        (lastEntry.Address + lastEntry.RecordLength == entry.Address) && // this entry is consecutive to the last one
                        ((lastEntry.RecordLength + entry.RecordLength) < 255)) // adding this record still doesn't exceed the max record length
                    {
                        for (i = 0; i < entry.RecordLength; i++)
                        {
                            // Appending relies on the data buffer being 255 bytes. The length check
                            // above keeps the write index below that.
                            lastEntry.data[lastEntry.RecordLength + i] = entry.data[i];
                        }

                        lastEntry.RecordLength = (byte)(lastEntry.RecordLength + entry.RecordLength);
                    }
                    else
                    {
                        // HexEntries holds at most 10000 entries after merging. More distinct blocks
                        // will overflow the array.
                        HexEntries[HexEntryCount] = entry;
                        HexEntryCount++;
                    }
                }
                else // no last entry to consider
                {
                    HexEntries[HexEntryCount] = entry;
                    HexEntryCount++;
                }

                // save extended hex record for future address computation
                if (entry.RecordType == 0x04)
                {
                    // Type-04 data holds the upper 16 bits of the address, big-endian. For example,
                    // data 08 00 gives ExtendedAddress 0x08000000, which is OR'd into every following
                    // record's 16-bit address.
                    ExtendedAddress = ((uint)(entry.data[0] << 24)) | ((uint)(entry.data[1] << 16));
                }

                if (entry.RecordType == 0x00)
                {
                    // FirmwareSize counts only data records, so it is the divisor that makes progress
                    // reach 100 percent at the last data block.
                    FirmwareSize += entry.RecordLength;
                }
            
                line = hexFile.ReadLine();
            }
        }
        finally
        {
            // the file is released even when a line does not parse
            hexFile.Close();
        }

        RaiseStatusChange("Firmware Loaded - Ready to Program.");
        return 1;
    }

    public int ProgramDevice()
    {
        int status;
        int j;

        int offset;
        double percent;

        double percentLimit;
        byte[] tmp = null;

        int i;

        // send progressUpdate event
        RaiseProgressUpdate(0);

        RaiseStatusChange("Connecting to bootloader");
        status = Connect();

        if (status != 1)
        {
            RaiseStatusChange("Failed to connect to bootloader");
            return status;
        }

        RaiseStatusChange("Erasing FLASH data");
        status = GlobalErase();

        if (status != 1)
        {
            RaiseStatusChange("Failed to clear FLASH data");
            return Cleanup(status);
        }

        RaiseStatusChange("Writing program to FLASH and verifying");
        offset = 0;
        percent = 0;
        percentLimit = 0;

        tmp = new byte[255];

        for (i = 0; i < HexEntryCount; i++)
        {
            if (HexEntries[i].RecordType == 0)
            {
                // Write Memory
                status = WriteMemory(HexEntries[i].Address, HexEntries[i].RecordLength, HexEntries[i].data);
                if (status != 1)
                {
                    return Cleanup(status);
                }

                // Read memory back
                status = ReadMemory(HexEntries[i].Address, HexEntries[i].RecordLength, tmp);
                if (status != 1)
                {
                    return Cleanup(status);
                }

                // Verify memory read back correctly
                for (j = 0; j < HexEntries[i].RecordLength; j++)
                {
                    if (HexEntries[i].data[j] != tmp[j])
                    {
                        // 7 means the read-back did not match the written data.
                        return Cleanup(7);
                    }
                }

                offset += HexEntries[i].RecordLength;
                // FirmwareSize is non-zero whenever this branch runs, because a data record was
                // counted. For example, 1024 written out of 4096 gives 25 percent.
                percent = ((double)offset / (double)FirmwareSize) * 100;

                // send progress update event
                // update at intervals of at least 1 percentage point
                if ((percent - percentLimit) >= 1)
                {
                    percentLimit = percent;
                    RaiseProgressUpdate((int)Math.Round(percent));
                }
            }
        }
        // Progress is forced to 100 here, because rounding and the 1-point threshold can leave the
        // last report below it.
        RaiseProgressUpdate(100);

        RaiseStatusChange("Programming and Verification Complete");


        // A Go failure is reported as a status message, but the method still returns success,
        // since flash was already written and verified.
        status = ProgramGo();

        if (status != 1)
        {
            RaiseStatusChange("... Failed to start program.");
        }

        return Cleanup(1);
    }

    /// <summary>
    /// Transmits 1 or more bytes out onto the physical serial port
    /// Returns number of bytes actually written
    /// </summary>
    /// <param name="data_array"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    private int TransmitBytes(byte[] data_array, int count)
    {
        try
        {
            // On failure the whole transfer counts as failed (0 returned). A partial write is
            // never reported.
            this.Write(data_array, 0, count);

        }
        catch (System.Exception)
        {
            return 0;
        }

        return count;
    }

    /// <summary>
    /// Attempts to read as many bytes from serial port as specified by count
    /// Returns number of bytes actually read
    /// </summary>
    /// <param name="data_array"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    private int ReadBytes(byte[] data_array, int count)
    {
        int bytes_read_so_far = 0;
        int nbytes;

        try
        {
            while (bytes_read_so_far < count)
            {
                // Read can return fewer bytes than requested, so the loop keeps reading until
                // count is reached. A timeout, after ReadTimeout of 2000 ms, throws and is
                // reported as 0 bytes read.
                nbytes = this.Read(data_array, bytes_read_so_far, count - bytes_read_so_far);
                bytes_read_so_far += nbytes;
            }
        }
        catch (System.Exception)
        {
            return 0;
        }

        return bytes_read_so_far;
    }

    /// <summary>
    ///  Transmit initialization character, and wait for ACK back after sending
    /// </summary>
    /// <returns></returns>
    private int Connect()
    {
        int bytes;
        byte[] data_array = null;

        // Send the bootloader initialization byte
        data_array = new byte[1];
        // The bootloader needs this 0x7F byte before it will take any command.
        data_array[0] = 0x7F;
        bytes = TransmitBytes(data_array, 1);
        if (bytes != 1)
        {
            return 2;	// serial transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 9;	    // No response from device (timeout)
        }

        // Response has been received see if it is the ACK character
        if (data_array[0] == 0x79)
        {
            return 1;	// good
        }

        return 9;       // No response from device (timeout)
    }

    private int EraseMemory(int page_count, byte[] pages)
    {
        int retval = 0;

        return retval;
    }

    private int GlobalErase()
    {
        int bytes;
        byte[] data_array = null;

        // Do erasing
        data_array = new byte[2];
        // Each command byte is followed by its complement, as with 0x43/0xBC here and 0x21/0xDE,
        // 0x11/0xEE and 0x31/0xCE elsewhere.
        data_array[0] = 0x43;
        data_array[1] = 0xBC;
        bytes = TransmitBytes(data_array, 2);
        if (bytes != 2)
        {
            return 2;	// Transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Read failure
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// Received a NACK back
        }

        // FF 00 is the second stage of this erase exchange, sent only after the device has
        // acknowledged the command. 0x79 is the acknowledgement byte, and any other reply is
        // treated as a NACK with code 11.
        data_array[0] = 0xFF;
        data_array[1] = 0x00;
        bytes = TransmitBytes(data_array, 2);
        if (bytes != 2)
        {
            return 2;	// Transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Read failure
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// Received a NACK back
        }

        return 1;
    }

    private int ProgramGo()
    {
        int bytes;
        byte[] data_array = null;

        // Send go command
        data_array = new byte[5];
        data_array[0] = 0x21;
        data_array[1] = 0xDE;
        bytes = TransmitBytes(data_array, 2);
        if (bytes != 2)
        {
            return 2;	// Transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Read failure
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// Received a NACK back
        }

        data_array[0] = (byte)((program_start_address >> 24) & 0xFF);
        data_array[1] = (byte)((program_start_address >> 16) & 0xFF);
        data_array[2] = (byte)((program_start_address >> 8) & 0xFF);
        data_array[3] = (byte)((program_start_address >> 0) & 0xFF);
        data_array[4] = (byte)((data_array[0] ^ data_array[1] ^ data_array[2] ^ data_array[3]) & 0xFF); // checksum of address

        bytes = TransmitBytes(data_array, 5);
        if (bytes != 5)
        {
            return 2;	// Transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Read failure
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// Received a NACK back
        }

        return 1;
    }

    /// <summary>
    ///  This function is only used to validate STM32 works correctly with program
    /// </summary>
    /// <param name="address"></param>
    /// <param name="bytes_to_read"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    private int ReadMemory(uint address, byte bytes_to_read, byte[] data)
    {
        int bytes;
        byte[] data_array = null;

        // Start sending 2 bytes
        data_array = new byte[10];
        data_array[0] = 0x11;
        data_array[1] = 0xEE;
        bytes = TransmitBytes(data_array, 2);
        if (bytes != 2)
        {
            return 2;	// Transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Read failure
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// Received a NACK back
        }

        data_array[0] = (byte)((address >> 24) & 0xFF);
        data_array[1] = (byte)((address >> 16) & 0xFF);
        data_array[2] = (byte)((address >> 8) & 0xFF);
        data_array[3] = (byte)((address >> 0) & 0xFF);
        // The address is sent big-endian, followed by the XOR of its four bytes. Example:
        // 0x08000000 goes out as 08 00 00 00 08.
        data_array[4] = (byte)((data_array[0] ^ data_array[1] ^ data_array[2] ^ data_array[3]) & 0xFF); // checksum of address

        // Write start address with checksum
        bytes = TransmitBytes(data_array, 5);
        if (bytes != 5)
        {
            return 2;	// Transmit failure
        }

        // Wait for ACK of 0x79
        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Byte read failed
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// received a NACK
        }

        // The bootloader expects the count minus one, followed by its bitwise complement. For
        // example, 16 bytes are sent as 0x0F then 0xF0. A zero count would wrap to 0xFF.
        data_array[0] = (byte)(bytes_to_read - 1);
        data_array[1] = (byte)(~data_array[0]); // checksum
        bytes = TransmitBytes(data_array, 2);
        if (bytes != 2)
        {
            return 2;	// Transmit failure
        }

        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Byte read failed
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// received a NACK
        }

        bytes = ReadBytes(data, bytes_to_read);
        if (bytes != bytes_to_read)
        {
            return 6;	// Byte read failed
        }

        return 1;
    }

    private int WriteMemory(uint address, byte bytes_to_write, byte[] data)
    {
        int bytes;
        byte[] data_array = null;
        int i;
        byte checksum;

        // Start sending 255+1 bytes

        data_array = new byte[300];
        data_array[0] = 0x31;
        data_array[1] = 0xCE;
        bytes = TransmitBytes(data_array, 2);
        if (bytes != 2)
        {
            return 2;	// Transmit failure
        }

        // Wait for ACK of 0x79
        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Byte read failed
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// received a NACK
        }

        data_array[0] = (byte)((address >> 24) & 0xFF);
        data_array[1] = (byte)((address >> 16) & 0xFF);
        data_array[2] = (byte)((address >> 8) & 0xFF);
        data_array[3] = (byte)((address >> 0) & 0xFF);
        data_array[4] = (byte)((data_array[0] ^ data_array[1] ^ data_array[2] ^ data_array[3]) & 0xFF); // checksum of address

        // Write start address with checksum
        bytes = TransmitBytes(data_array, 5);
        if (bytes != 5)
        {
            return 2;	// Transmit failure
        }

        // Wait for ACK of 0x79
        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Byte read failed
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// received a NACK
        }

        // Send byte count of N (one less than total) and N+1 bytes
        data_array[0] = (byte)(bytes_to_write - 1);
        checksum = data_array[0];
        for (i = 0; i < bytes_to_write; i++)
        {
            data_array[i + 1] = data[i];
            checksum ^= data[i];
        }
        // The frame is length, data, then checksum, so bytes_to_write + 2 bytes go out in total.
        data_array[bytes_to_write + 1] = checksum;

        // Write bytes to write and checksum
        bytes = TransmitBytes(data_array, bytes_to_write + 2);
        if (bytes != bytes_to_write + 2)
        {
            return 2;	// Transmit failure
        }

        // Wait for ACK of 0x79
        bytes = ReadBytes(data_array, 1);
        if (bytes != 1)
        {
            return 6;	// Byte read failed
        }

        if (data_array[0] != 0x79)
        {
            return 11;	// received a NACK
        }

        return 1;
    }

    private int Get(byte[] data)
    {
        int retval = 0;
        return retval;
    }


    private int GetID(byte[] data)
    {
        int retval = 0;
        return retval;
    }

    private int Cleanup(int returnval)
    {
        return returnval;
    }
}
