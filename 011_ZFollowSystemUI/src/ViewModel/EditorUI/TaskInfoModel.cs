/*
 * Holds the task text and the foreground and background brushes for an editor UI element, and
 * notifies WPF bindings when any of them change. Setting TaskInfo also sets GridWidth: it becomes
 * the GridLength string "0" for an empty string and "1*" for any other value, so a bound width
 * follows whether there is text. Each setter returns early on an equal value and otherwise raises
 * PropertyChanged through OnPropertyChanged.
 */
using System.ComponentModel;
using System.Windows.Media;
using ZFollowSystem;

namespace ZFollowSystemUI.ViewModel.EditorUI
{
      public class TaskInfoModel : INotifyPropertyChanged
      {
            private string _taskInfo;

            public TaskInfoModel()
            {
                  var c = AppMode.IsInDesignMode;
            }

            public string TaskInfo
            {
                  get { return _taskInfo; }
                  set
                  {
                        // Returning early on an equal string stops GridWidth and the TaskInfo
                        // notification from firing when the same text is assigned again.
                        if (_taskInfo == value)
                              return;

                        _taskInfo = value;
                        // Only the exact empty string gives "0". Null and whitespace give "1*".
                        // The GridWidth notification is raised before the TaskInfo notification.
                        if(value=="")                           
                              GridWidth = "0";
                        else
                              GridWidth = "1*";
                        OnPropertyChanged("TaskInfo");
                  }
            }

            public readonly SysState State = new SysState();
            private Brush _background;

            public Brush Background
            {
                  get
                  {
                        return _background;
                  }
                  set
                  {
                        // Brush does not overload ==, so this is a reference check: assigning a
                        // different brush object with the same colour still raises a notification.
                        if (_background == value)
                        {
                              return;
                        }
                        _background = value;
                        OnPropertyChanged("Background");
                  }
            }

            private Brush _foreground;

            public Brush Foreground
            {
                  get { return _foreground; }
                  set
                  {
                        if (_foreground == value)
                        {
                              return;
                        }
                        _foreground = value;
                        OnPropertyChanged("Foreground");
                  }
            }


            /// <summary>
            /// Starts at "0" and changes only when TaskInfo is set to a value different from its
            /// current one.
            /// </summary>
            private string _gridWidth = "0";

            public string GridWidth
            {
                  get { return _gridWidth; }
                  set
                  {
                        if (_gridWidth == value)
                        {
                              return;
                        }
                        _gridWidth = value;
                        OnPropertyChanged("GridWidth");
                  }
            }


            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;



            protected virtual void OnPropertyChanged(string name)
            {
                  // The local copy keeps a handler that is removed between the null check and the
                  // call from causing a null invocation.
                  var temp = PropertyChanged;
                  if (temp != null)
                  {
                        temp(this, new PropertyChangedEventArgs(name));
                  }
            }

            #endregion
      }
}
