namespace Bravevia.Motion.IDE
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;

    using Bravevia.MotionControl.Core;

    /// <summary>
    /// 抽象参数命令模型类
    /// </summary>
    public abstract class AbstractParamterCommandModel : CommandModel
    {
        /// <summary>
        /// 参数路径
        /// </summary>
        private string path = string.Empty;

        /// <summary>
        /// 是否允许界面在机床正在忙的时候执行
        /// </summary>
        private bool isAllowBusy = true;
        /// <summary>
        /// 参数节点视图
        /// </summary>
        private ParameterNodeView parameterNodeView;

        /// <summary>
        /// 获取或设置参数节点视图路径
        /// </summary>
        public string Path
        {
            // Path names the parameter node; ParameterNodeView resolves it once, on first access.
            get
            {
                return this.path;
            }

            set
            {
                // Changing Path does not rebuild a view already created from the old path.
                this.path = value;
                this.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// 获取或设置是否允许界面执行命令当系统忙时
        /// </summary>
        public bool IsAllowBusy
        {
            get
            {
                return this.isAllowBusy;
            }

            // Setting false subscribes to machine state changes and true unsubscribes; setting
            // false twice adds the handler twice.
            set
            {
                this.isAllowBusy = value;
                if (value == false)
                {
                    MCRuntime.Instance.Machine.StateChanged += this.OnMachineStateChanged;
                }
                else
                {
                    MCRuntime.Instance.Machine.StateChanged -= this.OnMachineStateChanged;
                }
                this.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// 获取参数节点视图
        /// </summary>
        protected ParameterNodeView ParameterNodeView
        {
            get
            {
                if (this.parameterNodeView == null)
                {
                    // Created lazily and cached; if Create returns null, every access retries.
                    this.parameterNodeView = ParameterNodeView.Create(this.Path);
                }

                return this.parameterNodeView;
            }
        }

        /// <summary>
        /// 命令是否可执行
        /// </summary>
        /// <param name="parameter">命令参数</param>
        /// <returns>True可执行，否则为False</returns>
        public override bool CanExecute(object parameter)
        {
            // With IsAllowBusy true only the node view must exist; otherwise the command is
            // enabled only while CanModifyParameter is true.
            return this.ParameterNodeView != null && (this.IsAllowBusy || (!this.IsAllowBusy && MCRuntime.Instance.Machine.CanModifyParameter));
        }

        /// <summary>
        /// 机床状态改变事件函数
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">机床状态改变事件参数</param>
        protected void OnMachineStateChanged(object sender, ChannelStateChangeEventArgs e)
        {
            // Re-evaluates CanExecute so bound controls follow the machine state.
            this.InvalidateRequerySuggested();
        }
    }
}
