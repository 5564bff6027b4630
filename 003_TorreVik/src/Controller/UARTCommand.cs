/*
 * Builds and parses framed serial packets for an MCU. The constructor loads the framing bytes, the
 * length index, a Com value and the allowed command names from a JSON profile chosen by the
 * motherboard's WMI identifier, so construction must succeed before any packet is built.
 * PrepareUARTCommand writes the attention byte, the address, the ASCII command name, a data length
 * and a header checksum, then, when there is data, the data bytes and a data checksum.
 * ExtractDataFromUARTCommand reads the data part back using the configured length position.
 */
using TorreVik.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Text;

namespace TorreVik.Controller
{
    public class UARTCommand
    {
        /// <summary>
        /// Static, like _lenPosition and SupportUARTCommand, so each new instance overwrites it and
        /// all instances share the values loaded last.
        /// </summary>
        public static int _com;
        /// <summary>
        /// Per-instance framing bytes set by ReadConfig and written as the first two bytes of every
        /// packet.
        /// </summary>
        byte _attn;
        byte _addr;
        public static int _lenPosition;
        public static List<string> SupportUARTCommand;

        /// <summary>
        /// Returns the shared static list itself, so a caller that changes it changes it for every
        /// instance.
        /// </summary>
        public List<string> GetSupportCommands { get => SupportUARTCommand; }

        /// <summary>
        /// ReadConfig rethrows when the profile cannot be read, so construction fails in that case.
        /// </summary>
        public UARTCommand()
        {
            ReadConfig();
        }
        /// <summary>
        /// Returns a 256-byte buffer in which only the first sendCmdLen bytes are the packet. Most
        /// commands read value[0], so value needs at least one element even for a query.
        /// </summary>
        public byte[] PrepareUARTCommand(string cmdString, List<int> value, ref int sendCmdLen)
        {
            byte[] sendCmd = new byte[256];
            byte[] commandString = Encoding.ASCII.GetBytes(cmdString);

            byte cmd;
            byte datalen;
            byte[] data = new byte[value.Count];
            // Each int is cut to its low 8 bits, e.g. 300 becomes 44, and the data checksum is
            // computed over these truncated bytes.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)value[i];
            }

            sendCmdLen = 0;
            sendCmd[sendCmdLen++] = _attn;
            sendCmd[sendCmdLen++] = _addr;
            // One byte per character, so a three-letter name fills three bytes after attention and
            // address.
            foreach (byte _cmdString in commandString)
            {
                sendCmd[sendCmdLen++] = _cmdString;
            }
            NamedPipeServer.logger.LogEvent("cmdString ="+ cmdString);
            switch (cmdString)
            {
                case "BLI":
                    // A first value equal to '?' (63) selects the query form: length 0 and header
                    // checksum, with no data byte and no data checksum.
                    if (value[0] == Convert.ToInt32('?'))
                    {
                        datalen = 0;
                        sendCmd[sendCmdLen++] = 0;
                        // The header checksum covers every byte written so far, including the
                        // length byte just written.
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    }
                    else
                    {
                        cmd = (byte)value[0];
                        datalen = 1;
                        sendCmd[sendCmdLen++] = datalen;
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                        sendCmd[sendCmdLen++] = cmd;
                        // cmd and data[0] hold the same truncated value, so the data checksum
                        // matches the payload byte sent.
                        sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    }
                    break;

                case "LSC":
                    datalen = 1;
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = (byte)value[0];
                    sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    break;

                case "DLN":
                case "TOB":
                case "PIS":
                case "EMS":
                case "BZZ":
                    cmd = (byte)value[0];
                    datalen = 1;
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = cmd;
                    sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    break;

                // These names carry no payload: the frame ends with length 0 and the header
                // checksum, and value is not read.
                case "SWI":
                case "SWK":
                case "SNB":
                case "CNB":
                case "TYP":
                case "MAN":
                    datalen = 0;
                    sendCmd[sendCmdLen++] = 0;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    break;

                case "DL?":
                case "LL?":
                case "SY?":
                    datalen = 0;
                    sendCmd[sendCmdLen++] = 0;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    break;

                case "TCB":
                    datalen = (byte)data.Length;
                    NamedPipeServer.logger.LogEvent("datalen =" + datalen);
                    // One value sends one data byte; otherwise the first two values are sent, and
                    // value must then hold at least two elements.
                    if (data.Length == 1)
                    {
                        sendCmd[sendCmdLen++] = datalen;
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                        sendCmd[sendCmdLen++] = (byte)value[0];
                        sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    }
                    else
                    {
                         sendCmd[sendCmdLen++] = datalen;
                        sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                        sendCmd[sendCmdLen++] = (byte)value[0];
                        sendCmd[sendCmdLen++] = (byte)value[1];
                        sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    }
                    break;

                case "FUC":
                    cmd = (byte)value[0];
                    datalen = 1;
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = cmd;
                    sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    break;

                case "LED":
                case "LST":
                case "LSD":
                case "PTC":
                    cmd = (byte)value[0];
                    datalen = 1;
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = cmd;
                    sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    break;

                case "OSD":
                    cmd = (byte)value[0];
                    datalen = 1;
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    sendCmd[sendCmdLen++] = cmd;
                    sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    break;

                // Every value is sent; the length byte is the element count cast to byte.
                case "LSL":
                case "LSB":
                    datalen = (byte)data.Length;
                    sendCmd[sendCmdLen++] = datalen;
                    sendCmd[sendCmdLen++] = CalculateIHCHK(sendCmd, sendCmdLen);
                    foreach (byte _data in data)
                    {
                        sendCmd[sendCmdLen++] = _data;
                    }
                    sendCmd[sendCmdLen++] = CalculateIDCHK(data, datalen);
                    break;

                default:
                    // For a name not listed, null is returned while sendCmdLen still counts the
                    // header bytes already written, so callers must test for null.
                    sendCmd = null;
                    break;
            }

