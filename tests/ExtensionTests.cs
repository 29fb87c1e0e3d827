/*
 * Runs the two extension processing plugins on the shared controller. A chain applies its
 * calculators one after another, and ModuloBranch routes each value by its remainder mod 3, merges
 * the results and drops values that have no branch.
 */
using System.Collections.Generic;
using System.Threading;
using NIPO.Plugins.Extension;
using Xunit;

namespace NIPO.Tests
{
    public class ExtensionTests : ControllerTest
    {
        [Fact]
        public void ChainAppliesItsLinksInOrder()
        {
            var chain = new ProcessingChainPlugin();
            chain.AddPlugin(new Calculator { ConfigurationObject = Sync() });
            // The first link keeps the default Factor 2 and Offset 0, and this link adds one. So
            // 1→2→3, 2→4→5 and 3→6→7.
            chain.AddPlugin(new Calculator { Factor = 1, Offset = 1, ConfigurationObject = Sync() });
            var output = new Collector();
            Controller.AddInputPlugIn(new NumberInput { Values = new[] { 1, 2, 3 }, ConfigurationObject = Sync() });
            Controller.AddProcessingPlugin(chain);
            Controller.AddOutputPlugin(output);

            Controller.Start();
            Controller.Stop();

            // WaitFor returns the values sorted, so the comparison does not depend on arrival
            // order.
            Assert.Equal(new List<int> { 3, 5, 7 }, output.WaitFor(3));
        }

        [Fact]
        public void BranchDispatchesByIndexMergesAndDropsUnknownIndexes()
        {
            var output = new Collector();
            Controller.AddInputPlugIn(new NumberInput { Values = new[] { 3, 4, 5 }, ConfigurationObject = Sync() });
            // 3 % 3 = 0 goes to ×10 and gives 30, 4 % 3 = 1 goes to ×100 and gives 400, and 5 % 3
            // = 2 has no parallel plugin.
            Controller.AddProcessingPlugin(new ModuloBranch());
            Controller.AddOutputPlugin(output);

            Controller.Start();
            Controller.Stop();

            Assert.Equal(new List<int> { 30, 400 }, output.WaitFor(2));
            // The pause gives a stray third value time to arrive before the count is checked
            // again.
            Thread.Sleep(200);
            Assert.Equal(2, output.Values.Count);
        }
    }
}
