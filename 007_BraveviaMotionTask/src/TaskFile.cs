/*
 * Wraps an internal code file, exposing its name, load state and start and end positions, and
 * forwarding line reads, task-to-UI and UI-to-task position conversions and command execution to
 * it. Initialize registers live state parameters under Name, so Name must be set first. FileName,
 * IsLoad and the end positions fall back to null, false or 0 when no code file is attached.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Specialized;
using Bravevia.MotionControl.Core;
using InterpolatorEngine;
using Bravevia.Utility;

namespace Bravevia.Motion.Task
{
    public class TaskFile : ITaskFile
    {
        /// <summary>
        /// Internal, so code elsewhere in the assembly sets it; null means no file is attached.
        /// </summary>
        internal CodeFile codeFile;
        public TaskFile() { }
        public TaskFile(string name) { Name = name; }
        public string Name { get; set; }
        public void Initialize()
        {

            // Name becomes the category key, so set it before calling Initialize.
            ParameterCategoryNode temp = MCRuntime.Instance.DataManager.State.Create(Name);
            // Each lambda runs on every read, so the parameters follow whatever codeFile holds at
            // that moment.
            temp.CreateParamterNode<long>("UiEndPostion", () => UiEndPostion);
            temp.CreateParamterNode<long>("TaskEndPostion", ParameterUnit.Micrometer, () => TaskEndPostion);
            temp.CreateParamterNode<bool>("IsLoad", () => IsLoad);
            // Substitutes an empty string when no file is attached, so this parameter never yields
            // null.
            temp.CreateRefParamterNode<string>("FullFileName", () => (FileName ?? string.Empty));
        }
        public string FileName { get { if (codeFile != null) return codeFile.FileName; else return null; } }
        public bool IsLoad { get { return codeFile != null ? codeFile.IsLoad : false; } }
        public object data { get { return codeFile; } }
        public long TaskStartPostion { get { return codeFile.TaskStartPostion; } }
        public long UiStartPostion { get { return codeFile.UiStartPostion; } }
        public long TaskEndPostion { get { if (codeFile != null) return codeFile.TaskEndPostion; else return 0; } }
        public long UiEndPostion { get { if (codeFile != null) return codeFile.UiEndPostion; else return 0; } }
        public StringCollection GetLines(long startLineNo, int count)
        {

            return codeFile.GetLines(startLineNo, count);
        }

        public void SectionMotionTaskToUi(long taskFrom, long taskTo, out long uiFrom, out long uiTo)
        {
            throw new NotSupportedException();
        }

        public void SectionMotionUiToTask(long uiFrom, long uiTo, out long taskFrom, out long taskTo)
        {
            // The out values must be assigned before they can be passed by ref; zero is their
            // starting value, which the callee may overwrite.
            taskFrom = taskTo = 0;
            codeFile.SectionMotionUiToTask(uiFrom, uiTo, ref taskFrom, ref taskTo);
        }

        public long FilePositionTaskToUi(long position)
        {
            return codeFile.FilePositionTaskToUi(position);
        }

        public long FilePositionUiToTask(long Lineno_)
        {
            return codeFile.FilePositionUiToTask(Lineno_);
        }

        public string CommandExecute(string command)
        {
            return codeFile.CommandExecute(command);
        }
    }
}
