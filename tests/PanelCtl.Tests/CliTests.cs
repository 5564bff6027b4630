/*
 * The command-line program is run against the simulated panel: one PanelMcu, started by the class
 * fixture in the program's output directory, serves every test in this class. Each Run is a
 * separate process, so a set-then-get test only passes if the panel keeps the value between the
 * two runs. Tests check the printed text, not exit codes.
 */
using System.IO;
using Xunit;

namespace PanelCtl.Tests
{
    public class CliPanel : PanelMcuFixture
    {
        /// <summary>
        /// The project name selects the output directory, which is both the working directory for
        /// the CLI and where PanelMcu links its COM3 port.
        /// </summary>
        public CliPanel() : base("001_mxmpcpanelctl") { }
    }

    /// <summary>
    /// brinofen-mpc-panel-ctl run as a user runs it, through MxOSD.dll, against PanelMcu.
    /// </summary>
    public class CliTests : IClassFixture<CliPanel>
    {
        private readonly CliPanel _panel;

        public CliTests(CliPanel panel)
        {
            _panel = panel;
        }

        private string Run(string arguments)
        {
            // RemoveEmptyEntries makes Run("") pass no arguments at all, which the usage test
            // depends on.
            return Panel.Run(Path.Combine(_panel.Directory, "brinofen-mpc-panel-ctl"), _panel.Directory,
                arguments.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));
        }

        [Theory]
        [InlineData("--brightness", "7", "Brightness value: 7")]
        [InlineData("--light_sensor --auto", "1", "Light sensor control: 1")]
        [InlineData("--light_sensor --level_brightness", "2 9", "Light sensor level brightness: 01 09 03")]
        [InlineData("--light_sensor --sensitive", "12", "Light sensor level hold time: 12")]
        [InlineData("--light_sensor --threshold", "1 255", "Light sensor level limit: 00 FF 00 32")]
        [InlineData("--panel_touch", "0", "Panel touch assignment: 0")]
        [InlineData("--osd", "0", "OSD Config status: 0")]
        [InlineData("--led", "3", "LED status: Orange")]
        public void SetThenGetShowsTheValueSet(string command, string value, string expected)
        {
            // The set run's output is ignored; the same command without a value is then run as a
            // query.
            Run(command + " " + value);
            Assert.Contains(expected, Run(command));
        }

        /// <summary>
        /// PanelMcu derives the level by counting the limits at or below the raw reading and adding
        /// one: raw 01 2C is 300, and with limits 10, 50, 100, 200, 400, 800 and 2000, four are
        /// reached, giving 5.
        /// </summary>
        [Theory]
        [InlineData("--light_sensor --level", "Light sensor level: 5")]
        [InlineData("--light_sensor --raw_data", "Light sensor raw data: 01 2C")]
        [InlineData("--system_status", "System status: 1")]
        [InlineData("--panel_index", "Panel Index select: 00 01")]
        public void ReadOnlyCommandShowsThePanelValue(string command, string expected)
        {
            Assert.Contains(expected, Run(command));
        }

        [Fact]
        public void LedKeptIsReadBackAsRetained()
        {
            Run("--led 2 --keep");
            Assert.Contains("LED status: Red (Retain on reboot)", Run("--led --keep"));
            // The plain query must also report the retained state, so reading it back does not
            // depend on passing --keep.
            Assert.Contains("LED status: Red (Retain on reboot)", Run("--led"));
        }

        [Fact]
        public void OutOfRangeValueIsRejected()
        {
            // 11 is one past the top of the accepted range.
            Assert.Contains("Error: out of range. (0-10)", Run("--brightness 11"));
        }

        [Fact]
        public void NoArgumentPrintsTheUsage()
        {
            Assert.Contains("brinofen-mpc-panel-ctl <command> [sub-command] [values...]", Run(""));
        }
    }
}
