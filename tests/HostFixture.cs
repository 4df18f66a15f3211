using System;
using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs a host stand-in session for one test and collects what it prints.</summary>
    public sealed class HostRun : IDisposable
    {
        private readonly StringWriter output = new StringWriter();

        public HostRun()
        {
            Session = new HostSession(output);
            Session.Start();
        }

        public HostSession Session { get; }

        public string Output => output.ToString();

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                Session.Execute(command);
            }
            return output.ToString().Substring(start);
        }

        public void Dispose()
        {
            Session.ShutDown();
        }
    }
}