            return sendCmd;
        }

        /// <summary>
        /// 从MCU返回消息中，获取数据部分
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public byte[] ExtractDataFromUARTCommand(byte[] command)
        {
            // The length byte sits at _lenPosition and data starts two bytes later, skipping the
            // header checksum; with _lenPosition 5 and a length of 2, bytes 7 and 8 are returned.
            int len = command[_lenPosition];
            byte[] rcv = new byte[len];
            int j = 0;

            j = _lenPosition + 2;
            for (int i = 0; i < len; i++)
            {
                rcv[i] = command[j++];
                NamedPipeServer.logger.LogEvent("data " + i + " = " + rcv[i].ToString("X2"));
            }
            return rcv;
        }

        /// <summary>
        /// Starts at 0xFF and subtracts each byte with wrap-around modulo 256, e.g. 0x10 and 0x20
        /// give 0xCF, and 0x80 and 0x90 give 0xEF.
        /// </summary>
        byte CalculateIHCHK(byte[] sendCmd, int sendCmdLen)
        {
            byte ihchk;
            int i = 0;

            ihchk = 0xFF;
            for (; i < sendCmdLen; i++)
            {
                ihchk -= sendCmd[i];
            }
            ihchk &= 0xFF;
            return ihchk;
        }

        /// <summary>
        /// Uses the header checksum rule over the first datalen payload bytes; a length of 0
        /// returns 0xFF.
        /// </summary>
        byte CalculateIDCHK(byte[] data, byte datalen)
        {
            byte idchk;
            int i = 0;

            idchk = 0xFF;
            for (i = 0; i < datalen; i++)
            {
                idchk -= data[i];
            }
            return idchk;
        }

        /// <summary>
        /// 读取设定值
        /// 设定文件： 程序所在的目录\MxOsdProfile\MxOsdProfile[base board model name].json
        /// </summary>
        private void ReadConfig()
        {
            string jsonData = string.Empty;
            string baseBoardModelName = GetBaseBoardModelName();
            // The path is resolved against the current working directory, and the board identifier
            // sits between brackets in the file name.
            string profilePath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "MxOsdProfile", "MxOsdProfile[" + baseBoardModelName + "].json");
            try
            {
                jsonData = System.IO.File.ReadAllText(profilePath);
            }
            catch (Exception ex)
            {
                // The exception is logged to the console and rethrown unchanged, so no field is
                // set.
                Console.WriteLine(ex.Message);
                throw;
            }
            // Attn and Addr keep only their low 8 bits when cast to byte.
            PacketFormat pf = JsonConvert.DeserializeObject<PacketFormat>(jsonData);

            _com = pf.Com;
            _attn = (byte)pf.Attn;
            _addr = (byte)pf.Addr;
            _lenPosition = pf.LenIndex;
            // A fresh list replaces the shared one on each construction.
            SupportUARTCommand = new List<string>();
            foreach(string _command in pf.Command)
            {
                SupportUARTCommand.Add(_command);
            }
        }

        /// <summary>
        /// 获取主板Model Name
        /// </summary>
        /// <returns></returns>
        public string GetBaseBoardModelName()
        {
            // Queries WMI Win32_BaseBoard; if several boards are returned, the last one's value
            // wins.
            string retval = string.Empty;

            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_BaseBoard");
            using ManagementObjectCollection boards = searcher.Get();

            foreach (ManagementObject wmi in boards)
            {
                string[] configurationOption = (string[])wmi["ConfigOptions"];
                int configurationIndex = 1;     // "---X10H170E00-RT-----MS-V2.0:'Manufacturer::OEM Identifier'.
                // If the second ConfigOptions entry is shorter than 5 characters, the first entry
                // is used instead; ConfigOptions must hold at least two entries.
                if (configurationOption[1].Length < 5)
                    configurationIndex = 0;     //"---X10H170E00-RT-----MS-V2.0:'OEM Identifier'.
                // The first 10 characters form the identifier used in the profile file name, so
                // the chosen entry must be at least 10 characters long.
                retval = configurationOption[configurationIndex].Substring(0, 10);
                wmi.Dispose();
            }
            return retval;
        }
    }
}
