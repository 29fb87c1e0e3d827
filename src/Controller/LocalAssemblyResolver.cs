using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace NIPO.Controller
{
    /// <summary>
    /// Responsible for resolving assemblies.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification =
            "Suppressing since this is functionality supplied by the System.")]
    class LocalAssemblyResolver
    {
        private readonly List<string> _searchPaths;
        private readonly ResolveEventHandler _handler;

        private static readonly LocalAssemblyResolver AssemblyResolverInstance =
            new LocalAssemblyResolver();

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        private static LocalAssemblyResolver Instance
        {
            get
            {
                LocalAssemblyResolver instance;
                // The lock only guards reading a readonly field; it does not serialize access to
                // the path list.
                lock (AssemblyResolverInstance)
                {
                    instance = AssemblyResolverInstance;
                }
                return instance;

            }
        }

        /// <summary>
        /// Gets the search paths.
        /// </summary>
        /// <value>The search paths.</value>
        public List<string> SearchPaths
        {
            get { return _searchPaths; }
        }

        /// <summary>
        /// Gets the search paths.
        /// </summary>
        /// <returns>A ReadonlyCollection for the search paths.</returns>
        public static ReadOnlyCollection<string> GetSearchPaths()
        {
            // A read-only wrapper over the live list, so later additions show through.
            return AssemblyResolverInstance.SearchPaths.AsReadOnly();
        }

        /// <summary>
        /// Adds a search path.
        /// </summary>
        /// <param name="path">The absolute path to add</param>
        internal static void AddSearchPath(string path)
        {
           Instance.AddPath(path);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalAssemblyResolver"/> class.
        /// </summary>
        private LocalAssemblyResolver()
        {
            _searchPaths = new List<string>();

            // The default paths are taken from the working directory at first use, not from the
            // application directory.
            if (Directory.Exists(Path.Combine(Directory.GetCurrentDirectory(), "Shared")))
            {
                SearchPaths.Add(Path.Combine(Directory.GetCurrentDirectory(), "Shared"));
            }

            if (Directory.Exists(Path.Combine(Directory.GetCurrentDirectory(), "PlugIns")))
            {
                DirectoryInfo[] allSearchPaths =
                    new DirectoryInfo(Path.Combine(Directory.GetCurrentDirectory(), "PlugIns")).
                    GetDirectories("*", SearchOption.AllDirectories);

                foreach (var sp in allSearchPaths)
                {
                    if (!SearchPaths.Contains(sp.FullName))
                    {
                        SearchPaths.Add(sp.FullName);
                    }
                }
            }

			_handler = CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.AssemblyResolve += _handler;
            // The type resolve handler always returns null and is never unsubscribed.
            AppDomain.CurrentDomain.TypeResolve += CurrentDomain_TypeResolve;
        }

        /// <summary>
        /// Handles type resolve requests of the current domain.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>Always null.</returns>
        private Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
        {
            return null;
        }

        /// <summary>
        /// Deconstructs the <see cref="LocalAssemblyResolver"/> class.
        /// </summary>
        ~LocalAssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= _handler;
        }

        /// <summary>
        /// Adds a search path.
        /// </summary>
        /// <param name="path">The absolute path to add</param>
        internal void AddPath(string path)
        {
            // The comparison is ordinal, so the same directory spelled another way is stored
            // twice.
            if (!SearchPaths.Contains(path))
            {
                SearchPaths.Add(path);
            }
        }

        /// <summary>
        /// Handles assembly resolve requests of the current domain
        /// by looking through the search paths.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>The loaded assembly, or null if it was not found.</returns>
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
			var assemblyName = new AssemblyName(args.Name);

			foreach (string s in SearchPaths)
			{
				// Only the simple name is used; version and public key are ignored, and the first
				// path in list order wins.
				string assemblyDll = Path.Combine(s, assemblyName.Name + ".dll");
				string assemblyExe = Path.Combine(s, assemblyName.Name + ".exe");

				if (File.Exists(assemblyDll))
				{
					return Assembly.LoadFile(assemblyDll);
				}

				if (File.Exists(assemblyExe))
				{
					return Assembly.LoadFile(assemblyExe);
				}
			}
            return null;
        }
    }
}
