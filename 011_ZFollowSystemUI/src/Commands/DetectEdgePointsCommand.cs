/*
 * Command object based on TaskMemoryCodeCommand that holds an edge-detection state flag. It
 * reports changes to that flag through INotifyPropertyChanged, so bound UI elements can follow it.
 * Initialize only defers to the base class.
 */
namespace ZFollowSystemUI.Commands
{
    using System.ComponentModel;
    using ZFollowSystem;
    using ZFollowSystemUI.UI.EditorUI;
    using ZFollowSystemUI.ViewModel.EditorUI;
    using Bravevia.Motion.IDE;
    using Bravevia.MotionControl.Core;

    public class DetectEdgePointsCommand : TaskMemoryCodeCommand, INotifyPropertyChanged
    {
        #region 状态管理。

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        bool _isInDetectEdgeState;

        public bool IsInDetectEdgeState
        {
            get
            {
                return _isInDetectEdgeState;
            }
            set
            {
                // Equal values are skipped, so setting true twice raises only one notification.
                if (_isInDetectEdgeState == value)
                    return;
                _isInDetectEdgeState = value;
                this.OnPropertyChanged("IsInDetectEdgeState");
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

        }

        public override bool CanExecute(object parameter)
        {

            return false;

        }

        public override void Execute(object parameter)
        {

        }

    }
}
