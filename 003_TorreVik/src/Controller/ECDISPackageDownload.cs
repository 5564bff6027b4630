/*
 * Runs one of three ECDIS steps, chosen by the command code given at construction: a mode select,
 * a count query, or a full download. The download asks for an entry count with DL?, fetches each
 * entry with DLN by index, joins the payloads into one text and writes it to a file named after
 * the base board model. Every step writes SendCmd, sleeps and reads a 256-byte reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace TorreVik.Controller
{
    public class ECDISPackageDownload : AbstractOSDOperation
    {
        public ECDISPackageDownload(SerialPort serial, byte[] sendCmd, int sendCmdLen, string cmdString)
        {
            Serial = serial;
            SendCmd = sendCmd;
            SendCmdLen = sendCmdLen;
            CmdString = cmdString;
        }

        public override void ProcessDataFromMCU()
        {
        }

        /// <summary>
        /// Sends whatever SendCmd holds, so the DLN loop reuses it; discards stale input first,
        /// then waits 500 ms.
        /// </summary>
        private byte[] QueryECDISRGBCount()
        {
            Serial.DiscardInBuffer();
            SendCommandToMCU();
            Thread.Sleep(500);

            return ReceiveResponseDataFromMCU();
        }

        private byte[] SelectECDISMode()
        {
            Serial.DiscardInBuffer();
            SendCommandToMCU();
            Thread.Sleep(1000);

            return ReceiveResponseDataFromMCU();
        }

        private byte[] DownloadECDISPackage()
        {
            UARTCommand uartCommand = new UARTCommand();
            int uartCommandLength = 0;
            List<int> parameters = new List<int>() { 0 };
            // The command passed at construction is replaced here: DL? with the single parameter 0
            // comes first, to learn the count.
            SendCmd = uartCommand.PrepareUARTCommand("DL?", parameters, ref uartCommandLength);
            SendCmdLen = uartCommandLength;
            byte[] ecdisCount = QueryECDISRGBCount();
            // Only the first extracted byte is used, so the count is 0 to 255; with 0 the loop is
            // skipped and an empty file is written if none exists.
            int ecdisRGBCount = uartCommand.ExtractDataFromUARTCommand(ecdisCount)[0];
            string savePath = uartCommand.GetBaseBoardModelName() + "_RGB_FILE.txt";
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();
            string buffer = string.Empty;

            for (int i = 0; i < ecdisRGBCount; i++)
            {
                // The count is at most 255, so indices 0 to 254 pass through the byte cast
                // unchanged.
                List<int> dlnParameters = new List<int>() { (byte)i };
                SendCmd = uartCommand.PrepareUARTCommand("DLN", dlnParameters, ref uartCommandLength);
                SendCmdLen = uartCommandLength;
                byte[] ecdisDLN = QueryECDISRGBCount();
                byte[] ecdisData = uartCommand.ExtractDataFromUARTCommand(ecdisDLN);
                // Drops the first two characters of each entry before appending it; a shorter
                // entry adds nothing.
                buffer += asciiEncoding.GetString(ecdisData, 0, ecdisData.Length).Substring(Math.Min(2, ecdisData.Length));
            }

            NamedPipeServer.logger.LogEvent("path =" + savePath);
            // An existing file with this name is kept as is, and the newly fetched data is then
            // not saved; the path is relative, so it resolves against the current directory.
            if (!File.Exists(savePath))
            {
                File.WriteAllText(savePath, buffer);
            }
            // The DL? count reply is returned, not the downloaded text.
            return ecdisCount;
        }

        public override byte[] QueryDataFromMCU()
        {
            switch (CmdString)
            {
                case "EMS":
                    {
                        return SelectECDISMode();
                    }
                case "DLN":
                    {
                        return DownloadECDISPackage();
                    }
                case "DL?":
                    {
                        return QueryECDISRGBCount();
                    }
                default:
                    {
                        // Any other code gives null, which the pipe server treats as no reply to
                        // send.
                        return null;
                    }
            }
        }

        private void SendCommandToMCU()
        {
            Serial.Write(SendCmd, 0, SendCmdLen);
        }

        private byte[] ReceiveResponseDataFromMCU()
        {
            byte[] tmp = new byte[256];
            Serial.Read(tmp, 0, 256);
            return tmp;
        }
    }
}
