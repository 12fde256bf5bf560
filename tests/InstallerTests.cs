/*
 * Runs installutil under mono on xlsx2pdf.exe with MONO_REGISTRY_PATH set to a new temp folder, so
 * the installer's HKLM reads and writes land in files the test can read. Each test then checks
 * that the PDFCreator Uninstall entry reads version 1.2.2, the value the bundled setup writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace xlsx2pdf.Tests
{
    public class InstallerTests
    {
        // Mono keeps HKLM under MONO_REGISTRY_PATH: a folder for each key, its values in values.xml.
        const string Uninstall = "LocalMachine/software/microsoft/windows/currentversion/uninstall";

        static void Install(string registry)
        {
            // Set in this process so that the mono child started by Mono.Run inherits it.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            string output;
            // installutil takes an argument that starts with / for an option, so the path is relative.
            Assert.True(0 == Mono.Run(out output, "/usr/lib/mono/4.5/installutil.exe", "xlsx2pdf.exe"), output);
        }

        [Fact]
        public void InstallRunsTheBundledSetupWhenPDFCreatorIsMissing()
        {
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Only the Uninstall key exists, with no pdfcreator subkey beneath it.
            Directory.CreateDirectory(Path.Combine(registry, Uninstall));
            try
            {
                Install(registry);
                Assert.Contains(">1.2.2</value>", File.ReadAllText(Path.Combine(registry, Uninstall, "pdfcreator/values.xml")));
            }
            finally
            {
                Directory.Delete(registry, true);
            }
        }

        [Fact]
        public void AnOlderVersionIsUninstalledBeforeTheSetupRuns()
        {
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string entry = Path.Combine(registry, Uninstall, "pdfcreator");
            string uninstaller = Path.Combine(registry, "uninstall.sh");
            Directory.CreateDirectory(entry);
            // An installed version 1.0 whose UninstallString is the script written below.
            File.WriteAllText(Path.Combine(entry, "values.xml"), "<values><value name=\"DisplayName\" type=\"string\">PDFCreator</value>"
                + "<value name=\"DisplayVersion\" type=\"string\">1.0</value>"
                + "<value name=\"UninstallString\" type=\"string\">" + uninstaller + "</value></values>");
            // The old version's uninstaller takes a second, then removes its entry.
            File.WriteAllText(uninstaller, "#!/bin/sh\nsleep 1\nrm -r '" + entry + "'\ntouch '" + uninstaller + ".done'\n");
            // Without the execute bit the script cannot be started by its path.
            Process.Start("chmod", "+x '" + uninstaller + "'").WaitForExit();
            try
            {
                Install(registry);
                // Waits at most 100 × 100 ms = 10 s for the marker the script leaves. The script
                // deletes the entry after a one-second sleep, so 1.2.2 is found only if the setup
                // wrote it after that deletion.
                for (int i = 0; i < 100 && !File.Exists(uninstaller + ".done"); i++) Thread.Sleep(100);
                Assert.Contains(">1.2.2</value>", File.ReadAllText(Path.Combine(entry, "values.xml")));
            }
            finally
            {
                Directory.Delete(registry, true);
            }
        }
    }
}
