// Stand-in for the PLC runtime that 002's PlcManager hosts: GuttaPlc, its I/O block IO_BLOCK and the
// resource address PlcPort (namespace Bravevia.Motion.PLC). The original was the maker's native soft-PLC,
// which cannot be had, and so is its program format. This one keeps the resources in one unmanaged block,
// valid from construction to Dispose, and scans a small instruction list, only what the shipped program
// (launcher/config/Machine.plc) uses:
//
//   Resources: X<n> inputs, Y<n> outputs, M<n> relays (bits: a write stores 1 or 0) and D<n> 32-bit
//   registers, n from 0 to 1023. An operand is a resource or a decimal constant.
//   One instruction a line, ';' starts a comment. The instructions work on one result bit:
//     LD a          result = (a != 0)
//     EQ a b        result = result AND (a == b)
//     OUT a         a = result (1 or 0)
//     MSG m v1 v2   on the rising edge of the result at this line, raises OnMsg(m, v1, v2)
//   A scan runs the lines from top to bottom; the resources keep their values between scans.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Bravevia.Motion.PLC
{
    /// <summary>A resource address: X, Y, M or D and an index; Empty addresses nothing.</summary>
    public struct PlcPort
    {
        private const string Areas = "XYMD";

        public static readonly PlcPort Empty = new PlcPort();

        /// <summary>Cell in the block plus one, 0 for Empty.</summary>
        private int cell;

        internal bool IsEmpty { get { return cell == 0; } }

        internal int Cell { get { return cell - 1; } }

        internal bool IsBit { get { return Cell < 3 * IO_BLOCK.AreaSize; } }

        /// <summary>Reads an address such as "X9" or "D0"; throws FormatException on any other text.</summary>
        public static PlcPort Parse(string text)
        {
            int index;
            int area = string.IsNullOrEmpty(text) ? -1 : Areas.IndexOf(text[0]);
            if (area < 0 || !int.TryParse(text.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out index)
                || index >= IO_BLOCK.AreaSize)
            {
                throw new FormatException("PLC address expected (X, Y, M or D and 0 to 1023): " + text);
            }
            return new PlcPort { cell = area * IO_BLOCK.AreaSize + index + 1 };
        }
    }

    /// <summary>The PLC's resources, read and written by the host around each scan.</summary>
    public unsafe struct IO_BLOCK
    {
        internal const int AreaSize = 1024;

        private fixed int cells[4 * AreaSize];

        public int GetResourceValue(PlcPort port)
        {
            return port.IsEmpty ? 0 : cells[port.Cell];
        }

        public void SetResourceValue(PlcPort port, int value)
        {
            if (!port.IsEmpty)
            {
                cells[port.Cell] = port.IsBit ? (value != 0 ? 1 : 0) : value;
            }
        }
    }

    public delegate void PlcMsgEventHandler(int msg, int value1, int value2);

    /// <summary>The PLC runtime: loads a program and scans it while scanning is entered.</summary>
    public unsafe class GuttaPlc : IDisposable
    {
        private IO_BLOCK* block;
        private Instruction[] program = new Instruction[0];
        private bool scanning;

        public GuttaPlc()
        {
            block = (IO_BLOCK*)Marshal.AllocHGlobal(sizeof(IO_BLOCK));
            *block = new IO_BLOCK();
        }

        /// <summary>Where a relative program file name is looked up.</summary>
        public string WorkDirectory { get; set; }

        public IO_BLOCK* IOBlock
        {
            get { return block; }
        }

        /// <summary>Raised by MSG during a scan, on the scanning thread.</summary>
        public event PlcMsgEventHandler OnMsg;

        /// <summary>Reads the program; a line it cannot read throws FormatException naming the file and line.</summary>
        public void Load(string fileName)
        {
            string[] lines = File.ReadAllLines(Path.Combine(WorkDirectory ?? string.Empty, fileName));
            List<Instruction> list = new List<Instruction>();
            for (int i = 0; i < lines.Length; i++)
            {
                string[] words = lines[i].Split(';')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try
                {
                    list.Add(new Instruction(words));
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                {
                    throw new FormatException(string.Format("{0}({1}): {2}: {3}", fileName, i + 1, lines[i].Trim(), ex.Message));
                }
            }
            program = list.ToArray();
        }

        public void EnterScan()
        {
            scanning = true;
        }

        public void LeaveScan()
        {
            scanning = false;
        }

        /// <summary>One scan of the program; does nothing unless scanning is entered.</summary>
        public void Scan()
        {
            if (!scanning || block == null) return;
            bool result = false;
            foreach (Instruction instruction in program)
            {
                switch (instruction.Code)
                {
                    case Instruction.LD:
                        result = instruction.Value(block, 0) != 0;
                        break;
                    case Instruction.EQ:
                        result = result && instruction.Value(block, 0) == instruction.Value(block, 1);
                        break;
                    case Instruction.OUT:
                        block->SetResourceValue(instruction.Ports[0], result ? 1 : 0);
                        break;
                    case Instruction.MSG:
                        PlcMsgEventHandler handler = OnMsg;
                        if (result && !instruction.LastResult && handler != null)
                        {
                            handler(instruction.Value(block, 0), instruction.Value(block, 1), instruction.Value(block, 2));
                        }
                        instruction.LastResult = result;
                        break;
                }
            }
        }

        /// <summary>Stops scanning and frees the block; later scans do nothing.</summary>
        public void Dispose()
        {
            scanning = false;
            if (block != null)
            {
                Marshal.FreeHGlobal((IntPtr)block);
                block = null;
            }
        }

        private sealed class Instruction
        {
            public const int LD = 0, EQ = 1, OUT = 2, MSG = 3;
            private static readonly string[] Names = { "LD", "EQ", "OUT", "MSG" };
            private static readonly int[] OperandCounts = { 1, 2, 1, 3 };

            public readonly int Code;
            public readonly PlcPort[] Ports;
            private readonly int[] constants;

            /// <summary>The result at this line in the last scan (MSG).</summary>
            public bool LastResult;

            public Instruction(string[] words)
            {
                Code = Array.IndexOf(Names, words[0]);
                if (Code < 0) throw new FormatException("unknown instruction");
                if (words.Length != OperandCounts[Code] + 1) throw new FormatException(OperandCounts[Code] + " operand(s) expected");
                Ports = new PlcPort[words.Length - 1];
                constants = new int[words.Length - 1];
                for (int i = 0; i < Ports.Length; i++)
                {
                    string word = words[i + 1];
                    if (char.IsDigit(word[0]) || word[0] == '-')
                    {
                        constants[i] = int.Parse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        Ports[i] = PlcPort.Parse(word);
                    }
                }
                if (Code == OUT && Ports[0].IsEmpty) throw new FormatException("resource expected");
            }

            public int Value(IO_BLOCK* block, int operand)
            {
                return Ports[operand].IsEmpty ? constants[operand] : block->GetResourceValue(Ports[operand]);
            }
        }
    }
}
