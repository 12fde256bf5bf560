/*
 * Base class for a format-specific converter. TransformManager fills sourceFile, outputFile,
 * option and _tempSourceFile before each file, and reads exeName when a file times out. Subclasses
 * override printToPDF and exeName. The image helpers run Ghostscript to turn the output PDF into
 * one JPEG per page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
namespace Transform
{
    public class Transformer
    {

        public TransformManager transformManager;
        public string _tempSourceFile = "";
        /// <summary>
        /// When this is set and the process is still running, TransformManager waits for it to exit
        /// before moving to the next file.
        /// </summary>
        public Process p = null;
        public string sourceFile = "";  //來源檔案
        public string outputFile = "";   //輸出檔案
        public string option = "";      //轉置格式選項(PDF or PDFA)
        /// <summary>
        /// Values match the formatIndex numbers that TransformManager gives PDFCreator for PDF, JPG
        /// and PDFA.
        /// </summary>
        public enum Format
        {
            PDF = 0,
            JPEG = 2,
            PDFA = 9
        };

        public Transformer()
        {

        }
        /// <summary>
        /// 使用PDFCreator執行文件格式轉換(附檔名 => PDF)
        /// </summary>
        public virtual void printToPDF()
        {

        }
        /// <summary>
        /// 傳回在PDFCreator程式名稱
        /// </summary>
        /// <returns>PDF Converter程式名稱</returns>
        public virtual string exeName()
        {
            // An empty name tells TransformManager not to kill any process when a file times out.
            return "";
        }
        /// <summary>
        /// 將輸出的PDF各頁轉為JPEG圖檔，檔名為原檔名(不含點)加上頁碼
        /// 例：abc.pdf => abcpdf1.jpg
        /// </summary>
        public IList<string> GenerateThumbnailImage()
        {
            return GenerateImage(this.outputFile, false, this.outputFile, "-dSAFER -dBATCH -dNOPAUSE -r300 -sDEVICE=jpeg -dGraphicsAlphaBits=4");
        }

        //建整圖
        public IList<string> GenerateThumbnailImage(String InputFile, Boolean deletePDF, String filename)
        {
            return GenerateImage(InputFile, deletePDF, filename, "-dSAFER -dBATCH -dNOPAUSE -r300 -sDEVICE=jpeg -dGraphicsAlphaBits=4");
        }
        //建整圖
        private IList<string> GenerateImage(String InputFile, Boolean deletePDF, String filename, string Arguments)
        {
            IList<string> generatedFiles = new List<string>();
            int intPageNumber = 1;
            string ImageSimpleFileName = Path.GetFileName(filename);
            string Filenamenoextendtion = getFileNameNoExtendtion(filename);
            FileInfo fi = new FileInfo(filename);
            // Builds the Ghostscript output pattern. For C:\out\abc.pdf, the name without
            // extension, C:\out\abc, gets pdf and %d.jpg appended, giving C:\out\abcpdf%d.jpg;
            // Ghostscript replaces %d with each page number.
            filename = Filenamenoextendtion + fi.Extension.Replace(".", "");
            filename = filename + "%d.jpg";
            PrecessJob(InputFile, deletePDF, filename, Arguments);
            return generatedFiles;
        }
        private IList<string> PrecessJob(String InputFile, Boolean deletePDF, String filename, string Arguments)
        {
            String InputBasedir = "C:\\Program Files (x86)\\gs\\gs9.00\\bin";
             
            IList<string> generatedFiles = new List<string>();
            ProcessStartInfo prestart = new ProcessStartInfo();
            prestart.CreateNoWindow = true;
            prestart.WindowStyle = ProcessWindowStyle.Hidden;
            prestart.WorkingDirectory = InputBasedir;
            prestart.Arguments = Arguments + " -sOutputFile=\"" + filename + "\"  \"" + InputFile + "\"";
            prestart.FileName = "gswin32c.exe";
            Process pr = new Process();
            pr.StartInfo = prestart;
            pr.Start();
            // Waits up to int.MaxValue milliseconds, about 24.8 days, for Ghostscript to finish
            // before the input PDF may be deleted.
            pr.WaitForExit(int.MaxValue);
            pr.Close();
            if (deletePDF) File.Delete(InputFile);
            return generatedFiles;
        }
        //取得檔名除副檔名
        public string getFileNameNoExtendtion(string fileName)
        {
            // Only a dot in the file name itself starts the extension.
            int startindex = 0;
            // For C:\a.b\file.pdf the extension .pdf has length 4, so all but the last four
            // characters are kept; a name without an extension is returned whole.
            int LastIndex = fileName.Length - Path.GetExtension(fileName).Length;
            string sFilenamenoextendtion = fileName.Substring(startindex, LastIndex);
            return sFilenamenoextendtion;
        }
    }
}
