/*
 * Bridges a local named-pipe client and the MCU on a COM port at 9600 baud, 8N1. A JSON request
 * arrives on a single-instance pipe, becomes a UART command run by an operation the factory picks,
 * and the reply goes back on the same pipe before it is closed and a fresh server waits again.
 * _requestMsgType carries the request type from ConvertMsgToCommand to ConvertCommandToMsg, so
 * they must run in that order. When FUN is supported, a serial DataReceived handler also watches
 * for the on-board function key and wakes a touch helper over another pipe.
 */
namespace TorreVik.Controller
{
    using Entity;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.IO.Pipes;
    using System.IO.Ports;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using static Entity.Message;

    public class NamedPipeServer : AbstractServer
    {
        private string _pipeName;
        private NamedPipeServerStream _npServer;
        private Message _recvMessage;
        private UARTCommand _uartCommand;
        private string _requestMsgType;
        /// <summary>
        /// One static logger writes to Log.txt relative to the current directory; other classes,
        /// such as the ECDIS download, log through it too.
        /// </summary>
        public static Logger logger = new Logger("Log.txt");

        public NamedPipeServer(string pipeName)
        {
            _pipeName = pipeName;
            _uartCommand = new UARTCommand();
            Serial = new SerialPort(string.Concat("COM", UARTCommand._com.ToString()), 9600, Parity.None, 8, StopBits.One);

            Serial.Open();
        }

        /// <summary>
        /// Closes the serial port first, then asks the touch helper over the touchKeyUI pipe to
        /// close; if no helper answers within 3 s, nothing is sent.
        /// </summary>
        public void CloseTouchUI()
        {
            Serial.DiscardInBuffer();
            Serial.DiscardOutBuffer();
            Serial.Close();

            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream("touchKeyUI"))
            {
                bool isConnected = false;
                try
                {
                    pipeClient.Connect(3000); // maximum wait 3 seconds  
                    isConnected = true;
                }
                catch (TimeoutException)
                {
                }

                if (isConnected)
                {
                    StreamReader sr = new StreamReader(pipeClient);
                    StreamWriter sw = new StreamWriter(pipeClient);

                    // write a single line  
                    sw.WriteLine("Close");
                    sw.Flush(); // Send   
                    var response = sr.ReadLine(); // the response  
                    logger.LogEvent("Response: " + response);
                }
                pipeClient.Close();
            }
        }

        /// <summary>
        /// Replaces the port with a new, freshly opened object; handlers added to the old object do
        /// not carry over.
        /// </summary>
        private void CloseSerialDataReceived()
        {
            Serial.DiscardInBuffer();
            Serial.DiscardOutBuffer();
            Serial.Close();
            Serial = new SerialPort(string.Concat("COM", UARTCommand._com.ToString()), 9600, Parity.None, 8, StopBits.One);
            Serial.Open();
        }

        public void BeginCommunication()
        {
            logger.LogEvent("BeginCommunication");
            if (UARTCommand.SupportUARTCommand.Contains("FUN"))
            {
                logger.LogEvent("UARTCommand._supportUARTCommand.Contains(FUN)");
                // The handler goes on whatever Serial currently is; since AcceptConnection swaps
                // in a new port each time, each port object gets one subscription.
                Serial.DataReceived += Serial_DataReceived;
            }
            // Each round builds a new pipe server and waits asynchronously; AcceptConnection then
            // runs on another thread when a client connects.
            CreateServer();
            WaitForConnection();
        }

