// Stand-in for the native interpreter core (NcInterpAxes3::CInterpEngineInterface and the callback types
// _BuildCMD, _BuildNODE) that 004's InterpEngine drives. The original was the maker's native code; this
// is a plain interpreter doing the same work for the G-code the shipped configuration uses. On a thread
// of its own it reads the program text and hands the device commands (Commands.cs) to the command
// callback one by one, retrying the same command (same address) while the callback returns false
// (the channel FIFO is full), until it is accepted or the engine is stopped.
//
// The G-code it reads (one block per line; N words, O words and '%' lines are skipped):
//   G00 / G01 X Y Z F   rapid / linear move, modal, to absolute positions in mm (G91 incremental, G90
//                       absolute again). X, Y and Z are the channel's first, second and third axis,
//                       but an axis described X, Y or Z (the engine data's channel tells) takes that
//                       letter, which then moves no other axis: Channel1's only axis, Z, moves by Z and
//                       not by X. A move is planned with the speeds and accelerations of ProcessData
//                       (G00: SpeedG00 and AccG00; G01: the programmed F in mm/min, or
//                       SpeedGxx when no F was given or the velocity assignment is "Default" (1), and
//                       AccGxx): a trapezoidal speed profile cut into one frame per hardware cycle, each
//                       frame carrying every axis' displacement, the last frame ending exactly on the
//                       target. Work position + work coordinate offset (G54..G59 as ProcessData selects)
//                       + public offset + tool offset = machine position.
//   G53                 this block's positions are machine positions (no offset is added).
//   G04 P<ms>           dwell: a Delay command.
//   G54..G59            work coordinate of the following moves: a WorkCoorNo command.
//   M64 P<address>      output on: a Port command for that PLC address with Value 1 (the address of an
//   M65 P<address>      output bit is its bit port Index); M65 switches it off (Value 0).
//   M03 S<value> [P<n>] spindle on: a CommandSpindle (DownAndUp) with the S value as ProgSpindlerev and P as
//   M05 [P<n>]          Reserved (0 when missing); M05 hands 0. S is modal.
//   M30, M02            program end: the rest of the program is skipped; the code after it runs and the
//                       stream ends with an End command (every run ends with one).
//   G65 P"NAME" L<n>    runs the sub-program NAME of the public file n times (L1 when L is missing). In
//                       the public file a sub-program starts with a line O"NAME" and ends with M99.
//   #NAME=<value>       sets a named value (SetNamedParam) once the moves sent before it have been made;
//                       the value may be <a> + - * / <b>. #NAME as a word value reads one (GetNamedParam).
//   (MSG,text)          a Message command with the text (the task expands {#NAME:format} in it).
//   ( ... ) and ; ...   comments.
// Each line of a file that holds a block is announced by a FilePositionG command carrying its line index
// (0-based), before its commands: the task follows the running line with it and the device stops there
// in single block. A run is: Begin, the code before, the program's lines (a file's selected lines, or a
// code string), the code after, End. In simulation no Port or Delay command is sent. Errors (an unknown
// word, a missing sub-program) are reported through the message hook as "line|E|text" and end the run
// with an End command of type ErrorEnd.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Bravevia.MotionControl.Core;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
[return: MarshalAs(UnmanagedType.U1)]
public unsafe delegate bool _BuildCMD(NcInterpAxes3.CMD_HEADER* cmd);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
[return: MarshalAs(UnmanagedType.U1)]
public unsafe delegate bool _BuildNODE(NcInterpAxes3.NCNODE* node);

