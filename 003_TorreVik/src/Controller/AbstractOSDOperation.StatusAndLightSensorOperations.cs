/*
 * Eight operation classes share one request/reply routine against a microcontroller on a serial
 * port. Each is built from an already-configured SerialPort plus a pre-built command buffer and
 * its length, and none of them parses anything. QueryDataFromMCU discards both port buffers,
 * writes the command, waits a fixed 100 ms and then reads into a fresh 256-byte array, which is
 * returned raw to the caller. The classes differ only in name, so the command bytes supplied by
 * the caller decide what is actually asked.
 */
using System.IO.Ports;

namespace TorreVik.Controller
{
    public abstract partial class AbstractOSDOperation
    {
        /// <summary>
        /// Every operation instance carries its own pair, starting as a null buffer and a zero
        /// length; none of the classes below assign them.
        /// </summary>
        public byte[] ReceiveDataBuf { get; set; } = null;
        public int ReceiveDataLen { get; set; } = 0;
    }

    /// <summary>
    /// Asks the MCU whatever the supplied command encodes and hands back the raw reply, with no
    /// decoding of its own.
    /// </summary>
    public class PanelIndexSelect : AbstractOSDOperation
    {
        /// <summary>
        /// Only references are stored, so later changes to the caller's array change what is sent;
        /// the port must already be open, or Write throws InvalidOperationException.
        /// </summary>
        public PanelIndexSelect(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        /// <summary>
        /// Does nothing, so the reply is available only as the return value of QueryDataFromMCU.
        /// </summary>
        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            // Clearing both directions first keeps bytes left over from an earlier exchange from
            // being read as this command's answer.
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            // The fixed pause gives the MCU time to reply; Read afterwards returns whatever has
            // arrived by then, even a partial reply.
            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            // Only the first SendCmdLen bytes are written, for example 6 of an 8-byte array; a
            // length larger than the array makes Write throw ArgumentException.
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            // A new array is zero-filled, so any bytes Read does not fill stay 0 in the returned
            // buffer.
            byte[] ReceiveComMCU = new byte[256];

            // Read returns once at least one byte is available, so fewer than 256 may be filled;
            // the count is not kept, and if nothing arrives within the port's ReadTimeout a
            // TimeoutException leaves QueryDataFromMCU uncaught.
            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }

    }

    /// <summary>
    /// Same clear, write, wait and read sequence as above; only the command bytes given to the
    /// constructor select the request.
    /// </summary>
    public class SystemStatus : AbstractOSDOperation
    {
        public SystemStatus(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        /// <summary>
        /// Sending and reading happen on the caller's thread, which blocks for at least the 100 ms
        /// pause plus any read wait.
        /// </summary>
        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }

    /// <summary>
    /// Same sequence; the returned array is always 256 bytes long whatever the MCU sent.
    /// </summary>
    public class LEDStatus : AbstractOSDOperation
    {
        public LEDStatus(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }

    /// <summary>
    /// Same sequence; any interpretation of the returned level bytes is left to the caller.
    /// </summary>
    public class LightSensorLevelValue : AbstractOSDOperation
    {
        public LightSensorLevelValue(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            // Two queries issued back to back each pay this pause, so a batch of all eight
            // operations takes at least 800 ms.
            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }

    /// <summary>
    /// Same sequence; limit bytes come back unparsed in the 256-byte buffer.
    /// </summary>
    public class LightSensorLevelLimit : AbstractOSDOperation
    {
        public LightSensorLevelLimit(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }

    /// <summary>
    /// Same sequence; brightness data is returned raw.
    /// </summary>
    public class LightSensorLevelBrightness : AbstractOSDOperation
    {
        public LightSensorLevelBrightness(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }

    /// <summary>
    /// Same sequence; hold-time data is returned raw.
    /// </summary>
    public class LightSensorLevelHoldTime : AbstractOSDOperation
    {
        public LightSensorLevelHoldTime(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }

    /// <summary>
    /// Same sequence; raw sensor bytes are returned as read, with zero padding after the last
    /// received byte.
    /// </summary>
    public class LightSensorRawData : AbstractOSDOperation
    {
        public LightSensorRawData(SerialPort serialPort, byte[] sendCmd, int sendCmdLen)
        {
            this.Serial = serialPort;
            this.SendCmd = sendCmd;
            this.SendCmdLen = sendCmdLen;
        }

        public override void ProcessDataFromMCU()
        {
            // empty
        }

        public override byte[] QueryDataFromMCU()
        {
            this.Serial.DiscardInBuffer();
            this.Serial.DiscardOutBuffer();

            SendCommandToMCU();

            System.Threading.Thread.Sleep(100);

            return ReceiveResponseDataFromMCU();
        }

        void SendCommandToMCU()
        {
            this.Serial.Write(this.SendCmd, 0, this.SendCmdLen);
        }

        byte[] ReceiveResponseDataFromMCU()
        {
            byte[] ReceiveComMCU = new byte[256];

            // As in the other classes, a timeout here propagates as an exception rather than
            // yielding an empty buffer.
            this.Serial.Read(ReceiveComMCU, 0, 256); 
            return ReceiveComMCU;
        }
    }
}
