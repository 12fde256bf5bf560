using System.Diagnostics;
using System.Runtime.InteropServices;
using System;
using pdfforge.PDFCreator;

namespace Creator
{
    public class clsCreator
    {
        pdfforge.PDFCreator.UI.ComWrapper.JobQueue queue;

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);



        public string SourceFile = string.Empty;
        public string TargetFile = string.Empty;
        public int FormatIndex = 0;
        /// <summary>
        /// Index is FormatIndex; slots 7 and 8 are empty strings, so only 0-6 and 9 name an output
        /// format.
        /// </summary>
        private string[] Formats = { "Pdf", "Tif", "Jpeg",  "PdfA2B", "PdfX", "Png", "Txt", "", "", "PdfA1B" };


        public clsCreator()
        {


            queue = CreateQueue();
            queue.Initialize();

        }

        public void printFile()
        {
           ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = SourceFile;
            startInfo.Verb = "Print";
             
             Process process = Process.Start(startInfo);
            // Waits for the opening program to exit so the print job is spooled before the queue
            // is polled.
            if (process != null) process.WaitForExit();
            
        }

        public string convertNextJob()
        {
            string count = queue.Count.ToString();

            bool hasJob = false;

            // Polls in 3-second waits until the printer delivers a job; the manager's timeout aborts
            // the thread that runs this.
            while (hasJob == false)
            {
                hasJob = queue.WaitForJob(3);
                Console.WriteLine(hasJob.ToString());
            }

            Console.WriteLine(queue.Count.ToString());

            try
            {
                pdfforge.PDFCreator.UI.ComWrapper.PrintJob job = queue.NextJob;

                // The profile is set first, then its OutputFormat setting is overridden.
                job.SetProfileByGuid("PdfaGuid");
                job.SetProfileSetting("OutputFormat", Formats[FormatIndex]);
            
                Console.WriteLine(TargetFile);
                try
                {
                    job.ConvertTo(TargetFile);


                }
                catch (Exception ex)
                {
               
                    Console.WriteLine(ex.ToString());
                }
            }
            finally
            {
                // The queue is released after one conversion, even a failed one, so this method can
                // run only once per instance.
                queue.ReleaseCom();
            }


            return count;
        }

        private pdfforge.PDFCreator.UI.ComWrapper.JobQueue CreateQueue()
        {

            if (!_isTypeInitialized)
            {
                Type pdfCreatorJobQueueType = Type.GetTypeFromProgID("PDFCreator.JobQueue");

                // Creates one COM instance through its ProgID before the wrapper is built; the
                // flag limits this to once per instance.
                Activator.CreateInstance(pdfCreatorJobQueueType);

                _isTypeInitialized = true;
            }

            return new pdfforge.PDFCreator.UI.ComWrapper.JobQueue();
        }

        private bool _isTypeInitialized = false;
    }
}
