/*
 * Stores a three-plugin pipeline to a file, loads it back as a new controller and runs it. The
 * values must come from the stored NumberConfiguration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NIPO.Controller;
using Xunit;

namespace NIPO.Tests
{
    public class StoreTests : ControllerTest
    {
        [Fact]
        public void AStoredPipelineLoadsBackAndRuns()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var file = new FileInfo(folder + ".nipo");
            // The values travel in NumberConfiguration, which is marked [Serializable], rather
            // than in the NumberInput field.
            Controller.AddInputPlugIn(new NumberInput { ConfigurationObject = new NumberConfiguration { Values = new[] { 7, 8, 9 } } });
            Controller.AddProcessingPlugin(new Calculator());
            Controller.AddOutputPlugin(new Collector());

            // Store returns true when it writes the file. For a path inside a folder that does not
            // exist, it returns false instead of throwing.
            Assert.True(Controller.Store(file));
            Assert.False(Controller.Store(new FileInfo(Path.Combine(folder, "pipeline.nipo"))));
            // Loading a file that does not exist throws ArgumentException.
            Assert.Throws<ArgumentException>(() => NIPOController.Load(new FileInfo(folder + ".missing")));

            var loaded = NIPOController.Load(new FileInfo(file.FullName));
            Assert.NotSame(Controller, loaded);
            loaded.Start();
            loaded.Stop();
            file.Delete();

            // Collector.Last is the most recently constructed Collector, which the test expects to
            // be the loaded pipeline's output. 7, 8 and 9 doubled give 14, 16 and 18.
            Assert.Equal(new List<int> { 14, 16, 18 }, Collector.Last.WaitFor(3));
        }
    }
}
