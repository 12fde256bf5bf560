using System.Diagnostics;
using System.Runtime.InteropServices;
using System;
using pdfforge.PDFCreator;

namespace Creator
{
    public class clsCreator
    {
        pdfforge.PDFCreator.UI.ComWrapper.JobQueue Q;

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);



        public string SourceFile = string.Empty;
        public string TargetFile = string.Empty;
        public int FormatWnum = 0;
        /// <summary>
        /// Index is FormatWnum; slots 7 and 8 are empty strings, so only 0-6 and 9 name an output
        /// format.
        /// </summary>
        private string[] Formats = { "Pdf", "Tif", "Jpeg",  "PdfA2B", "PdfX", "Png", "Txt", "", "", "PdfA1B" };


        public clsCreator()
        {


            Q = CreateQueue();
            Q.Initialize();

        }

        public void printFile()
        {
           ProcessStartInfo yy = new ProcessStartInfo();
            yy.FileName = SourceFile;
            yy.Verb = "Print";
             
             Process zz = Process.Start(yy);
            // Waits for the opening program to exit so the print job is spooled before the queue
            // is polled.
            if (zz != null) zz.WaitForExit();
            
        }

        public string test01()
        {
            string x = "";
            x =  Q.Count.ToString();

            bool jy = false;

            // Polls in 3-second waits until the printer delivers a job; the manager's timeout aborts
            // the thread that runs this.
            while (jy == false)
            {
                jy = Q.WaitForJob(3);
                Console.WriteLine(jy.ToString());
            }

            Console.WriteLine(Q.Count.ToString());

            try
            {
                pdfforge.PDFCreator.UI.ComWrapper.PrintJob Qx = Q.NextJob;

                // The profile is set first, then its OutputFormat setting is overridden.
                Qx.SetProfileByGuid("PdfaGuid");
                Qx.SetProfileSetting("OutputFormat", Formats[FormatWnum]);
            
                Console.WriteLine(TargetFile);
                try
                {
                    Qx.ConvertTo(TargetFile);


                }
                catch (Exception aax)
                {
               
                    Console.WriteLine(aax.ToString());
                }
            }
            finally
            {
                // The queue is released after one conversion, even a failed one, so this method can
                // run only once per instance.
                Q.ReleaseCom();
            }


            return x;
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
