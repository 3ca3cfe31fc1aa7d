namespace ZFollowSystem
{
    /// <summary>
    /// 随动系统使用的目录。每个目录都以路径分隔符结尾，使用者直接在其后接文件名。
    /// </summary>
    public class DirDef
    {
        /// <summary>
        /// 程序目录
        /// </summary>
        public string CurAppDir { get; set; }

        /// <summary>
        /// 标定数据目录
        /// </summary>
        public string SampleDataDir { get; set; }
    }
}
