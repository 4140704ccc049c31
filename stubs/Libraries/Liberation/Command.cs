// Part of the stand-ins for the maker's Liberation libraries: runs a host command and returns what it printed.
using System.Diagnostics;

namespace Liberation
{
    internal static class Command
    {
        public static string Run(string fileName, string arguments)
        {
            using var process = Process.Start(new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            })!;
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Trim();
        }
    }
}
