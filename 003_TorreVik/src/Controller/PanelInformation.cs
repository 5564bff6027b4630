/*
 * Sends one panel-information command and returns the raw reply after a 1 s wait; the serial
 * buffers are not cleared, so bytes already waiting are read along with the reply.
 */
using System.IO.Ports;
using System.Threading;

namespace TorreVik.Controller
{
    public class PanelInformation : AbstractOSDOperation
    {
        public PanelInformation(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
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
            SendCommandToMCU();
            Thread.Sleep(1000);
            return ReceiveResponseDataFromMCU();
        }

        private void SendCommandToMCU()
        {
            Serial.Write(SendCmd, 0, SendCmdLen);
        }

        private byte[] ReceiveResponseDataFromMCU()
        {
            byte[] tmp = new byte[256];
            // Unfilled slots stay zero.
            Serial.Read(tmp, 0, 256);
            return tmp;
        }
    }
}
