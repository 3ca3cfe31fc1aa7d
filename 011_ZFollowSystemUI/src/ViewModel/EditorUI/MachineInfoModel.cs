/*
 * View model for a status line that shows the current log entry, coloured by its level. Outside
 * design mode, the constructor installs MainThreadRefreshUi as ZfsComponents.RefreshUiState1, so
 * invoking that delegate triggers a refresh. The refresh is posted to the WPF dispatcher, then
 * reads LogManager's current item into Info, Background and Foreground, and each of these raises
 * PropertyChanged only when its value changes.
 */
namespace ZFollowSystemUI.ViewModel.EditorUI
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.ComponentModel;
    using Bravevia.Motion.IDE;
    using Bravevia.MotionControl.Core;
    using Bravevia.Utility;

    public class MachineInfoModel : INotifyPropertyChanged
    {
        public MachineInfoModel()
        {
            // In the designer the delegate is not installed, so the model keeps its default null
            // values.
            if (ZFollowSystem.AppMode.IsInDesignMode)
                return;


            ZfsComponents.RefreshUiState1 = this.MainThreadRefreshUi;
        }

        private string _info;

        public string Info
        {
            get
            {
                return _info;
            }
            set
            {
                if (_info == value)
                    return;
                _info = value;

                this.OnPropertyChanged("Info");
            }
        }

        private Brush _background;

        public Brush Background
        {
            get
            {
                return _background;
            }
            set
            {
                if (_background == value)
                    return;
                _background = value;

                this.OnPropertyChanged("Background");
            }
        }

        private Brush _foreground;

        public Brush Foreground
        {
            get
            {
                return _foreground;
            }
            set
            {
                if (_foreground == value)
                    return;
                _foreground = value;

                this.OnPropertyChanged("Foreground");
            }
        }

        private void MainThreadRefreshUi()
        {
            // Nothing is refreshed until the follow component is configured, and nothing happens
            // when no WPF Application exists.
            if (!ZfsComponents.ZFollowComponent.IsConfigured)
                return;


            if (Application.Current != null)
            {
                // BeginInvoke queues RefreshUi on the UI thread and returns without waiting, so
                // text and brushes are always set on the dispatcher thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(this.RefreshUi));
            }
        }

        private void RefreshUi()
        {
            LogItem item = LogManager.Instance.Current;
            if (item == null)
            {
                // With no current entry the text becomes a single space and the background is
                // cleared, while Foreground keeps its last value.
                Info = " ";
                Background = null;
                return;
            }

            // Levels other than these three leave both brushes as they were for the previous
            // entry.
            switch (item.Level)
            {
                case LogLevel.Information:
                    Background = null;
                    Foreground = Brushes.Black;
                    break;
                case LogLevel.Warning:
                    Background = Brushes.Yellow;
                    Foreground = Brushes.Black;
                    break;
                case LogLevel.Error:
                    Background = Brushes.Red;
                    Foreground = Brushes.White;
                    break;
            }
            // The text is indented by two spaces, e.g. "Ready" is shown as "  Ready".
            Info = "  " + item.Text;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
