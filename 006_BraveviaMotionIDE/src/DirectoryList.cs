/*
 * Holds the view model for a browsable list of NC files rooted at one folder. The constructor
 * chooses and creates the root folder, starts a FileWatcher whose FileSystemInfos collection the
 * view binds to, and then registers the commands. The view pushes its multi-selection into
 * SelectedItems, and each command and the double-click handler act on that shared selection,
 * usually on its first item only. Folder entries are opened by rebuilding the watcher on the
 * chosen path. File entries are copied, deleted, renamed, opened in Notepad, passed to the array
 * machining dialog or loaded as a task.
 */
namespace Bravevia.Motion.IDE
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using Bravevia.Utility;

    /// <summary>
    /// 目录文件列表界面模型
    /// </summary>
    public class DirectoryList : ModelBase
    {
        /// <summary>
        /// 根目录文件
        /// </summary>
        public static string RootDirectoryFolder = @"D:\NcFiles";

        /// <summary>
        /// 目录文件列表界面模型实例对象
        /// </summary>
        static DirectoryList instance;

        /// <summary>
        /// 系统扩充文件监视器
        /// </summary>
        readonly FileWatcher fileWatcher;

        /// <summary>
        /// 被选择的系统扩充文件列表
        /// </summary>
        protected readonly ObservableCollection<NcFileInfoModel> selectedItems = new ObservableCollection<NcFileInfoModel>();

        /// <summary>
        /// Initializes a new instance of the DirectoryList class.
        /// </summary>    
        public DirectoryList()
        {
            try
            {
                // When the drive of the default root is missing, for example on a machine without
                // D:, the root falls back to "NcFiles" appended directly to the application's base
                // directory.
                if (!Directory.Exists(Path.GetPathRoot(RootDirectoryFolder)))
                {
                    RootDirectoryFolder = AppDomain.CurrentDomain.BaseDirectory + "NcFiles";
                }

                // Has no effect when the folder already exists. It makes sure the watcher is
                // pointed at a real folder.
                Directory.CreateDirectory(RootDirectoryFolder);
                this.fileWatcher = new FileWatcher { Path = RootDirectoryFolder, EnableRaisingEvents = true };
                // The flag is false for the root folder. Double-click passes true only for folders
                // other than the root.
                this.fileWatcher.BuildDirectory(RootDirectoryFolder, false);

                this.CommandRegister();
            }
            catch (Exception e)
            {
                // The first failing step skips the rest. This can leave fileWatcher null, which
                // makes FileSystemInfos return null, or leave the commands unregistered.
                MessageBox.Show(Properties.Resources.MC_DiskError + e.Message);
            }
        }

        /// <summary>
        /// 得到目录文件列表界面模型实例对象
        /// </summary>
        public static DirectoryList Instance
        {
            get
            {
                // Lazily created on first access. Any change to RootDirectoryFolder must happen
                // before this point to affect the chosen root.
                if (instance == null)
                {
                    instance = new DirectoryList();
                }

                return instance;
            }
        }

        /// <summary>
        /// 注册命令
        /// </summary>
        protected virtual void CommandRegister()
        {
            // New is always enabled. Delete and Rename need any selection. Edit and Array need the
            // first selected item to be a file.
            this.NewCommand = new DelegateCommand((o) => this.New(), (p) => true);
            this.DeleteCommand = new DelegateCommand((o) => this.Delete(), (p) => this.selectedItems.Count != 0);
            this.EditCommand = new DelegateCommand((o) => this.Edit(), (p) => this.IsFileSelected);
            this.RenameCommand = new DelegateCommand((o) => this.Rename(), (p) => this.selectedItems.Count != 0);
            this.ArrayCommand = new DelegateCommand((o) => this.Array(), (p) => this.IsFileSelected);
        }

        /// <summary>
        /// 被选择的文件系统信息
        /// </summary>
        public object SelectedItems
        {
            get
            {
                return this.selectedItems;
            }

            set
            {
                // Accepts only an ObservableCollection<object>, as a multi-select binding
                // supplies. Any other value just clears the selection. Items that are not
                // NcFileInfoModel are added as null.
                ObservableCollection<object> obj = value as ObservableCollection<object>;
                this.selectedItems.Clear();

                if (obj != null)
                {
                    foreach (var o in obj)
                    {
                        this.selectedItems.Add(o as NcFileInfoModel);
                    }

                    // IsFileSelected is re-raised only when a collection was supplied. A cleared
                    // selection from another value raises no notification.
                    this.OnPropertyChanged("IsFileSelected");
                }
            }
        }

        /// <summary>
        /// 所有的文件系统信息
        /// </summary>
        public virtual ObservableCollection<NcFileInfoModel> FileSystemInfos
        {
            get
            {
                // The watcher is null only if the constructor failed before creating it.
                if (this.fileWatcher == null)
                {
                    return null;
                }

                return this.fileWatcher.FileSystemInfos;
            }
        }

        /// <summary>
        /// 界面上的文件是否被选择
        /// </summary>
        public bool IsFileSelected
        {
            get
            {
                if (this.selectedItems == null)
                {
                    return false;
                }

                if (this.selectedItems.Count == 0)
                {
                    return false;
                }

                // Only the first selected item decides the result. A mixed selection counts as a
                // file selection when a file comes first.
                if (this.selectedItems[0].NcFileInfoType == FileType.File)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// 新建命令
        /// </summary>
        public ICommand NewCommand { get; set; }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>
        /// 编辑命令
        /// </summary>
        public ICommand EditCommand { get; set; }

        /// <summary>
        /// 重命名命令
        /// </summary>
        public ICommand RenameCommand { get; set; }

        /// <summary>
        /// 阵列加工命令
        /// </summary>
        public ICommand ArrayCommand { get; set; }

        /// <summary>
        /// 新建文件
        /// </summary>
        public void New()
        {
            try
            {
                if (this.IsFileSelected)
                {
                    // The copy goes next to the source and is numbered from 1. For example,
                    // part.nc tries part1.nc, then part2.nc, and takes the first name not on disk.
                    // The extension is always .nc, whatever the source's extension is.
                    string directoryName = Path.GetDirectoryName(this.selectedItems[0].FullName);
                    string sourcePath = this.selectedItems[0].FullName;
                    string sourceFileName = Path.GetFileNameWithoutExtension(sourcePath);
                    string destinationPath;

                    int num = 1;
                    for (; ; num++)
                    {
                        destinationPath = directoryName + "\\" + sourceFileName + num.ToString(CultureInfo.CurrentCulture) + ".nc";

                        if (!File.Exists(destinationPath))
                        {
                            break;
                        }
                    }

                    File.Copy(sourcePath, destinationPath);
                }
                else
                {
                    // With no file selected, including when a folder is selected, a new default
                    // file is created instead.
                    this.CreateFileWithoutSelected();
                }
            }
            catch (Exception e)
            {
                // Any copy or creation error is reported with its exception message rather than
                // propagated.
                Log.BoxEvent("p.directoryListView.New", LogLevel.Error, e.Message);
            }
        }

        /// <summary>
        /// 文件未被选择的情况下，创建文件
        /// </summary>
        protected virtual void CreateFileWithoutSelected()
        {
            // Adds a separator only when the watcher path lacks a trailing backslash, so
            // "D:\NcFiles" yields "D:\NcFiles\Untitle".
            string sourcePath = this.fileWatcher.Path + (this.fileWatcher.Path.EndsWith("\\") ? "Untitle" : "\\Untitle");

            int num = 1;
            for (; ;)
            {
                string dest = sourcePath + num.ToString() + ".nc";
                if (!File.Exists(dest))
                {
                    // Creates the first free file from Untitle1.nc upward, with the single line
                    // "G00" as content.
                    File.AppendAllText(dest, "G00");

                    break;
                }

                num++;
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void Delete()
        {
            try
            {
                if (this.selectedItems.Count == 0)
                {
                    return;
                }

                // 判断是否删除
                MessageBoxResult messageBoxResult = MCMessageBox.Show(
                    Properties.Resources.MC_DeleteFile + "\n" + Properties.Resources.MC_MakeSure,
                    Properties.Resources.MC_Clew,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.None,
                    MessageBoxResult.None,
                    MessageBoxOptions.None);
                // Closing or cancelling the confirmation leaves every selected item in place.
                if (messageBoxResult != MessageBoxResult.OK)
                {
                    return;
                }

                // Items are deleted in selection order. Directory.Delete without the recursive
                // flag throws on a non-empty folder. The catch then skips the remaining items
                // while earlier deletions stay done.
                foreach (var selectedItem in this.selectedItems)
                {
                    if (selectedItem.NcFileInfoType == FileType.File)
                    {
                        File.Delete(selectedItem.FullName);
                    }
                    else
                    {
                        Directory.Delete(selectedItem.FullName);
                    }
                }
            }
            catch
            {
                // Reports a generic failure message only. The exception text is not included here.
                Log.BoxEvent("p.directoryListView.Delete", LogLevel.Error, Properties.Resources.Log_OperateFailed);
            }
        }

        /// <summary>
        /// 编辑文件
        /// </summary>
        public void Edit()
        {
            try
            {
                // 打开、关闭文件，捕获文件是否被占用的异常
                using (new FileStream(this.selectedItems[0].FullName, FileMode.Open))
                {
                }

                Process.Start("notepad.exe", this.selectedItems[0].FullName);
            }
            catch (Exception e)
            {
                Log.BoxEvent("p.directoryListView.Operate", LogLevel.Error, Properties.Resources.Log_OperateFailed + e.Message);
            }
        }

        /// <summary>
        /// 重命名
        /// </summary>
        public void Rename()
        {
            // The dialog is prefilled with the name without its extension. Only a true dialog
            // result continues.
            string oldName = Path.GetFileNameWithoutExtension(this.selectedItems[0].Name);
            string newName = string.Empty;
            Nullable<bool> messageBoxresult = MCMessageBox.ShowString(
                MCApplicationHelper.GetActiveWindow(Application.Current),
                Properties.Resources.MC_InputFileName,
                Properties.Resources.MC_FileName,
                oldName,
                out newName,
                null,
                string.Empty);
            if (messageBoxresult.HasValue && messageBoxresult.Value)
            {
                try
                {
                    // A blank name or an unchanged name is ignored silently.
                    if (string.IsNullOrWhiteSpace(newName) || newName == oldName)
                    {
                        return;
                    }

                    if (this.selectedItems[0].NcFileInfoType == FileType.Folder)
                    {
                        DirectoryInfo d = new DirectoryInfo(this.selectedItems[0].FullName);
                        // A folder is moved to a sibling path under its parent. A file keeps its
                        // original extension, so renaming part.nc to "cut" gives cut.nc. Root
                        // entries match neither branch and are left unchanged.
                        d.MoveTo(d.Parent.FullName + "\\" + newName);
                    }
                    else if (this.selectedItems[0].NcFileInfoType == FileType.File)
                    {
                        FileInfo d = new FileInfo(this.selectedItems[0].FullName);
                        d.MoveTo(d.Directory.FullName + "\\" + newName + d.Extension);
                    }
                }
                catch (Exception e)
                {
                    // A failed move, such as when the target name already exists, is shown to the
                    // user together with the exception message.
                    Log.ShowEvent("p.directoryListView.Rename", LogLevel.Error, Properties.Resources.Log_RepeatBaptizeFailed + e.Message);
                }
            }
        }

        /// <summary>
        /// 阵列加工
        /// </summary>
        public void Array()
        {
            // When called directly this checks only for some selection. The file-only rule is
            // enforced by the command's can-execute predicate.
            if (this.selectedItems.Count == 0)
            {
                return;
            }

            ArrayMachiningControl arrayMachiningControl = new ArrayMachiningControl(this.selectedItems[0].FullName);
            arrayMachiningControl.Show(MCApplicationHelper.GetActiveWindow(Application.Current), Properties.Resources.Log_ArrayTask);
        }

        /// <summary>
        /// 列表双击事件
        /// </summary>
        public virtual void OnMouseDoubleClick()
        {
            if (this.selectedItems.Count == 0)
            {
                return;
            }

            // Root and Folder entries open in the list itself. The flag passed is true unless the
            // target is the root folder. Other entries go to the file handler.
            if (this.selectedItems[0].NcFileInfoType == FileType.Root || this.selectedItems[0].NcFileInfoType == FileType.Folder)
            {
                this.fileWatcher.BuildDirectory(this.selectedItems[0].FullName, RootDirectoryFolder != this.selectedItems[0].FullName);

                return;
            }

            this.FileDoubleClick();
        }

        /// <summary>
        /// 双击文件
        /// </summary>
        protected virtual void FileDoubleClick()
        {
            // The file path is handed to the shared TaskLoadFile command only when it can execute.
            // Otherwise an error is logged and nothing is loaded.
            if (MCCommands.TaskLoadFile.CanExecute(this.selectedItems[0].FullName))
            {
                MCCommands.TaskLoadFile.Execute(this.selectedItems[0].FullName);

                return;
            }
            
            Log.ShowEvent("s.system.busing", LogLevel.Error, Properties.Resources.Log_ErrorOper);
        }
    }
}
