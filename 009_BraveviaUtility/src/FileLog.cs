/*
 * Records log items in two places. Each CreateItem stores the item in a fixed-size in-memory ring
 * buffer that keeps the newest entries; writeable items are also queued for a background thread
 * that appends them to a file. A single lock object guards the buffer, the queue, the thread
 * reference and the stop flag. Monitor.Pulse wakes the writer when items arrive or a stop is
 * requested. After a stop or abort, the next writeable item starts a new writer thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Bravevia.Utility
{
    /// <summary>
    /// 日志设置
    /// </summary>
    public static class LogSetting
    {
        /// <summary>
        /// Defaults to "system.log" in the application's base directory.
        /// </summary>
        private static string fullLogFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system.log");

        /// <summary>
        /// 日志文件的完整路径
        /// </summary>
        public static string FullLogFileName
        {
            get { return fullLogFileName; }
        }
    }

    /// <summary>
    /// 日志文件：日志项先放入内存缓冲区，需要写入的由文件线程追加到日志文件。
    /// </summary>
    public class FileLog
    {
        /// <summary>
        /// 内存缓冲区中保留的日志项数
        /// </summary>
        private const int BufferSize = 1000;

        private readonly string fileName;
        /// <summary>
        /// Holds the most recent BufferSize items for GetBuffer, whether or not they are written to
        /// file.
        /// </summary>
        private readonly RingBuffer<LogItem> buffer = new RingBuffer<LogItem>(BufferSize);
        /// <summary>
        /// Items waiting for the writer thread; it is drained as a whole batch on each wake-up.
        /// </summary>
        private readonly Queue<LogItem> fileQueue = new Queue<LogItem>();
        private readonly object sync = new object();
        private Thread fileThread;
        /// <summary>
        /// Set by StopFileThread and read by the writer under the lock; StartFileThread clears it.
        /// </summary>
        private bool stopping;

        public FileLog(string fileName)
        {
            this.fileName = fileName;
            StartFileThread();
        }

        /// <summary>
        /// 生成日志项，放入缓冲区；isWriteable 时写入日志文件
        /// </summary>
        public LogItem CreateItem(bool isWriteable, string source, LogLevel level, string text, LogState state, LogAppearLevel appear)
        {
            LogItem item = new LogItem
            {
                Time = DateTime.Now,
                Source = source,
                Level = level,
                Text = text,
                State = state,
                Appear = appear
            };
            // The buffer and queue are shared with the writer thread and with other callers, so
            // both are changed only under the lock.
            lock (sync)
            {
                // 缓冲区满时丢弃最旧的日志项
                if (buffer.IsFull)
                {
                    // Reading removes the oldest entry to make room, so with 1000 items held the
                    // 1001st evicts the first.
                    LogItem oldest;
                    buffer.Read(out oldest);
                }
                buffer.Write(item);
                if (isWriteable)
                {
                    // 关闭后的日志在下次写入时重新打开
                    if (fileThread == null)
                        StartFileThread();
                    fileQueue.Enqueue(item);
                    // Wakes the writer if it is blocked in Monitor.Wait on the empty queue.
                    Monitor.Pulse(sync);
                }
            }
            return item;
        }

        /// <summary>
        /// 获取缓冲区中的日志项（由旧到新）
        /// </summary>
        public IEnumerable<LogItem> GetBuffer()
        {
            lock (sync)
            {
                return buffer.Data;
            }
        }

        /// <summary>
        /// 删除日志文件，之后的日志写入新的文件
        /// </summary>
        public void Delete()
        {
            lock (sync)
            {
                // Pending items are dropped before the file is removed; a batch the writer has
                // already taken can still recreate the file, because it opens the file in append
                // mode.
                fileQueue.Clear();
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
        }

        /// <summary>
        /// 写完已有的日志后停止文件线程
        /// </summary>
        public void StopFileThread()
        {
            Thread thread;
            lock (sync)
            {
                thread = fileThread;
                if (thread == null) return;
                stopping = true;
                Monitor.Pulse(sync);
            }
            // Join is done outside the lock, because the writer needs the lock to see the stop
            // flag and exit.
            thread.Join();
        }

        /// <summary>
        /// 立即终止文件线程，未写入的日志丢弃
        /// </summary>
        public void Abort()
        {
            Thread thread;
            lock (sync)
            {
                thread = fileThread;
                // The reference is cleared under the lock so that the next writeable CreateItem
                // starts a new thread.
                fileThread = null;
                fileQueue.Clear();
            }
            if (thread != null)
                thread.Abort();
        }

        /// <summary>
        /// Called from the constructor and from CreateItem while the lock is held; a background
        /// thread does not keep the process alive.
        /// </summary>
        private void StartFileThread()
        {
            stopping = false;
            fileThread = new Thread(WriteFile);
            fileThread.IsBackground = true;
            fileThread.Name = "FileLog";
            fileThread.Start();
        }

        private void WriteFile()
        {
            while (true)
            {
                LogItem[] items;
                bool stop;
                lock (sync)
                {
                    // The loop guards against spurious wake-ups, and the writer waits only while
                    // there is nothing to write and no stop request.
                    while (fileQueue.Count == 0 && !stopping)
                        Monitor.Wait(sync);
                    items = fileQueue.ToArray();
                    fileQueue.Clear();
                    stop = stopping;
                    if (stop)
                        fileThread = null;
                }
                // File work happens outside the lock, so logging callers are not blocked by disk
                // I/O.
                if (items.Length > 0)
                {
                    try
                    {
                        string directory = Path.GetDirectoryName(fileName);
                        if (!string.IsNullOrEmpty(directory))
                            Directory.CreateDirectory(directory);
                        // The file is opened per batch in append mode and closed at once, so
                        // Delete can remove it between batches.
                        using (StreamWriter writer = new StreamWriter(fileName, true))
                        {
                            foreach (LogItem item in items)
                                writer.WriteLine(item.ToString());
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
                // Items that arrived together with the stop request have already been written in
                // this final batch.
                if (stop) return;
            }
        }
    }
}
