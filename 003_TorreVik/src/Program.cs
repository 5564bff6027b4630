using System.Runtime.InteropServices;
using System.Threading;
using TorreVik.Controller;

namespace TorreVik
{
    /// <summary>
    /// The TorreVik service: serves the pipe "TorreVik" until Ctrl+C or SIGTERM, then closes the
    /// serial line and the touch-key helper.
    /// </summary>
    class Program
    {
        static void Main()
        {
            using ManualResetEvent stopped = new ManualResetEvent(false);
            using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, signal => { signal.Cancel = true; stopped.Set(); });
            using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => { signal.Cancel = true; stopped.Set(); });

            NamedPipeServer server = new NamedPipeServer("TorreVik");
            server.BeginCommunication();
            stopped.WaitOne();

            server.CloseTouchUI();
        }
    }
}
