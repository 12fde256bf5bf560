/*
 * Holds the settings for one conversion run. The CommandLine library fills the Option fields and
 * the ValueList Items, and handleOption then copies Items into source and output. The source
 * setter records whether the path is an existing directory, and the output setter reads that flag,
 * so source must be assigned before output. In directory mode an empty output falls back to the
 * source directory, and a non-empty one is created on disk. GetUsage builds its text from
 * headingInfo, toolName and formatExtension, so those must be set before parsing.
 */
using System;
using System.Collections.Generic;
using CommandLine;
using CommandLine.Text;
using System.IO;
namespace Transform
{
    public class CommandLineOptions
    {
        [Option("p", "printer", HelpText = "PDFCreator 印表機名稱")]
        public string pdfCreatorPrinterName = "PDFCreator";
        [Option("l", "log", HelpText = "記錄檔路徑")]
        public string logFile = "";
        /// <summary>
        /// Default timeout is 15 seconds, which handleOption also enforces as the floor.
        /// </summary>
        [Option("t", "timeout", HelpText = "逾時(單位：秒，default：15秒)")]
        public int timeout = 15;
        [Option("v", "verbose", HelpText = "轉置過程顯示於命令列視窗")]
        public bool verbose = false;
        [Option("f", "format", HelpText = "指定PDF格式,PDF/PDFA")]
        public string _format = "";
        [HelpOption("h", "help",HelpText="顯示說明")]
        public string GetUsage()
        {
            // Setting showHelp lets handleOption tell a help request apart from a plain parse
            // failure, so the usage text is not printed a second time.
            showHelp = true;
            var help = new HelpText(headingInfo);
            help.AdditionalNewLineAfterOption = true;
            help.AddPreOptionsLine(" ");
            help.AddPreOptionsLine(String.Format("  使用方式: {0} -l C:\\{0}.log -t 120 C:\\{1}file.{1} C:\\pdffile.pdf", toolName, formatExtension));
            help.AddPreOptionsLine(String.Format("            {0} -lC:\\{0}.log -t120 C:\\{1}file.{1}", toolName, formatExtension));
            help.AddPreOptionsLine(String.Format("            {0} -l C:\\{0}.log -v -f pdf -t 120 C:\\{1}file.{1}", toolName, formatExtension));
            help.AddPreOptionsLine(String.Format("            {0} -l C:\\{0}.log -v -f pdfa -t 120 C:\\{1}file.{1}", toolName, formatExtension));

            help.AddOptions(this);
            return help;
        }
        /// <summary>
        /// At most two positional values are accepted: the first is the source file or directory,
        /// the second the optional output path.
        /// </summary>
        [ValueList(typeof(List<string>), MaximumElements = 2)]
        public IList<string> Items = null;
        public bool showHelp = false;
        public string headingInfo = "";
        public string toolName = "";
        public string formatExtension = "";
        private string _source = "";
        public string source
        {
            get
            {
                return _source;
            }
            set
            {
                if (Directory.Exists(value))
                {
                    _source = value;
                    isDirectory = true;
                }
                else
                {
                    _source = value;
                }
            }
        }
        private string _output = "";
        public string output
        {
            get
            {
                return _output;
            }
            set
            {
                if (isDirectory)
                {
                    // With a directory source and no output given, results go back into the source
                    // tree, e.g. source C:\in gives output C:\in.
                    if (value == "")
                    {
                        _output = source;

                    }
                    else
                    {
                        try
                        {
                            // Creation errors are swallowed and the path is stored anyway;
                            // executeThread later creates the per-file subdirectories beneath it.
                            Directory.CreateDirectory(value);
                        }
                        catch { };
                        _output = value;

                    }
                }
                else
                {
                    _output = value;

                }
            }
        }

        public bool isDirectory = false;
        public string format
        {
            get
            {
                return _format;
            }
            set
            {
                _format = value;
            }
        }
    }
}
