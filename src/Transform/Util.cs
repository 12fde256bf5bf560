/*
 * Static helpers shared by the converters: WMI queries that read and change the system default
 * printer, path helpers for source directories and .pdf output names, process termination and
 * logging. handleOption turns the command line into a CommandLineOptions and enforces the
 * 15-second timeout floor. It also prepares the log file and resolves the source path, exiting the
 * process when input is missing or invalid. The static logFile it sets is where log writes for the
 * rest of the run.
 */
using System;
using System.Linq;
using System.IO;
using CommandLine;
using CommandLine.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Management;

namespace Transform
{
    public class Util
    {

        public static string logFile = "";
        /// <summary>
        /// 當程式執行時，將指定系統預設印表機
        /// </summary>
        /// 
        public static void setDefaultPrinter(string printerName)
        {
            ManagementObjectCollection objPrints;
            ManagementObjectSearcher objSearch = new ManagementObjectSearcher("Select * From Win32_Printer");
            objPrints = objSearch.Get();
            foreach (ManagementObject printer in objPrints)
            {
                // The name must match exactly; if no printer has that name, the default is left
                // unchanged.
                if (printer["Name"].ToString() == printerName)
                {
                    printer.InvokeMethod("SetDefaultPrinter", null);
                    break;
                }
            }
        }
        /// <summary>
        /// 傳回目前執行系統的預設印表機名稱
        /// </summary>
        /// <returns></returns>
        public static string getDefaultPrinter()
        {
            string printerName = "";
            ManagementObjectSearcher objSearch = new ManagementObjectSearcher("Select * From Win32_Printer Where Default = True");
            // Returns an empty string when no printer is marked default; if several are returned,
            // the last one wins.
            foreach (ManagementObject printer in objSearch.Get())
            {
                printerName = printer["Name"].ToString();
            }
            return printerName;
        }
        /// <summary>
        /// 傳回來源檔案目錄
        /// </summary>
        /// <param name="fileName">來源檔案</param>
        /// <returns>來源檔案目錄</returns>
        public static string getSourceFileDir(string fileName)
        {
            // Everything before the last separator, e.g. C:\in\sub\a.xlsx gives C:\in\sub.
            // executeThread passes full paths from the directory scan.
            int i = fileName.LastIndexOf(Path.DirectorySeparatorChar);
            return fileName.Substring(0, i);
        }
        /// <summary>
        /// 取得目標檔案名稱
        /// </summary>
        /// <param name="fileName">輸入檔名</param>
        /// <param name="opt">指令列參數</param>
        /// <returns>目標檔案名稱</returns>
        public static string getOutputFileName(string fileName, CommandLineOptions opt)
        {
            string extenstion = "";
            if (opt.format.ToLower().IndexOf("pdf") != -1 || opt.format == "") extenstion = ".pdf";
            else extenstion = ".pdf";
            // The result keeps the directory and base name and adds extenstion, e.g. C:\in\a.xlsx
            // gives C:\in\a.pdf.
            string outputfileName = Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(fileName) + extenstion;

            return outputfileName;
        }

        /// <summary>
        /// 摧毀某一程序名稱的所有執行處理
        /// </summary>
        /// <param name="name"></param>
        public static void KillAllProcesses(string name)
        {
            // A kill error, such as access denied or an already exited process, skips only that
            // process.
            try
            {
                // The name is matched without the .exe extension, as GetProcessesByName expects.
                Process[] processes = Process.GetProcessesByName(name);
                foreach (Process p in processes)
                    try { p.Kill(); } catch { };
            }
            catch { };
        }
        /// <summary>
        /// 將訊息寫入記錄檔
        /// </summary>
        /// <param name="str">訊息內容</param>
        public static void log(string str)
        {
            Console.WriteLine(str);
            if (logFile != "")
            {
                try
                {
                    // The file is opened in append mode and closed for each message, so each line
                    // is written out before log returns. If writing fails, the message still
                    // appears on the console.
                    StreamWriter sw = new StreamWriter(logFile, true);
                    sw.WriteLine(str);
                    sw.Close();
                }
                catch
                {
                    Console.WriteLine("無法寫入記錄檔，請檢查路徑或是否有程式已開啟該檔");
                }
            }
        }
        public static string CleanInput(string strIn)
        {
            return Regex.Replace(strIn, @"[^\w\:.@-\\()-_ {}\[\]$#@!~%]", "");
        }
        /// <summary>
        /// 處理指令列參數
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public static CommandLineOptions handleOption(string[] args,string headingInfo,string formatExtension,string toolName)
        {
            CommandLineOptions opt = new CommandLineOptions();
            // Parse errors are written to standard error.
            ICommandLineParser clp = new CommandLineParser(new CommandLineParserSettings(Console.Error));
            opt.headingInfo = headingInfo;
            opt.formatExtension = formatExtension;
            opt.toolName = toolName;
            // A failed parse prints usage, unless the help option already produced it, and exits
            // with code 1.
            if (!clp.ParseArguments(args, opt))
            {
                if (!opt.showHelp) Console.Write(opt.GetUsage());
                Environment.Exit(1);
            }
           
            if (opt.showHelp) Environment.Exit(0);
            // Timeouts below 15 seconds are raised to 15, e.g. -t 5 runs with 15.
            if (opt.timeout < 15)
            {
                opt.timeout = 15;
                Console.Write("逾時秒數不得低於15，使用預設值15");
            }
            logFile = opt.logFile;
            if (logFile != "")
            {
                try
                {
                    // File.Create empties an existing log, so each run starts a new one. If the
                    // file cannot be created, logging falls back to the console only.
                    FileStream fs = File.Create(logFile);
                    fs.Close();

                }
                catch
                {
                    Console.Write("無法寫入記錄檔" + logFile);
                    logFile = opt.logFile = "";
                }
            }
            if (opt.Items.Count < 1)
            {
                log("未指定來源檔案");
                Console.Write(opt.GetUsage());
                Environment.Exit(0);
            }
            else
            {
                // The source is stored as a full path. Because its setter also sets isDirectory,
                // this must happen before output is assigned. A path that is neither a file nor a
                // directory leaves source empty and exits with code 1.
                if (File.Exists(opt.Items[0])) opt.source = new FileInfo(opt.Items[0]).FullName;
                if (Directory.Exists(opt.Items[0])) opt.source = new DirectoryInfo(opt.Items[0]).FullName;
                if (opt.source == "")
                {
                    log("指定來源檔案或目錄不存在");
                    Console.Write(opt.GetUsage());
                    Environment.Exit(1);
                }
                // Without a second value, output is set to empty, which the output setter turns
                // into the source directory in directory mode.
                if (opt.Items.Count > 1) opt.output = opt.Items[1]; else opt.output = "";
            }
            return opt;
        }
    }

}
