/*
 * Skeleton for a server that bridges a client and the MCU: it keeps the serial port and the
 * current operation, and subclasses turn incoming messages into commands and replies back into
 * messages.
 */
namespace TorreVik.Controller
{
    using Entity;
    using System;
    using System.IO.Ports;

    public abstract class AbstractServer
    {
        public SerialPort Serial { get; set; }
        public IMCUData MCUData { get; set; }
        protected abstract void AcceptConnection(IAsyncResult result);
        protected abstract void ConvertCommandToMsg(byte[] command);
        protected abstract void ConvertMsgToCommand(string message);
        protected abstract void CreateServer();
        protected abstract void SendMsgToUtility();
        protected abstract void WaitForConnection();
    }
}
