/*
 * Runs one panel touch-control command: clear both buffers, write the prepared bytes, pause 100
 * ms, then return a 256-byte buffer holding what a single read received, zero-filled after it.
 */
using System.IO.Ports;
using System.Threading;

namespace TorreVik.Controller
{
    public class PanelTouchControl : AbstractOSDOperation
    {
        public PanelTouchControl(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            Serial = serialPort;
            SendCmd = sendCmd;
            SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
        }

        public override byte[] QueryDataFromMCU()
        {
            Serial.DiscardInBuffer();
            Serial.DiscardOutBuffer();
            // Clearing comes before the write so only bytes that answer this command are read.
            SendCommandToMCU();
            Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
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
