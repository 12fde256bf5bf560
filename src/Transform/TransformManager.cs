/*
 * Drives the batch conversion. The file list is built once, then each file is handed to PDFCreator
 * on a worker thread while a one-second timer watches for it to hang. executeThread prepares paths
 * and starts the thread; when the thread finishes, _pdfCreator_eReady advances _currentFileIndex
 * and calls init and executeThread again, or sets Done. On each tick the timer either finalizes
 * once Done is set, or, after timeout seconds on the same file, kills the converter's processes,
 * aborts the thread and moves on the same way. finalize restores the default printer and sets
 * Finalized, which the caller polls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Timers;
using System.Management;
using CommandLine;
using CommandLine.Text;


namespace Transform
{
    /// <summary>
    /// Runs the conversion one file at a time, swaps the default printer to PDFCreator for the run
    /// and restores it in finalize, or when an exception ends the process.
    /// </summary>
    public class TransformManager
    {
        private CommandLineOptions _opt;
        private Transformer _transformer;
        private System.Timers.Timer timer;      //每秒檢查狀態
        private System.Threading.Thread thread;

        /// <summary>
        /// 回傳轉置完成
        /// </summary>
        public bool Finalized
        {
            get
            {
                return _finalized;
            }
            set
            {
                _finalized = value;
            }
        }
        /// <summary>
        /// init creates a new PDFCreator wrapper for every file, and executeThread gives it the
        /// source, target and format.
        /// </summary>
        private Creator.clsCreator creator = null;
        private string _defaultPrinterName = "";
        /// <summary>
        /// Files in the order processDirectory found them. _currentFileIndex points at the one
        /// being converted and is shared by the worker thread and the timer.
        /// </summary>
        private string[] _allFiles = new string[0];
        private int _currentFileIndex = 0;

        private bool _done = false;
        private string _tempSourceFile = "";
        /// <summary>
        /// Index that was current when the timer was last started; idle time only accumulates while
        /// it still equals _currentFileIndex.
        /// </summary>
        private int _timerStartIndex = 0;
        /// <summary>
        /// Temporary files whose deletion failed; fileDeleteError retries them once during
        /// finalize.
        /// </summary>
        private List<string> fileDeleteErrorList = new List<string>();
        private bool _finalized = false;
        /// <summary>
        /// Milliseconds counted by timer ticks since the last resetTimeOut, compared against
        /// timeout * 1000.
        /// </summary>
        private int totalIdleTime = 0;
        /// <summary>
        /// Kills leftover PDFCreator processes and makes the configured PDFCreator printer the
        /// system default for the whole run. It also links the transformer back to this manager.
        /// The previous default is kept so finalize can put it back, or the UnhandledException
        /// handler if the process crashes.
        /// </summary>
        public TransformManager(CommandLineOptions opt, Transformer transformer)
        {
            Util.KillAllProcesses("PDFCreator");        //摧毀可能存在閒置的PDFCreator程序

            _defaultPrinterName = Util.getDefaultPrinter();    //記錄並將預設印表機換成PDFCreator
            _opt = opt;

            if (_opt.verbose) Util.log("將預設印表機由【" + _defaultPrinterName + "】改為【" + opt.pdfCreatorPrinterName + "】");
            Util.setDefaultPrinter(opt.pdfCreatorPrinterName);
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Util.setDefaultPrinter(_defaultPrinterName);

            transformer.transformManager = this;
            _transformer = transformer;
            
        }
        /// <summary>
        /// Called at the start of each file and after the last one, so each file gets the full
        /// timeout and the finalizing tick counts from zero.
        /// </summary>
        public void resetTimeOut()
        {
            totalIdleTime = 0;
        }
        /// <summary>
        /// 布林值屬性，標示轉置工作是否全部完成
        /// </summary>
        public bool Done
        {
            get
            {
                return _done;
            }
            set
            {
                _done = value;
            }
        }
        /// <summary>
        /// 開始轉置作業
        /// </summary>
        public void performTransform()
        {

            // init must run before executeThread because it creates creator and timer.
            init();
            // The list is filled only once. A directory source is walked recursively, and a file
            // source becomes a one-element list.
            if (_allFiles.Length == 0)
            {
                if (_opt.isDirectory)
                    processDirectory(_opt.source);
                else
                    _allFiles = new string[1] { _opt.source };
            }
            // Writes the file count to the console without a newline, whether or not verbose is
            // set.
            System.Console.Write(_allFiles.Length.ToString());
            // An empty list, such as a directory with no matching files, skips the worker thread
            // and finalizes at once, which still restores the default printer.
            if (_allFiles.Length != 0)
            executeThread();
            else
            {
                if (_opt.verbose) Util.log("無檔案");
                finalize();
            }

        }

        /// <summary>
        /// 開始執行轉置作業包裹於執行緒上
        /// </summary>
        private void executeThread()
        {
            // The timer is stopped while paths are prepared, so idle time left over from the
            // previous file cannot trigger a timeout for this one.
            resetTimeOut();
            timer.Enabled = false;
            _transformer.sourceFile = _allFiles[_currentFileIndex];        //設定Transformer 來源檔案
            _transformer.option = _opt.format;
            if (_opt.isDirectory)
            {
                if (_opt.output == "")       //指定輸出目錄,但是輸出目錄為空白(指向來源目錄)
                    _transformer.outputFile = Util.getOutputFileName(_transformer.sourceFile, _opt); //設定Transformer 目的檔案
                else
                {
                    // Rebuilds the source's subfolder layout under the output directory by cutting
                    // the source root from the file's directory. For source C:\in and file
                    // C:\in\sub\a.xlsx the part kept is \sub, so the result goes into a matching
                    // sub folder of the output.
                    string destDir = _opt.output + Path.DirectorySeparatorChar + Util.getSourceFileDir(_transformer.sourceFile).Replace(_opt.source.TrimEnd(Path.DirectorySeparatorChar), "");
                    if (!Directory.Exists(destDir))        //如目錄不存在，建立目錄
                    {
                        Directory.CreateDirectory(destDir);
                    }
                    // getOutputFileName keeps the directory and base name passed here, so the
                    // result lands in destDir with a .pdf extension.
                    _transformer.outputFile = Util.getOutputFileName(destDir + Path.DirectorySeparatorChar + Path.GetFileName(_transformer.sourceFile), _opt);
                }
            }
            else
            {
                if (_opt.output == "")       //指定輸出目錄,但是輸出目錄為空白(指向來源目錄)
                    _opt.output = Util.getOutputFileName(_transformer.sourceFile, _opt);
                // A bare file name given as output is placed beside the source, e.g. source
                // C:\in\a.xlsx and output b.pdf give C:\in\b.pdf.
                if (Path.GetDirectoryName(_opt.output) == "")
                {
                    _opt.output = Path.GetDirectoryName(_transformer.sourceFile) + Path.DirectorySeparatorChar + _opt.output;
                }
                _transformer.outputFile = _opt.output;
            }
            do
            {
                // The temporary name is the current tick count, placed in the source's directory
                // with the source's extension, or .htm for .eml sources. The loop retries until no
                // file of that name exists.
                _tempSourceFile = Path.GetDirectoryName(_transformer.sourceFile) + Path.DirectorySeparatorChar + DateTime.Now.Ticks.ToString() + (Path.GetExtension(_transformer.sourceFile).ToLower() == ".eml" ? ".htm" : Path.GetExtension(_transformer.sourceFile));      //產生暫存檔 
            } while (File.Exists(_tempSourceFile));
            _transformer._tempSourceFile = _tempSourceFile;
            //將暫存的檔案名稱傳給轉檔程式
            ///PDFConverter實際轉置工作
            creator.SourceFile = _transformer.sourceFile;
            creator.TargetFile = _transformer.outputFile;
            int formatIndex = 0;
            // ToUpper makes the match case-insensitive. An empty or unknown format gets index 0,
            // the same as PDF, and the numbers match the Format enum in Transformer.
            switch (_opt.format.ToUpper())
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
            // The file is printed and converted on its own thread, which a timeout aborts;
            // _pdfCreator_eReady then moves on to the next file or sets Done, and the timer's next
            // tick finalizes.
            thread = new Thread(() => { creator.printFile(); creator.convertNextJob(); _pdfCreator_eReady(); });
            thread.Start();
            ///PDFConverter實際工作結束
            try
            {
                // The timeout starts counting only after the worker thread has been started.
                timer.Enabled = true;       //觸發計時器    
            }
            catch { }
            if (_opt.verbose) Util.log("timer_Enabled " + DateTime.Now.ToString("mm:ss") + " _tempSourceFile " + _tempSourceFile);
            // Lets timer_Elapsed tell whether the file it is timing is still the current one.
            _timerStartIndex = _currentFileIndex;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            
            // Each file gets a fresh PDFCreator wrapper and a fresh timer; the old timer is closed
            // and disposed before it is replaced.
            creator = new Creator.clsCreator();
            Util.log("建立PDFCreator處理類別");
            if (timer != null)
            {
                timer.Close();
                timer.Dispose();
            }
            // The new timer stays disabled until executeThread enables it; AutoReset makes it fire
            // every 1000 ms.
            timer = new System.Timers.Timer(1000);     //設定計時器,1秒更新一次資料
            timer.AutoReset = true;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
          

        }
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_opt.verbose) Util.log("timer_Elapsed " + DateTime.Now.ToString("mm:ss") + " _tempSourceFile " + _tempSourceFile);
            // After the last file, the next tick adds one interval and calls finalize.
            if (Done)
            {
                totalIdleTime = totalIdleTime + (int)timer.Interval;
                int createdState = 0;
                if (createdState == 0) finalize();
                else
                {
                    if (totalIdleTime >= _opt.timeout * 1000)
                    {
                        Util.log("1");
                        Util.log("檔案【" + _allFiles[_currentFileIndex] + "】轉置失敗");
                        finalize();
                    }
                }
                
            }
            else
            {
                // Idle time only grows while the file the timer was started for is still current.
                // With the default timeout of 15 seconds, the 15th tick on the same file reaches
                // 15000 ms and triggers the timeout.
                if (_currentFileIndex == _timerStartIndex)
                {
                    totalIdleTime = totalIdleTime + (int)timer.Interval;
                    Util.log("totalIdleTime" + totalIdleTime.ToString());
                }
                if (totalIdleTime >= _opt.timeout * 1000)
                {
                    Util.log("totalIdleTime【" + totalIdleTime.ToString() + "】");
                    // An empty exeName means no process is killed. For the Excel transformer every
                    // process named excel is ended, not only one started by this run.
                    if (_transformer.exeName() != "") Util.KillAllProcesses(_transformer.exeName());        //摧毀處理程序
                    // Aborting the worker thread stops it before it reaches _pdfCreator_eReady, so
                    // this branch advances to the next file itself, just as _pdfCreator_eReady
                    // would.
                    thread.Abort();                                                                         //摧毀執行緒
                    Util.log("檔案【" + _allFiles[_currentFileIndex] + "】轉置失敗");      //此時檔案處理失敗記下
                    deleteTempFile();                                                           //刪除暫存檔
                    // After the last file this sets Done instead, leaving finalize to the
                    // following tick.
                    if (_currentFileIndex < _allFiles.Length - 1)
                    {
                        _currentFileIndex++;
                        init();
                        executeThread();
                    }
                    else
                    {
                        Done = true;       //設定完成檔案處理
                        resetTimeOut();
                    }
                }
            }
        }
        /// <summary>
        /// 收工
        /// </summary>
        private void finalize()
        {
            // Stops and releases the timer and puts back the default printer recorded by the
            // constructor. It then forces a collection with pending finalizers and retries failed
            // temp-file deletions.
            timer.Enabled = false;
            timer.Close();
            timer.Dispose();
            Util.setDefaultPrinter(_defaultPrinterName);
            if (_opt.verbose) Util.log("還原預設印表機：" + _defaultPrinterName);
            Util.log(" ");
            Util.log("所有轉置工作完成");
            GC.Collect();
            GC.WaitForPendingFinalizers();
            fileDeleteError();
            // Set last, so a caller waiting on Finalized does not exit before the printer is
            // restored and the temp files are retried.
            _finalized = true;

        }
        /// <summary>
        /// 當PDF Converter執行完成後觸發
        /// </summary>
        /// 
        private void _pdfCreator_eReady()
        {
            // Blocks the worker thread in 250 ms steps while the transformer's process is still
            // running, so the next file does not start before it exits; a null process skips the
            // wait.
            while (_transformer.p != null && _transformer.p.HasExited == false)
                Thread.Sleep(250);
            if (_opt.verbose)
            {
                // Progress is 1-based: the first of three files logs 1/3.
                Util.log("檔案【" + _allFiles[_currentFileIndex] + "】轉置完成，進度： " + (_currentFileIndex + 1).ToString() + "/" + _allFiles.Length.ToString());
                Util.log(" ");
            }
            if (_opt.format.ToLower() == "jpg")
                _transformer.GenerateThumbnailImage();
                // Only the thumbnail step depends on the jpg check, whatever the indentation
                // suggests; the temp file is deleted for every format.
                deleteTempFile();       //刪除暫存檔
            // This runs on the worker thread, so the next file's thread is started from inside the
            // current one, after init has replaced the creator and timer.
            if (_currentFileIndex < _allFiles.Length - 1)
            {
                if (_opt.verbose) Util.log("準備下一個檔案");
                _currentFileIndex++;
                init();
                executeThread();
            }
            else
            {
                Done = true;       //設定完成檔案處理
                resetTimeOut();
            }
        }
        private void deleteTempFile()
        {
            // A missing file is skipped without logging. A failed delete is logged and the path is
            // kept for another attempt in finalize.
            if (File.Exists(_tempSourceFile))
            {
                if (_opt.verbose) Util.log("準備刪除暫存檔案" + _tempSourceFile);
                try
                {
                    if (File.Exists(_tempSourceFile))
                    {
                        File.Delete(_tempSourceFile);
                        if (_opt.verbose) Util.log("已刪除暫存檔案" + _tempSourceFile);
                    }
                }
                catch (Exception e)
                {
                    Util.log(e.Message);
                    fileDeleteErrorList.Add(_tempSourceFile);
                }
            }
        }
        private void _pdfCreator_eError()
        {
            deleteTempFile();       //刪除暫存檔
        }
        /// <summary>
        /// 處理子目錄
        /// </summary>
        /// <param name="srcDir">目錄</param>
        private void processDirectory(string srcDir)
        {

            string[] files = new string[0];


            // Matches names with the tool's extension after a dot, e.g. pattern *.xlsx* for
            // formatExtension xlsx. A directory's own files are added before its subdirectories
            // are walked, depth first.
            files = Directory.GetFiles(srcDir, "*." + _opt.formatExtension + "*");
            _allFiles = _allFiles.Concat(files).ToArray();

            string[] subDirs = Directory.GetDirectories(srcDir);
            foreach (string dir in subDirs)
                processDirectory(dir);

        }
        public void fileDeleteError()
        {
            // Each failed path is tried once more; a second failure is only logged.
            if (fileDeleteErrorList.Count > 0)
            { 
                for (int i = 0; i <fileDeleteErrorList.Count; i++)
                {
                      if (_opt.verbose) Util.log("準備刪除暫存檔案" + fileDeleteErrorList[i]);
                        if (File.Exists(fileDeleteErrorList[i]))
                        {
                            try
                            {
                                if (File.Exists(fileDeleteErrorList[i]))
                                {
                                    File.Delete(fileDeleteErrorList[i]);
                                    if (_opt.verbose) Util.log("已刪除暫存檔案" + fileDeleteErrorList[i]);
                                }
                            }
                            catch (Exception e)
                            {
                                Util.log(e.Message);                    
                            }
                        }
                    }

                Util.log("結束暫存檔案刪除程序");
            }

        }
    }

}
