/*
 * Adds services to the shared controller and looks them up through Service.GetService. Lookups go
 * by type, by a regular expression on the name, by whether the service can process a given input,
 * and by a regular expression on the description. The second test checks which arguments throw and
 * which patterns give null.
 */
using System;
using NIPO.Controller;
using Xunit;

namespace NIPO.Tests
{
    public class ServiceTests : ControllerTest
    {
        [Fact]
        public void ServicesAreFoundByTypeNameInputAndDescription()
        {
            var first = new NamedService("LookupAlpha", "converts text");
            var second = new NamedService("LookupBeta", "converts numbers");
            var other = new OtherService();
            Controller.AddService(first);
            Controller.AddService(second);
            Controller.AddService(other);

            // The generic overload finds the service by its class.
            Assert.Same(other, Service.GetService<OtherService>());
            // The name is matched as a regular expression, so "^LookupB" matches only
            // "LookupBeta".
            Assert.Same(second, Service.GetService("^LookupB"));
            Assert.Null(Service.GetService("^LookupGamma$"));
            // Both names match "^Lookup" and both accept int input, and the test expects the first
            // one added.
            Assert.Same(first, Service.GetService("^Lookup", Number(1)));
            // Neither service can process string content, so the result is null.
            Assert.Null(Service.GetService("^Lookup", new Data.GenericDTO<string>("", "text", 0, DateTime.Now)));
            // "numbers" matches only the second service's description.
            Assert.Same(second, Service.GetService("^Lookup", "numbers"));
            Assert.Same(second, Service.GetService("^Lookup", "numbers", Number(1)));
            Assert.Null(Service.GetService("^Lookup", "nothing", Number(1)));
        }

        [Fact]
        public void EmptyNamesThrowAndIllegalPatternsGiveNull()
        {
            // An empty or null name, an empty description and a null input each throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Service.GetService(""));
            Assert.Throws<ArgumentException>(() => Service.GetService(null, Number(1)));
            Assert.Throws<ArgumentException>(() => Service.GetService("a", ""));
            Assert.Throws<ArgumentException>(() => Service.GetService("a", "b", null));
            // "(" is not a valid regular expression, and each overload gives null rather than
            // throwing.
            Assert.Null(Service.GetService("("));
            Assert.Null(Service.GetService("(", Number(1)));
            Assert.Null(Service.GetService("a", "("));
            Assert.Null(Service.GetService("(", "b", Number(1)));
        }
    }
}
