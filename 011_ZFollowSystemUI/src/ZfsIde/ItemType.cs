namespace ZFollowSystemUI.ZfsIde
{
    /// <summary>
    /// 参数列表行的类型：标题行（ParameterList 记为 Header，UIItems 按 Label 分组，二者同值）或参数行
    /// </summary>
    public enum ItemType
    {
        Header,
        Label = Header,
        Normal,
    }
}
