using System.IO;
using System.Threading;
using Xunit;

namespace PanelCtl.Tests
{
    /// <summary>
    /// PanelMcu, the touch-key helper stand-in and the TorreVik service, started in the service's
    /// output directory as the README starts them.
    /// </summary>
    public class ServicePanel : PanelMcuFixture
    {
        public Started Helper { get; }
        public Started Service { get; }

        public ServicePanel() : base("003_TorreVik")
        {
            Helper = new Started(Path.Combine(Panel.OutputOf("stubs/FuncButtonTouch"), "FuncButtonTouch"), Directory, "FuncButtonTouch:");
            // With no ready line, Started returns at once; the helper has already been waited for,
            // and service readiness is left to the request below.
            Service = new Started(Path.Combine(Directory, "TorreVik"), Directory, null);
            // Answered once the service serves its pipe, with the serial line open.
            Send("SY?", '?');
        }

        /// <summary>
        /// Sends one request with PipeClient and gives the reply bytes it prints.
        /// </summary>
        public string Send(string type, params int[] values)
        {
            // Values are joined as JSON numbers, so a char argument arrives as its code:
            // Send("BLI", '?') builds {"Type":"BLI","Value":[63]}.
            string request = "{\"Type\":\"" + type + "\",\"Value\":[" + string.Join(",", values) + "]}";
            // Trim drops the newline PipeClient prints, so an empty reply compares equal to "".
            return Panel.Run(Path.Combine(Panel.OutputOf("stubs/PipeClient"), "PipeClient"), Directory, request).Trim();
        }

        /// <summary>
        /// The service is stopped while the helper still runs, since stopping it sends Close to the
        /// helper; PanelMcu goes last through the base class.
        /// </summary>
        public override void Dispose()
        {
            Service.Dispose();
            Helper.Dispose();
            base.Dispose();
        }
    }

    /// <summary>
    /// Requests through the service's pipe, answered by the panel.
    /// </summary>
    public class ServiceTests : IClassFixture<ServicePanel>
    {
        private readonly ServicePanel _panel;

        public ServiceTests(ServicePanel panel)
        {
            _panel = panel;
        }

        [Fact]
        public void BrightnessSetIsAnsweredByTheQuery()
        {
            _panel.Send("BLI", 8);
            // The set writes 8, and the query reply carries it in the first of four bytes.
            Assert.Equal("08 00 00 00", _panel.Send("BLI", '?'));
        }

        /// <summary>
        /// A value of 63 is the code of '?', the same value that Send("BLI", '?') passes.
        /// </summary>
        [Theory]
        [InlineData("01 00 00 00", "LSC", 1)]
        [InlineData("56 31 2E 30 32", "SWI", 63)]
        [InlineData("03 00 00 00", "TCB", 1, 3)]
        [InlineData("01 00 00 00", "FUC", 1)]
        [InlineData("00 00 00 00", "PTC", 0)]
        [InlineData("00 00 00 00", "OSD", 0)]
        [InlineData("00 0A 00 32 00 64 00 C8 01 90 03 20 07 D0", "LSL", 63)]
        [InlineData("01 00 00 00", "EMS", 1)]
        [InlineData("03 00 00 00", "DL?", 63)]
        public void RequestIsAnsweredFromThePanel(string reply, string type, params int[] values)
        {
            Assert.Equal(reply, _panel.Send(type, values));
        }

        [Fact]
        public void DownloadWritesTheEcdisEntries()
        {
            string file = Path.Combine(_panel.Directory, "X10H170E00_RGB_FILE.txt");
            // Deleting first ensures the file read below was written by this request.
            File.Delete(file);
            // The reply's first byte is the entry count, and the file must then hold the three
            // entries as lines.
            Assert.Equal("03 00 00 00", _panel.Send("DLN", 0));
            Assert.Equal("255,255,255\n000,000,000\n255,000,000\n", File.ReadAllText(file));
        }

        [Fact]
        public void UnknownTypeIsSkippedAndTheNextRequestAnswered()
        {
            // An unknown type gives no reply bytes, and the SY? request after it checks that the
            // service still answers.
            Assert.Equal("", _panel.Send("XYZ", 1));
            Assert.Equal("01 00 00 00", _panel.Send("SY?", 63));
        }

        [Fact]
        public void FunKeyPressReachesTheTouchHelper()
        {
            // PanelMcu turns a FUN line on its input into a FUN frame on the serial line; the
            // helper printing it shows the service forwarded it.
            _panel.Mcu.Process.StandardInput.WriteLine("FUN");
            Assert.True(_panel.Helper.WaitFor("FUN"));
        }
    }

    public class ServiceStopTests
    {
        [Fact]
        public void StoppingTheServiceSendsCloseToTheTouchHelper()
        {
            using ServicePanel panel = new ServicePanel();
            // Stop sends SIGTERM, the service's handler releases Main, and Main then calls
            // CloseTouchUI.
            panel.Service.Stop();
            Assert.True(panel.Helper.WaitFor("Close"));
        }

        [Fact]
        public void FunKeyPressWithNoTouchHelperIsDoneWith()
        {
            using ServicePanel panel = new ServicePanel();
            // With the helper gone, the service has no pipe to pass the key press to.
            panel.Helper.Stop();
            string log = Path.Combine(panel.Directory, "Log.txt");
            // Split yields one more piece than there are markers, so this records how many handler
            // runs had finished before the key press; the wait then needs one more, showing the
            // handler ended instead of hanging.
            int ended = File.ReadAllText(log).Split("Serial_DataReceived End").Length;
            panel.Mcu.Process.StandardInput.WriteLine("FUN");
            Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(log).Split("Serial_DataReceived End").Length > ended, 15000));
        }
    }
}
