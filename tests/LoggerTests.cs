/*
 * Points logging at a new temporary file and runs a minimal pipeline. It then checks that the
 * controller's start line reached the file.
 */
using System;
using System.IO;
using NIPO.Util;
using Xunit;

namespace NIPO.Tests
{
    public class LoggerTests : ControllerTest
    {
        [Fact]
        public void FileLoggingWritesTheControllersLines()
        {
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log"));
            Logger.InitLogging(file);
            // NumberInput's Values default to an empty array, so the run raises nothing, and only
            // the log lines matter.
            Controller.AddInputPlugIn(new NumberInput());
            Controller.AddOutputPlugin(new Collector());

            Controller.Start();
            Controller.Stop();

            // FileShare.ReadWrite lets the file be opened while the logger may still hold it open
            // for writing.
            using (var stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                Assert.Contains("Starting NIPO instance", reader.ReadToEnd());
            }
            file.Delete();
        }
    }
}
