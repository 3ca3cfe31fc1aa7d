namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 工件坐标系。
    /// </summary>
    public interface ICoor
    {
        /// <summary>
        /// 当前工件坐标系。
        /// </summary>
        WorkcoorType WorkcoorType { get; set; }

        /// <summary>
        /// 获取指定轴的公共偏置。
        /// </summary>
        double GetPublicOffset(int index);

        /// <summary>
        /// 获取指定工件坐标系各轴的偏置。
        /// </summary>
        double[] GetWorkcoorOffset(WorkcoorType workcoorType);

        /// <summary>
        /// 设置指定轴当前工件坐标系的偏置。
        /// </summary>
        void SetWorkcoorOffset(int index, double value);

        /// <summary>
        /// 当前机床坐标在指定工件坐标系下的值。
        /// </summary>
        double[] MachCoorToWorkCoor(WorkcoorType workcoorType);

        /// <summary>
        /// 工件坐标转换为机床坐标。
        /// </summary>
        double[] WorkCoorToMachCoor(double[] workCoor);
    }

    /// <summary>
    /// 工件坐标偏置的宿主。
    /// </summary>
    public interface ICoorHost
    {
    }

    /// <summary>
    /// 工件坐标系的软限位。
    /// </summary>
    public interface IWorkcoorLimit
    {
        /// <summary>
        /// 指定轴是否检查限位。
        /// </summary>
        bool GetIsCheckedLimit(int index);

        /// <summary>
        /// 指定轴的下限。
        /// </summary>
        double GetLowerLimit(int index);

        /// <summary>
        /// 指定轴的上限。
        /// </summary>
        double GetUpperLimit(int index);
    }

    /// <summary>
    /// 坐标偏置。
    /// </summary>
    public interface ICoorOffset
    {
        /// <summary>
        /// 获取指定轴的偏置。
        /// </summary>
        double GetOffset(int index);
    }

    /// <summary>
    /// G 代码工件坐标偏置（G54~G59）。
    /// </summary>
    public interface IGCoorOffset : ICoorOffset
    {
        /// <summary>
        /// 获取指定轴在指定工件坐标系下的偏置。
        /// </summary>
        double GetOffset(int index, WorkcoorType workcoorType);

        /// <summary>
        /// 设置指定轴当前工件坐标系的偏置。
        /// </summary>
        void SetOffset(int index, double value);
    }
}
