/*
 * Drives the main control bit port from extension messages in the instruction stream: CutOffStart
 * turns it on, InitCutOff turns it off at once, and CutOffEnd turns it off after a delay counted
 * on the multimedia timer of the owner's owner. The delay comes from the DefaultDelayTime
 * attribute in Build and is exposed as the TruncationDelayTime parameter, checked against [1,50].
 * Configure must run before any message is processed, because it looks up the port and hooks the
 * TaskMotion Entering event, which cancels a pending delayed close.
 */
using System;
using System.IO;

using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;
using System.Runtime.InteropServices;

namespace NcEditor
{
    public partial class CTubeBlankMaterialComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        protected IMCBitPort m_pMainCtrlPort;
        /// <summary>
        /// Delay in seconds before the port closes after CutOffEnd; OnMmTimerElapsed multiplies it
        /// by 1000 to compare it with millisecond ticks.
        /// </summary>
        public int m_nCloseDelayTime;
        /// <summary>
        /// GetTickCount value recorded at CutOffEnd; CutOffStart resets it to 0.
        /// </summary>
        public long m_nLastTime;
        public static CTubeBlankMaterialComponent Instance = null;
        public ITaskMotion m_pMotionTaskReal;

        [DllImport("kernel32.dll")]
        private static extern uint GetTickCount();

        public CTubeBlankMaterialComponent() : base()
        {
            Instance = this;
            m_nCloseDelayTime = 2;
            m_nLastTime = 0;
            m_pMainCtrlPort = null;
            m_pMotionTaskReal = null;
        }

        protected override void Dispose(bool disposing)
        {
            Instance = null;

            base.Dispose(disposing);
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string sDefDelayTime;
            sDefDelayTime = addInType_.Element.GetAttribute("DefaultDelayTime");
            if (!string.IsNullOrEmpty(sDefDelayTime))
            {
                // A value longer than two characters that starts with lowercase 0x is parsed as
                // hexadecimal, and anything else as decimal. For example, "0x1E" gives 30 and "5"
                // gives 5. Text that does not parse makes Convert throw, and an empty or missing
                // attribute keeps the default of 2.
                if (sDefDelayTime.Length > 2 && sDefDelayTime.Substring(0, 2) == "0x")
                    m_nCloseDelayTime = (int)Convert.ToUInt32(sDefDelayTime, 16);
                else
                    m_nCloseDelayTime = (int)Convert.ToUInt32(sDefDelayTime);
            }
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
            ParameterCategoryNode pcnConfig = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            pcnConfig.CreateParamterNode<int>("TruncationDelayTime", ParameterUnit.Time, GetDelayTime,
                                             SetDelayTime, GetDelayTimeProperty, GetDelayTimeVerify);
        }

        public int GetDelayTime()
        {
            return m_nCloseDelayTime;
        }
        public void SetDelayTime(int nTime_)
        {
            if (nTime_ != m_nCloseDelayTime)
            {
                m_nCloseDelayTime = nTime_;
            }
        }

        public ParameterProperty GetDelayTimeProperty()
        {
            return new ParameterProperty { Name = "切断延时", Desc = "切断结束后延时关闭主控端口的时间（秒）", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        /// <summary>
        /// 扩展指令 ${ext:CutOffStart/CutOffEnd/InitCutOff} 控制主控端口
        /// </summary>
        public unsafe bool Process(IntPtr commandPtr_)
        {
            CommandHeader* pHeader = (CommandHeader*)commandPtr_.ToPointer();
            // Only Message commands are examined, and the method returns true for every command.
            if (pHeader->CommandType == CommandType.Message)
            {
                string strText = ((CommandMessage*)pHeader)->GetMessageAnsi();
                if (_IsExtM801(strText))
                {
                    _TryCutOffMode(strText);
                }
            }
            return true;
        }

        public IParameterVerify GetDelayTimeVerify()
        {
            return ParameterVerifyFactory.Create("[1,50]");
        }

        public override void Configure()
        {
            ITaskMotion pMotionReal = RefComponentManager.GetComponent<ITaskMotion>("TaskMotion");
            m_pMotionTaskReal = pMotionReal;
            if (m_pMotionTaskReal != null)
            {
                m_pMotionTaskReal.Entering += new EventHandler<EventArgs>(_EnterTaskReal);
            }

            m_pMainCtrlPort = RefBitPortManager.GetBitPort("MainCtrlPort");
        }

        /// <summary>
        /// Static because it is hooked as a plain event handler; it works through Instance and does
        /// nothing when no instance is live.
        /// </summary>
        public static void _EnterTaskReal(object sender_, EventArgs e_)
        {
            if (null != Instance)
            {
                Instance.Owner.Owner.MultimediaTimer.Elapsed -= Instance.OnMmTimerElapsed;
            }
        }

        public void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            // For example, with a delay of 2 and CutOffEnd at tick 10000, the first timer tick
            // after 12000 turns the port off and unsubscribes, so the close happens once.
            if ((long)(ulong)GetTickCount() - m_nLastTime > m_nCloseDelayTime * 1000)
            {
                m_pMainCtrlPort.Value = false;
                Owner.Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
            }
        }

        public bool _IsExtM801(string strText_)
        {
            // Requires at least seven characters, a ${ext: prefix and a closing brace; the text
            // between them is not checked here.
            if (strText_.Length >= 7
                && strText_.Substring(0, 6) == "${ext:"
                && strText_.Substring(strText_.Length - 1, 1) == "}"
                )
                return true;
            else
                return false;
        }

        public bool _TryCutOffMode(string strText_)
        {
            // The checks run in this order and match anywhere in the text, so a message containing
            // both CutOffStart and CutOffEnd is treated as a start. Unsubscribing here cancels any
            // delayed close left by an earlier CutOffEnd.
            if (strText_.IndexOf("CutOffStart") >= 0)
            {
                m_pMainCtrlPort.Value = true;
                m_nLastTime = 0;

                Owner.Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;

                return true;
            }

            if (strText_.IndexOf("CutOffEnd") >= 0)
            {
                m_nLastTime = GetTickCount();

                // Any earlier subscription is removed first, so two CutOffEnd lines in a row
                // leave the handler subscribed once.
                Owner.Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
                Owner.Owner.MultimediaTimer.Elapsed += OnMmTimerElapsed;
                return true;
            }

            if (strText_.IndexOf("InitCutOff") >= 0)
            {
                // Turns the port off at once but leaves any timer subscription in place, so a
                // pending delayed close still fires later and sets the port to false again.
                m_pMainCtrlPort.Value = false;
                
                return true;
            }

            return false;
        }
    }
}
