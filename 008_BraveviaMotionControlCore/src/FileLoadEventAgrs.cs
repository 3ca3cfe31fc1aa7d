using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 指示文件载入事件的参数。
    /// </summary>
    public class FileLoadEventAgrs : EventArgs
    {
        /// <summary>
        /// 获取文件名。
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.FileLoadEventAgrs"/> 对象。
        /// </summary>
        /// <param name="fileName">文件名。</param>
        public FileLoadEventAgrs(string fileName)
        {
            // The name is stored as given; null and empty are not rejected.
            FileName = fileName;
        }
    }
}
