/*
 * Installer run during setup that makes sure PDFCreator 1.2.2 is present. Install looks through
 * the machine's Uninstall registry entries for one named PDFCreator. A different version is
 * removed through its UninstallString before the bundled setup runs, and a missing entry also
 * leads to the bundled setup. installSoftware starts a setup program stored next to this assembly
 * and waits for it, and searchProducts checks the registry for a product whose DisplayName starts
 * with a given name. Exceptions from starting or waiting for these programs are caught and
 * ignored.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Win32;

namespace xlsx2pdf
{
    [RunInstaller(true)]
    public partial class Installer1 : Installer
    {
        /// <summary>
        /// Each name here is handled by a matching case in Install and installSoftware; PDFCreator
        /// is the only name listed.
        /// </summary>
        private static string[] softwareList = new string[] { "PDFCreator" };
        public Installer1()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // The base install runs first, then the prerequisite checks.
            base.Install(stateSaver);
            for (int i = 0; i < softwareList.Length; i++)
            {
                switch (softwareList[i])
                {
                    case "DynaComware":
                        {
                            bool isInstalled = false;
                            isInstalled = searchProducts("DynaDoc Free Reader", false);
                            if (!isInstalled)
                                installSoftware(softwareList[i]);
                            break;
                        }
                    case "PDFCreator":
                        {
                            // Opens HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall,
                            // where each subkey describes one installed program.
                            RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Uninstall");
                            string[] keys = rk.GetSubKeyNames();
                            bool isSameVersionInstalled = false;
                            string isUnInstall = "";
                            string name = "PDFCreator";
                            for (int j = 0; j < keys.Length;j++)
                            {
                                RegistryKey rkSoftware = rk.OpenSubKey(keys[j]);
                                object _DisplayName = rkSoftware.GetValue("DisplayName");
                                // Entries without a DisplayName are skipped; the name must equal
                                // PDFCreator exactly.
                                if(_DisplayName!=null)
                                if (rkSoftware.GetValue("DisplayName").ToString() == name)
                                {
                                    // Any version other than 1.2.2 is removed with its own
                                    // uninstaller, and then the bundled 1.2.2 setup runs. A
                                    // failure to start the uninstaller is ignored, and the setup
                                    // still runs.
                                    if (rkSoftware.GetValue("DisplayVersion").ToString() != "1.2.2")
                                    {
                                        try
                                        {
                                                string unInstallPath = rkSoftware.GetValue("UninstallString").ToString();
                                                System.Console.WriteLine(isUnInstall);
                                                Process p = new Process();
                                                p.StartInfo.FileName = unInstallPath;
                                                p.StartInfo.UseShellExecute = false;
                                                p.Start();
                                                // Waits for the uninstaller to exit before continuing to
                                                // the new install.
                                                p.WaitForExit();
                                        }
                                        catch (Exception) { }
                                        installSoftware(softwareList[i]); //前一個版本，安裝新的版本
                                    }
                                    // isSameVersionInstalled becomes true only when the entry
                                    // found is already 1.2.2, and only that prevents the install
                                    // after the loop.
                                    if (Convert.ToString(rkSoftware.GetValue("DisplayVersion")) == "1.2.2") isSameVersionInstalled = true;
                                    // Moving j past the end stops the search at the first
                                    // PDFCreator entry.
                                    j = keys.Length;  //Exit for
                                }
                            }
                            // Runs when no PDFCreator entry was found or the one found was not
                            // 1.2.2.
                            if (!isSameVersionInstalled) installSoftware(softwareList[i]);  //沒有任何版本安裝，安裝新版
                            break;
                        }
                }
            }
        }

        private static void installSoftware(string softWare)
        {
            // Setup programs are looked up in the directory of the executing assembly.
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            switch (softWare)
            {
                case "DynaComware":
                    path = path + "\\DynaDoc Free Reader TW_20060524.exe";
                    break;
                case "PDFCreator":
                    path = path + "\\PDFCreator-1_2_2_setup.exe";
                    break;
            }

            Process myProcess = new Process();
            myProcess.StartInfo.FileName = path;
            myProcess.StartInfo.UseShellExecute = false;
            myProcess.StartInfo.RedirectStandardInput = true;
            myProcess.StartInfo.RedirectStandardOutput = true;
            myProcess.StartInfo.RedirectStandardError = true;
            myProcess.StartInfo.CreateNoWindow = true;
            try
            {
                // Standard error is read asynchronously while WaitForExit blocks until setup ends;
                // any exception is ignored.
                myProcess.Start();
                myProcess.BeginErrorReadLine();
                myProcess.WaitForExit();
                myProcess.Close();
                myProcess.Dispose();
            }
            catch (Exception) { }
        }


        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
        }

        private static bool searchProducts(string ApplicationName, bool seatchType)
        {
            RegistryKey rk;
            // With seatchType true, the per-machine Windows Installer product list under
            // UserData\S-1-5-18 is searched, reading DisplayName from each product's
            // InstallProperties subkey. Otherwise the Uninstall key is read directly.
            if (seatchType)
                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Installer").OpenSubKey("UserData").OpenSubKey("S-1-5-18").OpenSubKey("Products");
            else
                rk = Registry.LocalMachine.OpenSubKey("SOFTWARE").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("Uninstall");
            string[] keys = rk.GetSubKeyNames();
            bool isInstalled = false;
            string isUnInstall = "";
            for (int i = 0; i < keys.Length; i++)
            {
                try
                {
                    RegistryKey rkSoftware;
                    if (seatchType)
                        rkSoftware = rk.OpenSubKey(keys[i]).OpenSubKey("InstallProperties");
                    else
                        rkSoftware = rk.OpenSubKey(keys[i]);
                    object _DisplayName = rkSoftware.GetValue("DisplayName");
                    if (_DisplayName != null)
                    {
                        // A prefix match: DynaDoc Free Reader matches any display name starting
                        // with that text. Moving i past the end stops at the first match, and an
                        // error reading one key skips only that key.
                        if (rkSoftware.GetValue("DisplayName").ToString().StartsWith(ApplicationName))
                        {
                            isInstalled = true;
                            i = keys.Length;
                        }
                    }
                }
                catch (Exception) { }
            }
            return isInstalled;
        }
    }
}
