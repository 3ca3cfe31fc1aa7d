// Stand-in for the native interpreter core's code buffers (NcInterpAxes3::CCodeBuffer and the derived
// CFileCodeBuffer and CMemoryCodeBuffer) that 004's CodeFile and InterpEngine hold by pointer. Each
// buffer is a small unmanaged block (the derived ones start with their base, as the C++ classes did)
// holding a handle to the program text: its lines and, for a file, the selected line ranges.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace NcInterpAxes3
{
    /// <summary>The base of every code buffer: the program text it holds.</summary>
    public unsafe struct CCodeBuffer
    {
        private IntPtr m_hText;

        internal static T* New<T>() where T : unmanaged
        {
            T* buffer = (T*)NcInterpEngine.New(sizeof(T));
            ((CCodeBuffer*)buffer)->m_hText = GCHandle.ToIntPtr(GCHandle.Alloc(new CodeText()));
            return buffer;
        }

        internal static void Delete(CCodeBuffer* buffer)
        {
            if (buffer == null) return;
            GCHandle.FromIntPtr(buffer->m_hText).Free();
            NcInterpEngine.Delete(buffer);
        }

        internal static CodeText Text(CCodeBuffer* buffer)
        {
            return (CodeText)GCHandle.FromIntPtr(buffer->m_hText).Target;
        }
    }

    /// <summary>
    /// Program text: lines, and the selected ranges of line indices (inclusive). A program with no
    /// selection runs whole; with selections it runs only the lines inside them, in file order.
    /// </summary>
    internal class CodeText
    {
        public List<string> Lines = new List<string>();
        public List<long[]> Selections = new List<long[]>();

        public CodeText Copy()
        {
            CodeText copy = new CodeText();
            copy.Lines.AddRange(Lines);
            foreach (long[] range in Selections) copy.Selections.Add(new[] { range[0], range[1] });
            return copy;
        }

        public bool IsSelected(int line)
        {
            if (Selections.Count == 0) return true;
            foreach (long[] range in Selections)
            {
                if (line >= range[0] && line <= range[1]) return true;
            }
            return false;
        }

        public void SetCode(string code)
        {
            Lines.Clear();
            Selections.Clear();
            if (!string.IsNullOrEmpty(code)) Lines.AddRange(code.Replace("\r\n", "\n").Split('\n', '\r'));
        }
    }
}

/// <summary>A G-code file: its lines and selections.</summary>
public unsafe struct CFileCodeBuffer
{
    public NcInterpAxes3.CCodeBuffer Base;

    public static CFileCodeBuffer* New()
    {
        return NcInterpAxes3.CCodeBuffer.New<CFileCodeBuffer>();
    }

    public static void Delete(CFileCodeBuffer* buffer)
    {
        NcInterpAxes3.CCodeBuffer.Delete((NcInterpAxes3.CCodeBuffer*)buffer);
    }

    /// <summary>Reads a file; false when it cannot be read, leaving the buffer empty.</summary>
    public static bool Load(CFileCodeBuffer* buffer, string fileName)
    {
        NcInterpAxes3.CodeText text = NcInterpAxes3.CCodeBuffer.Text(&buffer->Base);
        text.SetCode(null);
        if (!File.Exists(fileName)) return false;
        text.Lines.AddRange(File.ReadAllLines(fileName, Encoding.Default));
        return true;
    }

    public static void Unload(CFileCodeBuffer* buffer)
    {
        NcInterpAxes3.CCodeBuffer.Text(&buffer->Base).SetCode(null);
    }

    public static int GetLineCount(CFileCodeBuffer* buffer)
    {
        return NcInterpAxes3.CCodeBuffer.Text(&buffer->Base).Lines.Count;
    }

    public static string GetLine(CFileCodeBuffer* buffer, int line)
    {
        return NcInterpAxes3.CCodeBuffer.Text(&buffer->Base).Lines[line];
    }

    /// <summary>Adds the lines from..to (inclusive); the part outside the file is dropped, so a range
    /// wholly outside it selects nothing.</summary>
    public static void AddSelection(CFileCodeBuffer* buffer, long from, long to)
    {
        NcInterpAxes3.CodeText text = NcInterpAxes3.CCodeBuffer.Text(&buffer->Base);
        text.Selections.Add(new[] { Math.Max(from, 0), Math.Min(to, text.Lines.Count - 1) });
    }

    /// <summary>Removes a range added before with the same bounds.</summary>
    public static void ClearSelection(CFileCodeBuffer* buffer, long from, long to)
    {
        NcInterpAxes3.CodeText text = NcInterpAxes3.CCodeBuffer.Text(&buffer->Base);
        text.Selections.RemoveAll(d => d[0] == Math.Max(from, 0) && d[1] == Math.Min(to, text.Lines.Count - 1));
    }

    public static void ClearAllSelection(CFileCodeBuffer* buffer)
    {
        NcInterpAxes3.CCodeBuffer.Text(&buffer->Base).Selections.Clear();
    }
}

/// <summary>Code held in memory: a code string, or the code run before or after a program.</summary>
public unsafe struct CMemoryCodeBuffer
{
    public NcInterpAxes3.CCodeBuffer Base;

    public static CMemoryCodeBuffer* New()
    {
        return NcInterpAxes3.CCodeBuffer.New<CMemoryCodeBuffer>();
    }

    public static void Delete(CMemoryCodeBuffer* buffer)
    {
        NcInterpAxes3.CCodeBuffer.Delete((NcInterpAxes3.CCodeBuffer*)buffer);
    }

    public static void SetCode(CMemoryCodeBuffer* buffer, string code)
    {
        NcInterpAxes3.CCodeBuffer.Text(&buffer->Base).SetCode(code);
    }
}
