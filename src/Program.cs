/*
 * Hosts the UsaBusinessService WCF service in a console process, but only when Helpers finds no
 * process named Telbeno.Lmo.UsaServiceConsoleHost. It builds a per-user base address from an app
 * setting and opens the host. It then writes each endpoint's address, binding and contract to the
 * console and to an append-mode log file, and waits for Enter before logging shutdown and closing
 * the host.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Telbeno.Lmo.Common;
using System.Diagnostics;
using Telbeno.Lmo.UsaService;
using System.Text;
using System.Configuration;
using System.IO;

namespace Telbeno.Lmo.OfficeUserStorageServiceHost
{
    class Program
    {
        /// <summary>
        /// A relative path, so the file is resolved against the current working directory.
        /// </summary>
        private static string logFilePath = "UsaServiceLog.log";
        /// <summary>
        /// Holds the startup text so the log file is written in one go after all endpoints are
        /// listed.
        /// </summary>
        private static StringBuilder logBuilder;
        private static StreamWriter fileWriter;
        private static ServiceHost serviceHost;
        static void Main(string[] args)
        {
            logBuilder = new StringBuilder();
            try
            {
                Process[] procs = Helpers.GetProcessesByName("Telbeno.Lmo.UsaServiceConsoleHost");
                // When a matching process is found, Main returns without starting anything.
                if (procs.Length == 0)
                {
                    StringBuilder baseAddressBuilder = new StringBuilder();
                    Uri[] baseAddresses = new Uri[1];
                    if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["UsaBusinessServiceBaseAddress"].ToString()))
                    {
                        baseAddressBuilder.Append(ConfigurationManager.AppSettings["UsaBusinessServiceBaseAddress"].ToString());
                        baseAddressBuilder.Append("." + Environment.UserDomainName + "." + Environment.UserName);
                        baseAddresses[0] = new Uri(baseAddressBuilder.ToString());
                    }
                    serviceHost = new ServiceHost(typeof(UsaBusinessService), baseAddresses);
                    // TimeSpan.MaxValue lets the open wait with no timeout.
                    serviceHost.Open(TimeSpan.MaxValue);
                    Console.WriteLine("Telbeno User Storage Area Service Started at : " + DateTime.Now.ToString());
                    logBuilder.Append(DateTime.Now.ToString() + " Telbeno User Storage Area Service Started\r\n");

                    Console.WriteLine("\tService is up and running with the following endpoints..\r\n");
                    logBuilder.Append("\tService is up and running with the following endpoints..\r\n\r\n");

                    foreach (ServiceEndpoint endPoint in serviceHost.Description.Endpoints)
                    {
                        Console.WriteLine("\tAddress: " + endPoint.Address.ToString());
                        Console.WriteLine("\tBinding: " + endPoint.Binding.ToString());
                        Console.WriteLine("\tContract: " + endPoint.Contract.Name);
                        Console.WriteLine("\r\n");

                        logBuilder.Append("\tAddress: " + endPoint.Address.ToString() + "\r\n");
                        logBuilder.Append("\tBinding: " + endPoint.Binding.ToString() + "\r\n");
                        logBuilder.Append("\tContract: " + endPoint.Contract.Name + "\r\n");
                        logBuilder.Append("\r\n");
                    }

                    Console.WriteLine("Press enter anytime to shut down the service..");

                    // The using block flushes and releases the file before the console blocks, so
                    // the startup log is on disk while the service runs.
                    using (fileWriter = new StreamWriter(logFilePath, true))
                    {
                        fileWriter.Write(logBuilder.ToString());
                    }

                    // The main thread blocks here while WCF keeps handling requests until Enter is
                    // pressed.
                    Console.ReadLine();

                    Console.WriteLine("Service is shutting down...");

                    using (fileWriter = new StreamWriter(logFilePath, true))
                    {
                        fileWriter.Write(DateTime.Now + " Semantic Service has shut down\r\n");
                    }

                    serviceHost.Close();
                }
            }
            catch (Exception ex)
            {
                // Configuration, address, open and file errors all end here, and the ReadLine
                // keeps the message on screen.
                Console.WriteLine(DateTime.Now.ToString() + " Error Message:" + ex.Message);
                Console.ReadLine();
            }
        }
    }
}
