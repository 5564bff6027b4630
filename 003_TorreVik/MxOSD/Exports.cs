/*
 * Native callers reach the panel controller only through these exports, and every export funnels
 * into Call, which builds a fresh MxOSDController, runs one operation on it and closes it, so no
 * controller or connection is shared between calls. Integer reads go through the pointer form of
 * Get, which collects the value in a managed local and then writes it through the caller's
 * pointer. Byte-array replies go through the buffer form, which copies a bounded prefix into
 * caller memory. Setters pass their arguments straight to Call, and the controller's own return
 * code is what the native caller sees.
 */
using System;
using System.Runtime.InteropServices;
using TorreVik.Controller;

namespace MxOSD
{
    /// <summary>
    /// The entry points of MxOSD.dll. Each opens an MxOSDController, makes the call of the same
    /// name, closes it and returns that result; an exception returns -1, since none may cross into
    /// native code.
    /// </summary>
    public static unsafe class Exports
    {
        /// <summary>
        /// A delegate with a ref parameter is needed here because Func cannot take ref, and the
        /// controller's integer getters fill a ref int.
        /// </summary>
        private delegate int ValueGetter(MxOSDController controller, ref int value);
        /// <summary>
        /// The out form lets a lambda hand back the controller's reply array, which the buffer
        /// overload of Get then copies.
        /// </summary>
        private delegate int ReplyGetter(MxOSDController controller, out byte[] reply);

        /// <summary>
        /// The controller is created inside the try, so a failure while opening it also yields -1
        /// rather than an exception.
        /// </summary>
        private static int Call(Func<MxOSDController, int> call)
        {
            try
            {
                MxOSDController controller = new MxOSDController();
                int result = call(controller);
                controller.Close();
                return result;
            }
            catch
            {
                return -1;
            }
        }

        private static int Get(int* value, ValueGetter get)
        {
            // Starting at 0 means the caller's int is still written when the call throws, so a -1
            // result comes with a value of 0.
            int read = 0;
            // The lambda captures read, so the controller's write through ref lands in this local,
            // which is only copied out after Call returns.
            int result = Call(controller => get(controller, ref read));
            *value = read;
            return result;
        }

        /// <summary>
        /// Copies at most bufLen bytes of the reply into the caller's buffer.
        /// </summary>
        private static int Get(byte* value, int bufLen, ReplyGetter get)
        {
            // If the call throws before assigning the reply, it stays null and the caller's buffer
            // is left untouched.
            byte[] reply = null;
            int result = Call(controller => get(controller, out reply));
            // Only min(bufLen, reply length) bytes are copied: a 4-byte reply into a 2-byte buffer
            // copies 2, and bytes past the reply's end are not cleared.
            if (reply != null)
                Marshal.Copy(reply, 0, (IntPtr)value, Math.Min(bufLen, reply.Length));
            return result;
        }

        /// <summary>
        /// The getter exports take a pointer the native caller owns and return the controller's
        /// code, with the value written through that pointer.
        /// </summary>
        [UnmanagedCallersOnly(EntryPoint = "MxGetBrightnessValue")]
        public static int MxGetBrightnessValue(int* value) => Get(value, (controller, ref read) => controller.MxGetBrightnessValue(ref read));

        [UnmanagedCallersOnly(EntryPoint = "MxSetBrightnessValue")]
        public static int MxSetBrightnessValue(int value) => Call(controller => controller.MxSetBrightnessValue(value));

        [UnmanagedCallersOnly(EntryPoint = "MxGetLightSensorControl")]
        public static int MxGetLightSensorControl(int* value) => Get(value, (controller, ref read) => controller.MxGetLightSensorControl(ref read));

        [UnmanagedCallersOnly(EntryPoint = "MxSetLightSensorControl")]
        public static int MxSetLightSensorControl(int value) => Call(controller => controller.MxSetLightSensorControl(value));

        [UnmanagedCallersOnly(EntryPoint = "MxGetPanelTouchControl")]
        public static int MxGetPanelTouchControl(int* value) => Get(value, (controller, ref read) => controller.MxGetPanelTouchControl(ref read));

