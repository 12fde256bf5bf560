/*
 * Entry point for the xlsx2pdf tool. It parses the command line with Util.handleOption, hands the
 * options and an XLSTransformer to TransformManager, and waits until the run is finalized.
 * XLSTransformer supplies excel as the name of the process to kill when a file times out.
 */
using CommandLine;
using System;
using System.IO;
using System.Threading;
using System.Management;
using Transform;
namespace xlsx2pdf
{
    class Program
    {
        static void Main(string[] args)
        {
            CommandLineOptions opt = Util.handleOption(args, "  xlsx2pdf - 將XLSX格式文件轉置為PDF或PDF/A格式文件,版本:1.0.0.1", "xls", "xlsx2pdf");


            // These replace the values given to handleOption after parsing. The directory scan
            // then looks for *.xlsx* files, while any usage text printed during parsing used xls.
            opt.headingInfo = "  xlsx2pdf - 將XLSX格式檔案轉置為PDF格式檔案,版本:1.0.0.1";
            opt.formatExtension = "xlsx";
            opt.toolName = "xlsx2pdf";
            if (opt.verbose) Console.WriteLine("記錄檔：" + opt.logFile);

            TransformManager tm = new TransformManager(opt, new XLSTransformer());
            tm.performTransform();
            // The conversion runs on the worker thread and the timer, so Main polls Finalized
            // every 250 ms and returns only after finalize has restored the default printer.
            while (tm.Finalized == false)
            {
                Thread.Sleep(250);
            }

        }

    }
    /// <summary>
    /// Microsoft Excel PDF轉置類別
    /// </summary>
    public class XLSTransformer : Transform.Transformer
    {
         /// <summary>
        /// 使用PDFCreator執行文件格式轉換(附檔名 ===> PDF)
        /// </summary>
        private Creator.clsCreator creator = null;
        /// <summary>
        /// XLSTransformer建構式
        /// </summary>
        public XLSTransformer()
        {
            
        }
        /// <summary>
        /// Not called by TransformManager, which drives PDFCreator itself; the field creator is
        /// never assigned here, so calling this as it stands throws NullReferenceException.
        /// </summary>
        public override void printToPDF()
        {

            creator.SourceFile = sourceFile;
            creator.TargetFile = outputFile;
            int formatIndex = 0;
            switch (option.ToUpper())
            {
                case "PDF":
                    formatIndex = 0;     //pdf
                    break;
                case "PDFA":
                    formatIndex = 9;     //PDF/A
                    break;
                case "JPG":
                    formatIndex = 2;     //JPEG
                    break;
                case "TIF":
                    formatIndex = 1;     //tif
                    break;
                default:
                    formatIndex = 0;     //pdf
                    break;
            }
            creator.FormatIndex = formatIndex;
            creator.printFile();
            creator.convertNextJob();
            File.Copy(sourceFile, _tempSourceFile);
            Util.log("=============================================");
            Util.log("開始轉置：" + sourceFile + " => " + outputFile);
        } /// <summary>
        /// 傳回在PDF Converter程式名稱
        /// </summary>
        /// <returns>PDF Converter程式名稱</returns>
        public override string exeName()
        {
            // TransformManager kills every process with this name when a file exceeds the timeout.
            return "excel";
        }
    }
}
