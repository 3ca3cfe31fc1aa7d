/*
 * Represents one backup file in the parameter restore list, holding its file name and a ready-made
 * creation-time text; only FileName raises a change notice.
 */
namespace Bravevia.Motion.IDE
{
    using Bravevia.Utility;

    /// <summary>
    /// 参数回滚视图数据源（用于参数备份，恢复的列表）
    /// </summary>
    public class ParameterRevertView : ModelBase
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        private string fileName;

        /// <summary>
        /// 属性：文件名称
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
                this.OnPropertyChanged(@"FileName");
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
    }
}
