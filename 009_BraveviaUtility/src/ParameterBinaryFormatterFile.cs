/*
 * Stores a whole parameter category dictionary as one binary-serialized object in the file named
 * by the base class.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Bravevia.Utility
{
    /// <summary>
    /// 以 BinaryFormatter 序列化整个分类字典的参数文件。
    /// </summary>
    public class ParameterBinaryFormatterFile : AbstractParameterFile
    {
        public ParameterBinaryFormatterFile(string fileName)
            : base(fileName)
        {
        }

        public override void Save(ParameterCategoryDictionary parameterCategoryDictionary)
        {
            // FileMode.Create replaces any existing file, so each save rewrites the whole
            // dictionary.
            using (FileStream file = new FileStream(this.FileName, FileMode.Create))
            {
                new BinaryFormatter().Serialize(file, parameterCategoryDictionary);
            }
        }

        public override ParameterCategoryDictionary Load()
        {
            // A missing file yields null; a file whose content is not a
            // ParameterCategoryDictionary also yields null because of the as cast.
            if (!this.Exists()) return null;
            using (FileStream file = new FileStream(this.FileName, FileMode.Open))
            {
                return new BinaryFormatter().Deserialize(file) as ParameterCategoryDictionary;
            }
        }
    }
}
