using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Bravevia.MotionControl.Core;

namespace Tests
{
    /// <summary>
    /// Application in place of the WPF one: calls run in order on one dispatcher thread.
    /// </summary>
    public class TestApplication : IMCApplication
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Thread thread;
        private Exception failure;

        public TestApplication()
        {
            thread = new Thread(() =>
            {
                foreach (Action action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception ex) { if (!WantsWpf(ex)) failure = failure ?? ex; }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// A call into WPF (the IDE's commands ask WPF's CommandManager to requery on channel events) fails
        /// under Mono for want of the WPF assemblies; such a call is skipped.
        /// </summary>
        private static bool WantsWpf(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            FileNotFoundException missing = ex as FileNotFoundException;
            return missing != null && missing.FileName != null && missing.FileName.StartsWith("Presentation");
        }

        public event EventHandler<EventArgs> Loaded;

        public void Run()
        {
            if (Loaded != null) Loaded(this, EventArgs.Empty);
        }

        public object Call(Delegate method, params object[] arguments)
        {
            if (Thread.CurrentThread == thread) return method.DynamicInvoke(arguments);
            object result = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                queue.Add(() => { try { result = method.DynamicInvoke(arguments); } finally { done.Set(); } });
                done.Wait();
            }
            return result;
        }

        public void BeginCall(Delegate method, params object[] arguments)
        {
            // A timer of the kernel may still post while the runtime exits.
            try { queue.Add(() => method.DynamicInvoke(arguments)); }
            catch (InvalidOperationException) { }
        }

        /// <summary>Waits until every call queued so far has run; rethrows the first failure.</summary>
        public void Flush()
        {
            Call(new Action(() => { }));
            if (failure != null) throw new Exception("dispatcher call failed", failure);
        }

        public void Stop()
        {
            queue.CompleteAdding();
            thread.Join();
        }
    }

    /// <summary>
    /// A runtime built from the shipped configuration (bin/config) in a working directory of its own,
    /// on the motion card stand-in, with the test application.
    /// </summary>
    public class RuntimeFixture : IDisposable
    {
        static RuntimeFixture()
        {
            // Each runtime's exit disposes its timer, which wakes Mono's timer thread. Mono aborts that
            // thread when the runner unloads the tests' domain; aborted in the middle of its work, it
            // raises an error that hangs the unload. The unload waits until the thread is asleep again.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Thread.Sleep(500);
        }

        public RuntimeFixture() : this(NewDirectory())
        {
        }

        /// <summary>A runtime whose configuration gets the given add-in files (name, text) added or replaced.</summary>
        public RuntimeFixture(IDictionary<string, string> addIns) : this(NewDirectory(), addIns)
        {
        }

        /// <summary>
        /// A runtime in the directory, started in the configuration given (a subfolder of config; Default is config
        /// itself), or, with null, in the one the Configuration command stored.
        /// </summary>
        public RuntimeFixture(string directory, IDictionary<string, string> addIns = null, string configuration = "Default")
        {
            Directory = directory;
            string config = Path.Combine(directory, "config");
            System.IO.Directory.CreateDirectory(config);
            // ZFollow.addin stays out: its ZFollow0 and 010's Channel1 jog and step name WPF types in their Build,
            // Initialize and parameter setters, which throw under Mono (so Channel1 keeps Runtime.addin's motions).
            // So do the files that rest on it: ZFollow.dat, ZFollowUI.addin (011's commands need ZFollow0's
            // components and Task1) and ZFollowSystem.Parameter.AddIn.addin (ZFollow0's parameters).
            foreach (string file in System.IO.Directory.GetFiles(ShippedConfig, "*", SearchOption.AllDirectories))
                if (!Path.GetFileName(file).StartsWith("ZFollow"))
                {
                    string copy = config + file.Substring(ShippedConfig.Length);
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy, true);
                }
            foreach (KeyValuePair<string, string> addIn in addIns ?? new Dictionary<string, string>())
                File.WriteAllText(Path.Combine(config, addIn.Key), addIn.Value);
            Application = new TestApplication();
            Runtime = new MCRuntime(directory) { Application = Application };
            if (configuration != null) Runtime.StartupSetting.Configuration = configuration;
            Runtime.Start();
        }

        public static string ShippedConfig { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config"); } }

        public string Directory { get; private set; }
        public MCRuntime Runtime { get; private set; }
        public TestApplication Application { get; private set; }
        public MCKernel Kernel { get { return Runtime.CurrentKernel; } }
        public Channel Channel0 { get { return Kernel.Channels[0]; } }

        public T Get<T>(string path) where T : class
        {
            return Runtime.GetComponent<T>(path);
        }

        /// <summary>Waits up to timeout for a condition that the kernel reaches asynchronously.</summary>
        public static bool WaitFor(Func<bool> condition, int timeout = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(5);
            }
            return true;
        }

        public static string NewDirectory()
        {
            string directory = Path.Combine(Path.GetTempPath(), "rt" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>Saves and releases the runtime, keeping the working directory.</summary>
        public void Exit()
        {
            Application.Flush();
            Runtime.Exit();
            Application.Stop();
        }

        public void Dispose()
        {
            if (Runtime.CurrentKernel != null) Exit();
        }
    }
}
