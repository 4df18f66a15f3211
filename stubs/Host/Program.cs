// The host stand-in program: starts the plug-in and reads typed commands, one per line.
using System;

namespace Host
{
    /// <summary>Entry point of the host stand-in.</summary>
    public static class Program
    {
        /// <summary>Starts the session and runs the commands of standard input until quit.</summary>
        [STAThread]
        public static int Main()
        {
            var session = new HostSession(Console.Out);
            session.Start();
            string line;
            while ((line = Console.ReadLine()) != null && session.Execute(line))
            {
            }
            session.ShutDown();
            return 0;
        }
    }
}
