// Stand-in for PDFCreator's COM wrapper (pdfforge.PDFCreator.UI.ComWrapper), with the members that
// clsCreator.cs calls. It is a plain stand-in for the virtual printer, not a converter: the queue is
// a spool folder (PDFCREATOR_SPOOL, by default PDFCreatorSpool under the temp folder), a job is a
// file in it, and ConvertTo writes that file to the target path as it is.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace pdfforge.PDFCreator.UI.ComWrapper
{
    public class JobQueue
    {
        private string spool;

        public void Initialize()
        {
            spool = Environment.GetEnvironmentVariable("PDFCREATOR_SPOOL") ?? Path.Combine(Path.GetTempPath(), "PDFCreatorSpool");
            Directory.CreateDirectory(spool);
        }

        public int Count
        {
            get { return Directory.GetFiles(spool).Length; }
        }

        /// <summary>
        /// Polls the spool folder for up to the given seconds; true once a job is there.
        /// </summary>
        public bool WaitForJob(int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (Count == 0)
            {
                if (DateTime.Now >= end) return false;
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// The oldest job in the spool folder.
        /// </summary>
        public PrintJob NextJob
        {
            get { return new PrintJob(new DirectoryInfo(spool).GetFiles().OrderBy(f => f.LastWriteTimeUtc).First().FullName); }
        }

        /// <summary>
        /// A folder holds no COM handle, so there is nothing to release.
        /// </summary>
        public void ReleaseCom()
        {
        }
    }

    public class PrintJob
    {
        private readonly string file;

        public PrintJob(string file)
        {
            this.file = file;
        }

        /// <summary>
        /// The stand-in renders nothing, so a profile changes nothing.
        /// </summary>
        public void SetProfileByGuid(string guid)
        {
        }

        /// <summary>
        /// The stand-in renders nothing, so a setting changes nothing.
        /// </summary>
        public void SetProfileSetting(string name, string value)
        {
        }

        /// <summary>
        /// Moves the job out of the spool folder to the path.
        /// </summary>
        public void ConvertTo(string path)
        {
            File.Copy(file, path, true);
            File.Delete(file);
        }
    }
}
