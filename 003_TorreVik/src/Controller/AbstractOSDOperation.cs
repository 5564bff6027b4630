/*
 * Common base for the serial operations: subclasses set the port, command bytes and length, then
 * return the MCU's raw reply from QueryDataFromMCU.
 */
using System.IO.Ports;

namespace TorreVik.Controller
{
    public abstract partial class AbstractOSDOperation : IMCUData
    {
        protected SerialPort Serial;
        protected byte[] SendCmd;
        protected int SendCmdLen;
        protected string CmdString;
        public abstract byte[] QueryDataFromMCU();
        public abstract void ProcessDataFromMCU();
    }
}
