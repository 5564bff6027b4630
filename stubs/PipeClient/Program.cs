// Stand-in for the desktop utility that talks to the TorreVik service: sends one JSON request
// (such as {"Type":"BLI","Value":[63]}) to the pipe "TorreVik" and prints the reply bytes in hex.
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace PipeClient
{
    class Program
    {
        static void Main(string[] args)
        {
            using NamedPipeClientStream pipe = new NamedPipeClientStream("TorreVik");
            pipe.Connect(10000);
            byte[] request = Encoding.UTF8.GetBytes(args[0]);
            pipe.Write(request, 0, request.Length);
            MemoryStream reply = new MemoryStream();
            pipe.CopyTo(reply);
            Console.WriteLine(BitConverter.ToString(reply.ToArray()).Replace("-", " "));
        }
    }
}
