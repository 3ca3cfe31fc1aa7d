/*
 * Writes calibration points to a text file, one point per line from each point's ToString, through
 * one shared instance whose BaseDir is joined in front of every file name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    /// <summary>
    /// 标定数据处理各步的数据文件，写在标定数据目录中，每个点一行。
    /// </summary>
    public class FileReader
    {
        #region Singleton
        /// <summary>
        /// Created once during type initialization, so Instance always returns this same object.
        /// </summary>
        private static readonly FileReader SingletonInstance = new FileReader();
        public static FileReader Instance
        {
            get { return SingletonInstance; }
        }
        #endregion Singleton

        /// <summary>
        /// 文件所在的目录，以路径分隔符结尾
        /// </summary>
        public string BaseDir { get; set; }

        /// <summary>
        /// 将数据点写入文件（覆盖原文件）
        /// </summary>
        public void Save(string file, List<CstmPoint> points)
        {
            // Plain concatenation needs BaseDir's trailing separator; an existing file is
            // overwritten, and an empty list leaves an empty file.
            File.WriteAllLines(BaseDir + file, points.Select(d => d.ToString()));
        }
    }
}
