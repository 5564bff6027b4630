// Stand-in for the touch-key helper program: serves the pipe touchKeyUI, prints each line it reads
// and answers one line; "Close" ends it.
using System;
using System.IO;
using System.IO.Pipes;

namespace FuncButtonTouch
{
    class Program
    {
        static void Main()
        {
            Console.WriteLine("FuncButtonTouch: serving touchKeyUI");
            string line;
            do
            {
                using NamedPipeServerStream pipe = new NamedPipeServerStream("touchKeyUI");
                pipe.WaitForConnection();
                StreamReader reader = new StreamReader(pipe);
                StreamWriter writer = new StreamWriter(pipe);
                line = reader.ReadLine();
                Console.WriteLine(line);
                writer.WriteLine("OK");
                writer.Flush();
            }
            while (line != "Close");
        }
    }
}
