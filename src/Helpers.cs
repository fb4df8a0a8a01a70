/*
 * Returns every running process whose name matches, through the platform's process lookup.
 */
using System.Diagnostics;

namespace Telbeno.Lmo.Common
{
    public static class Helpers
    {
        public static Process[] GetProcessesByName(string processName)
        {
            return Process.GetProcessesByName(processName);
        }
    }
}
