using System;
using System.Diagnostics.CodeAnalysis;

namespace NIPO.Attributes
{
    /// <summary>
    /// Attribute for marking events as the main data event.
    /// This should be used by all <see cref="Plugin"/>s.
    /// </summary>
    [SuppressMessage(
        "Microsoft.StyleCop.CSharp.DocumentationRules",
        "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName",
        Justification = "Suppressing since this is a duplicate class.")]
    [SuppressMessage(
        "Microsoft.StyleCop.CSharp.DocumentationRules",
        "SA1600:ElementsMustBeDocumented",
        Justification = "Suppressing since this is a duplicate class.")]
    [AttributeUsage(
        AttributeTargets.Event,
        Inherited = true,
        AllowMultiple = false)]
    public sealed class DataEventAttribute : Attribute
    {
    }
}
