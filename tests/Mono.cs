using System;
using System.Diagnostics;
using System.Linq;

namespace xlsx2pdf.Tests
{
    /// <summary>
    /// Runs a program under mono as a user does, in the folder of the built program, with LANG=C.UTF-8
    /// so its Chinese text reads back.
    /// </summary>
    static class Mono
    {
        public static string Dir = AppDomain.CurrentDomain.BaseDirectory;

        public static int Run(out string output, string program, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Join(" ", new[] { program }.Concat(args).Select(a => "\"" + a + "\"")));
            start.WorkingDirectory = Dir;
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                output = process.StandardOutput.ReadToEnd() + error.Result;
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static int Xlsx2pdf(out string output, params string[] args)
        {
            return Run(out output, "xlsx2pdf.exe", args);
        }
    }
}
