using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace xlsx2pdf.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void InstallRunsTheBundledSetupWhenPDFCreatorIsMissing()
        {
            // Mono keeps HKLM under MONO_REGISTRY_PATH, read when the registry is first touched.
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Directory.CreateDirectory(Path.Combine(registry, "LocalMachine/software/microsoft/windows/currentversion/uninstall"));
            try
            {
                string output;
                // installutil takes an argument that starts with / for an option, so the path is relative.
                Assert.True(0 == Mono.Run(out output, "/usr/lib/mono/4.5/installutil.exe", "xlsx2pdf.exe"), output);
                using (RegistryKey entry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\PDFCreator"))
                {
                    Assert.Equal("1.2.2", entry.GetValue("DisplayVersion"));
                }
            }
            finally
            {
                Directory.Delete(registry, true);
            }
        }
    }
}
