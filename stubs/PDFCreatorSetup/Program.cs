// Stand-in for PDFCreator 1.2.2's own setup program, PDFCreator-1_2_2_setup.exe, which Installer1
// starts from beside xlsx2pdf.exe. It installs no printer: it records the install as a setup does,
// in the Uninstall key that Installer1 reads.
using Microsoft.Win32;

namespace PDFCreatorSetup
{
    class Program
    {
        static void Main()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\PDFCreator"))
            {
                key.SetValue("DisplayName", "PDFCreator");
                key.SetValue("DisplayVersion", "1.2.2");
            }
        }
    }
}
