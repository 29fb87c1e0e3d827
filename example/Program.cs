/*
 * Main builds a three-stage pipeline on the process-wide controller and runs it once.
 * ArgumentInput parses each command line argument and raises it, Doubler raises twice each value
 * it gets, and ConsoleOutput prints each value and releases a semaphore. Input and processing are
 * set to synchronous invoke, while the output's configuration is left null. Main starts the
 * controller, waits for one printed value per argument, and then stops it.
 */
using System;
using System.Threading;
using NIPO.Controller;
using NIPO.Data;
using NIPO.Plugins;
using NIPO.Util;

namespace NIPO.Example
{
    /// <summary>
    /// Doubles the numbers given on the command line through a NIPO pipeline and prints them.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Logger.InitLogging();
            var output = new ConsoleOutput();
            NIPOController.Instance.AddInputPlugIn(new ArgumentInput(args));
            NIPOController.Instance.AddProcessingPlugin(new Doubler());
            NIPOController.Instance.AddOutputPlugin(output);

            NIPOController.Instance.Start();
            // Each argument yields one printed value, so Main waits once per argument. Each wait
            // gives up after five seconds, so three arguments block for at most 15 seconds in all.
            output.Wait(args.Length);
            NIPOController.Instance.Stop();
        }
    }

    /// <summary>
    /// Raises each command line argument as a number.
    /// </summary>
    public class ArgumentInput : InputPlugin
    {
        /// <summary>
        /// Holds the array that was passed in, without copying it, and reads it again on every Run.
        /// </summary>
        private readonly string[] _arguments;

        public ArgumentInput(string[] arguments)
        {
            _arguments = arguments;
        }

        /// <summary>
        /// Synchronous invoke hands each raised value on before RaiseNewData returns.
        /// </summary>
        public override PluginConfiguration ConfigurationObject { get; set; } = new PluginConfiguration { AsynchronousInvoke = false };

        public override bool IsConfigured => true;

        public override void Run()
        {
            foreach (string argument in _arguments)
            {
                // int.Parse throws on an argument that is not an integer, such as "x" or "1.5".
                RaiseNewData(new GenericDTO<int>(int.Parse(argument), "number", sizeof(int), DateTime.Now));
            }
        }

        public override void Reset()
        {
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }

    /// <summary>
    /// Doubles each number.
    /// </summary>
    public class Doubler : ProcessingPlugin
    {
        public override PluginConfiguration ConfigurationObject { get; set; } = new PluginConfiguration { AsynchronousInvoke = false };

        public override bool IsConfigured => true;

        public override void ProcessData(object sender, NIPOEventArgs e)
        {
            // The cast assumes the incoming data is a GenericDTO<int>. For example, 21 arrives and
            // 42 is raised under the name "doubled".
            RaiseNewData(new GenericDTO<int>(2 * ((GenericDTO<int>)e.Data).Value, "doubled", sizeof(int), DateTime.Now));
        }

        public override void Reset()
        {
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }

    /// <summary>
    /// Writes each number to the console.
    /// </summary>
    public class ConsoleOutput : OutputPlugin
    {
        /// <summary>
        /// Starts at zero: OutputData adds one count per printed value, and Wait takes one back
        /// each time.
        /// </summary>
        private readonly SemaphoreSlim _written = new SemaphoreSlim(0);

        public override PluginConfiguration ConfigurationObject { get; set; }

        public override bool IsConfigured => true;

        public override void OutputData(object sender, NIPOEventArgs e)
        {
            Console.WriteLine(((GenericDTO<int>)e.Data).Value);
            // Releasing after the write means a waiter wakes only once the value is on the
            // console.
            _written.Release();
        }

        /// <summary>
        /// Waits until count numbers are written.
        /// </summary>
        public void Wait(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Wait(5000) returns false on timeout, and the loop ignores that and moves on to
                // the next count.
                _written.Wait(5000);
            }
        }

        public override void Reset()
        {
        }

        public override void Dispose()
        {
        }

        protected override void Initialize()
        {
        }
    }
}