namespace NcInterpAxes3
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void _ShowMessage(string msg);

    /// <summary>The engine: created with its machine-state block and callbacks, then started and stopped.</summary>
    public unsafe struct CInterpEngineInterface
    {
        public const int Tracking = 11, Simulating = 22, Machining = 33;

        private IntPtr m_hEngine;

        /// <summary>The hook as a delegate: the caller's own delegate when the pointer came from one.</summary>
        private static Delegate messageHook;

        /// <summary>Where the engines send their texts (a cdecl function of one string); zero for none.</summary>
        public static void SetMessageHook(IntPtr hook)
        {
            messageHook = hook == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer(hook, typeof(_ShowMessage));
        }

        internal static void ShowMessage(string text)
        {
            Delegate hook = messageHook;
            if (hook != null) hook.DynamicInvoke(text);
        }

        public static CInterpEngineInterface* Create(ProcessData* data, IntPtr buildCmd, IntPtr buildNode)
        {
            CInterpEngineInterface* engine = (CInterpEngineInterface*)NcInterpEngine.New(sizeof(CInterpEngineInterface));
            engine->m_hEngine = GCHandle.ToIntPtr(GCHandle.Alloc(new Interpreter(data, buildCmd)));
            return engine;
        }

        /// <summary>Stops the engine, waits for its thread and frees it.</summary>
        public static void Delete(CInterpEngineInterface* engine)
        {
            if (engine == null) return;
            Exit(engine);
            GCHandle handle = GCHandle.FromIntPtr(engine->m_hEngine);
            ((Interpreter)handle.Target).Dispose();
            handle.Free();
            NcInterpEngine.Delete(engine);
        }

        private static Interpreter Get(CInterpEngineInterface* engine)
        {
            return (Interpreter)GCHandle.FromIntPtr(engine->m_hEngine).Target;
        }

        /// <summary>
        /// Starts a run of program (a file with its selections, or a code string) between the code before
        /// and after, with the public file's sub-programs. False while a run is going on, and in tracking,
        /// which this engine does not do.
        /// </summary>
        public static bool Start(CInterpEngineInterface* engine, int taskType, CCodeBuffer* program, bool isFile,
            CMemoryCodeBuffer* before, CMemoryCodeBuffer* after, CFileCodeBuffer* publicCode)
        {
            return Get(engine).Start(taskType, CCodeBuffer.Text(program), isFile,
                before == null ? null : CCodeBuffer.Text(&before->Base),
                after == null ? null : CCodeBuffer.Text(&after->Base),
                publicCode == null ? null : CCodeBuffer.Text(&publicCode->Base));
        }

        /// <summary>Asks the run to stop: no further command is sent. True; IsIdle tells when it has stopped.</summary>
        public static bool Stop(CInterpEngineInterface* engine)
        {
            Get(engine).Stop();
            return true;
        }

        public static bool IsIdle(CInterpEngineInterface* engine)
        {
            return Get(engine).IsIdle;
        }

        /// <summary>Stops the run and waits for the engine's thread to end.</summary>
        public static void Exit(CInterpEngineInterface* engine)
        {
            Get(engine).Exit();
        }

        /// <summary>
        /// The kernel has reached sync number synNo: the engine data takes the machine state again. (This
        /// engine sends no sync waits, so none is waiting for the number.)
        /// </summary>
        public static void UpdateSynInformation(CInterpEngineInterface* engine, uint synNo)
        {
            Get(engine).UpdateSynInformation();
        }
    }

    internal unsafe class Interpreter : IDisposable
    {
        private class ProgramError : Exception
        {
            public ProgramError(string message) : base(message) { }
        }

        private class Stopped : Exception
        {
        }

        private const int MaxCommandSize = 512;
        private const int MaxCallDepth = 8;

        private readonly ProcessData* data;
        private readonly _BuildCMD build;
        /// <summary>The command being handed over; a refused command is offered again at this address.</summary>
        private readonly byte* command;
        private Thread thread;
        private volatile bool running;
        private volatile bool stopping;

        private bool simulating;
        private Dictionary<string, List<string>> subPrograms;
        private bool incremental;
        private bool rapid = true;
        private double feed;
        private int spindle;
        private bool programEnd;
        /// <summary>The axis index of X, Y and Z (Axes for none); the first axesOfChannel are the channel's.</summary>
        private int[] axisOf = { 0, 1, 2 };
        private int axesOfChannel = ProcessData.Axes;
        /// <summary>Program (work) position of each axis.</summary>
        private double[] position = new double[ProcessData.Axes];
        /// <summary>Machine position of each axis, as sent so far.</summary>
        private double[] machine = new double[ProcessData.Axes];

        public Interpreter(ProcessData* data, IntPtr buildCmd)
        {
            this.data = data;
            build = buildCmd == IntPtr.Zero ? null : (_BuildCMD)Marshal.GetDelegateForFunctionPointer(buildCmd, typeof(_BuildCMD));
            command = (byte*)NcInterpEngine.New(MaxCommandSize);
        }

        public bool IsIdle
        {
            get { return !running; }
        }

        public bool Start(int taskType, CodeText program, bool isFile, CodeText before, CodeText after, CodeText publicCode)
        {
            if (running || taskType == CInterpEngineInterface.Tracking)
            {
                return false;
            }
            IEngineData engineData = NcInterpEngine.GetEngineData(data);
            if (engineData != null)
            {
                engineData.Update();
            }
            simulating = taskType == CInterpEngineInterface.Simulating;
            axisOf = AxisIndexes(engineData, out axesOfChannel);
            subPrograms = ReadSubPrograms(publicCode);
            CodeText main = program.Copy();
            CodeText first = before == null ? null : before.Copy();
            CodeText last = after == null ? null : after.Copy();
            stopping = false;
            running = true;
            thread = new Thread(() => Run(first, main, isFile, last));
            thread.IsBackground = true;
            thread.Name = "NcInterpAxes3";
            thread.Start();
            return true;
        }

        public void Stop()
        {
            stopping = true;
        }

        public void Exit()
        {
            stopping = true;
            Thread running = thread;
            if (running != null && running != Thread.CurrentThread)
            {
                running.Join();
            }
        }

        public void UpdateSynInformation()
        {
            IEngineData engineData = NcInterpEngine.GetEngineData(data);
            if (engineData != null)
            {
                engineData.UpdateSynInformation();
            }
        }

        public void Dispose()
        {
            NcInterpEngine.Delete(command);
        }

        private void Run(CodeText before, CodeText program, bool isFile, CodeText after)
        {
            int line = 0;
            try
            {
                incremental = false;
                rapid = true;
                feed = 0;
                spindle = 0;
                for (int i = 0; i < ProcessData.Axes; i++)
                {
                    machine[i] = data->m_nCurPos[i];
                    position[i] = machine[i] - Offset(i);
                }
                Begin();
                RunText(before, false, 0, ref line);
                RunText(program, isFile, 0, ref line);
                RunText(after, false, 0, ref line);
                End(EndType.NormalEnd);
            }
            catch (Stopped)
            {
            }
            catch (ProgramError error)
            {
                CInterpEngineInterface.ShowMessage(line + "|E|" + error.Message);
                try { End(EndType.ErrorEnd); } catch (Stopped) { }
            }
            catch (Exception error)
            {
                CInterpEngineInterface.ShowMessage(line + "|E|" + error.Message);
            }
            finally
            {
                running = false;
            }
        }

        private void RunText(CodeText text, bool isFile, int depth, ref int line)
        {
            if (text == null)
            {
                return;
            }
            programEnd = false;
            for (int i = 0; i < text.Lines.Count && !programEnd; i++)
            {
                if (isFile && !text.IsSelected(i))
                {
                    continue;
                }
                line = i + 1;
                RunLine(text.Lines[i], isFile ? i : -1, depth);
            }
            programEnd = false;
        }

        private static Dictionary<string, List<string>> ReadSubPrograms(CodeText publicCode)
        {
            Dictionary<string, List<string>> programs = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            if (publicCode == null)
            {
                return programs;
            }
            List<string> current = null;
            foreach (string text in publicCode.Lines)
            {
                string code = text.Trim();
                if (code.StartsWith("O", StringComparison.OrdinalIgnoreCase) && code.Length > 1)
                {
                    current = new List<string>();
                    programs[code.Substring(1).Trim().Trim('"')] = current;
                }
                else if (current != null && code.Replace(" ", string.Empty).ToUpperInvariant() == "M99")
                {
                    current = null;
                }
                else if (current != null)
                {
                    current.Add(text);
                }
            }
            return programs;
        }

        /// <summary>One block. filePosition is the line's index in a file, or -1.</summary>
        private void RunLine(string text, long filePosition, int depth)
        {
            List<string> messages = new List<string>();
            string code = StripComments(text, messages).Trim();
            if (code.Length == 0 && messages.Count == 0 || code.StartsWith("%"))
            {
                return;
            }
            if (filePosition >= 0)
            {
                CommandFilePositionG marker = default(CommandFilePositionG);
                marker.Header.CommandType = CommandType.FilePositionG;
                marker.FilePosition = filePosition;
                Emit(&marker.Header, sizeof(CommandFilePositionG));
            }
            foreach (string message in messages)
            {
                Message(message);
            }
            if (code.StartsWith("#"))
            {
                Assign(code);
                return;
            }

            List<KeyValuePair<char, string>> words = Words(code);
            double?[] target = new double?[ProcessData.Axes];
            double? p = null;
            double? l = null;
            string call = null;
            List<int> gs = new List<int>();
            List<int> ms = new List<int>();
            foreach (KeyValuePair<char, string> word in words)
            {
                switch (word.Key)
                {
                    case 'N':
                    case 'O':
                        break;
                    case 'G': gs.Add((int)Value(word.Value)); break;
                    case 'M': ms.Add((int)Value(word.Value)); break;
                    case 'X':
                    case 'Y':
                    case 'Z':
                        int axis = axisOf["XYZ".IndexOf(word.Key)];
                        double value = Value(word.Value);
                        if (axis < ProcessData.Axes) target[axis] = value;
                        break;
                    case 'F': feed = Value(word.Value); break;
                    case 'S': spindle = (int)Value(word.Value); break;
                    case 'L': l = Value(word.Value); break;
                    case 'P':
                        if (word.Value.StartsWith("\"")) call = word.Value.Trim('"');
                        else p = Value(word.Value);
                        break;
                    default: throw new ProgramError("unknown word " + word.Key + word.Value);
                }
            }

            bool dwell = false;
            bool machineCoor = false;
            bool callSub = false;
            foreach (int g in gs)
            {
                switch (g)
                {
                    case 0: rapid = true; break;
                    case 1: rapid = false; break;
                    case 4: dwell = true; break;
                    case 53: machineCoor = true; break;
                    case 54: case 55: case 56: case 57: case 58: case 59: SelectWorkcoor(g - 54); break;
                    case 65: callSub = true; break;
                    case 90: incremental = false; break;
                    case 91: incremental = true; break;
                    default: throw new ProgramError("unsupported G" + g);
                }
            }
            if (dwell)
            {
                CommandDelay delay = default(CommandDelay);
                delay.Header.CommandType = CommandType.Delay;
                delay.Time = (int)(p ?? 0);
                if (!simulating) Emit(&delay.Header, sizeof(CommandDelay));
            }
            if (callSub)
            {
                List<string> lines;
                if (call == null || !subPrograms.TryGetValue(call, out lines))
                {
                    throw new ProgramError("sub-program " + call + " not found");
                }
                if (depth >= MaxCallDepth)
                {
                    throw new ProgramError("sub-program calls nested too deep");
                }
                for (int n = 0; n < (int)(l ?? 1); n++)
                {
                    foreach (string subLine in lines)
                    {
                        RunLine(subLine, -1, depth + 1);
                    }
                }
            }
            if (target[0].HasValue || target[1].HasValue || target[2].HasValue)
            {
                Move(target, machineCoor);
            }
            foreach (int m in ms)
            {
                switch (m)
                {
                    case 2:
                    case 30: programEnd = true; break;
                    case 64:
                    case 65:
                        if (!p.HasValue) throw new ProgramError("M" + m + " without P");
                        CommandPort port = default(CommandPort);
                        port.Header.CommandType = CommandType.Port;
                        port.PlcAddress = (int)p.Value;
                        port.Value = m == 64 ? 1 : 0;
                        if (!simulating) Emit(&port.Header, sizeof(CommandPort));
                        break;
                    case 3:
                    case 5:
                        CommandSpindle power = default(CommandSpindle);
                        power.Header.CommandType = CommandType.DownAndUp;
                        power.ProgSpindlerev = m == 3 ? spindle : 0;
                        power.Reserved = (int)(p ?? 0);
                        if (!simulating) Emit(&power.Header, sizeof(CommandSpindle));
                        break;
                    default: throw new ProgramError("unsupported M" + m);
                }
            }
        }

        private static string StripComments(string text, List<string> messages)
        {
            StringBuilder code = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ';')
                {
                    break;
                }
                if (text[i] != '(')
                {
                    code.Append(text[i]);
                    continue;
                }
                int close = text.IndexOf(')', i);
                if (close < 0) close = text.Length;
                string comment = text.Substring(i + 1, close - i - 1).Trim();
                if (comment.StartsWith("MSG,", StringComparison.OrdinalIgnoreCase))
                {
                    messages.Add(comment.Substring(4).Trim());
                }
                i = close;
            }
            return code.ToString();
        }

        /// <summary>The words of a block: a letter and its value (a number, #NAME, -#NAME or "text").</summary>
        private static List<KeyValuePair<char, string>> Words(string code)
        {
            List<KeyValuePair<char, string>> words = new List<KeyValuePair<char, string>>();
            int i = 0;
            while (i < code.Length)
            {
                if (char.IsWhiteSpace(code[i]))
                {
                    i++;
                    continue;
                }
                char letter = char.ToUpperInvariant(code[i++]);
                if (!char.IsLetter(letter))
                {
                    throw new ProgramError("unexpected " + letter);
                }
                while (i < code.Length && char.IsWhiteSpace(code[i])) i++;
                int start = i;
                if (i < code.Length && code[i] == '"')
                {
                    int close = code.IndexOf('"', i + 1);
                    i = close < 0 ? code.Length : close + 1;
                }
                else
                {
                    if (i < code.Length && (code[i] == '-' || code[i] == '+')) i++;
                    if (i < code.Length && code[i] == '#')
                    {
                        for (i++; i < code.Length && (char.IsLetterOrDigit(code[i]) || code[i] == '_'); i++) { }
                    }
                    else
                    {
                        for (; i < code.Length && (char.IsDigit(code[i]) || code[i] == '.'); i++) { }
                    }
                }
                words.Add(new KeyValuePair<char, string>(letter, code.Substring(start, i - start)));
            }
            return words;
        }

        private double Value(string text)
        {
            string value = text.Trim();
            double sign = 1;
            if (value.StartsWith("-#"))
            {
                sign = -1;
                value = value.Substring(1);
            }
            if (value.StartsWith("#"))
            {
                double named = 0;
                IEngineData engineData = NcInterpEngine.GetEngineData(data);
                if (engineData != null) engineData.GetNamedParam(value.Substring(1), ref named);
                return sign * named;
            }
            double number;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw new ProgramError("bad number " + text);
            }
            return number;
        }

        private void Assign(string code)
        {
            int equal = code.IndexOf('=');
            if (equal < 0)
            {
                throw new ProgramError("bad assignment " + code);
            }
            string name = code.Substring(1, equal - 1).Trim();
            string expression = code.Substring(equal + 1).Trim();
            int op = -1;
            for (int k = 1; k < expression.Length && op < 0; k++)
            {
                // A sign after a number's exponent (1e-3) is no operator.
                bool exponent = k > 1 && char.ToUpperInvariant(expression[k - 1]) == 'E' && char.IsDigit(expression[k - 2]);
                if ("+-*/".IndexOf(expression[k]) >= 0 && !exponent) op = k;
            }
            double value = Value(op < 0 ? expression : expression.Substring(0, op));
            if (op >= 0)
            {
                double b = Value(expression.Substring(op + 1));
                char o = expression[op];
                value = o == '+' ? value + b : o == '-' ? value - b : o == '*' ? value * b : value / b;
            }
            IEngineData engineData = NcInterpEngine.GetEngineData(data);
            // The value takes effect where the program stands: once the axes have made the moves sent so far.
            for (int i = 0; i < axesOfChannel && !simulating && engineData != null; i++)
            {
                engineData.UpdateSynInformation();
                if (Math.Abs(data->m_nCurPos[i] - machine[i]) > 1e-3)
                {
                    if (stopping) throw new Stopped();
                    Thread.Sleep(1);
                    i = -1;
                }
            }
            if (engineData != null) engineData.SetNamedParam(name, value);
        }

        /// <summary>X, Y and Z as the axes of the engine data's channel are described.</summary>
        private static int[] AxisIndexes(IEngineData engineData, out int axesOfChannel)
        {
            int[] axisOf = { 0, 1, 2 };
            PropertyInfo property = engineData == null ? null : engineData.GetType().GetProperty("Channel");
            Channel channel = property == null ? null : property.GetValue(engineData, null) as Channel;
            axesOfChannel = channel == null || channel.Axes == null ? ProcessData.Axes : Math.Min(channel.Axes.Length, ProcessData.Axes);
            for (int i = 0; channel != null && i < axesOfChannel; i++)
            {
                string description = channel.Axes[i].Description;
                int named = string.IsNullOrEmpty(description) ? -1 : "XYZ".IndexOf(char.ToUpperInvariant(description[0]));
                if (named < 0) continue;
                for (int k = 0; k < axisOf.Length; k++) if (axisOf[k] == i) axisOf[k] = ProcessData.Axes;
                axisOf[named] = i;
            }
            return axisOf;
        }

        /// <summary>
        /// G54..G59: the following moves use that work coordinate (an axis they leave out stays where it
        /// is), and the kernel follows it.
        /// </summary>
        private void SelectWorkcoor(int workcoorNo)
        {
            data->m_nWorkcoorNo = workcoorNo;
            for (int i = 0; i < ProcessData.Axes; i++) position[i] = machine[i] - Offset(i);
            CommandWorkcoorNo select = default(CommandWorkcoorNo);
            select.Header.CommandType = CommandType.WorkCoorNo;
            select.WorkcoorNo = workcoorNo;
            Emit(&select.Header, sizeof(CommandWorkcoorNo));
        }

        private double Offset(int axis)
        {
            int workcoor = data->m_nWorkcoorNo;
            double offset = data->m_nxPublicOffset[axis] + data->m_nxToolOffset[axis];
            if (workcoor >= 0 && workcoor < ProcessData.Workcoors)
            {
                offset += data->m_nxWorkcoorOffset[workcoor * ProcessData.Axes + axis];
            }
            return offset;
        }

        /// <summary>Sends the frames of a move to the given program positions (missing axes stay).</summary>
        private void Move(double?[] target, bool machineCoor)
        {
            double[] start = new double[ProcessData.Axes];
            double[] end = new double[ProcessData.Axes];
            double length = 0;
            for (int i = 0; i < ProcessData.Axes; i++)
            {
                if (target[i].HasValue)
                {
                    position[i] = machineCoor ? target[i].Value - Offset(i) : incremental ? position[i] + target[i].Value : target[i].Value;
                }
                start[i] = machine[i];
                end[i] = position[i] + Offset(i);
                length += (end[i] - start[i]) * (end[i] - start[i]);
            }
            length = Math.Sqrt(length);
            if (length < 1e-9)
            {
                return;
            }

            double speed = rapid ? data->m_dSpeedG00 : (feed > 0 && data->m_nVelocityAssignment == 0 ? feed / 60 : data->m_dSpeedGxx);
            double acceleration = rapid ? data->m_nAccG00 : data->m_dAccGxx;
            double cycle = data->m_nHardwareCycle > 0 ? data->m_nHardwareCycle : 0.001;

            // Trapezoid: accelerate to speed, run, decelerate; a triangle when the move is too short.
            double rampTime = speed / acceleration;
            double rampLength = speed * rampTime / 2;
            if (2 * rampLength > length)
            {
                speed = Math.Sqrt(acceleration * length);
                rampTime = speed / acceleration;
                rampLength = length / 2;
            }
            double runTime = (length - 2 * rampLength) / speed;
            double totalTime = 2 * rampTime + runTime;
            int frames = Math.Max(1, (int)Math.Ceiling(totalTime / cycle - 1e-9));

            byte* frame = stackalloc byte[sizeof(CommandMotion) + ProcessData.Axes * sizeof(double)];
            CommandMotion* motion = (CommandMotion*)frame;
            double* displacement = (double*)(frame + sizeof(CommandMotion));
            motion->Header.CommandType = CommandType.Down;
            motion->MotionType = rapid ? default(MotionType) : MotionType.Gxx | MotionType.G01;
            motion->Reserved = 0;
            motion->Time = (ushort)(cycle * 1000000);
            for (int k = 1; k <= frames; k++)
            {
                double s;
                double t = k * cycle;
                if (k == frames) s = length;
                else if (t < rampTime) s = acceleration * t * t / 2;
                else if (t < rampTime + runTime) s = rampLength + speed * (t - rampTime);
                else
                {
                    double left = totalTime - t;
                    s = length - acceleration * left * left / 2;
                }
                for (int i = 0; i < ProcessData.Axes; i++)
                {
                    double next = k == frames ? end[i] : start[i] + (end[i] - start[i]) * s / length;
                    displacement[i] = next - machine[i];
                    machine[i] = next;
                }
                Emit(&motion->Header, sizeof(CommandMotion) + ProcessData.Axes * sizeof(double));
            }
        }

        private void Begin()
        {
            CommandBegin begin = default(CommandBegin);
            begin.Header.CommandType = CommandType.Begin;
            begin.nMSN = 1;
            Emit(&begin.Header, sizeof(CommandBegin));
        }

        private void End(EndType type)
        {
            CommandEnd end = default(CommandEnd);
            end.Header.CommandType = CommandType.End;
            end.EndType = type;
            Emit(&end.Header, sizeof(CommandEnd));
        }

        private void Message(string text)
        {
            byte[] bytes = Encoding.Default.GetBytes(text);
            int length = Math.Min(bytes.Length, CommandMessage.MaxLength - 1);
            byte* message = stackalloc byte[sizeof(CommandHeader) + CommandMessage.MaxLength];
            ((CommandHeader*)message)->CommandType = CommandType.Message;
            Marshal.Copy(bytes, 0, (IntPtr)(message + sizeof(CommandHeader)), length);
            message[sizeof(CommandHeader) + length] = 0;
            Emit((CommandHeader*)message, sizeof(CommandHeader) + length + 1);
        }

        /// <summary>Hands a command to the callback, offering it again while it is refused.</summary>
        private void Emit(CommandHeader* header, int size)
        {
            header->Size = (ushort)size;
            byte* source = (byte*)header;
            for (int i = 0; i < size; i++) command[i] = source[i];
            while (build == null || !build((CMD_HEADER*)command))
            {
                if (stopping) throw new Stopped();
                Thread.Sleep(1);
            }
            if (stopping) throw new Stopped();
        }
    }
}
