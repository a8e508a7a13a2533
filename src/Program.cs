using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace ElmeRio
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if ((args.Length == 3) && (args[0] == "graph"))
            {
                return RunGraph(args[1], args[2]);
            }
            if ((args.Length == 3) && (args[0] == "program"))
            {
                return RunProgrammer(args[1], args[2]);
            }

            Console.WriteLine("usage: ElmeRio.exe graph <definition.xml> <port> | program <firmware.hex> <port>");
            return 2;
        }

        //####### Graph ####
        // Plots the sensor's data items, read from its serial port, in the Data Graph.
        static int RunGraph(string definition_path, string port_name)
        {
            FirmwareDefinition firmware = new FirmwareDefinition();
            SerialPort port = new SerialPort(port_name, 115200, Parity.None, 8, StopBits.One);
            DataGraphDialog dialog;
            Thread reader;

            try
            {
                if (firmware.XML_parse(definition_path) != 1)
                {
                    Console.WriteLine(definition_path + ": the root element is not WELROTIA_FIRMWARE");
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(definition_path + ": " + ex.Message);
                return 1;
            }

            try
            {
                port.Open();
            }
            catch (Exception ex)
            {
                Console.WriteLine(port_name + ": " + ex.Message);
                return 3;    // serial port open failed
            }

            // Mono never raises DataReceived, so a background thread reads the packets
            reader = new Thread(() => ReadPackets(port.BaseStream, firmware));
            reader.IsBackground = true;
            reader.Start();

            dialog = new DataGraphDialog();
            dialog.SetFirmwareReference(firmware);
            Application.Run(dialog);
            return 0;
        }

        //####### Program ####
        // Flashes a hex file into the board's STM32 through its serial bootloader, with a progress
        // window. Returns 0, or the programmer's code (listed in OpenPort's comment).
        static int RunProgrammer(string hex_path, string port_name)
        {
            STM32Programmer programmer = new STM32Programmer();
            ProgressView view = new ProgressView();
            Thread worker;
            bool done = false;
            int status;

            programmer.OnStatusChange += (text) =>
            {
                Console.WriteLine(text);
                if (view.IsHandleCreated)
                {
                    view.Invoke((Action)(() => view.Text = text));
                }
            };

            status = programmer.OpenPort(port_name, 115200);
            if (status == 1)
            {
                status = programmer.LoadFirmware(hex_path);
            }
            if (status == 1)
            {
                view.SetMaximum(100);
                programmer.OnProgressUpdate += (progress) => view.Invoke((Action)(() => view.SetProgress(progress)));
                // The window closes itself at 100, but stays until the programming thread is done,
                // so that the thread's last events still reach it.
                view.FormClosing += (sender, e) => e.Cancel = !done;
                worker = new Thread(() =>
                {
                    status = programmer.ProgramDevice();
                    view.Invoke((Action)(() => { done = true; view.Close(); }));
                });
                view.Shown += (sender, e) => worker.Start();
                Application.Run(view);
            }

            if (status != 1)
            {
                Console.WriteLine("failed with code " + status);
                return status;
            }
            return 0;
        }

        //####### ReadPackets ####
        // Reads packets until the stream ends: 's' 'n' 'p', the packet descriptor, the address,
        // DataLength data bytes and the checksum, high byte first. A good packet's data holds
        // one register per 4 bytes, high byte first, from its address on.
        public static void ReadPackets(Stream stream, FirmwareDefinition firmware)
        {
            SerialPacket packet = new SerialPacket();
            int sync = 0;
            int value;
            int received;
            int index;
            uint contents;

            while ((value = stream.ReadByte()) >= 0)
            {
                sync = ((sync << 8) | value) & 0xFFFFFF;
                if (sync != 0x736E70)    // 's' 'n' 'p'
                {
                    continue;
                }

                packet.PacketDescriptor = (byte)stream.ReadByte();
                packet.Address = (byte)stream.ReadByte();
                for (index = 0; index < packet.DataLength; index++)
                {
                    packet.SetDataByte(index, (byte)stream.ReadByte());
                }
                received = (stream.ReadByte() << 8) | stream.ReadByte();

                packet.ComputeChecksum();
                if (packet.Checksum != received)
                {
                    continue;
                }

                for (index = 0; index < packet.DataLength; index += 4)
                {
                    contents = (uint)((packet.GetDataByte(index) << 24) | (packet.GetDataByte(index + 1) << 16) |
                                      (packet.GetDataByte(index + 2) << 8) | packet.GetDataByte(index + 3));
                    if (packet.IsHiddenAddress)
                    {
                        firmware.SetHiddenRegisterContents((byte)(packet.Address + index / 4), contents);
                    }
                    else
                    {
                        firmware.SetRegisterContents((byte)(packet.Address + index / 4), contents);
                    }
                }
                firmware.UpdateItemsFromRegisters(2);
            }
        }
    }
}
