using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace IMVCM.Tests
{
    /// <summary>
    /// Starts the parts' programs and the stand-ins under mono, as the README does, and reads what
    /// they print. The test run's MONO_REGISTRY_PATH and DISPLAY reach them too.
    /// </summary>
    static class Processes
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        static string FindRoot(string dir)
        {
            // Climbs one folder at a time until IMVCM.slnx is found. The TrimEnd is needed because
            // GetDirectoryName on a path ending in a slash gives back the same folder.
            while (!File.Exists(Path.Combine(dir, "IMVCM.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public static string Built(string project, string file)
        {
            // For example, Built("EnableADR", "EnableADR.exe") gives
            // Root/EnableADR/bin/Debug/net48/EnableADR.exe.
            return Path.Combine(Root, project, "bin", "Debug", "net48", file);
        }

        public static Program Start(string project, string file, string args, string folder = null, params string[] environment)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Built(project, file) + "\" " + args);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Extra environment variables come as name, value pairs, and an odd count throws when
            // the last name has no value.
            for (int i = 0; i < environment.Length; i += 2)
                info.EnvironmentVariables[environment[i]] = environment[i + 1];
            // By default the program runs in its own build folder.
            info.WorkingDirectory = folder ?? Path.GetDirectoryName(Built(project, file));
            return new Program(Process.Start(info));
        }

        /// <summary>A registry key's values, set for one test and removed after it.</summary>
        public static IDisposable Values(RegistryKey root, string key, params string[] namesAndValues)
        {
            RegistryKey k = root.CreateSubKey(key);
            for (int i = 0; i < namesAndValues.Length; i += 2)
                k.SetValue(namesAndValues[i], namesAndValues[i + 1]);
            k.Close();
            // Removal deletes the whole key tree, not only the values set here, and does not throw
            // if the key is already gone.
            return new Removal(() => root.DeleteSubKeyTree(key, false));
        }

        class Removal : IDisposable
        {
            Action action;
            public Removal(Action action) { this.action = action; }
            public void Dispose() { action(); }
        }
    }

    class Program : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new List<string>();

        public Program(Process process)
        {
            this.process = process;
            // Output is raised on another thread, hence the lock, and the null that marks the end
            // of output is skipped.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        public string[] Lines
        {
            get { lock (lines) return lines.ToArray(); }
        }

        /// <summary>Waits up to ten seconds for a printed line containing text.</summary>
        public bool WaitFor(string text, int milliseconds = 10000)
        {
            // Every line printed so far is searched, not only new ones, so text seen earlier
            // satisfies the wait at once. Only sleep time counts toward the limit.
            for (int waited = 0; waited < milliseconds; waited += 50)
            {
                foreach (string line in Lines)
                    if (line.Contains(text))
                        return true;
                Thread.Sleep(50);
            }
            return false;
        }

        public void Type(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        public bool Exit(int milliseconds = 20000)
        {
            // Gives false if the process is still running when the time runs out.
            return process.WaitForExit(milliseconds);
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit(5000);
        }
    }
}
