/*
 * Opens one serial port when constructed and exposes get/set pairs for MCU settings, each a single
 * exchange through SendAndReceive. Getters send '?' as the only value and copy the first reply
 * byte into a ref int, or hand the whole extracted reply out; setters send the given numbers and
 * return only the status. Each public call returns 0 on success and -1 on any failure, with
 * exceptions inside the exchange caught. Calls are expected after construction and before Close.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace TorreVik.Controller
{
    public class MxOSDController
    {
        private SerialPort _serial;
        private UARTCommand _uart;

        public MxOSDController()
        {
            _uart = new UARTCommand();
            // The port name is "COM" plus UARTCommand._com, e.g. 3 gives "COM3"; the line is 9600
            // baud, 8 data bits, no parity, one stop bit.
            _serial = new SerialPort("COM" + UARTCommand._com, 9600, Parity.None, 8, StopBits.One);

            _serial.ReadTimeout = 1000;
            _serial.WriteTimeout = 1000;
            // Open throws if the port is missing or busy, and nothing here catches it, so
            // construction itself fails.
            _serial.Open();
        }

        /// <summary>
        /// Builds the frame with UARTCommand, writes it, waits 100 ms, reads up to 256 bytes and
        /// extracts the payload; returns 0 only when a non-empty payload came back, otherwise -1
        /// with response left null.
        /// </summary>
        private int SendAndReceive(string command, List<int> values, out byte[] response)
        {
            response = null;

            try
            {
                int cmdLength = 0;
                byte[] cmd = _uart.PrepareUARTCommand(command, values, ref cmdLength);


                // A command that cannot be built stops here, before anything touches the port.
                if (cmd == null)
                {
                    return -1;
                }

                // Only incoming bytes are discarded, so stale replies are dropped before the
                // write.
                _serial.DiscardInBuffer();

                _serial.Write(cmd, 0, cmdLength);

                System.Threading.Thread.Sleep(100);

                byte[] buffer = new byte[256];

                int bytesRead = _serial.Read(buffer, 0, buffer.Length);

                if (bytesRead <= 0)
                {
                    return -1;
                }

                // The whole 256-byte buffer is passed on, not just bytesRead bytes, so unfilled
                // zero bytes reach the extractor too.
                response = _uart.ExtractDataFromUARTCommand(buffer);

                if (response == null || response.Length == 0)
                {
                    return -1;
                }

                return 0;
            }
            catch
            {
                // Timeouts, a closed port and errors from UARTCommand all end here as -1,
                // indistinguishable from an empty reply.
                return -1;
            }
        }

        // getting data from mxOSD.
        public int MxGetBrightnessValue(ref int value)
        {
            byte[] response;

            // The char '?' converts implicitly to the int 63 in the value list.
            var result = SendAndReceive("BLI", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                // One byte is copied, so value is always 0 to 255; on failure the caller's value
                // is left unchanged.
                value = response[0];
                return 0;
            }

            return -1;
        }

        public int MxSetBrightnessValue(int value)
        {
            byte[]? response;
            // Success depends on the MCU replying with a non-empty payload; the payload itself is
            // dropped.
            return SendAndReceive("BLI", new List<int> { value}, out response);
        }

        public int MxGetLightSensorControl(ref int value)
        {
            byte[] response;

            var result = SendAndReceive("LSC", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                value = response[0];
                return 0;
            }

            return -1;
        }
        public int MxSetLightSensorControl(int value)
        {
            byte[]? response;
            return SendAndReceive("LSC", new List<int> { value }, out response);
        }

        public int MxGetPanelTouchControl(ref int value)
        {
            byte[] response;

            var result = SendAndReceive("PTC", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                value = response[0];
                return 0;
            }

            return -1;
        }

        public int MxSetPanelTouchControl(int value)
        {
            byte[]? response;
            return SendAndReceive("PTC", new List<int> { value }, out response);
        }

        public int MxGetOSDConfig(ref int value)
        {
            byte[] response;

            var result = SendAndReceive("OSD", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                value = response[0];
                return 0;
            }

            return -1;
        }

        public int MxSetOSDConfig(int value)
        {
            byte[]? response;
            return SendAndReceive("OSD", new List<int> { value }, out response);
        }

        public int MxGetLEDStatus(ref int value)
        {
            byte[] response;

            var result = SendAndReceive("LED", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                value = response[0];
                return 0;
            }

            return -1;
        }

        public int MxSetLEDStatus(int value)
        {
            byte[]? response;
            return SendAndReceive("LED", new List<int> { value }, out response);
        }

        /// <summary>
        /// MCU response 1 byte length that responce level.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int MxGetLSLValue(ref int value)
        {
            byte[] response;

            // Unlike the other commands, the command name itself ends in '?'.
            var result = SendAndReceive("LL?", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                value = response[0];
                return 0;
            }

            return -1;
        }

        public int MxGetSystemStatus(out byte[] response)
        {
            // The whole extracted payload is returned, so the caller must know its layout.
            return SendAndReceive("SY?", new List<int> { '?' }, out response);
        }

        public int MxGetLSLLimit(out byte[] response)
        {
            return SendAndReceive("LSL", new List<int> { '?' }, out response);
        }

        public int MxSetLSLLimit(int level, int threshold)
        {
            byte[]? response;
            // Level is decremented and threshold split high byte first: level 3, threshold 700
            // sends {2, 2, 188}, since 700 >> 8 = 2 and 700 & 0xFF = 188.
            return SendAndReceive("LSL", new List<int> { level - 1, threshold >> 8, threshold & 0xFF}, out response);
        }

        public int MxGetLSLandBrightness(out byte[] response)
        {
            return SendAndReceive("LSB", new List<int> { '?' }, out response);
        }

        public int MxSetLSLandBrightness(int level, int brightness)
        {
            byte[]? response;
            // Brightness goes as one value, so level 1 with brightness 80 sends {0, 80}.
            return SendAndReceive("LSB", new List<int> { level - 1, brightness}, out response);
        }

        public int MxGetLSLHoldTime(ref int value)
        {
            byte[] response;

            var result = SendAndReceive("LST", new List<int> { '?' }, out response);

            if (result == 0 && response != null && response.Length > 0)
            {
                value = response[0];
                return 0;
            }

            return -1;
        }

        public int MxSetLSLHoldTime(int value)
        {
            byte[]? response;
            return SendAndReceive("LST", new List<int> { value }, out response);
        }

        public int MxGetLSRawData(out byte[] response)
        {
            return SendAndReceive("LSD", new List<int> { '?' }, out response);
        }

         public int MxGetPanelIndexSelect(out byte[] response)
        {
            return SendAndReceive("PIS", new List<int> { '?' }, out response);
        }

        

        public void Close()
        {
            // A second call, or a call after a failed Open, does nothing.
            if (_serial != null && _serial.IsOpen)
            {
                _serial.Close();
            }
        }
    }
}