        [UnmanagedCallersOnly(EntryPoint = "MxSetPanelTouchControl")]
        public static int MxSetPanelTouchControl(int value) => Call(controller => controller.MxSetPanelTouchControl(value));

        [UnmanagedCallersOnly(EntryPoint = "MxGetOSDConfig")]
        public static int MxGetOSDConfig(int* value) => Get(value, (controller, ref read) => controller.MxGetOSDConfig(ref read));

        [UnmanagedCallersOnly(EntryPoint = "MxSetOSDConfig")]
        public static int MxSetOSDConfig(int value) => Call(controller => controller.MxSetOSDConfig(value));

        [UnmanagedCallersOnly(EntryPoint = "MxGetLEDStatus")]
        public static int MxGetLEDStatus(int* value) => Get(value, (controller, ref read) => controller.MxGetLEDStatus(ref read));

        [UnmanagedCallersOnly(EntryPoint = "MxSetLEDStatus")]
        public static int MxSetLEDStatus(int value) => Call(controller => controller.MxSetLEDStatus(value));

        /// <summary>
        /// Gives the reply's first byte.
        /// </summary>
        [UnmanagedCallersOnly(EntryPoint = "MxGetSystemStatus")]
        public static int MxGetSystemStatus(int* value)
        {
            // Passing a 1-byte buffer means only the reply's first byte is kept: a reply of 01 00
            // 00 00 gives *value 1, and an empty or missing reply leaves 0.
            byte status = 0;
            int result = Get(&status, 1, (controller, out reply) => controller.MxGetSystemStatus(out reply));
            *value = status;
            return result;
        }

        [UnmanagedCallersOnly(EntryPoint = "MxGetLSLValue")]
        public static int MxGetLSLValue(int* value) => Get(value, (controller, ref read) => controller.MxGetLSLValue(ref read));

        /// <summary>
        /// The reply length is set by the controller, so the caller picks bufLen and gets at most
        /// that many bytes.
        /// </summary>
        [UnmanagedCallersOnly(EntryPoint = "MxGetLSLLimit")]
        public static int MxGetLSLLimit(byte* value, int bufLen) => Get(value, bufLen, (controller, out reply) => controller.MxGetLSLLimit(out reply));

        /// <summary>
        /// Both numbers go to the controller in one call, as a level and the threshold for it.
        /// </summary>
        [UnmanagedCallersOnly(EntryPoint = "MxSetLSLLimit")]
        public static int MxSetLSLLimit(int level, int threshold) => Call(controller => controller.MxSetLSLLimit(level, threshold));

        [UnmanagedCallersOnly(EntryPoint = "MxGetLSLandBrightness")]
        public static int MxGetLSLandBrightness(byte* value, int bufLen) => Get(value, bufLen, (controller, out reply) => controller.MxGetLSLandBrightness(out reply));

        [UnmanagedCallersOnly(EntryPoint = "MxSetLSLandBrightness")]
        public static int MxSetLSLandBrightness(int level, int brightness) => Call(controller => controller.MxSetLSLandBrightness(level, brightness));

        [UnmanagedCallersOnly(EntryPoint = "MxGetLSLHoldTime")]
        public static int MxGetLSLHoldTime(int* value) => Get(value, (controller, ref read) => controller.MxGetLSLHoldTime(ref read));

        [UnmanagedCallersOnly(EntryPoint = "MxSetLSLHoldTime")]
        public static int MxSetLSLHoldTime(int value) => Call(controller => controller.MxSetLSLHoldTime(value));

        [UnmanagedCallersOnly(EntryPoint = "MxGetLSRawData")]
        public static int MxGetLSRawData(byte* value, int bufLen) => Get(value, bufLen, (controller, out reply) => controller.MxGetLSRawData(out reply));

        [UnmanagedCallersOnly(EntryPoint = "MxGetPanelIndexSelect")]
        public static int MxGetPanelIndexSelect(byte* value, int bufLen) => Get(value, bufLen, (controller, out reply) => controller.MxGetPanelIndexSelect(out reply));
    }
}