        protected override void AcceptConnection(IAsyncResult result)
        {
            if (UARTCommand.SupportUARTCommand.Contains("FUN"))
            {
                // The swapped-in port has no DataReceived handler while this request runs, so the
                // key handler cannot read bytes meant for this reply.
                CloseSerialDataReceived();
            }
            string recvMsg = string.Empty;
            try
            {
                byte[] send;
                _npServer = (NamedPipeServerStream)result.AsyncState;

                _npServer.EndWaitForConnection(result);

                byte[] bytes = new byte[512];
                // Only one read of up to 512 bytes is made, so no more than that much of a request
                // is parsed.
                _npServer.Read(bytes, 0, 512);
                recvMsg = Encoding.UTF8.GetString(bytes, 0, bytes.Length); // byte[]-> string

                // The whole 512-byte buffer was decoded, so unused zero bytes became NUL
                // characters; they are removed before JSON parsing, e.g. a 27-byte request leaves
                // 485 NULs, all stripped.
                ConvertMsgToCommand(recvMsg.Replace(Convert.ToChar(0).ToString(), ""));
                send = MCUData.QueryDataFromMCU();

                // A null reply, which the ECDIS operation gives for an unknown step, means nothing
                // is written back before the pipe closes.
                if (send != null)
                {
                    ConvertCommandToMsg(send);
                    MCUData.ProcessDataFromMCU();
                    SendMsgToUtility();
                }

                _npServer.Close();
                _npServer = null;
                // Closing and restarting serves exactly one request per connection; the next
                // client gets a new server instance.
                BeginCommunication();
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON or an unknown type thrown by the factory, is
                // logged and the server restarts, so that client gets no reply.
                logger.LogEvent(ex.Message);
                _npServer.Close();
                _npServer = null;
                BeginCommunication();
            }
        }

        protected override void ConvertCommandToMsg(byte[] command)
        {
            byte[] recvValue = _uartCommand.ExtractDataFromUARTCommand(command);
            _recvMessage = new Message();
            _recvMessage.Direction = MSG_DIRECTION.TO_CLIENT;
            _recvMessage.Type = _requestMsgType;
            _recvMessage.Data = recvValue;

            // One extracted byte marks the reply as INTEGER; any other length, including zero,
            // marks it as STRING.
            if (recvValue.Length == 1)
                _recvMessage.Format = (int)MSG_Format.INTEGER;
            else
                _recvMessage.Format = (int)MSG_Format.STRING;
        }

        protected override void ConvertMsgToCommand(string message)
        {
            Message reqMessage;
            byte[] sendCmd;
            int sendCmdLen = 0;

            //deseriliaze message string
            reqMessage = JsonConvert.DeserializeObject<Message>(message);
            _requestMsgType = reqMessage.Type;

            //convert message to command
            sendCmd = _uartCommand.PrepareUARTCommand(reqMessage.Type, reqMessage.Value, ref sendCmdLen);

            // The factory gets the current Serial, which AcceptConnection has just replaced when
            // FUN is supported.
            OSDOperationFactory osdOpFactory = new OSDOperationFactory(Serial, sendCmd, sendCmdLen);
            MCUData = osdOpFactory.GenerateOSDOperation(reqMessage.Type);
        }

        protected override void CreateServer()
        {
            _npServer = new NamedPipeServerStream(this._pipeName, //服務名
                                                  PipeDirection.InOut,
                                                  1,
                                                  PipeTransmissionMode.Byte,
                                                  PipeOptions.Asynchronous);
        }

        protected override void SendMsgToUtility()
        {
            byte[] bytes;

            // INTEGER replies go out as a 4-byte int taken from the first data byte; the message
            // itself is not sent as JSON.
            if (_recvMessage.Format == (int)Message.MSG_Format.INTEGER)
                bytes = BitConverter.GetBytes((int)_recvMessage.Data[0]);
            else
                bytes = _recvMessage.Data;

            // Example of an INTEGER reply: data {0x2A} is written as 2A 00 00 00 on a
            // little-endian machine, while a STRING reply writes the data bytes unchanged.
            IAsyncResult result = _npServer.BeginWrite(bytes, 0, bytes.Length, null, null);

            // Waits for the write to finish so the pipe is not closed while data is still being
            // sent; EndWrite then raises a write error.
            while (result.IsCompleted == false)
            {
                //A little pause 
                Thread.Sleep(1);
            }
            _npServer.EndWrite(result);
        }

        protected override void WaitForConnection()
        {
            _npServer.BeginWaitForConnection(new AsyncCallback(AcceptConnection), _npServer);
        }

