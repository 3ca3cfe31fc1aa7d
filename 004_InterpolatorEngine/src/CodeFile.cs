using System;
using System.Linq;
using System.Collections.Specialized;

namespace InterpolatorEngine
{
	/// <summary>
	/// Code file.
	/// </summary>
	public partial class CodeFile : IDisposable
	{
		/// <summary>
		/// Code file buffer data
		/// </summary>
		unsafe CFileCodeBuffer* m_pFileCodeBuffer;

		/// <summary>
		/// Holds the text lines of the part program; Reset empties it while the native buffer
		/// pointer is left as it is.
		/// </summary>
		StringCollection stringCollection;

		bool m_bIsLoad;


		/// <summary>
		/// Starts with no native buffer and not loaded, so GetFileCodeBuffer returns null until
		/// something assigns the pointer.
		/// </summary>
		unsafe public CodeFile()
		{
			m_pFileCodeBuffer = null;
			stringCollection = new StringCollection();
			m_bIsLoad = false;
		}

		#region IDisposable Members
		/// <summary>
		/// Lets the release path catch access violations raised by native code instead of tearing
		/// down the process.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool t)
		{
			// True only when called from Dispose; any other caller takes the finalizer path.
			if (t)
			{
				this.AliasDispose();
			}
			else
			{
				this.AliasFinalize();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			// Dispose(true) has already run the release, so the finalizer must not run it a second
			// time.
			System.GC.SuppressFinalize(this);
		}
		#endregion

		
		/// <summary>
		/// Sections the motion task to UI.
		/// </summary>
		/// <param name="taskFrom">Task from.</param>
		/// <param name="taskTo">Task to.</param>
		/// <param name="uiFrom">User interface from.</param>
		/// <param name="uiTo">User interface to.</param>
		public void SectionMotionTaskToUi(long taskFrom, long taskTo, ref long uiFrom, ref long uiTo)
		{
			// Task and UI section numbers are the same, so the pair is copied through unchanged.
			uiFrom = taskFrom;
			uiTo = taskTo;
		}
		
		/// <summary>
		/// Command execute.
		/// </summary>
		/// <returns>The execute.</returns>
		/// <param name="command">Command.</param>
		public string CommandExecute(string command)
		{
			return string.Empty;
		}

		public bool IsLoad
		{
			get
			{
				return m_bIsLoad;
			}
		}


		/// <summary>
		/// Gets the file code buffer.
		/// </summary>
		/// <returns>The file code buffer.</returns>
		unsafe internal CFileCodeBuffer* GetFileCodeBuffer()
		{
			// Null until a buffer is attached; callers must check before dereferencing.
			return m_pFileCodeBuffer;
		}


		/// <summary>
		/// Reset this instance.
		/// </summary>
		internal void Reset()
		{
			stringCollection.Clear();
		}
		
	}
}
