/*
 * Checks the runtime's parameter persistence on disk: a broken parameter file is replaced from a
 * backup, and dynamic data is written at its configured interval. Each test reuses one directory
 * across two RuntimeFixture instances so the second sees what the first saved. Saved reads a value
 * straight from a binary file, and SavedWhileRunning wraps it for a file the runtime may be
 * writing at that moment.
 */
using System.IO;
using System.Linq;
using Bravevia.Utility;
using Xunit;

namespace Tests
{
    public class ParametersTests
    {
        private static object Saved(string file, string category, string name)
        {
            ParameterCategoryDictionary saved = new ParameterBinaryFile(file).Load();
            // A null from Load comes back as null instead of being indexed.
            return saved == null ? null : saved[category].ParameterNodes[name].Value;
        }

        [Fact]
        public void BackupIsListedAndRestoredOverABrokenParameterFile()
        {
            string directory = RuntimeFixture.NewDirectory();
            string file = Path.Combine(directory, "User", "parameter.bin");
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                rt.Runtime.DataManager.SetParameterValue("Channel0_MaxUserFrp100", 160);
                rt.Runtime.DataManager.Save();
                // The Save produced parameter.bak holding 160; the later 170 is what Exit writes
                // to the main file.
                Assert.Contains(rt.Runtime.DataManager.GetBackupFileInfos(), f => Path.GetFileName(f) == "parameter.bak");
                rt.Runtime.DataManager.SetParameterValue("Channel0_MaxUserFrp100", 170);
                rt.Exit();
            }
            Assert.Equal(170, Saved(file, "Channel0", "MaxUserFrp100"));
            byte[] bytes = File.ReadAllBytes(file);
            // Flipping one bit near the end leaves a file the next start must reject, so it falls
            // back to a backup and yields 160, not 170.
            bytes[bytes.Length - 3] ^= 0x40;
            File.WriteAllBytes(file, bytes);
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                Assert.Equal(160, rt.Channel0.MaxUserFrp100);
                // The exit before made a dated backup; the broken file was kept aside.
                Assert.True(rt.Runtime.DataManager.GetBackupFileInfos().Length >= 2);
                Assert.Single(Directory.GetFiles(Path.Combine(directory, "User"), "parameter_*.err"));
            }
        }

        [Fact]
        public void DynamicDataIsSavedAtItsInterval()
        {
            string directory = RuntimeFixture.NewDirectory();
            string file = Path.Combine(directory, "User", "dynamic.bin");
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                rt.Runtime.DataManager.SetParameterValue("Kernel0_DynSaveInterval", 100);
            }
            using (RuntimeFixture rt = new RuntimeFixture(directory))
            {
                rt.Runtime.DataManager.SetParameterValue("AxisX_Position", 12.5);
                // 12.5.Equals compares against the boxed double, so a null from an unreadable file
                // simply counts as not yet saved.
                Assert.True(RuntimeFixture.WaitFor(() => 12.5.Equals(SavedWhileRunning(file)), 2000));
            }
        }

        private static object SavedWhileRunning(string file)
        {
            // The runtime may be rewriting the file at its interval, so an IOException means the
            // poll tries again.
            try { return Saved(file, "AxisX", "Position"); }
            catch (IOException) { return null; }
        }
    }
}
