/*
 * Configures and monitors a tool magazine that reads a Count and an Origin input and drives CW and
 * CCW outputs. Delay, pre-count and capacity settings are range-checked properties, registered as
 * parameters in Initialize. Configure copies them, the current tool number and the resolved port
 * indices into a FnapConfigureWaitPulse struct, sends it through the device's DeviceIOControl, and
 * binds CurrentToolNo to a shared integer when the call succeeds. Process watches Up state
 * commands and leaves the current motion on a counting-timeout lock.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// Discal等待脉冲刀库
    /// </summary>
    public class ObdalorToolLibrary : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        /// <summary>
        /// 刀具数
        /// </summary>
        public int ToolCapacity
        {
            get { return toolCapacity; }
            set
            {
                // Accepts 1 to 255 inclusive, so 0 and 256 both throw. The default is 8.
                if ( value > 255 || value < 1 )
                {
                    throw new ParameterRangeOutOfArgumentException( value, 1, 255 );
                }
                toolCapacity = value;
            }
        }

        IInBitPort count;
        /// <summary>
        /// 计数输入端口
        /// </summary>
        public IInBitPort Count
        {
            get
            {
                // Resolved on first read: the port named Count from RefBitPortManager, otherwise
                // the default input port reached through Owner.Owner. The result is cached. A port
                // that is not an IInBitPort casts to null, so it is looked up again on the next
                // read.
                if ( count == null )
                {
                    IMCBitPort port = RefBitPortManager.GetBitPort( "Count" );
                    if ( port == null )
                    {
                        port = Owner.Owner.BitPortManager.DefaultInBitPort;
                    }
                    count = port as IInBitPort;
                }
                return count;
            }
        }

        IInBitPort origin;
        /// <summary>
        /// 原点输入端口
        /// </summary>
        public IInBitPort Origin
        {
            get
            {
                // Uses the same lookup, fallback and caching as Count, with the port named Origin.
                if ( origin == null )
                {
                    IMCBitPort port = RefBitPortManager.GetBitPort( "Origin" );
                    if ( port == null )
                    {
                        port = Owner.Owner.BitPortManager.DefaultInBitPort;
                    }
                    origin = port as IInBitPort;
                }
                return origin;
            }
        }

        IOutBitPort cw;
        /// <summary>
        /// 正转输出端口
        /// </summary>
        public IOutBitPort CW
        {
            get
            {
                // Works like Count, but uses the output port named CW and falls back to the
                // default output port.
                if ( cw == null )
                {
                    IMCBitPort port = RefBitPortManager.GetBitPort( "CW" );
                    if ( port == null )
                    {
                        port = Owner.Owner.BitPortManager.DefaultOutBitPort;
                    }
                    cw = port as IOutBitPort;
                }
                return cw;
            }
        }

        IOutBitPort ccw;
        /// <summary>
        /// 反转输出端口
        /// </summary>
        public IOutBitPort CCW
        {
            get
            {
                // Works like CW, with the port named CCW.
                if ( ccw == null )
                {
                    IMCBitPort port = RefBitPortManager.GetBitPort( "CCW" );
                    if ( port == null )
                    {
                        port = Owner.Owner.BitPortManager.DefaultOutBitPort;
                    }
                    ccw = port as IOutBitPort;
                }
                return ccw;
            }
        }

        private int originCWDelay;
        /// <summary>
        /// 原点到正转生效延时，0为无延时，最大1M
        /// </summary>
        public int OriginCWDelay
        {
            get { return originCWDelay; }
            set
            {
                // The range is 0 to 1,000,000 inclusive. Out-of-range values throw a plain
                // Exception with a formatted resource message, unlike ToolCapacity and
                // PreCountDelay.
                if ( value < 0 || value > 1000000 )
                {
                    throw new Exception( string.Format( Properties.Resources.Exception_ParameterRangeError, value, 0, 1000000 ) );
                }
                originCWDelay = value;
            }
        }

        private int originCCWDelay;
        /// <summary>
        /// 原点到反转生效延时，0为无延时，最大1M
        /// </summary>
        public int OriginCCWDelay
        {
            get { return originCCWDelay; }
            set
            {
                // Uses the same 0 to 1,000,000 check as OriginCWDelay.
                if ( value < 0 || value > 1000000 )
                {
                    throw new Exception( string.Format( Properties.Resources.Exception_ParameterRangeError, value, 0, 1000000 ) );
                }
                originCCWDelay = value;
            }
        }

        private int countCWDelay;
        /// <summary>
        /// 计数到正转生效延时，0为无延时，最大1M
        /// </summary>
        public int CountCWDelay
        {
            get { return countCWDelay; }
            set
            {
                // Uses the same 0 to 1,000,000 check as OriginCWDelay.
                if ( value < 0 || value > 1000000 )
                {
                    throw new Exception( string.Format( Properties.Resources.Exception_ParameterRangeError, value, 0, 1000000 ) );
                }
                countCWDelay = value;
            }
        }

        private int countCCWDelay;
        /// <summary>
        /// 计数到反转生效延时，0为无延时，最大1M
        /// </summary>
        public int CountCCWDelay
        {
            get { return countCCWDelay; }
            set
            {
                // Uses the same 0 to 1,000,000 check as OriginCWDelay.
                if ( value < 0 || value > 1000000 )
                {
                    throw new Exception( string.Format( Properties.Resources.Exception_ParameterRangeError, value, 0, 1000000 ) );
                }
                countCCWDelay = value;
            }
        }

        /// <summary>
        /// The default is 10000. Its setter throws ParameterRangeOutOfArgumentException outside 0
        /// to 1,000,000.
        /// </summary>
        int preCountDelay = 10000;
        /// <summary>
        /// 预先步数,最大1M
        /// </summary>
        public int PreCountDelay
        {
            get { return preCountDelay; }
            set
            {
                if ( value < 0 || value > 1000000 )
                {
                    throw new ParameterRangeOutOfArgumentException( value, 0, 1000000 );
                }
                preCountDelay = value;
            }
        }

        /// <summary>
        /// Bound in Configure to an address taken back from the device call. CurrentToolNo switches
        /// to it once IsConfigured is set.
        /// </summary>
        ShareInterge currentToolNoShare = new ShareInterge();

        /// <summary>
        /// 当前刀号。在FNAP环境下，连接共享内存
        /// </summary>
        public int CurrentToolNo
        {
            get
            {
                // Before Configure, the value lives in currentToolNo (default 1). Values loaded at
                // startup land there, and Configure then sends them to the device.
                if ( IsConfigured )
                {
                    return currentToolNoShare.Value;
                }
                else
                {
                    return currentToolNo;
                }
            }
            set
            {
                // After Configure, writes go to the shared integer instead of the local field.
                if ( IsConfigured )
                {
                    currentToolNoShare.Value = value;
                }
                else
                {
                    currentToolNo = value;
                }
            }
        }

        ITool tool;
        ITool Tool
        {
            get
            {
                // Resolved lazily by the name Tool. Configure also assigns it directly.
                if ( tool == null )
                {
                    tool = RefComponentManager.GetComponent<ITool>( "Tool", true );
                }
                return tool;
            }
        }

        public override void Initialize()
        {
            // Registers six settings under this component's Name, all at Manager level. The four
            // delays and PreCountDelay take effect on Restart, and ToolCapacity on Load. Each
            // setter goes through the range-checked property, so an out-of-range stored value
            // throws here.
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Parameter.Create( this.Name );
            node.CreateParamterNode<int>( "OriginCWDelay",
                               ParameterUnit.None,
                               () => this.OriginCWDelay,
                               ( d ) => { OriginCWDelay = d; },
                               () => new ParameterProperty()
                               {
                                   Name = Properties.Resources.Parameter_OriginCWDelay_Name
                                   ,
                                   Desc = Properties.Resources.Parameter_OriginCWDelay_Desc
                                   ,
                                   EffectTime = ParameterEffectTime.Restart
                                   ,
                                   Level = ParameterLevel.Manager
                               }
                               );
            node.CreateParamterNode<int>( "OriginCCWDelay",
                    ParameterUnit.None,
                    () => this.OriginCCWDelay,
                    ( d ) => { OriginCCWDelay = d; },
                    () => new ParameterProperty()
                    {
                        Name = Properties.Resources.Parameter_OriginCCWDelay_Name
                        ,
                        Desc = Properties.Resources.Parameter_OriginCCWDelay_Desc
                        ,
                        EffectTime = ParameterEffectTime.Restart
                        ,
                        Level = ParameterLevel.Manager
                    }
                );
            node.CreateParamterNode<int>( "CountCWDelay",
                     ParameterUnit.None,
                     () => this.CountCWDelay,
                     ( d ) => { CountCWDelay = d; },
                     () => new ParameterProperty()
                     {
                         Name = Properties.Resources.Parameter_CountCWDelay_Name
                         ,
                         Desc = Properties.Resources.Parameter_CountCWDelay_Desc
                         ,
                         EffectTime = ParameterEffectTime.Restart
                         ,
                         Level = ParameterLevel.Manager
                     }
                 );
            node.CreateParamterNode<int>( "CountCCWDelay",
                    ParameterUnit.None,
                    () => this.CountCCWDelay,
                    ( d ) => { CountCCWDelay = d; },
                    () => new ParameterProperty()
                    {
                        Name = Properties.Resources.Parameter_CountCCWDelay_Name
                        ,
                        Desc = Properties.Resources.Parameter_CountCCWDelay_Desc
                        ,
                        EffectTime = ParameterEffectTime.Restart
                        ,
                        Level = ParameterLevel.Manager
                    }
                );
            node.CreateParamterNode<int>( "PreCountDelay",
                            ParameterUnit.None,
                            () => this.PreCountDelay,
                            ( d ) => { this.PreCountDelay = d; },
                            () => new ParameterProperty()
                            {
                                Name = Properties.Resources.Parameter_PreCountDelay_Name
                                ,
                                Desc = Properties.Resources.Parameter_PreCountDelay_Desc
                                ,
                                EffectTime = ParameterEffectTime.Restart
                                ,
                                Level = ParameterLevel.Manager
                            }
                            );
            node.CreateParamterNode<int>( "ToolCapacity",
                            ParameterUnit.None,
                            () => this.ToolCapacity,
                            ( d ) => { ToolCapacity = d; },
                            () => new ParameterProperty()
                            {
                                Name = Properties.Resources.Parameter_ToolCapacity_Name
                                ,
                                Desc = Properties.Resources.Parameter_ToolCapacity_Desc
                                ,
                                EffectTime = ParameterEffectTime.Load
                                ,
                                Level = ParameterLevel.Manager
                            }
                            );
            // CurrentToolNo goes into the Dynamic category rather than Parameter, and has no
            // ParameterProperty.
            ParameterCategoryNode dynNode = MCRuntime.Instance.DataManager.Dynamic.Create( this.Name );
            dynNode.CreateParamterNode( "CurrentToolNo",
                    ParameterUnit.None,
                    () => this.CurrentToolNo,
                    ( d ) => { this.CurrentToolNo = d; } );
        }

        public override unsafe void Configure()
        {
            tool = RefComponentManager.GetComponent<ITool>( "Tool" );
            FnapConfigureWaitPulse input = new FnapConfigureWaitPulse();
            // The struct describes a single tool library.
            input.NumOfToolLibrary = 1;
            WaitPulseConfig* p = &input.Config;
            // Set to null before the call. After a successful call this field is read back and
            // bound, so the code relies on DeviceIOControl writing into the same struct.
            p->pSWCurToolR3Address = (void*) 0;//与FNAP无关
            p->CountCCWDelay = CountCCWDelay;
            p->CountCWDelay = CountCWDelay;
            p->OriginCCWDelay = OriginCCWDelay;
            p->OriginCWDelay = OriginCWDelay;
            p->PreCountDelay = PreCountDelay;
            // Read while IsConfigured is still false, so the local value is the one sent.
            p->CurrentToolNo = CurrentToolNo;
            p->ToolCapacity = ToolCapacity;
            // Reading the port properties here resolves them, so the bit ports must be available
            // before Configure runs.
            p->InCountIndex = this.Count.InnerIndex;
            p->InOriginIndex = this.Origin.InnerIndex;
            p->OutCCWIndex = this.CCW.InnerIndex;
            p->OutCWIndex = this.CW.InnerIndex;
            // Both size arguments are the full struct size. The header names the target as the
            // owner's Name plus #WPM, with the operation FnapSetWaitPulse.
            FnapHeader.Initialize( out input.Header, sizeof( FnapConfigureWaitPulse ), sizeof( FnapConfigureWaitPulse ),
                Owner.Name + "#WPM", "FnapSetWaitPulse" );
            if ( Owner.Owner.Device.DeviceIOControl( &input.Header ) )
            {
                currentToolNoShare.Bind( (int*) p->pSWCurToolR3Address );
            }
            // Set whether or not the call succeeded, so CurrentToolNo uses currentToolNoShare from
            // here on even when Bind did not run.
            IsConfigured = true;
        }

        /// <summary>
        /// 处理CommandState
        /// 若触发Lock，则打断插补
        /// </summary>
        /// <param name="commandPtr"></param>
        /// <returns></returns>
        public unsafe bool Process( IntPtr commandPtr )
        {
            CommandHeader* pInstruction = (CommandHeader*) commandPtr;
            // Only Up commands are inspected, and they are reread as CommandState through the same
            // pointer.
            if ( pInstruction->CommandType == CommandType.Up )
            {
                CommandState* pState = (CommandState*) pInstruction;
                if ( pState->State == ChannelState.Lock &&
                    pState->Prompt == PromptType.LockWPTimeOut )
                {
                    // A Lock state with the LockWPTimeOut prompt logs an event. If a motion is
                    // currently entered, it then starts leaving that motion, passing false as the
                    // first argument.
                    Log.ShowEvent( "s.ObdalorToolLibrary.TimeOut", LogLevel.Information, "旋转计数超时" );
                    IMotion motion = Owner.CurrentMotion;
                    if ( motion != null && motion.IsEntered )
                    {
                        motion.BeginLeave( false, null, null );
                    }
                }
            }
            // Always returns true, so this reader never stops a caller that halts on the first
            // false.
            return true;
        }


        #region WaitPulse

        /// <summary>
        /// Sequential layout with 8-byte packing fixes the field offsets passed by pointer to
        /// DeviceIOControl. Reordering or resizing fields changes what the receiver reads.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 8 )]
        unsafe struct WaitPulseConfig
        {
            /// <summary>
            /// 当前刀具的指针
            /// </summary>
            public void* pSWCurToolR3Address;
            /// <summary>
            /// 刀库刀具容量
            /// </summary>
            public int ToolCapacity;
            public int CurrentToolNo;
            public int InCountIndex;
            public int InOriginIndex;
            public int OutCWIndex;
            public int OutCCWIndex;
            public int OriginCWDelay;
            public int OriginCCWDelay;
            public int CountCWDelay;
            public int CountCCWDelay;
            public int PreCountDelay;
        }
        /// <summary>
        /// The header comes first, then the library count, then the config, all in one block whose
        /// size is passed to FnapHeader.Initialize.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 8 )]
        unsafe struct FnapConfigureWaitPulse
        {
            public FnapHeader Header;
            public int NumOfToolLibrary;
            public WaitPulseConfig Config;
        }

        #endregion


        /// <summary>
        /// The capacity used when no parameter value is loaded.
        /// </summary>
        private int toolCapacity = 8;


        /// <summary>
        /// The local tool number, used until Configure sets IsConfigured. It starts at 1.
        /// </summary>
        int currentToolNo = 1;
    }
}
