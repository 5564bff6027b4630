/*
 * Binds panel-control functions in the native MxOSD.dll through P/Invoke, and defines the
 * command-line switches used to read or change those panel settings. Each getter returns an int
 * and delivers its reading through an out parameter or a caller-supplied byte buffer. Most
 * settings also have a setter that takes one or two ints. Options is laid out for the CommandLine
 * parsing library: every member is a boolean switch, --light_sensor groups the sensor
 * sub-switches, and --keep is paired with --led. Action_Struct describes one chosen action as a
 * type, a sub-type and up to two integer values.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using CommandLine;
using System.Text;
using static System.Math;
using static System.Text.Encoding;
using System.Data.Common;

namespace mx_mpc_panel_ctl;

class Program
{
    /// <summary>
    /// Static and shared by the whole program; it has no initializer, so it stays null until
    /// something assigns a list to it.
    /// </summary>
    public static List<string> inputValue;

    #region Import library MxOSD.dll
    #region Get and Set Panel Brightness value
    /// <summary>
    /// SetLastError is set on every import, so after a call the native error code can be read with
    /// Marshal.GetLastWin32Error, as long as no other interop call runs in between. The returned
    /// int is separate from the reading, which arrives only through value.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetBrightnessValue", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetBrightnessValue(out int value);

    [DllImport("MxOSD.dll", EntryPoint = "MxSetBrightnessValue", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetBrightnessValue(int value);
    #endregion

    #region Get and Set Light Sensor Control
    [DllImport("MxOSD.dll", EntryPoint = "MxGetLightSensorControl", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLightSensorControl(out int value);

    [DllImport("MxOSD.dll", EntryPoint = "MxSetLightSensorControl", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetLightSensorControl(int value);
    #endregion

    #region Get and Set Panel Touch Control
    [DllImport("MxOSD.dll", EntryPoint = "MxGetPanelTouchControl", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetPanelTouchControl(out int value);

    [DllImport("MxOSD.dll", EntryPoint = "MxSetPanelTouchControl", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetPanelTouchControl(int value);
    #endregion

    #region Get and Set OSD Configuration
    [DllImport("MxOSD.dll", EntryPoint = "MxGetOSDConfig", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetOSDConfig(out int value);

    [DllImport("MxOSD.dll", EntryPoint = "MxSetOSDConfig", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetOSDConfig(int value);
    #endregion

    #region Get and Set LED Status
    [DllImport("MxOSD.dll", EntryPoint = "MxGetLEDStatus", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLEDStatus(out int value);

    [DllImport("MxOSD.dll", EntryPoint = "MxSetLEDStatus", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetLEDStatus(int value);
    #endregion

    #region Get system status
    /// <summary>
    /// Read-only; there is no matching setter for system status.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetSystemStatus", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetSystemStatus(out int value);
    #endregion

    #region Get and Set light sensor status information
    /// <summary>
    /// Reads a single level value; the per-level limits and brightness pairs come through the
    /// buffer-based calls below.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetLSLValue", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLSLValue(out int value);

    /// <summary>
    /// The caller must allocate the byte array before the call and pass its length as bufLen so the
    /// native code knows the capacity. [Out] makes the bytes written natively visible in the
    /// managed array afterwards.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetLSLLimit", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLSLLimit([Out] Byte[] value, int bufLen);

    /// <summary>
    /// Sets one level at a time; the --threshold help gives level as 1-7 and threshold as 0-65535.
    /// For example, --threshold 1 255 corresponds to level 1, threshold 255.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxSetLSLLimit", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetLSLLimit(int level, int threshold);

    /// <summary>
    /// Uses the same caller-allocated buffer and bufLen convention as MxGetLSLLimit.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetLSLandBrightness", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLSLandBrightness([Out] Byte[] value, int bufLen);

    /// <summary>
    /// Sets the brightness paired with one level, matching the two numbers after
    /// --level_brightness, e.g. 1 2.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxSetLSLandBrightness", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetLSLandBrightness(int level, int brightness);

    [DllImport("MxOSD.dll", EntryPoint = "MxGetLSLHoldTime", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLSLHoldTime(out int value);

    [DllImport("MxOSD.dll", EntryPoint = "MxSetLSLHoldTime", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxSetLSLHoldTime(int value);

    /// <summary>
    /// Raw sensor bytes come back in the caller's buffer, sized by bufLen.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetLSRawData", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetLSRawData([Out] Byte[] value, int bufLen);
    #endregion

    #region Get current panel index
    /// <summary>
    /// Read-only, and buffer-based like the other array getters.
    /// </summary>
    [DllImport("MxOSD.dll", EntryPoint = "MxGetPanelIndexSelect", CharSet = CharSet.Ansi, SetLastError = true)]
    public static extern int MxGetPanelIndexSelect([Out] Byte[] value, int bufLen);
    #endregion
    #endregion

    /// <summary>
    /// The two int fields fit the two-argument setters, MxSetLSLLimit and MxSetLSLandBrightness;
    /// single-value actions need only setValue.
    /// </summary>
    public struct Action_Struct
    {
        /// <summary>
        /// Top-level feature of the action.
        /// </summary>
        public string type;
        /// <summary>
        /// Narrows type, such as a sensor sub-function.
        /// </summary>
        public string subType;
        public int setValue;
        public int setValue2;
    }

    /// <summary>
    /// Every property is a bool switch defaulting to false. The numbers shown in the help texts are
    /// therefore not bound to any property in this class and must be read from the arguments
    /// separately.
    /// </summary>
    private class Options
    {
        #region Options - light sensor
        /// <summary>
        /// Acts as a group flag; the sub-switches below are documented as following it on the
        /// command line.
        /// </summary>
        [Option("light_sensor", Default = false, HelpText = @"Light sensor related functions
Use with sub-options like --brightness, --auto, --threshold, etc.
Example:
  brinofen-mpc-panel-ctl --light_sensor --brightness 5")]
        public bool LightSensor { get; set; }

        /// <summary>
        /// Takes no numbers when reading, and a level then a brightness when writing.
        /// </summary>
        [Option("level_brightness", Default = false, HelpText = @"Get or set light sensor brightness value
Usage:
  --light_sensor --level_brightness                          Get level brightness
  --light_sensor --level_brightness <level> <brightness>     Set level brightness
Example:
  brinofen-mpc-panel-ctl --light_sensor --level_brightness 1 2")]
        public bool Level_brightness { get; set; }

        /// <summary>
        /// Help gives 0 to disable and 1 to enable.
        /// </summary>
        [Option("auto", Default = false, HelpText = @"Get or set light sensor auto control
Usage:
  --light_sensor --auto          Get current light sensor auto control
  --light_sensor --auto <0|1>    Set control (0: disable, 1: enable)
Example:
  brinofen-mpc-panel-ctl --light_sensor --auto 1")]
        public bool Auto { get; set; }

        [Option("level", Default = false, HelpText = @"Get light sensor level
Usage:
  --light_sensor --level")]
        public bool Level { get; set; }

        /// <summary>
        /// Help limits the value to 1-30.
        /// </summary>
        [Option("sensitive", Default = false, HelpText = @"Get or set light sensor sensitivity level
Usage:
  --light_sensor --sensitive          Get current value
  --light_sensor --sensitive <1-30>   Set sensitivity (1-30)
Example:
  brinofen-mpc-panel-ctl --light_sensor --sensitive 10")]
        public bool Sensitive { get; set; }

        [Option("raw_data", Default = false, HelpText = @"Get light sensor raw data
Usage:
  --light_sensor --raw_data")]
        public bool Raw_data { get; set; }

        /// <summary>
        /// With no numbers it reads; with a level and a threshold it writes one level.
        /// </summary>
        [Option("threshold", Default = false, HelpText = @"Get or set light sensor threshold
Usage:
  --light_sensor --threshold                              Get threshold values
  --light_sensor --threshold <level> <threshold>          Set values
      level: 1-7
      threshold: 0-65535
Example:
  brinofen-mpc-panel-ctl --light_sensor --threshold 1 255")]
        public bool Threshold { get; set; }
        #endregion

        /// <summary>
        /// Help gives a range of 0-10. The same switch also appears after --light_sensor in that
        /// option's example.
        /// </summary>
        [Option("brightness", Default = false, HelpText = @"Get or set panel brightness value
Usage:
  --brightness            Get current brightness
  --brightness <0-10>     Set brightness value (0-10)
Example:
  brinofen-mpc-panel-ctl --brightness
  brinofen-mpc-panel-ctl --brightness 5")]
        public bool Brightness { get; set; }

        /// <summary>
        /// Help gives 0 to disable and 1 to enable.
        /// </summary>
        [Option("osd", Default = false, HelpText = @"Get or set OSD configuration
Usage:
  --osd          Get current OSD status
  --osd <0|1>    Set OSD status(0: disable, 1: enable)
Example:
  brinofen-mpc-panel-ctl --osd 1")]
        public bool OSDConfig { get; set; }

        [Option("panel_touch", Default = false, HelpText = @"Get or set panel touch assignment
Usage:
  --panel_touch          Get current setting
  --panel_touch <0|1>    Set mode (0: disable, 1: enable)
Example:
  brinofen-mpc-panel-ctl --panel_touch 1")]
        public bool PanelTouchControl { get; set; }

        #region Options - LED Status
        /// <summary>
        /// Help maps 0 to off, 1 to green, 2 to red and 3 to orange.
        /// </summary>
        [Option("led", Default = false, HelpText = @"Get or set LED status
Usage:
  --led                 Get current LED status
  --led <0-3>           Set the LED status
      0: off
      1: green
      2: red
      3: orange
Example:
  brinofen-mpc-panel-ctl --led 2
")]
        public bool LEDStatus { get; set; }
        /// <summary>
        /// Help pairs it with --led &lt;0-3&gt;, so on its own it names no LED state to keep.
        /// </summary>
        [Option("keep", Default = false, HelpText = @"Set the LED status and keep the state after restarting
Usage:
  --led <0-3> --keep
Example:
  brinofen-mpc-panel-ctl --led 2 --keep")]
        public bool LEDKeep { get; set; }
        #endregion

        [Option("panel_index", Default = false, HelpText = @"Get panel index selection
Usage:
  --panel_index")]
        public bool PanelIndex { get; set; }

        /// <summary>
        /// Read-only; it corresponds to MxGetSystemStatus.
        /// </summary>
        [Option("system_status", Default = false, HelpText = @"Get system status information
Usage:
  --system_status")]
        public bool SystemStatus { get; set; }

    }
}
