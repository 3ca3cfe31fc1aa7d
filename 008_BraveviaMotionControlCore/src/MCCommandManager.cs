/*
 * Maps command names to IMCCommand instances. The constructor fills the map from add-in types
 * registered under a fixed path, and it returns early in designer mode, leaving the map empty.
 * Lookups by a missing or blank name return null rather than throwing. Add rejects blank names and
 * duplicates, while the indexer setter replaces an existing entry and quietly ignores a blank name
 * or a null command.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Collections.Generic;
    using Bravevia.Utility;

    public class MCCommandManager
    {
        private Dictionary<string, IMCCommand> commandDict = new Dictionary<string, IMCCommand>();

        /// <summary>
        /// 构建命令管理者集合
        /// </summary>
        public MCCommandManager()
        {
            // 当为设计模式时..由设计模式完成
            if (MCRuntime.IsDesignerMode)
            {
                return;
            }

            // 获取用户指定指令类型
            List<IAddInType> list = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/IDE/Command", false);

            foreach (var type in list)
            {
                // Add-in types that do not build into an IMCCommand are skipped. Two add-ins with
                // the same CommandName make Dictionary.Add throw here, which aborts construction.
                IMCCommand command = MCRuntime.Instance.AddIns.BuildAddIn(type) as IMCCommand;
                if (command != null)
                {
                    this.Add(command);
                }
            }
        }

        /// <summary>
        /// 通过指定命令名获取命令接口
        /// </summary>
        /// <param name="commandName">命令名</param>
        /// <returns></returns>
        public IMCCommand this[string commandName]
        {
            get
            {
                if (string.IsNullOrWhiteSpace(commandName))
                {
                    return null;
                }

                IMCCommand command = null;
                commandDict.TryGetValue(commandName, out command);

                return command;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(commandName) 
                    || value == null)
                {
                    return;
                }
                // Overwrites any existing entry for the name, unlike Add.
                commandDict[commandName] = value;
            }
        }

        /// <summary>
        /// 将命令增加到管理器中
        /// </summary>
        /// <param name="command">命令</param>
        public void Add(IMCCommand command)
        {
            if (string.IsNullOrWhiteSpace(command.CommandName) == false)
            {
                // Throws ArgumentException when the name is already registered.
                commandDict.Add(command.CommandName, command);
            }
            else
            {
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// 从管理器中获取命令
        /// </summary>
        /// <param name="commandName">命令名</param>
        /// <returns></returns>
        public IMCCommand GetCommand(string commandName)
        {
            IMCCommand command = null;
            if (!string.IsNullOrWhiteSpace(commandName) 
                && commandDict.TryGetValue(commandName, out command))
            {
                return command;
            }
            return null;
        }

        /// <summary>
        /// Lets callers use foreach over the manager directly. Commands come back in the
        /// dictionary's enumeration order.
        /// </summary>
        public IEnumerator<IMCCommand> GetEnumerator()
        {
            foreach (var item in this.commandDict)
            {
                yield return item.Value;
            }
        }
    }
}
