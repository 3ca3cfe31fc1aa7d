/*
 * Runs the ParamTransfer.exe command-line tool under mono on parameter files made in a fresh
 * temporary directory, then checks its exit codes, its console output and the files it writes.
 * Parameters builds a small manager whose nodes read and write the method's own captured
 * arguments. The migration test saves one such manager to a binary backup, and a differently
 * valued one with an extra Spindle category to an XML template, then loads the tool's result. Run
 * feeds standard input, stores standard output in the static Output and returns the exit code, so
 * each test reads Output right after its own Run.
 */
using System;
using System.Diagnostics;
using System.IO;
using Bravevia.Utility;
using Xunit;

namespace Tests
{
    public class ParamTransferTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this name, the constructor and Dispose give
        /// every test its own directory, which is removed with its contents afterwards.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pt" + Guid.NewGuid().ToString("N"));

        public ParamTransferTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private static ParameterManager Parameters(double speed, int count, bool on, string name)
        {
            ParameterManager pm = new ParameterManager();
            ParameterCategoryNode axis = pm.Create("Axis");
            // The getter and setter close over the argument speed, so each manager holds its own
            // value; the range string bounds Speed, which both 123.5 and 10 satisfy.
            axis.CreateParamterNode<double>("Speed", ParameterUnit.VelocitySecond, () => speed, v => speed = v,
                () => new ParameterProperty { Id = 1, Name = "速度", Desc = "最大速度" }, () => ParameterVerifyFactory.Create("[0,1000]"));
            axis.CreateParamterNode<int>("Count", () => count, v => count = v);
            axis.CreateParamterNode<bool>("On", () => on, v => on = v);
            axis.CreateRefParamterNode("Name", () => name, v => name = v);
            return pm;
        }

        private static int Run(string input, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParamTransfer.exe") + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                // Standard output is read to the end before WaitForExit, so a full output pipe
                // cannot stall the tool while the test waits on it.
                Output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string Output;

        [Fact]
        public void MigratesBackupIntoTemplate()
        {
            string bin = Path.Combine(dir, "parameter.bin"), xml = Path.Combine(dir, "parameter.xml"), result = Path.Combine(dir, "new.bin"), log = Path.Combine(dir, "log.txt");
            ParameterManager backup = Parameters(123.5, 7, true, "abc");
            backup.ParameterFile = new ParameterBinaryFile(bin);
            backup.Save();
            ParameterManager template = Parameters(10, 1, false, "xyz");
            double added = 42;
            template.Create("Spindle").CreateParamterNode<double>("Rpm", () => added, v => added = v);
            template.ParameterFile = new ParameterXmlFile(xml);
            template.Save();

            Assert.Equal(0, Run("\n", bin, xml, result, "/y", "/l", log));
            Assert.Contains("迁移成功", Output);

            ParameterCategoryDictionary migrated = new ParameterBinaryFile(result).Load();
            ParameterNodeDictionary axis = migrated["Axis"].ParameterNodes;
            // Each backup value (123.5, 7, true, "abc") replaces the template's (10, 1, false,
            // "xyz"), while Rpm, present only in the template, keeps its 42.
            Assert.Equal(123.5, axis["Speed"].Value);
            Assert.Equal(7, axis["Count"].Value);
            Assert.Equal(true, axis["On"].Value);
            Assert.Equal("abc", axis["Name"].Value);
            Assert.Equal("速度", axis["Speed"].ParameterProperty.Name);
            Assert.Equal(42.0, migrated["Spindle"].ParameterNodes["Rpm"].Value);
            string report = File.ReadAllText(log);
            Assert.Contains("速度", report);
            Assert.Contains("Rpm", report);
        }

        [Fact]
        public void HelpAndWrongUse()
        {
            Assert.Equal(0, Run("\n", "/?"));
            Assert.Contains("参数迁移工具帮助", Output);
            // With empty input and only two file arguments, the tool must end with code 1.
            Assert.Equal(1, Run("", "a.bin", "b.xml"));
        }
    }
}
