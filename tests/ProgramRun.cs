using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tests
{
    /// <summary>
    /// One start of a program as a user starts it, under Mono with MONO_IOMAP=all, in folders of
    /// its own: HOME (the user's registry hive and application data), TMPDIR (the log),
    /// MONO_REGISTRY_PATH (the machine's hive) and the working folder.
    /// </summary>
    internal sealed class ProgramRun : IDisposable
    {
        private static readonly string SrcDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src"));

        public readonly string Root = Path.Combine(Path.GetTempPath(), "run-" + Guid.NewGuid().ToString("N"));
        public string Home { get { return Path.Combine(Root, "home"); } }
        public string Temp { get { return Path.Combine(Root, "tmp"); } }
        public string Machine { get { return Path.Combine(Root, "reg"); } }
        public string WorkDir { get { return Path.Combine(Root, "wd"); } }
        public string AppData { get { return Path.Combine(Home, ".config"); } }
        public string Profiles { get { return Path.Combine(AppData, "Mozilla", "Firefox", "Profiles"); } }
        public int ExitCode;

        public ProgramRun()
        {
            foreach (string dir in new[] { Home, Temp, Machine, WorkDir })
            {
                Directory.CreateDirectory(dir);
            }
        }

        public string BrowserIntegration(params string[] args) { return Start("BrowserIntegration", args); }

        public string ExtensionHost(params string[] args) { return Start("ExtensionHost", args); }

        /// <summary>
        /// Runs the program to its end and returns its log.
        /// </summary>
        private string Start(string program, string[] args)
        {
            string exe = Path.Combine(SrcDir, program, "bin", "Debug", "net48", program + ".exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = WorkDir,
            };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["TMPDIR"] = Temp;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Machine;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                ExitCode = process.ExitCode;
            }
            string log = Path.Combine(Temp, program + ".log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        /// <summary>
        /// A key's folder in Mono's registry: HKEY_CURRENT_USER under HOME, HKEY_LOCAL_MACHINE
        /// under MONO_REGISTRY_PATH; key names are kept in lower case.
        /// </summary>
        private string KeyDir(bool localMachine, string key)
        {
            string root = localMachine ? Path.Combine(Machine, "LocalMachine") : Path.Combine(Home, ".mono", "registry", "CurrentUser");
            return Path.Combine(new[] { root }.Concat(key.ToLower().Split('\\')).ToArray());
        }

        public bool KeyExists(bool localMachine, string key) { return Directory.Exists(KeyDir(localMachine, key)); }

        /// <summary>
        /// The key's values by name, as text; null when the key does not exist.
        /// </summary>
        public Dictionary<string, string> Values(bool localMachine, string key)
        {
            string file = Path.Combine(KeyDir(localMachine, key), "values.xml");
            if (!File.Exists(file))
            {
                return KeyExists(localMachine, key) ? new Dictionary<string, string>() : null;
            }
            return XDocument.Load(file).Root.Elements("value").ToDictionary(v => (string)v.Attribute("name"), v => v.Value);
        }

        /// <summary>
        /// Writes string values into a key, as the installers of the programs leave them.
        /// </summary>
        public void SetValues(bool localMachine, string key, params string[] namesAndValues)
        {
            string dir = KeyDir(localMachine, key);
            Directory.CreateDirectory(dir);
            XElement values = new XElement("values");
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values.Add(new XElement("value", new XAttribute("name", namesAndValues[i]), new XAttribute("type", "string"), namesAndValues[i + 1]));
            }
            values.Save(Path.Combine(dir, "values.xml"));
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