        /// <summary>
        /// Runs on the serial port's event thread whenever bytes arrive; it reads them with a
        /// command-less operation and checks for the FUN marker.
        /// </summary>
        public void Serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            logger.LogEvent("Serial_DataReceived Start");
            OSDOperationFactory osdOpFactory = new OSDOperationFactory(Serial, null, 0);
            //check on board button "FUNC" keypad pressed or not
            MCUData = osdOpFactory.GenerateOSDOperation("FUN");
            byte[] recvPacket = MCUData.QueryDataFromMCU();
            string recvData;

            if (recvPacket != null)
            {
                // Three ASCII characters from offset 2 form the marker, so a reply with F, U and N
                // at bytes 2, 3 and 4 starts the helper.
                recvData = Encoding.ASCII.GetString(recvPacket, 2, 3);
            }
            else
            {
                logger.LogEvent("null: QueryDataFromMCU");
                return;
            }
            logger.LogEvent("recvData  = " + recvData);
            if (recvData.Equals("FUN"))
            {
                // The helper is started first, and the notification then goes out on a background
                // worker so this handler does not wait up to 3 s for the pipe.
                StartFuncButtonTouchUtility();

                using (BackgroundWorker pipeClientWaiting = new BackgroundWorker())
                {
                    pipeClientWaiting.DoWork += NamePipeWaiting_DoWork;
                    pipeClientWaiting.WorkerReportsProgress = true;
                    pipeClientWaiting.RunWorkerAsync();
                }
            }
            logger.LogEvent("Serial_DataReceived End");
        }

        /// <summary>
        /// Sends FUN as one line to the touchKeyUI pipe on the local machine and logs the
        /// single-line answer; a 3 s connect timeout skips the send.
        /// </summary>
        private void NamePipeWaiting_DoWork(object sender, DoWorkEventArgs e)
        {
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream("touchKeyUI"))
            {
                bool isConnected = false;
                try
                {
                    pipeClient.Connect(3000); // maximum wait 3 seconds  
                    isConnected = true;
                }
                catch (TimeoutException)
                {
                }

                if (isConnected)
                {
                    StreamReader sr = new StreamReader(pipeClient);
                    StreamWriter sw = new StreamWriter(pipeClient);

                    // write a single line  
                    sw.WriteLine("FUN");
                    sw.Flush(); // Send   
                    var response = sr.ReadLine(); // the response  
                    logger.LogEvent("Response: " + response);
                }
                pipeClient.Close();
            }
        }

        /// <summary>
        /// Starts the helper through its scheduled task, at most three times, until a process with
        /// that name exists; this blocks until it appears or the tries are used up.
        /// </summary>
        void StartFuncButtonTouchUtility()
        {
            string uiName = Path.GetFileNameWithoutExtension("./FuncButtonTouch.exe");
            for (int attempt = 0; attempt < 3; attempt++)
            {
                if (Process.GetProcessesByName(uiName).Count() == 0)
                {
                    logger.LogEvent("Process [FuncButtonTouch] Not Found");
                    logger.LogEvent("Start [FuncButtonTouch]");
                    try
                    {
                        // Runs the scheduled task named FuncButtonTouch with no window; the task's
                        // own settings decide what gets launched.
                        using var schtasks = new Process
                        {
                            StartInfo =
                            {
                                RedirectStandardOutput = true,
                                FileName = "C:\\Windows\\System32\\schtasks.exe",
                                Arguments = "/Run /TN FuncButtonTouch",
                                RedirectStandardInput = true,
                                UseShellExecute = false,
                                CreateNoWindow = true,
                                WindowStyle = ProcessWindowStyle.Hidden
                            }
                        };
                        schtasks.Start(); //Start UI
                        // Gives the task one second to bring the process up before the next check;
                        // a start failure is logged and the next try still runs.
                        Thread.Sleep(1000);
                    }
                    catch (Exception e) 
                    {
                        Console.WriteLine(e.Message);
                        logger.LogEvent("Fail to start FuncButtonTouch.exe");
                    }
                } 
                else
                    break;
            }
        }
    }
}
