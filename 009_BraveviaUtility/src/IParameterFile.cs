/*
 * Saves and loads a ParameterCategoryDictionary in a named file, with an existence check and
 * backup and restore to another file name.
 */
namespace Bravevia.Utility
{
    public interface IParameterFile
    {
        string FileName { get; set; }
        bool Exists();
        void Backup(string fileNameBackup);
        void Restore(string fileNameRestore);
        void Save(ParameterCategoryDictionary parameterCategoryDictionary);
        ParameterCategoryDictionary Load();
    }
}
