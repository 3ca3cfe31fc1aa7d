using System;
using System.Collections.Specialized;

namespace InterpolatorEngine
{
	/// <summary>
	/// Loading a G-code file into the core's file buffer, its lines for the UI and its selections.
	/// Task and UI positions are both the 0-based line index: the task's start position is line 0
	/// and its end position the last line, while the UI end position is the number of lines.
	/// </summary>
	public partial class CodeFile
	{
		string fileName;

		~CodeFile()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Loads a file; false when it cannot be read, and nothing is loaded then.
		/// </summary>
		unsafe public bool LoadFile(string fileName)
		{
			ULoadFile();
			if (m_pFileCodeBuffer == null)
			{
				m_pFileCodeBuffer = CFileCodeBuffer.New();
			}
			if (!CFileCodeBuffer.Load(m_pFileCodeBuffer, fileName))
			{
				return false;
			}
			int count = CFileCodeBuffer.GetLineCount(m_pFileCodeBuffer);
			for (int i = 0; i < count; i++)
			{
				stringCollection.Add(CFileCodeBuffer.GetLine(m_pFileCodeBuffer, i));
			}
			this.fileName = fileName;
			m_bIsLoad = true;
			return true;
		}

		unsafe public void ULoadFile()
		{
			if (m_pFileCodeBuffer != null)
			{
				CFileCodeBuffer.Unload(m_pFileCodeBuffer);
			}
			Reset();
			fileName = null;
			m_bIsLoad = false;
		}

		public string FileName
		{
			get { return fileName; }
		}

		public long TaskStartPostion
		{
			get { return 0; }
		}

		public long TaskEndPostion
		{
			get { return stringCollection.Count > 0 ? stringCollection.Count - 1 : 0; }
		}

		public long UiStartPostion
		{
			get { return 0; }
		}

		public long UiEndPostion
		{
			get { return stringCollection.Count; }
		}

		/// <summary>
		/// Up to count lines from startLineNo on; fewer at the end of the file.
		/// </summary>
		public StringCollection GetLines(long startLineNo, int count)
		{
			StringCollection lines = new StringCollection();
			for (long i = Math.Max(startLineNo, 0); i < stringCollection.Count && i < startLineNo + count; i++)
			{
				lines.Add(stringCollection[(int)i]);
			}
			return lines;
		}

		public void SectionMotionUiToTask(long uiFrom, long uiTo, ref long taskFrom, ref long taskTo)
		{
			taskFrom = uiFrom;
			taskTo = uiTo;
		}

		public long FilePositionTaskToUi(long position)
		{
			return position;
		}

		public long FilePositionUiToTask(long lineNo)
		{
			return lineNo;
		}

		/// <summary>
		/// Selects the lines from..to (task positions, inclusive) to run; once any range is selected
		/// only selected lines run.
		/// </summary>
		unsafe public void AddSelection(long from, long to)
		{
			CFileCodeBuffer.AddSelection(GetBuffer(), from, to);
		}

		unsafe public void ClearSelection(long from, long to)
		{
			CFileCodeBuffer.ClearSelection(GetBuffer(), from, to);
		}

		unsafe public void ClearAllSelection()
		{
			CFileCodeBuffer.ClearAllSelection(GetBuffer());
		}

		unsafe CFileCodeBuffer* GetBuffer()
		{
			if (m_pFileCodeBuffer == null)
			{
				m_pFileCodeBuffer = CFileCodeBuffer.New();
			}
			return m_pFileCodeBuffer;
		}

		unsafe void AliasDispose()
		{
			if (m_pFileCodeBuffer != null)
			{
				CFileCodeBuffer.Delete(m_pFileCodeBuffer);
				m_pFileCodeBuffer = null;
			}
			m_bIsLoad = false;
		}

		void AliasFinalize()
		{
			AliasDispose();
		}
	}
}
