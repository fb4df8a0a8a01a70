/*
 * Starts the service program under mono in a fresh temporary working directory and talks to it
 * through redirected standard input and output. The tests cover a full save, load and shutdown
 * cycle, silent exit while a process named like the console host runs, and an error message when
 * the needed port is already bound.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Telbeno.Lmo.UsaService;
using Xunit;

namespace Telbeno.Lmo.OfficeUserStorageServiceHost.Tests
{
    public class ProgramTests
    {
        private static Process start(string workingDirectory)
        {
            // Redirected input and output let tests read the console and send the enter key that
            // stops it.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(UsaBusinessService).Assembly.Location + "\"");
            info.WorkingDirectory = workingDirectory;
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        private static string newDirectory()
        {
            // A new GUID-named folder per test keeps storage and log files from different runs
            // apart.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }

        [Fact]
        public void StartsServesAndShutsDown()
        {
            string directory = newDirectory();
            Process program = start(directory);
            string line;
            string address = null;
            // Reads lines until the shutdown prompt, keeping the value of the last line that
            // announces an address.
            while ((line = program.StandardOutput.ReadLine()) != "Press enter anytime to shut down the service..")
            {
                if (line.StartsWith("\tAddress: "))
                {
                    address = line.Substring("\tAddress: ".Length);
                }
            }
            Assert.EndsWith("." + Environment.UserDomainName + "." + Environment.UserName, address);

            IUsaBusinessService client = new ChannelFactory<IUsaBusinessService>(new BasicHttpBinding(), new EndpointAddress(address)).CreateChannel();
            client.Save("first", "one");
            client.Save("second", "two");
            Assert.Equal("one", client.Load("first"));
            Assert.Equal("two", client.Load("second"));
            // Loading a name with no file makes the service throw, which reaches the client as a
            // fault.
            Assert.ThrowsAny<FaultException>(() => client.Load("never saved"));

            program.StandardInput.WriteLine();
            Assert.Contains("Service is shutting down...", program.StandardOutput.ReadToEnd());
            Assert.True(program.WaitForExit(30000));
            string log = File.ReadAllText(Path.Combine(directory, "UsaServiceLog.log"));
            Assert.Contains("Telbeno User Storage Area Service Started", log);
            Assert.Contains("has shut down", log);
        }

        [Fact]
        public void DoesNotStartWhileConsoleHostRuns()
        {
            string directory = newDirectory();
            string sleepCopy = Path.Combine(directory, "Telbeno.Lmo.UsaServiceConsoleHost");
            // A copy of sleep under the console host's name makes a matching process visible by
            // name for sixty seconds.
            File.Copy("/bin/sleep", sleepCopy);
            Process sleeper = Process.Start(sleepCopy, "60");
            try
            {
                Process program = start(directory);
                // Closed input keeps the program from waiting on a prompt, and it must exit with
                // no output.
                program.StandardInput.Close();
                Assert.Equal("", program.StandardOutput.ReadToEnd());
                Assert.True(program.WaitForExit(30000));
            }
            finally
            {
                sleeper.Kill();
            }
        }

        [Fact]
        public void PrintsErrorWhenPortIsTaken()
        {
            // Binds port 8731 on loopback first so the program finds it taken.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 8731);
            listener.Start();
            try
            {
                Process program = start(newDirectory());
                Assert.Contains("Error Message:", program.StandardOutput.ReadLine());
                program.StandardInput.Close();
                Assert.True(program.WaitForExit(30000));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
