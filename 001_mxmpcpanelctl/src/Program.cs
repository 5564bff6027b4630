/*
 * A command-line tool that reads and writes display-panel settings (backlight brightness,
 * light-sensor control and levels, touch assignment, OSD, LED and status values) through P/Invoke
 * calls into a native library. Main copies the raw arguments into the shared inputValue list and
 * then lets CommandLineParser fill an Options object of boolean switches. RunOptions turns the
 * first matching switch into a short command code held in an Action_Struct, reading any numeric
 * values by position from inputValue. DoAction then switches on that code, range-checks the
 * values, makes the native call and prints the outcome. With no arguments, only the usage text is
 * printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CommandLine;

namespace mx_mpc_panel_ctl
{
    /// <summary>
    /// Everything is static: the native entry points, the shared argument list and the three-step
    /// flow Main, then RunOptions, then DoAction.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Each native entry point returns an int status that DoAction treats as failure when it is
        /// nonzero; getters of a single value hand it back through an out int.
        /// </summary>
        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetBrightnessValue(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetBrightnessValue(int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLightSensorControl(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetLightSensorControl(int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetPanelTouchControl(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetPanelTouchControl(int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetOSDConfig(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetOSDConfig(int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLEDStatus(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetLEDStatus(int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetSystemStatus(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLSLValue(out int value);

        /// <summary>
        /// Buffer-style getters fill a caller-allocated byte array; the length passed alongside is
        /// always the array's own Length, so the native side is told the capacity it may write.
        /// </summary>
        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLSLLimit([Out] byte[] value, int bufLen);

        /// <summary>
        /// Two-argument setters take a level index first and the value for that level second;
        /// DoAction checks both ranges before calling.
        /// </summary>
        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetLSLLimit(int level, int threshold);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLSLandBrightness([Out] byte[] value, int bufLen);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetLSLandBrightness(int level, int brightness);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLSLHoldTime(out int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxSetLSLHoldTime(int value);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetLSRawData([Out] byte[] value, int bufLen);

        [DllImport("MxOSD.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int MxGetPanelIndexSelect([Out] byte[] value, int bufLen);

        /// <summary>
        /// Holds every raw command-line token in order, option names included, so positions are
        /// fixed: for "--brightness 5" the value sits at index 1, and for "--light_sensor --auto 1"
        /// it sits at index 2. Main must fill it before parsing, because RunOptions reads it from
        /// the parse callback.
        /// </summary>
        public static List<string> inputValue = new List<string>();

        /// <summary>
        /// Every option is a bool switch, so the parser only records which flags are present; the
        /// numbers that follow them are never bound here and are taken from inputValue by position
        /// instead.
        /// </summary>
        private class Options
        {
            /// <summary>
            /// Acts as a gate: the sub-switches auto, level, level_brightness, sensitive, raw_data
            /// and threshold are only examined in RunOptions when this flag is also set, so without
            /// it they select no action.
            /// </summary>
            [Option("light_sensor", Default = false, HelpText = "Light sensor related functions\n" +
                "Use with sub-options like --brightness, --auto, --threshold, etc.\n" +
                "Example:\n  brinofen-mpc-panel-ctl --light_sensor --brightness 5")]
            public bool LightSensor { get; set; }

            /// <summary>
            /// Maps to the GET_LSB and SET_LSB codes; setting needs exactly two values after the
            /// two option names, four tokens in all.
            /// </summary>
            [Option("level_brightness", Default = false, HelpText = "Get or set light sensor brightness value\n" +
                "Usage:\n" +
                "  --light_sensor --level_brightness                          Get level brightness\n" +
                "  --light_sensor --level_brightness <level> <brightness>     Set level brightness\n" +
                "Example:\n  brinofen-mpc-panel-ctl --light_sensor --level_brightness 1 2")]
            public bool Level_brightness { get; set; }

            [Option("auto", Default = false, HelpText = "Get or set light sensor auto control\n" +
                "Usage:\n" +
                "  --light_sensor --auto          Get current light sensor auto control\n" +
                "  --light_sensor --auto <0|1>    Set control (0: disable, 1: enable)\n" +
                "Example:\n  brinofen-mpc-panel-ctl --light_sensor --auto 1")]
            public bool Auto { get; set; }

            /// <summary>
            /// Read-only switch; extra values produce an error message but the read still runs.
            /// </summary>
            [Option("level", Default = false, HelpText = "Get light sensor level\n" +
                "Usage:\n" +
                "  --light_sensor --level")]
            public bool Level { get; set; }

            /// <summary>
            /// Maps to the GET_LST and SET_LST codes, whose setter accepts 1 to 30.
            /// </summary>
            [Option("sensitive", Default = false, HelpText = "Get or set light sensor sensitivity level\n" +
                "Usage:\n" +
                "  --light_sensor --sensitive          Get current value\n" +
                "  --light_sensor --sensitive <1-30>   Set sensitivity (1-30)\n" +
                "Example:\n  brinofen-mpc-panel-ctl --light_sensor --sensitive 10")]
            public bool Sensitive { get; set; }

            [Option("raw_data", Default = false, HelpText = "Get light sensor raw data\n" +
                "Usage:\n" +
                "  --light_sensor --raw_data")]
            public bool Raw_data { get; set; }

            /// <summary>
            /// Maps to GET_LSL and SET_LSL; as with level_brightness, setting requires exactly four
            /// tokens.
            /// </summary>
            [Option("threshold", Default = false, HelpText = "Get or set light sensor threshold\n" +
                "Usage:\n" +
                "  --light_sensor --threshold                              Get threshold values\n" +
                "  --light_sensor --threshold <level> <threshold>          Set values\n" +
                "      level: 1-7\n" +
                "      threshold: 0-65535\n" +
                "Example:\n  brinofen-mpc-panel-ctl --light_sensor --threshold 1 255")]
            public bool Threshold { get; set; }

            /// <summary>
            /// Top-level switch handled without --light_sensor; the value, if any, is the token at
            /// index 1.
            /// </summary>
            [Option("brightness", Default = false, HelpText = "Get or set panel brightness value\n" +
                "Usage:\n" +
                "  --brightness            Get current brightness\n" +
                "  --brightness <0-10>     Set brightness value (0-10)\n" +
                "Example:\n" +
                "  brinofen-mpc-panel-ctl --brightness\n" +
                "  brinofen-mpc-panel-ctl --brightness 5")]
            public bool Brightness { get; set; }

            [Option("osd", Default = false, HelpText = "Get or set OSD configuration\n" +
                "Usage:\n" +
                "  --osd          Get current OSD status\n" +
                "  --osd <0|1>    Set OSD status(0: disable, 1: enable)\n" +
                "Example:\n" +
                "  brinofen-mpc-panel-ctl --osd 1")]
            public bool OSDConfig { get; set; }

            [Option("panel_touch", Default = false, HelpText = "Get or set panel touch assignment\n" +
                "Usage:\n" +
                "  --panel_touch          Get current setting\n" +
                "  --panel_touch <0|1>    Set mode (0: disable, 1: enable)\n" +
                "Example:\n" +
                "  brinofen-mpc-panel-ctl --panel_touch 1")]
            public bool PanelTouchControl { get; set; }

            /// <summary>
            /// With a colour value this becomes SET_LED, or SET_LED_KEEP when --keep is also given.
            /// </summary>
            [Option("led", Default = false, HelpText = "Get or set LED status\n" +
                "Usage:\n" +
                "  --led                 Get current LED status\n" +
                "  --led <0-3>           Set the LED status\n" +
                "      0: off\n" +
                "      1: green\n" +
                "      2: red\n" +
                "      3: orange\n" +
                "Example:\n" +
                "  brinofen-mpc-panel-ctl --led 2\n")]
            public bool LEDStatus { get; set; }

            /// <summary>
            /// Only consulted inside the LED branch of RunOptions; on its own it selects no action.
            /// </summary>
            [Option("keep", Default = false, HelpText = "Set the LED status and keep the state after restarting\n" +
                "Usage:\n" +
                "  --led <0-3> --keep\n" +
                "Example:\n" +
                "  brinofen-mpc-panel-ctl --led 2 --keep")]
            public bool LEDKeep { get; set; }

            [Option("panel_index", Default = false, HelpText = "Get panel index selection\n" +
                "Usage:\n" +
                "  --panel_index")]
            public bool PanelIndex { get; set; }
            /// <summary>
            /// Read-only switch mapped to the GET_SY? code.
            /// </summary>
            [Option("system_status", Default = false, HelpText = "Get system status information\n" +
                "Usage:\n" +
                "  --system_status")]
            public bool SystemStatus { get; set; }

        }

        /// <summary>
        /// Called by the parser instead of RunOptions when parsing fails, so in that case no action
        /// runs and nothing extra is printed here.
        /// </summary>
        private static void HandleParseError(IEnumerable<Error> errs)
        {
        }

        /// <summary>
        /// Prints the label, then each buffer byte as two uppercase hex digits followed by a space,
        /// then a newline; for bytes 0x01 and 0xFF the line ends "01 FF ".
        /// </summary>
        static void Print_returnValue(string value, byte[] returnValue)
        {
            Console.Write(value);
            foreach(byte b in returnValue)
            {
                Console.Write( $"{b:X2} ");
            }
            Console.WriteLine();
        }
        /// <summary>
        /// Carries one parsed request from RunOptions to DoAction. A fresh instance has a null type
        /// and zero values, and a null type matches no case in DoAction, so any path that never
        /// assigns type ends with nothing done.
        /// </summary>
        public struct Action_Struct
        {
            /// <summary>
            /// Command code string; it must match one of DoAction's case labels exactly, including
            /// the question mark in GET_LL? and GET_SY?.
            /// </summary>
            public string type;
            public string subType;
            /// <summary>
            /// First numeric argument; for the two-value commands this is the level index.
            /// </summary>
            public int setValue;
            /// <summary>
            /// Second numeric argument, used only by SET_LSB (brightness) and SET_LSL (threshold).
            /// </summary>
            public int setValue2;
        }

        /// <summary>
        /// Dispatches on action.type: getters call the native function and print what it returned,
        /// while setters first check the value range, print an out-of-range message without calling
        /// when it fails, and otherwise print either a failure message or the value that was sent.
        /// </summary>
        private static void DoAction(Action_Struct action)
        {
            // Shared out target for the single-int getters; it starts at 0 so it always holds a
            // defined value when printed.
            int returnValue = 0;
            switch (action.type)
            {
                case "GET_BLI":
                    {
                        if (MxGetBrightnessValue(out returnValue) != 0)
                            Console.WriteLine("Get Brightness value fail");
                            Console.WriteLine("Brightness value: {0}", returnValue.ToString());
                        break;
                    }
                case "SET_BLI":
                    {
                        // Brightness accepts 0 to 10 inclusive; for example 11 prints the range
                        // error and the native setter is never called.
                        if (action.setValue >= 0 && action.setValue <= 10)
                        {
                            if (MxSetBrightnessValue(action.setValue) != 0)
                                Console.WriteLine("Set Brightness value fail");
                            else
                                Console.WriteLine("Brightness value: {0}", action.setValue.ToString());
                        }
                        else
                            Console.WriteLine("Error: out of range. (0-10)");
                        break;
                    }
                case "GET_LSC":
                    {
                        if (MxGetLightSensorControl(out returnValue) != 0)
                            Console.WriteLine("Get Light sensor control fail");
                            Console.WriteLine("Light sensor control: {0}", returnValue.ToString());
                        break;
                    }
                case "SET_LSC":
                    {
                        // On/off settings accept only 0 or 1; the same check guards the touch and
                        // OSD setters below.
                        if (action.setValue >= 0 && action.setValue <= 1)
                        {
                            if (MxSetLightSensorControl(action.setValue) != 0)
                                Console.WriteLine("Set Light sensor control fail");
                            else
                                Console.WriteLine("Light sensor control: {0}", action.setValue.ToString());
                        }
                        else
                            Console.WriteLine("Error: out of range. (0-1)");
                        break;
                    }
                case "GET_PTC":
                    {
                        if (MxGetPanelTouchControl(out returnValue) != 0)
                            Console.WriteLine("Get Panel touch assignment fail");
                            Console.WriteLine("Panel touch assignment: {0}", returnValue.ToString());
                        break;
                    }
                case "SET_PTC":
                    {
                        if (action.setValue >= 0 && action.setValue <= 1)
                        {
                            if (MxSetPanelTouchControl(action.setValue) != 0)
                                Console.WriteLine("Set Panel touch assignment fail");
                            else
                                Console.WriteLine("Panel touch assignment: {0}", action.setValue.ToString());
                        }
                        else
                            Console.WriteLine("Error: out of range. (0-1)");
                        break;
                    }
                case "GET_OSD":
                    {
                        if (MxGetOSDConfig(out returnValue) != 0)
                            Console.WriteLine("Get OSD Config status fail");
                            Console.WriteLine("OSD Config status: {0}", returnValue.ToString());
                        break;
                    }
                case "SET_OSD":
                    {
                        if (action.setValue >= 0 && action.setValue <= 1)
                        {
                            if (MxSetOSDConfig(action.setValue) != 0)
                                Console.WriteLine("Set OSD Config status fail");
                            else
                                Console.WriteLine("OSD Config status: {0}", action.setValue.ToString());
                        }
                        else
                            Console.WriteLine("Error: out of range. (0-1)");
                        break;
                    }
                case "GET_LED":
                    {
                        if (MxGetLEDStatus(out returnValue) != 0)
                            Console.WriteLine("Get LED status fail");
                        // The native value covers eight states: 0 to 3 are plain colours and 4 to
                        // 7 are the same colours with the retained flag, matching the offset of 4
                        // added in SET_LED_KEEP. Any other value prints nothing.
                        switch (returnValue)
                        {
                            case 0:
                                Console.WriteLine("LED status: Off");
                                break;
                            case 1:
                                Console.WriteLine("LED status: Green");
                                break;
                            case 2:
                                Console.WriteLine("LED status: Red");
                                break;
                            case 3:
                                Console.WriteLine("LED status: Orange");
                                break;
                            case 4:
                                Console.WriteLine("LED status: Off (Retain on reboot)");
                                break;
                            case 5:
                                Console.WriteLine("LED status: Green (Retain on reboot)");
                                break;
                            case 6:
                                Console.WriteLine("LED status: Red (Retain on reboot)");
                                break;
                            case 7:
                                Console.WriteLine("LED status: Orange (Retain on reboot)\n");
                                break;
                        }
                        break;
                    }
                case "SET_LED":
                    {
                        // The user range is 0 to 3 for both LED setters; only the keep variant
                        // shifts it before the call.
                        if (action.setValue >= 0 && action.setValue <= 3)
                        {
                            if (MxSetLEDStatus(action.setValue) != 0)
                                Console.WriteLine("Set LED status fail");
                            else
                            {
                                switch (action.setValue)
                                {
                                    case 0:
                                        Console.WriteLine("LED status: Off");
                                        break;
                                    case 1:
                                        Console.WriteLine("LED status: Green");
                                        break;
                                    case 2:
                                        Console.WriteLine("LED status: Red");
                                        break;
                                    case 3:
                                        Console.WriteLine("LED status: Orange");
                                        break;
                                }
                            }
                        }
                        else
                            Console.WriteLine("Error: out of range. (0-3)");
                        break;
                    }
                case "SET_LED_KEEP":
                    {
                        if (action.setValue >= 0 && action.setValue <= 3)
                        {
                            // Adds 4 so the request lands in the retained range; for example red
                            // (2) is sent as 6, which GET_LED later reports as "Red (Retain on
                            // reboot)".
                            if (MxSetLEDStatus(action.setValue+4) != 0)
                                Console.WriteLine("Set LED status fail");
                            else
                            {
                                // Switches on the unshifted user value, so the printed colour
                                // matches what was typed rather than the number sent.
                                switch (action.setValue)
                                {
                                    case 0:
                                        Console.WriteLine("LED status: Off (Retain on reboot)");
                                        break;
                                    case 1:
                                        Console.WriteLine("LED status: Green (Retain on reboot)");
                                        break;
                                    case 2:
                                        Console.WriteLine("LED status: Red (Retain on reboot)");
                                        break;
                                    case 3:
                                        Console.WriteLine("LED status: Orange (Retain on reboot)");
                                        break;
                                }
                            }
                        }
                        else
                            Console.WriteLine("Error: out of range. (0-3)");
                        break;
                    }
                case "GET_LSB":
                    {
                        // Buffer for the per-level brightness table; the whole buffer is printed
                        // as hex bytes.
                        byte[] dllReturnValue = new byte[8];
                        if (MxGetLSLandBrightness(dllReturnValue, dllReturnValue.Length) != 0)
                            Console.WriteLine("Get Light sensor level brightness fail");
                            Print_returnValue("Light sensor level brightness: ", dllReturnValue);
                        break;
                    }
                case "SET_LSB":
                    {
                        // The level must be 1 to 8 and the brightness 1 to 10; the level is
                        // checked first, so with both out of range only the level error appears.
                        if (action.setValue >= 1 && action.setValue <= 8)
                        {
                            if (action.setValue2 >= 1 && action.setValue2 <= 10)
                            {
                                if (MxSetLSLandBrightness(action.setValue, action.setValue2) != 0)
                                    Console.WriteLine("Set Light sensor level brightness fail");
                                else
                                    Console.WriteLine("Light sensor level {0} brightness: {1}", action.setValue, action.setValue2);

                            }
                            else
                                Console.WriteLine("Error: brightness out of range. (1-10)");
                        }
                        else
                            Console.WriteLine("Error: light sensor level out of range. (1-8)");
                        break;
                    }
                case "GET_LL?":
                    {
                        // Read-only level value; the line is printed directly after the status
                        // check.
                        if (MxGetLSLValue(out returnValue) != 0)
                            Console.WriteLine("Get Light sensor level fail");
                        Console.WriteLine("Light sensor level: {0}", returnValue.ToString());
                        break;
                    }
                case "GET_SY?":
                    {
                        if (MxGetSystemStatus(out returnValue) != 0)
                            Console.WriteLine("Get System status fail");
                        Console.WriteLine("System status: {0}", returnValue.ToString());
                        break;
                    }
                case "GET_LST":
                    {
                        if (MxGetLSLHoldTime(out returnValue) != 0)
                            Console.WriteLine("Get Light sensor level hold time fail");
                        Console.WriteLine("Light sensor level hold time: {0}", returnValue.ToString());
                        break;
                    }
                case "SET_LST":
                    {
                        // Hold time accepts 1 to 30, the same range the sensitive help text gives.
                        if (action.setValue >= 1 && action.setValue <= 30)
                        {
                            if (MxSetLSLHoldTime(action.setValue) != 0)
                                Console.WriteLine("Set Light sensor level hold time fail");
                            else
                                Console.WriteLine("Light sensor level hold time: {0}", action.setValue.ToString());
                        }
                        else
                            Console.WriteLine("Error: out of range. (1-30)");
                        break;
                    }
                case "GET_LSD":
                    {
                        // Two-byte buffer, printed as two hex bytes by Print_returnValue.
                        byte[] dllReturnValue = new byte[2];
                        if (MxGetLSRawData(dllReturnValue, dllReturnValue.Length) != 0)
                            Console.WriteLine("Get Light sensor raw data fail");
                        Print_returnValue("Light sensor raw data: ", dllReturnValue);
                        break;
                    }
                case "GET_PIS":
                    {
                        byte[] dllReturnValue = new byte[2];
                        if (MxGetPanelIndexSelect(dllReturnValue, dllReturnValue.Length) != 0)
                            Console.WriteLine("Get Panel Index fail");
                        Print_returnValue("Panel Index select: ", dllReturnValue);
                        break;
                    }
                case "GET_LSL":
                    {
                        // Buffer for the per-level threshold table; its bytes are printed in hex,
                        // not decoded into numbers.
                        byte[] dllReturnValue = new byte[14];
                        if (MxGetLSLLimit(dllReturnValue, dllReturnValue.Length) != 0)
                            Console.WriteLine("Get Light sensor level limit fail");
                        Print_returnValue("Light sensor level limit: ", dllReturnValue);
                        break;
                    }
                case "SET_LSL":
                    {
                        // Level 1 to 7 is checked first, then the threshold 0 to 65535, the range
                        // of an unsigned 16-bit value.
                        if (action.setValue >= 1 && action.setValue <= 7)
                        {
                            if (action.setValue2 >= 0 && action.setValue2 <= 65535)
                            {
                                if (MxSetLSLLimit(action.setValue, action.setValue2) != 0)
                                    Console.WriteLine("Set Light sensor level threshold fail");
                                else
                                    Console.WriteLine("Light sensor level {0} threshold: {1}", action.setValue, action.setValue2);
                            }
                            else
                                Console.WriteLine("Error: out of range. (0-65535)");
                        }
                        else
                            Console.WriteLine("Error: out of range. (1-7)");
                        break;
                    }
            }
        }

        private static void ShowUsage()
        {
            Console.WriteLine("Usage:\r\n" +
                "  brinofen-mpc-panel-ctl <command> [sub-command] [values...]\r\n\r\n" +
                "OPTIONS:\r\n\r\n" +
                "  --light_sensor  \r\n" +
                "      --auto [0|1]\r\n" +
                "          Get or set light sensor auto control (0: disable, 1: enable)\r\n" +
                "          Example:\r\n" +
                "              Get: brinofen-mpc-panel-ctl --light_sensor --auto\r\n" +
                "              Set: brinofen-mpc-panel-ctl --light_sensor --auto 1\r\n\r\n" +
                "      --level\r\n" +
                "          Get light sensor level\r\n" +
                "          Example: brinofen-mpc-panel-ctl --light_sensor --level\r\n\r\n" +
                "      --level_brightness [level] [brightness]\r\n" +
                "          Get or set light sensor level brightness\r\n" +
                "          level: 1-8\r\n" +
                "          brightness: 1-10\r\n" +
                "          Example:\r\n" +
                "              Get: brinofen-mpc-panel-ctl --light_sensor --level_brightness\r\n" +
                "              Set: brinofen-mpc-panel-ctl --light_sensor --level_brightness 1 1\r\n\r\n" +
                "      --sensitive [1-30]\r\n" +
                "          Get or set light sensor sensitivity (1-30)\r\n" +
                "          Example:\r\n" +
                "              Get: brinofen-mpc-panel-ctl --light_sensor --sensitive\r\n" +
                "              Set: brinofen-mpc-panel-ctl --light_sensor --sensitive 10\r\n\r\n" +
                "      --raw_data\r\n" +
                "          Get raw data from light sensor\r\n" +
                "          Example: brinofen-mpc-panel-ctl --light_sensor --raw_data\r\n\r\n" +
                "      --threshold [sensor_level] [threshold]\r\n" +
                "          Get or set light sensor threshold\r\n" +
                "          sensor_level: 1-7\r\n" +
                "          threshold: 0-65535\r\n" +
                "          Example:\r\n" +
                "              Get: brinofen-mpc-panel-ctl --light_sensor --threshold\r\n" +
                "              Set: brinofen-mpc-panel-ctl --light_sensor --threshold 1 255\r\n\r\n" +
                "  --brightness [0-10]\r\n" +
                "      Get or set brightness value (0-10)\r\n" +
                "      Example:\r\n" +
                "          Get: brinofen-mpc-panel-ctl --light_sensor --brightness\r\n" +
                "          Set: brinofen-mpc-panel-ctl --light_sensor --brightness 5\r\n\r\n" +
                "  --panel_touch [0|1]\r\n" +
                "      Get or set panel touch assignment (0: disable, 1: enable)\r\n" +
                "      Example:\r\n" +
                "          Get: brinofen-mpc-panel-ctl --panel_touch\r\n" +
                "          Set: brinofen-mpc-panel-ctl --panel_touch 1\r\n\r\n" +
                "  --osd [0|1]\r\n" +
                "      Get or set OSD configuration (0: disable, 1: enable)\r\n" +
                "      Example:\r\n" +
                "          Get: brinofen-mpc-panel-ctl --osd\r\n" +
                "          Set: brinofen-mpc-panel-ctl --osd 1\r\n\r\n" +
                "  --led [0-3] [--keep]\r\n" +
                "      Get or set LED status\r\n" +
                "      0: off, 1: green, 2: red, 3: orange\r\n" +
                "      [--keep]    Set the LED status and keep the state after restarting\r\n" +
                "      Example:\r\n" +
                "          Get: brinofen-mpc-panel-ctl --led\r\n" +
                "          Set: brinofen-mpc-panel-ctl --led 2\r\n" +
                "          Set: brinofen-mpc-panel-ctl --led 2 --keep\r\n\r\n" +
                "  --system_status\r\n" +
                "      Get system status\r\n" +
                "      Example: brinofen-mpc-panel-ctl --system_status\r\n\r\n" +
                "  --panel_index\r\n" +
                "      Get panel index selection\r\n" +
                "      Example: brinofen-mpc-panel-ctl --panel_index\r\n");
        }

        /// <summary>
        /// Chooses exactly one action through an if/else chain in a fixed order (light sensor,
        /// brightness, panel touch, OSD, LED, system status, panel index), so when several
        /// top-level flags are given the earliest in that order wins and the rest are ignored.
        /// Values are parsed with int.TryParse, which yields 0 for a non-numeric token, so
        /// "--brightness abc" becomes a request to set 0.
        /// </summary>
        private static void RunOptions(Options opts)
        {
            Action_Struct action;
            action = new Action_Struct();
            if (opts.LightSensor)
            {
                // Sub-switches are tested in a fixed order as well; the first one set decides the
                // action.
                if (opts.Level_brightness)
                {
                    // Counts raw tokens: "--light_sensor --level_brightness 1 2" is four tokens,
                    // so indices 2 and 3 hold level and brightness. Three or five tokens fall to
                    // the error branch, where type stays null and DoAction does nothing.
                    if (inputValue.Count == 4)
                    {
                        action.type = "SET_LSB";
                        int.TryParse(inputValue[2], out action.setValue);
                        int.TryParse(inputValue[3], out action.setValue2);
                    }
                    else if (inputValue.Count == 2)
                    {
                        action.type = "GET_LSB";
                    }
                    else
                    {
                        Console.WriteLine("Error: Set light sensor brightness requires 2 values. The correct format should be:\r\n" +
                            "brinofen-mpc-panel-ctl --light_sensor --level_brightness [1-8: sensor level] [1-10: brightness]");
                    }
                }
                else if (opts.Auto)
                {
                    // Any count above two means a value was given; only index 2 is read and
                    // further tokens are ignored.
                    if (inputValue.Count > 2)
                    {
                        action.type = "SET_LSC";
                        int.TryParse(inputValue[2], out action.setValue);
                    }
                    else
                    {
                        action.type = "GET_LSC";
                    }
                }
                else if (opts.Level)
                {
                    // Extra tokens only trigger the message; the action is still set to read the
                    // level.
                    if (inputValue.Count > 2)
                    {
                        Console.WriteLine("Error: Light sensor level cannot be set");
                    }
                    action.type = "GET_LL?";
                }
                else if (opts.Sensitive)
                {
                    if (inputValue.Count > 2)
                    {
                        action.type = "SET_LST";
                        int.TryParse(inputValue[2], out action.setValue);
                    }
                    else
                    {
                        action.type = "GET_LST";
                    }
                }
                else if (opts.Raw_data)
                {
                    if (inputValue.Count > 2)
                    {
                        Console.WriteLine("Error: Light sensor raw data cannot be set");
                    }
                    action.type = "GET_LSD";
                }
                else if (opts.Threshold)
                {
                    // Exactly two tokens means a read and exactly four a write; any other count
                    // prints the format hint and leaves the action empty.
                    if (inputValue.Count == 2)
                    {
                        action.type = "GET_LSL";
                    }
                    else if (inputValue.Count == 4)
                    {
                        action.type = "SET_LSL";
                        int.TryParse(inputValue[2], out action.setValue);
                        int.TryParse(inputValue[3], out action.setValue2);
                    }
                    else
                    {
                        Console.WriteLine("Error: Set light sensor threshold requires 2 values. The correct format should be:\r\n" +
                            "brinofen-mpc-panel-ctl --light_sensor --threshold [1-7: sensor level] [0-65535: threshold]");
                    }
                }
            }
            else if (opts.Brightness)
            {
                // Top-level switches have their value at index 1, right after the option name; for
                // "--brightness 5" the count is 2, so this becomes SET_BLI with 5.
                if (inputValue.Count > 1)
                {
                    action.type = "SET_BLI";
                    int.TryParse(inputValue[1], out action.setValue);
                }
                else
                {
                    action.type = "GET_BLI";
                }
            }
            else if (opts.PanelTouchControl)
            {
                if (inputValue.Count > 1)
                {
                    action.type = "SET_PTC";
                    int.TryParse(inputValue[1], out action.setValue);
                }
                else
                {
                    action.type = "GET_PTC";
                }
            }
            else if (opts.OSDConfig)
            {
                if (inputValue.Count > 1)
                {
                    action.type = "SET_OSD";
                    int.TryParse(inputValue[1], out action.setValue);
                }
                else
                {
                    action.type = "GET_OSD";
                }
            }
            else if (opts.LEDStatus)
            {
                // --keep is one of the raw arguments, so with it a colour value makes the count 3.
                if (inputValue.Count > (opts.LEDKeep ? 2 : 1))
                {
                    if(opts.LEDKeep)
                    // LedOff=4, LedGreen, LedRed, LedOrange
                    {
                        action.type = "SET_LED_KEEP";
                        // The colour is always read from index 1, so it must follow --led
                        // directly: "--led 2 --keep" gives 2, while "--led --keep 2" parses
                        // "--keep" and yields 0.
                        int.TryParse(inputValue[1], out action.setValue);
                    }    
                    else
                    {
                        action.type = "SET_LED";
                        int.TryParse(inputValue[1], out action.setValue);
                    }
                }
                else
                {
                    action.type = "GET_LED";
                }
            }
            else if (opts.SystemStatus)
            {
                // As with the other read-only switches, the message is informational and the
                // status is still read.
                if (inputValue.Count > 1)
                {
                    Console.WriteLine("Error: System status cannot be set");
                }
                action.type = "GET_SY?";
            }
            else if (opts.PanelIndex)
            {
                if (inputValue.Count > 1)
                {
                    Console.WriteLine("Error: Panel index cannot be set");
                }
                action.type = "GET_PIS";
            }
            // Runs unconditionally; when no branch assigned a type, the null code matches no case
            // and the call has no effect.
            DoAction(action); 
        }

        /// <summary>
        /// Exits silently after a parse failure, since HandleParseError writes nothing.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // The copy must happen before ParseArguments, because WithParsed invokes
                // RunOptions during that call and RunOptions reads inputValue by index.
                for (int i = 0; i < args.Length; i++)
                {
                    inputValue.Add(args[i]);
                }

                // RunOptions runs only when parsing succeeds and HandleParseError only when it
                // fails, so exactly one of them is called.
                Parser.Default.ParseArguments<Options>(args)
                    .WithParsed(RunOptions)
                    .WithNotParsed(HandleParseError);
            }
            else
            {
                // Reached only with zero arguments; printing the usage does not touch the native
                // library.
                ShowUsage();
            }
        }
    }
}
