// Stand-in for the maker's Liberation.Configuration and Liberation.OS libraries: the members the tool calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Liberation.Configuration
{
    public static class SandboxAssembliesCache
    {
        private static readonly HashSet<string> Resolved = new();

        public static Assembly EntryAssembly { get; private set; }

        public static string ExePath { get; private set; }

        /// <summary>
        /// Keeps the entry assembly and exe path, and loads an assembly that fails to load from
        /// the exe's folder, once each.
        /// </summary>
        public static void Initialize(Assembly entryAssembly, string exePath)
        {
            EntryAssembly = entryAssembly;
            ExePath = exePath;
            AppDomain.CurrentDomain.AssemblyResolve += (_, args) =>
            {
                var file = Path.Combine(Path.GetDirectoryName(exePath)!, new AssemblyName(args.Name).Name + ".dll");
                return Resolved.Add(file) && File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
        }
    }
}

namespace Liberation.OS
{
    public static class SingleInstanceHelper
    {
        private static Mutex _mutex;

        /// <summary>
        /// Exits when another instance with the same title and identifier is running.
        /// </summary>
        public static void EnsureSingleAppInstance(string title, string id)
        {
            _mutex = new Mutex(true, title + id, out bool createdNew);
            if (!createdNew)
            {
                Environment.Exit(0);
            }
        }
    }
}
