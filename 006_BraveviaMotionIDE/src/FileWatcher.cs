/*
 * Keeps an observable listing of one directory's subfolders and extension-filtered files in step
 * with the file system. BuildDirectory clears the list, points the inherited Path at the
 * directory, and fills it with an optional parent entry, then folders, then matching files. After
 * that, the watcher's Created, Deleted, Renamed and Changed events add, remove or patch single
 * entries. FileSystemWatcher raises these events on worker threads, so each list update is
 * marshalled to the UI thread with Dispatcher.Invoke, where bindings to FileSystemInfos can
 * observe it. Entries are matched by their Name alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using Bravevia.Motion.IDE.Properties;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// FileWatcher.
    /// </summary>
    [IODescription("FileSystemWatcherDesc")]
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class FileWatcher : FileSystemWatcher
    {
        private readonly ObservableCollection<NcFileInfoModel> fileSystemInfos;
        public ObservableCollection<NcFileInfoModel> FileSystemInfos
        {
            get { return fileSystemInfos; }
        }
        /// <summary>
        /// Holds the alternating description and pattern entries of an open-file dialog filter
        /// string; only the odd indices (patterns) are read.
        /// </summary>
        public List<string> FileFilterList { get; set; }
        public FileWatcher()
        {
            // LastWrite is not in this filter. Changed fires for size and last-access changes, and
            // OnChanged uses them to refresh the write time and length.
            NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastAccess;
            Created += OnCreated;
            Deleted += OnDeleted;
            Renamed += OnRenamed;
            Changed += OnChanged;

            FileFilterList = Resources.PropOpenFile_Filter.Split('|').ToList();
            fileSystemInfos = new ObservableCollection<NcFileInfoModel>();
        }
        private void OnCreated(object o, FileSystemEventArgs e)
        {
            NcFileInfoModel ncFileInfo;
            string path = e.FullPath;
            // The entry may already be gone by the time the event is handled; in that case nothing
            // is added.
            if (!Directory.Exists(path) && !File.Exists(path))
            {
                return;
            }
            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                // The check uses exact equality, so only an item carrying precisely this flag set
                // is skipped. One that is also archived, for example, is still listed.
                if (dirInfo.Attributes == (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory))
                {
                    return;
                }
                ncFileInfo = GetNcFileInfo(dirInfo);
            }
            else
            {
                var fileInfo = new FileInfo(path);
                // Unlike folders, new files must also have a listed extension.
                if (fileInfo.Attributes == (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System) || !IsListedExtension(path))
                {
                    return;
                }
                ncFileInfo = GetNcFileInfo(fileInfo);
            }
            Action action = () =>
            {
                // New entries are appended at the end, not placed among the folders or in sorted
                // order.
                FileSystemInfos.Add(ncFileInfo);
            };
            Application.Current.Dispatcher.Invoke(action);
        }
        private void OnDeleted(object o, FileSystemEventArgs e)
        {
            // The lookup runs on the watcher thread; only the removal at the found index is queued
            // to the UI thread.
            int index = GetIndexByName(e.Name);
            Action action = null;
            if (index != -1)
            {
                action = () =>
                {
                    FileSystemInfos.RemoveAt(index);
                };
            }
            if (action != null)
                Application.Current.Dispatcher.Invoke(action);
        }
        private void OnRenamed(object o, FileSystemEventArgs e)
        {
            var renamed = (RenamedEventArgs)e;
            Action action = () =>
            {
                int index = GetIndexByName(renamed.OldName);
                if (index == -1)
                {
                    return;
                }
                // The model is patched in place rather than replaced.
                FileSystemInfos[index].Name = renamed.Name;
                FileSystemInfos[index].FullName = renamed.FullPath;
            };
            Application.Current.Dispatcher.Invoke(action);
        }
        private void OnChanged(object o, FileSystemEventArgs e)
        {
            Action action = () =>
            {
                int index = GetIndexByName(e.Name);
                if (index == -1)
                {
                    return;
                }
                // Folder models carry no Length, so only their write time is refreshed.
                if (FileSystemInfos[index].NcFileInfoType == FileType.Folder)
                {
                    var dirInfo = new DirectoryInfo(e.FullPath);
                    FileSystemInfos[index].LastTime = dirInfo.LastWriteTime;
                    return;
                }
                var fileInfo = new FileInfo(e.FullPath);
                // A file deleted right after the change is left untouched here; OnDeleted removes
                // it.
                if (!fileInfo.Exists)
                {
                    return;
                }
                FileSystemInfos[index].LastTime = fileInfo.LastWriteTime;
                FileSystemInfos[index].Length = fileInfo.Length;
            };
            Application.Current.Dispatcher.Invoke(action);
        }
        public void BuildDirectory(string directory, bool isSub)
        {
            if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
            {
                return;
            }
            FileSystemInfos.Clear();
            Path = directory;
            if (isSub)
            {
                var model = new NcFileInfoModel();
                // GetParent returns null for a drive root, in which case the parent entry keeps an
                // unset FullName.
                if (Directory.GetParent(directory) != null)
                {
                    model.FullName = Directory.GetParent(directory).FullName;
                }
                // The Root entry is added first so the parent link heads the list. It has no Name,
                // so GetIndexByName never matches it for an event with a non-null name.
                model.NcFileInfoType = FileType.Root;
                FileSystemInfos.Add(model);
            }
            var info = new DirectoryInfo(directory);
            DirectoryInfo[] dirInfos = info.GetDirectories();
            foreach (DirectoryInfo dirInfo in dirInfos)
            {
                if (dirInfo.Attributes == (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Directory))
                {
                    continue;
                }
                FileSystemInfos.Add(GetNcFileInfo(dirInfo));
            }
            FileInfo[] fileInfos = info.GetFiles();
            var extFilter = new List<string>();
            // Rebuilds the extension list on each call. Example: a pattern entry "*.abc;*.xyz"
            // splits on "*" and ";*" into ".abc" and ".xyz", and empty pieces are dropped.
            for (int i = 1; i < FileFilterList.Count; i += 2)
            {
                var exts = FileFilterList[i].Split(new[] { "*", ";*" }, StringSplitOptions.RemoveEmptyEntries);
                extFilter.AddRange(exts);
            }
            foreach (FileInfo fileInfo in fileInfos)
            {
                if (fileInfo.Attributes ==
                    (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System))
                {
                    continue;
                }
                NcFileInfoModel model = GetNcFileInfo(fileInfo);
                // The file's extension is lowercased but the patterns are not, so a pattern must
                // be lowercase to match.
                if (!extFilter.Contains(System.IO.Path.GetExtension(model.FullName).ToLower()))
                {
                    continue;
                }
                FileSystemInfos.Add(model);
            }

        }
        private NcFileInfoModel GetNcFileInfo(FileInfo fileInfo)
        {
            return new NcFileInfoModel
            {
                Length = fileInfo.Length,
                Name = fileInfo.Name,
                NcFileInfoType = FileType.File,
                LastTime = fileInfo.LastWriteTime,
                FullName = fileInfo.FullName
            };
        }
        private NcFileInfoModel GetNcFileInfo(DirectoryInfo dirInfo)
        {
            return new NcFileInfoModel
            {
                NcFileInfoType = FileType.Folder,
                Name = dirInfo.Name,
                LastTime = dirInfo.LastWriteTime,
                FullName = dirInfo.FullName
            };
        }
        private bool IsListedExtension(string fullName)
        {
            string ext = System.IO.Path.GetExtension(fullName).ToLower();
            for (int i = 1; i < FileFilterList.Count; i += 2)
            {
                // Uses the same pattern parsing as BuildDirectory, evaluated per call for one
                // path.
                if (FileFilterList[i].Split(new[] { "*", ";*" }, StringSplitOptions.RemoveEmptyEntries).Contains(ext))
                {
                    return true;
                }
            }
            return false;
        }
        private int GetIndexByName(string fileName)
        {
            for (int i = 0; i < FileSystemInfos.Count; i++)
            {
                // Uses an ordinal, case-sensitive comparison; the first entry with this name wins.
                if (FileSystemInfos[i].Name == fileName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
