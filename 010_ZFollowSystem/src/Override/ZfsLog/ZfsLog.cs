/*
 * Routes event and status log calls either to the platform Log or, when UsedCustomLog is true, to
 * the CustomLogString delegate instead.
 */
using System;
using System.Windows;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace ZFollowSystem.Override.ZfsLog
{
    public static class ZfsLog
    {
        public static bool UsedCustomLog { get; set; }
        public static Action<string> CustomLogString { get; set; }
        public static void ShowEvent(string source, LogLevel level, string text)
        {
            // With the custom route on, the platform Log is not called at all.
            if (UsedCustomLog)
            {
                CustomLogString("");
                return;
            }
            Log.ShowEvent(source, level, text);
        }
        public static void ShowStatus(string source, LogLevel level, bool isStatusIn, string text)
        {
            if (UsedCustomLog)
            {
                CustomLogString("");
                return;
            }
            Log.ShowStatus(source, level, isStatusIn, text);
        }
    }
}
