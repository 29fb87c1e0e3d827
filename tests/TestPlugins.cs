/*
 * Plugins and helpers shared by the tests. ControllerTest clears the single controller instance
 * before each test, and the assembly attribute turns off parallel test runs because every test
 * uses that one instance. NumberInput raises ints, Calculator transforms them and Collector
 * gathers them under a lock, with a waiting method for asynchronous delivery. The Checking classes
 * record what format negotiation passes them. ModuloBranch routes values to parallel calculators,
 * WatchingObserver registers for data events three ways, and NamedService and OtherService give
 * service lookup something to find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NIPO.Attributes;
using NIPO.Controller;
using NIPO.Data;
using NIPO.Plugins;
using NIPO.Plugins.Extension;
using NIPO.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NIPO.Tests
{
    /// <summary>
    /// Base of the tests that use the process-wide controller: it is cleared before each test.
    /// </summary>
    public abstract class ControllerTest
    {
        /// <summary>
        /// The one process-wide instance, so state left by one test is visible to the next unless
        /// it is cleared.
        /// </summary>
        protected static readonly NIPOController Controller = NIPOController.Instance;

        protected ControllerTest()
        {
            // xUnit builds a new test class instance for each test, so this clears the controller
            // before every test.
            Controller.Clear();
        }

        protected static PluginConfiguration Sync()
        {
            return new PluginConfiguration { AsynchronousInvoke = false };
        }

        protected static GenericDTO<int> Number(int value)
        {
            return new GenericDTO<int>(value, "number", sizeof(int), DateTime.Now);
        }
    }

    /// <summary>
    /// [Serializable] lets a stored pipeline keep the configured values.
    /// </summary>
    [Serializable]
    public class NumberConfiguration : PluginConfiguration
    {
        public int[] Values { get; set; }
    }

    /// <summary>
    /// Raises its configured values, or <see cref="Values"/> when it has no such configuration.
    /// </summary>
    public class NumberInput : InputPlugin
    {
        public int[] Values = new int[0];
        public bool Configured = true;
        public int Resets;

        public override PluginConfiguration ConfigurationObject { get; set; }

        public override bool IsConfigured
        {
            get { return Configured; }
        }

        public override void Run()
        {
            // The as-cast gives null for a plain PluginConfiguration or a null one. In that case
            // Run falls back to the Values field.
            var configuration = ConfigurationObject as NumberConfiguration;
            foreach (int value in configuration != null ? configuration.Values : Values)
            {
                RaiseNewData(new GenericDTO<int>(value, "number", sizeof(int), DateTime.Now));
            }
        }

        public override void Reset()
        {
            Resets++;
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }

    /// <summary>
    /// Raises value * Factor + Offset for each value it gets.
    /// </summary>
    public class Calculator : ProcessingPlugin
    {
        /// <summary>
        /// The defaults, Factor 2 and Offset 0, double each value.
        /// </summary>
        public int Factor = 2;
        public int Offset;
        public int Resets;

        public override PluginConfiguration ConfigurationObject { get; set; }

        public override bool IsConfigured
        {
            get { return true; }
        }

        public override void ProcessData(object sender, NIPOEventArgs e)
        {
            var value = ((GenericDTO<int>)e.Data).Value;
            // For example, value 3 with Factor 10 and Offset 0 raises 30.
            RaiseNewData(new GenericDTO<int>(value * Factor + Offset, "number", sizeof(int), DateTime.Now));
        }

        public override void Reset()
        {
            Resets++;
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }

    /// <summary>
    /// Collects the values it gets.
    /// </summary>
    public class Collector : OutputPlugin
    {
        /// <summary>
        /// Set by every constructor call, so it refers to the latest Collector, including one
        /// created while a stored pipeline loads.
        /// </summary>
        public static Collector Last;
        public readonly List<int> Values = new List<int>();
        public int Resets;

        public Collector()
        {
            Last = this;
        }

        public override PluginConfiguration ConfigurationObject { get; set; }

        public override bool IsConfigured
        {
            get { return true; }
        }

        public override void OutputData(object sender, NIPOEventArgs e)
        {
            // Values may arrive on several threads, so adding happens under the lock. PulseAll
            // wakes a WaitFor that is blocked on the same object.
            lock (Values)
            {
                Values.Add(((GenericDTO<int>)e.Data).Value);
                Monitor.PulseAll(Values);
            }
        }

        /// <summary>
        /// Waits up to five seconds for count values and returns them sorted.
        /// </summary>
        public List<int> WaitFor(int count)
        {
            lock (Values)
            {
                // The five-second deadline counts from when the lock is first taken. Monitor.Wait
                // releases the lock and returns at least every 100 ms, so the deadline is checked
                // again.
                var end = DateTime.Now.AddSeconds(5);
                while (Values.Count < count && DateTime.Now < end)
                {
                    Monitor.Wait(Values, 100);
                }
                // Returns a sorted copy even when fewer than count values came before the
                // deadline.
                return Values.OrderBy(v => v).ToList();
            }
        }

        public override void Reset()
        {
            Resets++;
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }

    /// <summary>
    /// An input that offers the formats in Offered and records the one it is told to deliver. It
    /// always agrees.
    /// </summary>
    public class CheckingInput : NumberInput, IOutputChecker
    {
        public List<DataTransferObject> Offered = new List<DataTransferObject>();
        public DataTransferObject Delivered;

        public ICollection<DataTransferObject> GetSupportedOutput()
        {
            return Offered;
        }

        public bool DeliverOutput(DataTransferObject expectedOutput)
        {
            Delivered = expectedOutput;
            return true;
        }
    }

    /// <summary>
    /// Accepts the offered formats whose content type is in <see cref="Accepted"/>.
    /// </summary>
    public class CheckingOutput : Collector, IInputChecker
    {
        public Type[] Accepted = { typeof(int) };
        public bool Agrees = true;
        public DataTransferObject Expected;

        public ICollection<DataTransferObject> GetAcceptableInput(IEnumerable<DataTransferObject> possibleInput)
        {
            // Where keeps the offered order. For an offer of text then number, with int accepted,
            // it returns just the number.
            return possibleInput.Where(f => Accepted.Contains(f.ContentType)).ToList();
        }

        public bool ExpectInput(DataTransferObject input, int pluginID)
        {
            Expected = input;
            // Recording happens before the answer, so Expected is set even when Agrees is false.
            return Agrees;
        }
    }

    /// <summary>
    /// Sits in the middle of negotiation: it accepts only int formats from its input, offers
    /// Offered to its output and agrees to both.
    /// </summary>
    public class CheckingCalculator : Calculator, IInputChecker, IOutputChecker
    {
        public DataTransferObject Expected;
        public DataTransferObject Delivered;
        public List<DataTransferObject> Offered = new List<DataTransferObject>();

        public ICollection<DataTransferObject> GetAcceptableInput(IEnumerable<DataTransferObject> possibleInput)
        {
            return possibleInput.Where(f => f.ContentType == typeof(int)).ToList();
        }

        public bool ExpectInput(DataTransferObject input, int pluginID)
        {
            Expected = input;
            return true;
        }

        public ICollection<DataTransferObject> GetSupportedOutput()
        {
            return Offered;
        }

        public bool DeliverOutput(DataTransferObject expectedOutput)
        {
            Delivered = expectedOutput;
            return true;
        }
    }

    /// <summary>
    /// Sends value % 3 to the parallel plugin of that index: 0 multiplies by 10, 1 by 100, 2 has
    /// none.
    /// </summary>
    public class ModuloBranch : BranchMergePlugin
    {
        public ModuloBranch()
        {
            // Only indexes 0 and 1 get plugins, so a value whose remainder is 2 has nowhere to go.
            ParallelPlugins.Add(0, new Calculator { Factor = 10, ConfigurationObject = new PluginConfiguration { AsynchronousInvoke = false } });
            ParallelPlugins.Add(1, new Calculator { Factor = 100, ConfigurationObject = new PluginConfiguration { AsynchronousInvoke = false } });
        }

        protected override void Merge(object sender, NIPOEventArgs e)
        {
            // Raises the parallel plugin's result unchanged.
            RaiseNewData(e.Data);
        }

        protected override int Branch(ref NIPOEventArgs e)
        {
            // C# keeps the sign of the dividend, so -4 % 3 gives -1, which matches neither key.
            return ((GenericDTO<int>)e.Data).Value % 3;
        }
    }

    /// <summary>
    /// Registers for the pipeline's data events by name and plugin type, by declaring type and by
    /// attribute, and records the values it sees.
    /// </summary>
    public class WatchingObserver : ObserverPlugin
    {
        public readonly List<int> Seen = new List<int>();
        public int ByName;
        public int ByType;
        public int ByAttribute;

        public override PluginConfiguration ConfigurationObject { get; set; }

        public override bool IsConfigured
        {
            get { return true; }
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
            // Each registration returns a count that the observer test expects to be above zero.
            // This one takes events named exactly "NewData" from Input plugins, and the next takes
            // events matching "Data" declared by Calculator.
            ByName = EventRegistrar.Instance.RegisterEventHandler("^NewData$", PlugInType.Input, Watch);
            ByType = EventRegistrar.Instance.RegisterEventHandler("Data", typeof(Calculator), Watch);
            ByAttribute = EventRegistrar.Instance.RegisterEventHandler(new DataEventAttribute(), Watch);
        }

        private void Watch(object sender, NIPOEventArgs e)
        {
            // Events may arrive from several threads at once.
            lock (Seen)
            {
                Seen.Add(((GenericDTO<int>)e.Data).Value);
            }
        }
    }

    /// <summary>
    /// Takes input of type int whose name and description are given.
    /// </summary>
    public class NamedService : ServicePlugin
    {
        private readonly string _name;
        private readonly string _description;

        public NamedService(string name, string description)
        {
            _name = name;
            _description = description;
        }

        public override string ServiceName
        {
            get { return _name; }
        }

        public override string ServiceDescription
        {
            get { return _description; }
        }

        public override PluginConfiguration ConfigurationObject { get; set; }

        public override bool IsConfigured
        {
            get { return true; }
        }

        public override DataTransferObject PerformService(DataTransferObject input)
        {
            return input;
        }

        public override bool CanProcess(DataTransferObject input, out DataTransferObject output)
        {
            output = input;
            // output is set to the input whatever the answer, and the answer is true only for int
            // content.
            return input.ContentType == typeof(int);
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }

    public class OtherService : NamedService
    {
        /// <summary>
        /// The type name and the service name are both "OtherService".
        /// </summary>
        public OtherService() : base("OtherService", "the other")
        {
        }
    }
}
