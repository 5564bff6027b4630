/*
 * Sends a touch-control-button command and returns the reply, reshaping it when the command is 10
 * bytes long: one byte is dropped and the byte at _lenPosition is set to 1.
 */
using System.IO.Ports;
using System.Threading;

namespace TorreVik.Controller
{
    public class TouchControlButton : AbstractOSDOperation
    {
        public TouchControlButton(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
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
            byte[] receiveData, adjustData = new byte[256];

            Serial.DiscardInBuffer();
            Serial.DiscardOutBuffer();
            SendCommandToMCU();
            Thread.Sleep(100);

            receiveData = ReceiveResponseDataFromMCU();

            if (SendCmdLen == 10)
            {
                // The dropped byte sits two places after _lenPosition; every later byte moves one
                // slot left and the last slot stays zero.
                int position = UARTCommand._lenPosition + 2;
                int positionAdjustData = 0;
                for (int indexReceiveData = 0; indexReceiveData < receiveData.Length; indexReceiveData++)
                {
                    if (indexReceiveData == position)
                    {
                        indexReceiveData++;
                        // Example with _lenPosition 3: reply r0..r255 becomes r0 r1 r2 r3 r4 r6 r7
                        // ... r255 0, and then slot 3 is set to 1.
                        adjustData[positionAdjustData++] = receiveData[indexReceiveData];
                    }
                    else
                        adjustData[positionAdjustData++] = receiveData[indexReceiveData];
                }
                adjustData[UARTCommand._lenPosition] = 0X01;
                return adjustData;
            }
            return receiveData;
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
