/*
 * Reads whatever the MCU has sent without writing anything, returning it in a 256-byte buffer; the
 * serial key handler uses it to look for the FUN marker, so its command may be null.
 */
using System.IO.Ports;

namespace TorreVik.Controller
{
    public class TouchKeyFunction : AbstractOSDOperation
    {
        public TouchKeyFunction(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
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
