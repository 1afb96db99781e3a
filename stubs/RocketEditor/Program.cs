// A plain stand-in for the Rocket sync editor: the console front end of EditorServer.
using System;
using System.Globalization;

namespace RocketEditor
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = EditorServer.DefaultPort;
            if (args.Length > 1 || (args.Length == 1
                && (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535)))
            {
                Console.Error.WriteLine("usage: RocketEditor [port]   (default " + EditorServer.DefaultPort + ")");
                return 2;
            }
            using (var server = new EditorServer(port, Console.Out))
            {
                server.Start();
                Console.WriteLine("Rocket editor stand-in listening on 127.0.0.1:" + server.Port + " (end of input quits)");
                Console.WriteLine(EditorServer.Usage);
                // Commands come line by line from standard input, not from a window as in the
                // Rocket editor.
                for (string line; (line = Console.ReadLine()) != null;)
                    server.Execute(line);
            }
            return 0;
        }
    }
}
