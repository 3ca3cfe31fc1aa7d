/*
 * Watches channel instructions for message commands written as ${ext:…} and passes matching text
 * to the serial handler. Process reports every instruction as processed, whatever its content.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using System.Runtime.InteropServices;

namespace NcEditor
{
    public class CExtM801Component
        : MCAbstractComponent<Channel>
        , IMCReadInstruction
    {
        #region 外部接口

        public override void Configure()
        {
            return;
        }

        #endregion

        /// <summary>
        /// 扩展指令 ${ext:…}：交给串口处理
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Process(System.IntPtr commandPtr_)
        {
            // Reinterprets the raw pointer as a command header; only Message commands are read as
            // ANSI text, and the result of _TryRS232 is not used.
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            if (pHeader->CommandType == CommandType.Message)
            {
                string strText = ((CommandMessage*)pHeader)->GetMessageAnsi();
                if (_IsExtM801(strText))
                {
                    _TryRS232(strText);
                }
            }
            return true;
        }

        #region 内部函数
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool _IsExtM801(string strText_)
        {
            // A length of at least 7 covers the six-character prefix plus the closing brace, so
            // "${ext:}" with nothing inside still matches.
            if (strText_.Length >= 7 
                && strText_.Substring(0, 6) == "${ext:"
                && strText_.Substring(strText_.Length-1, 1) == "}")
            {
                return true;
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool _TryRS232(string strText_)
        {
            return false;
        }
        #endregion
    }
}
