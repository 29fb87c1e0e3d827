/*
 * Runs pipelines on the shared controller and checks ordering, IDs, observers, asynchronous
 * fan-out to several outputs, repeated runs, and the checks Start makes before running. It also
 * checks format negotiation through IOutputChecker and IInputChecker, Reset and the mapping
 * between plugin classes and PlugInType. Tests set plugins to synchronous with Sync() where they
 * compare values at once. Tests that leave the configuration unset use Collector.WaitFor, because
 * values may still be arriving after Stop returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NIPO.Data;
using NIPO.Plugins;
using NIPO.Plugins.Extension;
using Xunit;

namespace NIPO.Tests
{
    public class PipelineTests : ControllerTest
    {
        [Fact]
        public void SynchronousPipelineDeliversProcessedValuesInOrder()
        {
            // With every stage synchronous, all values arrive during Start, so output.Values can
            // be compared directly and in order.
            var input = new NumberInput { Values = new[] { 1, 2, 3 }, ConfigurationObject = Sync() };
            var processing = new Calculator { ConfigurationObject = Sync() };
            var output = new Collector();
            Controller.AddInputPlugIn(input);
            Controller.AddProcessingPlugin(processing);
            Controller.AddOutputPlugin(output);

            Controller.Start();
            Controller.Stop();

            Assert.Equal(new List<int> { 2, 4, 6 }, output.Values);
            // The test expects IDs given in the order of adding, each one more than the one
            // before.
            Assert.Equal(input.ID + 1, processing.ID);
            Assert.Equal(processing.ID + 1, output.ID);
        }

        [Fact]
        public void AnObserverSeesThePipelinesData()
        {
            var output = new Collector();
            var observer = new WatchingObserver();
            Controller.AddInputPlugIn(new NumberInput { Values = new[] { 1, 2, 3 }, ConfigurationObject = Sync() });
            Controller.AddProcessingPlugin(new Calculator { ConfigurationObject = Sync() });
            Controller.AddOutputPlugin(output);
            Controller.AddObserver(observer);

            Controller.Start();
            Controller.Stop();

            // Each of the three registrations in WatchingObserver must have matched at least one
            // event.
            Assert.True(observer.ByName > 0);
            Assert.True(observer.ByType > 0);
            Assert.True(observer.ByAttribute > 0);
            // Duplicates are removed before comparing: the inputs 1, 2, 3 plus the Calculator's 2,
            // 4, 6 give 1, 2, 3, 4, 6.
            Assert.Equal(new[] { 1, 2, 3, 4, 6 }, observer.Seen.Distinct().OrderBy(v => v));
            Assert.Equal(new List<int> { 2, 4, 6 }, output.Values);
        }

        [Theory]
        [InlineData(false, new[] { 3, 4, 5, 6 })]
        [InlineData(true, new[] { 6, 8, 10, 12 })]
        public void AsynchronousDeliveryReachesEveryOutput(bool withProcessing, int[] expected)
        {
            var first = new Collector();
            var second = new Collector();
            // No configuration is set here, so delivery is not forced to be synchronous, and the
            // asserts wait.
            Controller.AddInputPlugIn(new NumberInput { Values = new[] { 3, 4, 5, 6 } });
            if (withProcessing)
            {
                Controller.AddProcessingPlugin(new Calculator());
            }
            Controller.AddOutputPlugin(first);
            Controller.AddOutputPlugin(second);

            Controller.Start();
            Controller.Stop();

            // Both outputs must get all four values, each doubled when the Calculator is present,
            // for example 3→6.
            Assert.Equal(expected, first.WaitFor(4));
            Assert.Equal(expected, second.WaitFor(4));
        }

        [Theory]
        [InlineData("plain", new[] { 1, 2, 3 }, new[] { 2, 4, 6 })]
        [InlineData("chain", new[] { 1, 2 }, new[] { 3, 5 })]
        [InlineData("branch", new[] { 3, 4, 5 }, new[] { 30, 400 })]
        public void StartingAgainDeliversEachItemOnceARun(string kind, int[] values, int[] expected)
        {
            ProcessingPlugin processing = new Calculator { ConfigurationObject = Sync() };
            if (kind == "chain")
            {
                var chain = new ProcessingChainPlugin();
                chain.AddPlugin(processing);
                chain.AddPlugin(new Calculator { Factor = 1, Offset = 1, ConfigurationObject = Sync() });
                processing = chain;
            }
            else if (kind == "branch")
            {
                processing = new ModuloBranch();
            }
            var output = new Collector();
            var observer = new WatchingObserver();
            Controller.AddInputPlugIn(new NumberInput { Values = values, ConfigurationObject = Sync() });
            Controller.AddProcessingPlugin(processing);
            Controller.AddOutputPlugin(output);
            Controller.AddObserver(observer);

            // Starting the same pipeline twice must deliver each item once per run. After run n,
            // the output holds n × expected.Length values.
            for (int run = 1; run <= 2; run++)
            {
                Controller.Start();
                Controller.Stop();
                output.WaitFor(run * expected.Length);
            }
            Thread.Sleep(200);

            // Sorted comparison: each expected value must appear exactly twice, once per run.
            Assert.Equal(expected.Concat(expected).OrderBy(v => v), output.Values.OrderBy(v => v));
            // The observer must see only the input values and the final values. For "chain" these
            // are 1, 2, 3, 5, without the first link's 2 and 4, each twice over two runs.
            var seen = values.Concat(expected);
            Assert.Equal(seen.Concat(seen).OrderBy(v => v), observer.Seen.OrderBy(v => v));
        }

        [Fact]
        public void StartRefusesAnIncompleteOrUnconfiguredPipeline()
        {
            Controller.AddOutputPlugin(new Collector());
            // An output without an input makes Start throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Controller.Start());

            Controller.Clear();
            Controller.AddInputPlugIn(new NumberInput());
            // An input without an output throws the same exception.
            Assert.Throws<InvalidOperationException>(() => Controller.Start());

            // Clear was not called, so this adds a second input, one that reports itself
            // unconfigured. xUnit's Throws<Exception> needs the exact type Exception, not a
            // subclass.
            Controller.AddInputPlugIn(new NumberInput { Configured = false });
            Controller.AddOutputPlugin(new Collector());
            Assert.Throws<Exception>(() => Controller.Start());
        }

        [Fact]
        public void InputAndOutputAgreeOnTheFirstAcceptedFormat()
        {
            // The text format is offered first, but CheckingOutput only accepts int content. So
            // the number is the first format both sides accept.
            var text = new GenericDTO<string>("", "text", 0, DateTime.Now);
            var number = Number(0);
            var input = new CheckingInput { Values = new[] { 5 }, ConfigurationObject = Sync() };
            input.Offered.AddRange(new DataTransferObject[] { text, number });
            var output = new CheckingOutput();
            Controller.AddInputPlugIn(input);
            Controller.AddOutputPlugin(output);

            Controller.Start();
            Controller.Stop();

            // Assert.Same requires the very offered object to reach both DeliverOutput and
            // ExpectInput.
            Assert.Same(number, input.Delivered);
            Assert.Same(number, output.Expected);
            Assert.Equal(new List<int> { 5 }, output.Values);

            // A processing plugin that checks nothing stands between them: no format is agreed.
            Controller.Clear();
            var feeding = new CheckingInput();
            feeding.Offered.Add(number);
            var behind = new CheckingOutput();
            Controller.AddInputPlugIn(feeding);
            // Calculator implements neither checker interface.
            Controller.AddProcessingPlugin(new Calculator());
            Controller.AddOutputPlugin(behind);

            Controller.Start();
            Controller.Stop();

            // Null shows that neither side was called, so no format was agreed.
            Assert.Null(feeding.Delivered);
            Assert.Null(behind.Expected);
        }

        [Fact]
        public void ACheckingProcessingPluginNegotiatesWithBothSides()
        {
            var number = Number(0);
            var processed = Number(0);
            var input = new CheckingInput();
            // CheckingCalculator keeps only the int format from the input's offer, then offers its
            // own format to the output.
            input.Offered.AddRange(new DataTransferObject[] { new GenericDTO<string>("", "text", 0, DateTime.Now), number });
            var processing = new CheckingCalculator();
            processing.Offered.Add(processed);
            var output = new CheckingOutput();
            Controller.AddInputPlugIn(input);
            Controller.AddProcessingPlugin(processing);
            Controller.AddOutputPlugin(output);

            Controller.Start();
            Controller.Stop();

            Assert.Same(number, input.Delivered);
            Assert.Same(number, processing.Expected);
            Assert.Same(processed, processing.Delivered);
            Assert.Same(processed, output.Expected);
        }

        [Fact]
        public void NoAcceptedFormatIsNotSupported()
        {
            var input = new CheckingInput();
            input.Offered.Add(Number(0));
            Controller.AddInputPlugIn(input);
            // The output accepts only double, and the only format offered is int, so Start throws
            // NotSupportedException.
            Controller.AddOutputPlugin(new CheckingOutput { Accepted = new[] { typeof(double) } });
            Assert.Throws<NotSupportedException>(() => Controller.Start());

            // Clear was not called. Putting a CheckingCalculator with nothing in Offered between
            // them still leaves no agreed format.
            Controller.AddProcessingPlugin(new CheckingCalculator());
            Assert.Throws<NotSupportedException>(() => Controller.Start());

            Controller.Clear();
            var processing = new CheckingCalculator();
            processing.Offered.Add(Number(0));
            // NumberInput offers nothing to check. The processing plugin's int format passes the
            // output's filter, but ExpectInput returns false, and that also throws
            // NotSupportedException.
            Controller.AddInputPlugIn(new NumberInput());
            Controller.AddProcessingPlugin(processing);
            Controller.AddOutputPlugin(new CheckingOutput { Agrees = false });
            Assert.Throws<NotSupportedException>(() => Controller.Start());
        }

        [Fact]
        public void ResetResetsEveryPipelinePlugin()
        {
            var input = new NumberInput();
            var processing = new Calculator();
            var output = new Collector();
            Controller.AddInputPlugIn(input);
            Controller.AddProcessingPlugin(processing);
            Controller.AddOutputPlugin(output);
            // A single Reset calls Reset once on each pipeline plugin.
            Controller.Reset();
            Assert.Equal(new[] { 1, 1, 1 }, new[] { input.Resets, processing.Resets, output.Resets });

            Controller.Clear();
            Controller.AddInputPlugIn(input);
            Controller.AddOutputPlugin(output);
            Controller.Reset();
            // After Clear the Calculator is no longer in the pipeline, so its count stays at 1
            // while the others reach 2.
            Assert.Equal(new[] { 2, 1, 2 }, new[] { input.Resets, processing.Resets, output.Resets });
        }

        [Fact]
        public void PluginTypesMapBothWays()
        {
            // PlugInType maps to a base class, and a plugin class maps back to its PlugInType,
            // also for classes derived further down such as Calculator.
            Assert.Equal(typeof(InputPlugin), Plugin.GetType(PlugInType.Input));
            Assert.Equal(typeof(ServicePlugin), Plugin.GetType(PlugInType.Service));
            Assert.Equal(PlugInType.Processing, Plugin.GetType(typeof(Calculator)));
            Assert.Equal(PlugInType.Output, Plugin.GetType(typeof(CheckingOutput)));
            // A type that is not a plugin makes GetType throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Plugin.GetType(typeof(string)));
        }
    }
}
