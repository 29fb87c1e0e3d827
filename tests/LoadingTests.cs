/*
 * Uses the test assembly's own file to check the controller's static discovery: the assembly
 * search in its folder, plugin type search by PlugInType, and creating an instance by full type
 * name.
 */
using System.IO;
using System.Linq;
using NIPO.Controller;
using NIPO.Plugins;
using Xunit;

namespace NIPO.Tests
{
    public class LoadingTests
    {
        private static readonly string AssemblyPath = typeof(NumberInput).Assembly.Location;

        [Fact]
        public void SearchFindsTheTestAssemblyAndItsPlugins()
        {
            var folder = new DirectoryInfo(Path.GetDirectoryName(AssemblyPath));

            var assemblies = NIPOController.SearchAssemblies(folder, false);
            var inputs = NIPOController.SearchPlugIns(AssemblyPath, PlugInType.Input);
            var outputs = NIPOController.SearchPlugIns(AssemblyPath, PlugInType.Output);

            Assert.Contains(assemblies, f => f.FullName == AssemblyPath);
            // CheckingInput derives from NumberInput, not from InputPlugin, yet the test expects
            // both to be found as Input plugins.
            Assert.Equal(new[] { "CheckingInput", "NumberInput" }, inputs.Select(t => t.Name).OrderBy(n => n));
            Assert.Equal(new[] { "CheckingOutput", "Collector" }, outputs.Select(t => t.Name).OrderBy(n => n));
            // A file that does not exist gives null rather than an exception.
            Assert.Null(NIPOController.SearchPlugIns(Path.Combine(folder.FullName, "Missing.dll"), PlugInType.Input));
        }

        [Fact]
        public void LoadPlugInCreatesADirectSubclassOfTheSearchedBase()
        {
            var input = NIPOController.LoadPlugIn(AssemblyPath, typeof(NumberInput).FullName, PlugInType.Input);

            Assert.IsAssignableFrom<InputPlugin>(input);
            Assert.Equal(typeof(NumberInput).FullName, input.GetType().FullName);
            // Asking for NumberInput as an Output plugin gives null instead of an instance.
            Assert.Null(NIPOController.LoadPlugIn(AssemblyPath, typeof(NumberInput).FullName, PlugInType.Output));
        }
    }
}
