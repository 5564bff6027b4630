/*
 * Maps a three-letter message type to the operation that will talk to the MCU, handing it the
 * serial port and the already prepared command bytes. A new operation is built on each call,
 * several types share one class, and the result becomes the server's current operation before it
 * queries the MCU.
 */
using System;
using System.IO.Ports;

namespace TorreVik.Controller
{
    public class OSDOperationFactory
    {
        public OSDOperationFactory(SerialPort serial, byte[] sendCmd, int sendCmdLen)
        {
            _serial = serial;
            _sendCmd = sendCmd;
            _sendCmdLen = sendCmdLen;
        }

        public IMCUData GenerateOSDOperation(string messageType)
        {
            switch (messageType)
            {
                // BLI, TOB and BZZ share BrightnessSetting, and the seven panel codes below share
                // PanelInformation, which sends without clearing buffers and waits 1 s.
                case "BLI":
                case "TOB":
                case "BZZ":

                    return new BrightnessSetting(_serial, _sendCmd, _sendCmdLen);

                case "LSC":

                    return new LightSensorModeSetting(_serial, _sendCmd, _sendCmdLen);
                case "PIS":
                case "SWI":
                case "SWK":
                case "SNB":
                case "CNB":
                case "TYP":
                case "MAN":

                    return new PanelInformation(_serial, _sendCmd, _sendCmdLen);
                case "DLN":
                case "DL?":
                case "EMS":

                    // Only the ECDIS operation receives the type itself, since one class serves
                    // all three steps and picks one by it.
                    return new ECDISPackageDownload(_serial, _sendCmd, _sendCmdLen, messageType);
                case "TCB":

                    return new TouchControlButton(_serial, _sendCmd, _sendCmdLen);
                case "FUN":

                    // FUN maps to TouchKeyFunction, which only reads; the serial key handler
                    // creates it with a null command.
                    return new TouchKeyFunction(_serial, _sendCmd, _sendCmdLen);
                case "FUC":

                    return new FunctionButton(_serial, _sendCmd, _sendCmdLen);
                case "PTC":

                    return new PanelTouchControl(_serial, _sendCmd, _sendCmdLen);
                case "OSD":

                    return new OSDConfig(_serial, _sendCmd, _sendCmdLen);
                case "SY?":

                    return new SystemStatus(_serial, _sendCmd, _sendCmdLen);
                case "LED":

                    return new LEDStatus(_serial, _sendCmd, _sendCmdLen);
                case "LL?":

                    return new LightSensorLevelValue(_serial, _sendCmd, _sendCmdLen);
                case "LSL":

                    return new LightSensorLevelLimit(_serial, _sendCmd, _sendCmdLen);
                case "LSB":

                    return new LightSensorLevelBrightness(_serial, _sendCmd, _sendCmdLen);
                case "LST":

                    return new LightSensorLevelHoldTime(_serial, _sendCmd, _sendCmdLen);
                case "LSD":

                    return new LightSensorRawData(_serial, _sendCmd, _sendCmdLen);
                default:
                    // Unknown types throw a plain Exception; the pipe server catches it, logs it
                    // and restarts without replying.
                    throw new Exception();
            }
        }

        private SerialPort _serial;
        private byte[] _sendCmd;
        private int _sendCmdLen;
    }
}
