/*
 * Base class for a parameter file. It keeps the file path, checks whether the file exists, and
 * backs up or restores the file by copying the whole file. Subclasses supply Save and Load.
 */
using System.IO;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数文件基类：文件名、存在判断、备份与还原。
    /// </summary>
    public abstract class AbstractParameterFile : IParameterFile
    {
        protected AbstractParameterFile(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; set; }

        public bool Exists()
        {
            return File.Exists(this.FileName);
        }

        /// <summary>
        /// 将参数文件复制到备份文件；参数文件还不存在时没有可备份的内容
        /// </summary>
        public void Backup(string fileNameBackup)
        {
            // When the parameter file is missing, nothing is copied and any existing backup file
            // is left untouched.
            if (Exists())
                File.Copy(this.FileName, fileNameBackup, true);
        }

        /// <summary>
        /// 用备份文件覆盖参数文件
        /// </summary>
        public void Restore(string fileNameRestore)
        {
            // The copy overwrites the parameter file. If the restore file does not exist,
            // File.Copy throws FileNotFoundException.
            File.Copy(fileNameRestore, this.FileName, true);
        }

        public abstract void Save(ParameterCategoryDictionary parameterCategoryDictionary);

        public abstract ParameterCategoryDictionary Load();
    }
}
