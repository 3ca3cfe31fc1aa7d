/*
 * Starts the process by running a new runtime.
 */
using System;
using Bravevia.MotionControl.Core;

namespace Launcher
{
    /// <summary>
    /// 程序入口：创建运行时并运行
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// UI code needs a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            new MCRuntime().Run();
        }
    }
}
