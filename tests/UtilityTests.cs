/*
 * Tests for the utility library: parameter managers saved and loaded through XML and binary files,
 * range and option verification, template merging, the log, culture setup and resource parsing,
 * the expression calculator, the multimedia timer, dynamic XML and native calls, and the ring
 * buffer. xUnit creates a new instance for each test, so each test gets its own temporary folder.
 * The constructor creates that folder and Dispose deletes it with its contents. Axis and Register
 * build the same category layout over different objects, so a second manager can load what a first
 * one saved into fresh fields.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Bravevia.Utility;
using Bravevia.Utility.ExpressionAnalyzer;
using Xunit;

namespace Tests
{
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// The folder name holds a new GUID, so repeated or parallel runs never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ut" + Guid.NewGuid().ToString("N"));

        public UtilityTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Deleting recursively removes every file the test wrote into the folder.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The parameter nodes reach these fields only through the getter and setter lambdas given
        /// in Register, so a test reads what was loaded straight from the fields.
        /// </summary>
        private class Axis
        {
            public double Speed;
            public int Count;
            public string Name;
        }

        /// <summary>
        /// Builds one category, "Axis", with three nodes. Speed has a unit, a property and the
        /// verify expression "(0,200]". Count has neither a property nor a verify. Name is a
        /// reference node. Calling this on two Axis objects gives two managers with matching node
        /// names, so a file saved by one loads into the other.
        /// </summary>
        private static ParameterManager Register(Axis axis)
        {
            ParameterManager pm = new ParameterManager();
            ParameterCategoryNode node = pm.Create("Axis");
            // The property and verify are passed as factories; the round-trip test reads both back
            // from the saved file, so they are stored along with the value.
            node.CreateParamterNode<double>("Speed", ParameterUnit.Length, () => axis.Speed, v => axis.Speed = v, v => axis.Speed = v,
                () => new ParameterProperty { Id = 3, Name = "速度", Desc = "描述", Level = ParameterLevel.Manufacturer }, () => ParameterVerifyFactory.Create("(0,200]"));
            node.CreateParamterNode<int>("Count", ParameterUnit.None, () => axis.Count, v => axis.Count = v, v => axis.Count = v, null, null);
            node.CreateRefParamterNode("Name", () => axis.Name, v => axis.Name = v);
            return pm;
        }

        /// <summary>
        /// The same round trip runs once with the XML file and once with the binary file.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ParametersSaveAndLoadBack(bool binary)
        {
            string file = Path.Combine(dir, binary ? "p.bin" : "p.xml");
            // The name holds braces and a backslash, so the assertion checks that these characters
            // survive the file format.
            Axis saved = new Axis { Speed = 12.5, Count = 3, Name = "a{b}\\c" };
            ParameterManager pm = Register(saved);
            pm.ParameterFile = binary ? (IParameterFile)new ParameterBinaryFile(file) : new ParameterXmlFile(file);
            pm.Save();

            Axis loaded = new Axis();
            ParameterManager pm2 = Register(loaded);
            double extra = 1;
            // pm2 has a category, "New", that the file lacks. Load still returns true and lists
            // that category in NotFile.
            pm2.Create("New").CreateParamterNode<double>("Extra", () => extra, v => extra = v);
            // pm2 reads the same file object that pm wrote.
            pm2.ParameterFile = pm.ParameterFile;
            Assert.True(pm2.Load());
            Assert.Equal(12.5, loaded.Speed);
            Assert.Equal(3, loaded.Count);
            Assert.Equal("a{b}\\c", loaded.Name);
            Assert.True(pm2.NotFile.ContainsKey("New"));

            // Loading the file without a manager gives the categories by name. This checks that
            // the node's property and verify expression were written, not just its value.
            IParameterNode speed = pm.ParameterFile.Load()["Axis"].ParameterNodes["Speed"];
            Assert.Equal("速度", speed.ParameterProperty.Name);
            Assert.Equal(ParameterLevel.Manufacturer, speed.ParameterProperty.Level);
            Assert.Equal("(0,200]", speed.ParameterVerify.Expression);
        }

        /// <summary>
        /// Count is saved as an int and loaded into a double node. The mismatch does not stop Load:
        /// it still returns true, and B's Speed comes back as 12.5.
        /// </summary>
        [Fact]
        public void AParameterWhoseTypeChangedLeavesTheRestOfTheFileLoading()
        {
            int count = 3;
            double speed = 12.5;
            ParameterManager pm = new ParameterManager();
            pm.Create("A").CreateParamterNode<int>("Count", () => count, v => count = v);
            pm.Create("B").CreateParamterNode<double>("Speed", () => speed, v => speed = v);
            pm.ParameterFile = new ParameterXmlFile(Path.Combine(dir, "p.xml"));
            pm.Save();

            double newCount = 0, newSpeed = 0;
            ParameterManager pm2 = new ParameterManager();
            pm2.Create("A").CreateParamterNode<double>("Count", () => newCount, v => newCount = v);
            pm2.Create("B").CreateParamterNode<double>("Speed", () => newSpeed, v => newSpeed = v);
            pm2.ParameterFile = pm.ParameterFile;
            Assert.True(pm2.Load());
            Assert.Equal(12.5, newSpeed);
        }

        [Fact]
        public void BinaryFileWithWrongCrcIsRejected()
        {
            string file = Path.Combine(dir, "p.bin");
            ParameterManager pm = Register(new Axis { Speed = 1 });
            pm.ParameterFile = new ParameterBinaryFile(file);
            pm.Save();
            byte[] bytes = File.ReadAllBytes(file);
            // Flipping the bits of one byte near the end makes the file's own Load return null and
            // the manager's Load return false.
            bytes[bytes.Length - 2] ^= 0x55;
            File.WriteAllBytes(file, bytes);

            Assert.Null(new ParameterBinaryFile(file).Load());
            ParameterManager pm2 = Register(new Axis());
            pm2.ParameterFile = new ParameterBinaryFile(file);
            Assert.False(pm2.Load());

            // A save that could not write (its folder is missing) writes the same values at the next save.
            string later = Path.Combine(dir, "later", "p.bin");
            // The file now points into a folder that does not exist yet, so Save throws an
            // IOException. After the folder is created, the next Save writes the same values.
            pm.ParameterFile = new ParameterBinaryFile(later);
            Assert.ThrowsAny<IOException>(() => pm.Save());
            Directory.CreateDirectory(Path.GetDirectoryName(later));
            pm.Save();
            Assert.NotNull(new ParameterBinaryFile(later).Load());
        }

        [Fact]
        public void RangeAndOptionVerification()
        {
            // Brackets include both ends. Any numeric type (int, double, byte) is checked against
            // the range, while the string "50" is rejected.
            IParameterVerify closed = ParameterVerifyFactory.Create("[0,100]");
            Assert.True(closed.Verify(0) && closed.Verify(100.0) && closed.Verify((byte)50));
            Assert.False(closed.Verify(-0.1) || closed.Verify(100.1) || closed.Verify("50"));

            // The parenthesis excludes 0, and the closing bracket includes 200.
            IParameterVerify open = ParameterVerifyFactory.Create("(0,200]");
            Assert.False(open.Verify(0));
            Assert.True(open.Verify(200));

            // Without brackets, a comma list becomes a set of options, checked by membership.
            IParameterVerify options = ParameterVerifyFactory.Create("0,1,2");
            Assert.IsType<ParameterOptionalVerify>(options);
            Assert.True(options.Verify(2));
            Assert.False(options.Verify(3));

            // The static Verify hook resolves a named bound. "Axis_Max" gives 5, so [0,Axis_Max]
            // accepts 5 and rejects 6.
            ParameterVerifyFactory.Verify = path => path == "Axis_Max" ? 5 : 0;
            Assert.True(ParameterVerifyFactory.Create("[0,Axis_Max]").Verify(5));
            Assert.False(ParameterVerifyFactory.Create("[0,Axis_Max]").Verify(6));

            Axis axis = new Axis { Speed = 10 };
            // The node's path joins category and node name with an underscore. Setting Value runs
            // the verify: 300 lies outside (0,200] and throws, while 150 passes and reaches
            // axis.Speed.
            IParameterNode speed = Register(axis).GetParaemterNode("Axis_Speed");
            Assert.NotNull(speed.ParameterVerify);
            Assert.Throws<ArgumentException>(() => speed.Value = 300.0);
            speed.Value = 150.0;
            Assert.Equal(150, axis.Speed);
            // A semicolon in place of the comma is rejected when the verify is created.
            Assert.Throws<ArgumentException>(() => ParameterVerifyFactory.Create("[0;1]"));
        }

        [Fact]
        public void TemplateMergeKeepsChildValuesOfSameType()
        {
            // In the template, A has X as int and Y as double, and B has Z. The child has A.X as
            // int and A.Y as int. The merge takes the child's X (2) because the types match, drops
            // Y because int differs from double, and keeps B from the template. CheckChildXml
            // returns only the nodes whose type differs, so it returns Y.
            int x1 = 1, x2 = 2, y2 = 3;
            double y1 = 1.5;
            ParameterManager all = new ParameterManager();
            all.Create("A").CreateParamterNode<int>("X", () => x1);
            all.Create("A").CreateParamterNode<double>("Y", () => y1);
            all.Create("B").CreateParamterNode<int>("Z", () => x1);
            ParameterManager child = new ParameterManager();
            child.Create("A").CreateParamterNode<int>("X", () => x2);
            child.Create("A").CreateParamterNode<int>("Y", () => y2);

            ParameterCategoryDictionary merged = ParameterManager.MergeTemplateInOrder(all.Category, child.Category);
            Assert.Equal(2, merged["A"].ParameterNodes["X"].Value);
            Assert.False(merged["A"].ParameterNodes.ContainsKey("Y"));
            Assert.True(merged.ContainsKey("B"));
            ParameterCategoryDictionary different = ParameterManager.CheckChildXml(all.Category, child.Category);
            Assert.Equal(new[] { "Y" }, different["A"].ParameterNodes.Keys.ToArray());
        }

        [Fact]
        public void LogWritesFileAndRaisesShownItems()
        {
            // An entry logged with LogEvent does not raise AddNewLogEvent. ShowEvent raises it
            // with Appear set to Show. A Machine source named "axis" appears as "m.axis" in the
            // buffer and in the file.
            LogItem shown = null;
            EventHandler<LogItemEventArgs> handler = (s, e) => shown = e.LogItem;
            Log.AddNewLogEvent += handler;
            try
            {
                Log.LogEvent(LogSourceType.Machine, "axis", LogLevel.Warning, "quiet entry");
                Assert.Null(shown);
                Log.ShowEvent("s.test", LogLevel.Error, "shown entry");
                Assert.Equal("shown entry", shown.Text);
                Assert.Equal(LogAppearLevel.Show, shown.Appear);
            }
            finally
            {
                // Log is static, so the handler is removed even when an assertion fails; otherwise
                // it would stay attached for later tests.
                Log.AddNewLogEvent -= handler;
            }
            Assert.Contains(Log.GetBuffer(), i => i.Source == "m.axis" && i.Text == "quiet entry");
            // The file is read after Close. Each entry's line holds the source, a tab and the
            // text.
            Log.Close();
            string text = File.ReadAllText(LogSetting.FullLogFileName);
            Assert.Contains("m.axis\tquiet entry", text);
            Assert.Contains("shown entry", text);
            // After Delete the file is gone. A later LogEvent creates it again, and after Close it
            // holds only entries written after the delete.
            Log.Delete();
            Assert.False(File.Exists(LogSetting.FullLogFileName));
            Log.LogEvent("s.test", LogLevel.Information, "after delete");
            Log.Close();
            Assert.Contains("after delete", File.ReadAllText(LogSetting.FullLogFileName));
        }

        [Fact]
        public void CultureIsStoredAndResourcesAreParsed()
        {
            // The culture is initialized once in a process's domain, and the runtime's start does it: a domain of its own.
            AppDomain domain = AppDomain.CreateDomain("culture", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack takes a static method with no arguments, so the folder is passed as
                // domain data and read back with GetData. The domain is unloaded in finally, even
                // when the callback fails.
                domain.SetData("dir", dir);
                domain.DoCallBack(InitializeCulture);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void InitializeCulture()
        {
            string dir = (string)AppDomain.CurrentDomain.GetData("dir");
            // The neutral file holds Title and Only, and the en-US file holds only Title. Title is
            // resolved from en-US as "english ${res:Only}", and its reference is parsed again to
            // "neutral only" from the neutral file.
            using (ResourceWriter neutral = new ResourceWriter(Path.Combine(dir, "StringResources.resources")))
            {
                neutral.AddResource("Title", "neutral");
                neutral.AddResource("Only", "neutral only");
            }
            using (ResourceWriter english = new ResourceWriter(Path.Combine(dir, "StringResources.en-US.resources")))
                english.AddResource("Title", "english ${res:Only}");
            // Initialize leaves the culture at en-US, as asserted below. The finally restores the
            // thread's cultures and the activated name.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture, uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                LocalizedCulture.ActivateCultureName = "en-US";
                // Setting ActivateCultureName stores the name in UserStorage under this key.
                Assert.Equal("en-US", UserStorage.Instance.Get(new Guid("65D7EEAA-5EE6-451F-BDB0-92CAC3B202DC")));
                LocalizedCulture.Initialize(new StringCollection { "zh-CN", "en-US" }, "zh-CN", AppDomain.CurrentDomain, dir);
                Assert.Equal("en-US", LocalizedCulture.CurrentCulture.Name);
                // A missing key with "@@" yields the text after it, "Fallback". A reference
                // without the res: prefix is left as it stands.
                Assert.Equal("[english neutral only] [Fallback]", StringParser.Parse("[${res:Title}] [${res:Missing@@Fallback}]"));
                Assert.Equal("${other}", StringParser.Parse("${other}"));
                // The assembly's own resources follow the culture, falling back to the neutral texts.
                Assert.Equal("操作参数", ParameterLevel.Manager.GetDescription());
            }
            finally
            {
                LocalizedCulture.ActivateCultureName = "zh-CN";
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void ExpressionPrecedenceAndParentheses()
        {
            // Each text goes through the lexer, then the syntax tree, then the calculator.
            Func<string, double> calc = text =>
            {
                GrammerAnalyzer lex = new GrammerAnalyzer(text);
                lex.Analyze();
                SyntaxAnalyzer syntax = new SyntaxAnalyzer(lex.TokenList);
                syntax.Analyze();
                return new Calculator(syntax.SyntaxTree).Calc();
            };
            Assert.Equal(7, calc("1 + 2 * 3"));
            Assert.Equal(9, calc("(1+2)*3"));
            // The unary minus applies first, then the division: -3/2 gives -1.5.
            Assert.Equal(-1.5, calc("-3/2"));
            // Division groups from the left: (8/2)/2 gives 2, not 8/(2/2), which would give 8.
            Assert.Equal(2, calc("8/2/2"));
            // An unclosed parenthesis, an unmatched closing one and an unknown character each
            // throw FormatException.
            Assert.Throws<FormatException>(() => calc("(1+2"));
            Assert.Throws<FormatException>(() => calc("1+2)"));
            Assert.Throws<FormatException>(() => calc("1 $ 2"));
        }

        [Fact]
        public void MultimediaTimerTicksAndRunsPostedCallbacks()
        {
            // The callback is posted before Start. postedAt ends at 0, so it ran before any
            // Elapsed handler had counted a tick. About 300 ms of running must give between 5 and
            // 80 ticks. The count stays the same over the 50 ms after Stop, so no tick follows
            // Stop.
            using (MultimediaTimer timer = new MultimediaTimer(1, 5))
            {
                int ticks = 0;
                int postedAt = -1;
                timer.Elapsed += (s, e) => Interlocked.Increment(ref ticks);
                timer.Post(o => postedAt = ticks, null);
                timer.Start();
                Thread.Sleep(300);
                timer.Stop();
                int stopped = ticks;
                Thread.Sleep(50);
                Assert.Equal(0, postedAt);
                Assert.InRange(stopped, 5, 80);
                Assert.Equal(stopped, ticks);
            }
        }

        [Fact]
        public void DynamicXmlAndDllCalls()
        {
            string file = Path.Combine(dir, "d.xml");
            // CreateObject adds a child element. Size is set as a number and comes back as the
            // string "5" after the load. Enumerating the loaded root yields its children.
            dynamic root = new DynamicXmlElement("Root");
            dynamic child = root.CreateObject("Item");
            child.Size = 5;
            root.Save(file);
            dynamic loaded = DynamicXmlElement.Load(file);
            foreach (dynamic item in loaded)
            {
                Assert.True(item.IsName("Item"));
                Assert.Equal("5", item.Size);
            }

            // The library is loaded by name, and its functions are called through dynamic with the
            // return type as the generic argument: abs<int>(-5) returns 5. An unknown function
            // name throws EntryPointNotFoundException.
            using (DynamicDllImport import = new DynamicDllImport("libc.so.6"))
            {
                dynamic libc = import;
                Assert.Equal(5, libc.abs<int>(-5));
                Assert.Throws<EntryPointNotFoundException>(() => libc.NoSuchFunction<int>());
            }
        }

        [Fact]
        public void RingBufferKeepsOrderAcrossWrap()
        {
            // With capacity 3 a fourth write is refused, not overwritten. After 1 is read, writing
            // 4 wraps around. Data lists the contents oldest first, and reading it twice gives the
            // same result, so it does not consume them. Clear leaves nothing to read.
            RingBuffer<int> ring = new RingBuffer<int>(3);
            Assert.True(ring.Write(1) && ring.Write(2) && ring.Write(3));
            Assert.False(ring.Write(4));
            int value;
            Assert.True(ring.Read(out value) && value == 1);
            Assert.True(ring.Write(4));
            Assert.Equal(new[] { 2, 3, 4 }, ring.Data);
            Assert.Equal(new[] { 2, 3, 4 }, ring.Data);
            ring.Clear();
            Assert.False(ring.Read(out value));
        }
    }
}
