// Stand-in for the panel's microcontroller (a device): a pseudo-terminal whose slave side is linked
// under the port name given as the argument, answering every well-formed frame from its state.
// Start values come from PanelMcu.json beside it; a line "FUN" on standard input pushes a key press.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace PanelMcu
{
    class Program
    {
        const byte Attn = 0x3A;
        const byte Addr = 0x01;

        [DllImport("libc", SetLastError = true)]
        static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);
        [DllImport("libc")]
        static extern IntPtr ttyname(int fd);
        [DllImport("libc")]
        static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")]
        static extern int tcsetattr(int fd, int actions, byte[] termios);
        [DllImport("libc")]
        static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)]
        static extern nint read(int fd, byte[] buffer, nint count);
        [DllImport("libc", SetLastError = true)]
        static extern nint write(int fd, byte[] buffer, nint count);

        static int _master;
        static Dictionary<string, byte[]> _values = new Dictionary<string, byte[]>();
        static List<string> _ecdis = new List<string>();

        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "COM3";
            LoadState(Path.Combine(AppContext.BaseDirectory, "PanelMcu.json"));

            if (openpty(out _master, out int slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
                throw new IOException("openpty failed: " + Marshal.GetLastWin32Error());
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            string slaveName = Marshal.PtrToStringAnsi(ttyname(slave));
            File.Delete(port);
            File.CreateSymbolicLink(port, slaveName);
            using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => File.Delete(port));
            using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, signal => File.Delete(port));
            Console.WriteLine("PanelMcu: {0} -> {1}", port, slaveName);

            new Thread(Serve) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "FUN")
                    Send("FUN", new byte[0]);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        static void LoadState(string path)
        {
            using JsonDocument state = JsonDocument.Parse(File.ReadAllText(path));
            foreach (JsonProperty value in state.RootElement.EnumerateObject())
            {
                if (value.Name == "DLN")
                    _ecdis = value.Value.EnumerateArray().Select(e => e.GetString()).ToList();
                else if (value.Value.ValueKind == JsonValueKind.String)
                    _values[value.Name] = Encoding.ASCII.GetBytes(value.Value.GetString());
                else
                    _values[value.Name] = value.Value.EnumerateArray().Select(e => e.GetByte()).ToArray();
            }
        }

        /// <summary>
        /// Reads the master side, cuts it into frames (ATTN, ADDR, C1 C2 C3, LEN, IHCHK, DATA, IDCHK)
        /// and answers each frame whose checksums add up; other bytes are dropped one at a time.
        /// </summary>
        static void Serve()
        {
            List<byte> pending = new List<byte>();
            byte[] buffer = new byte[256];
            while (true)
            {
                nint count = read(_master, buffer, buffer.Length);
                if (count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                pending.AddRange(buffer.Take((int)count));
                while (pending.Count >= 7)
                {
                    int len = pending[5];
                    int total = len > 0 ? 8 + len : 7;
                    bool headerOk = pending[0] == Attn && Checksum(pending.Take(6)) == pending[6];
                    if (headerOk && pending.Count < total)
                        break;
                    byte[] frame = pending.Take(total).ToArray();
                    byte[] data = frame.Skip(7).Take(len).ToArray();
                    if (!headerOk || (len > 0 && Checksum(data) != frame[total - 1]))
                    {
                        pending.RemoveAt(0);
                        continue;
                    }
                    pending.RemoveRange(0, total);
                    string command = Encoding.ASCII.GetString(frame, 2, 3);
                    byte[] reply = Answer(command, data);
                    Console.WriteLine("{0} [{1}] -> [{2}]", command, string.Join(" ", data),
                        reply == null ? "no answer" : string.Join(" ", reply));
                    if (reply != null)
                        Send(command, reply);
                }
            }
        }

        /// <summary>
        /// A query (no data, or the one byte '?') answers the stored value; a set stores, then answers it.
        /// </summary>
        static byte[] Answer(string command, byte[] data)
        {
            bool query = data.Length == 0 || (data.Length == 1 && data[0] == '?');
            switch (command)
            {
                case "LSL":
                    if (!query)
                    {
                        _values["LSL"][data[0] * 2] = data[1];
                        _values["LSL"][data[0] * 2 + 1] = data[2];
                    }
                    return _values["LSL"];
                case "LSB":
                    if (!query)
                        _values["LSB"][data[0]] = data[1];
                    return _values["LSB"];
                case "TCB":
                    if (data.Length == 2)
                        _values["TCB"][data[0]] = data[1];
                    return new[] { data[0], _values["TCB"][data[0]] };
                case "LL?":
                    int raw = _values["LSD"][0] << 8 | _values["LSD"][1];
                    byte[] limits = _values["LSL"];
                    return new[] { (byte)(1 + Enumerable.Range(0, 7).Count(i => raw >= (limits[2 * i] << 8 | limits[2 * i + 1]))) };
                case "DL?":
                    return new[] { (byte)_ecdis.Count };
                case "DLN":
                    return Encoding.ASCII.GetBytes(_ecdis[data[0]]);
                default:
                    if (!_values.TryGetValue(command, out byte[] value))
                        return null;
                    if (!query)
                        Array.Copy(data, value, Math.Min(data.Length, value.Length));
                    return value;
            }
        }

        static void Send(string command, byte[] data)
        {
            List<byte> frame = new List<byte> { Attn, Addr };
            frame.AddRange(Encoding.ASCII.GetBytes(command));
            frame.Add((byte)data.Length);
            frame.Add(Checksum(frame));
            if (data.Length > 0)
            {
                frame.AddRange(data);
                frame.Add(Checksum(data));
            }
            lock (_values)
            {
                write(_master, frame.ToArray(), frame.Count);
            }
        }

        /// <summary>
        /// 0xFF minus every byte, with byte wraparound.
        /// </summary>
        static byte Checksum(IEnumerable<byte> bytes)
        {
            byte checksum = 0xFF;
            foreach (byte b in bytes)
                checksum -= b;
            return checksum;
        }
    }
}
