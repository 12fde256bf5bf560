/*
 * Runs the built xlsx2pdf.exe under mono through Mono.Xlsx2pdf and checks its exit code and its
 * joined standard output and error text, by substring or regular expression, for -h, an unknown
 * option, a missing source and a log file.
 */
using System.IO;
using Xunit;

namespace xlsx2pdf.Tests
{
    public class CommandLineTests
    {
        const string Usage = "使用方式: xlsx2pdf -l C:\\xlsx2pdf.log -t 120 C:\\xlsfile.xls C:\\pdffile.pdf";

        [Fact]
        public void HelpListsEveryOptionAndExitsZero()
        {
            string output;
            Assert.Equal(0, Mono.Xlsx2pdf(out output, "-h"));
            Assert.Contains("xlsx2pdf - 將XLSX格式文件轉置為PDF或PDF/A格式文件,版本:1.0.0.1", output);
            Assert.Contains(Usage, output);
            // The " +" accepts whatever padding aligns the option names.
            Assert.Matches(@"-p, --printer +PDFCreator 印表機名稱", output);
            Assert.Matches(@"-l, --log +記錄檔路徑", output);
            Assert.Matches(@"-t, --timeout +逾時\(單位：秒，default：15秒\)", output);
            Assert.Matches(@"-v, --verbose +轉置過程顯示於命令列視窗", output);
            Assert.Matches(@"-f, --format +指定PDF格式,PDF/PDFA", output);
            Assert.Matches(@"-h, --help +顯示說明", output);
        }

        [Fact]
        public void UnknownOptionPrintsUsageAndExitsOne()
        {
            string output;
            Assert.Equal(1, Mono.Xlsx2pdf(out output, "-x"));
            Assert.Contains(Usage, output);
        }

        [Fact]
        public void MissingSourceIsReportedWithUsage()
        {
            string output;
            // With no arguments the missing source is reported yet the exit code is 0, while a
            // named source that does not exist gives 1.
            Assert.Equal(0, Mono.Xlsx2pdf(out output));
            Assert.Contains("未指定來源檔案", output);
            Assert.Contains(Usage, output);

            Assert.Equal(1, Mono.Xlsx2pdf(out output, Path.Combine(Path.GetTempPath(), "no-such-file.xls")));
            Assert.Contains("指定來源檔案或目錄不存在", output);
            Assert.Contains(Usage, output);
        }

        [Fact]
        public void LogFileTakesTheMessagesAndShortTimeoutIsRaised()
        {
            string log = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".log");
            string output;
            try
            {
                // 5 is below the floor of 15, so a notice about it appears in the output.
                Mono.Xlsx2pdf(out output, "-l", log, "-t", "5", Path.Combine(Path.GetTempPath(), "no-such-file.xls"));
                Assert.Contains("逾時秒數不得低於15，使用預設值15", output);
                // Trim drops the trailing newline, so the log holds the missing-source message
                // alone and not the timeout notice.
                Assert.Equal("指定來源檔案或目錄不存在", File.ReadAllText(log).Trim());
            }
            finally
            {
                // File.Delete does not throw when the log was never created.
                File.Delete(log);
            }
        }
    }
}
