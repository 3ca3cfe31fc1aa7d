// Module1 的另一部分：原生宿主（编辑器、管理器、执行器、激光器库）中定义、此处没有的成员。
// 托管代码调用的成员在这里做实事，原生部分由替身 stubs/nceditor（NcEditor.Native.dll → libnceditor.so）承担；
// 只有原生回调和 C++/CLI 启动代码用到的成员只为编译而声明，调用时报告原生宿主不可得。
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using IniParser;
using IniParser.Model;

internal partial class Module1
{
    #region 内存
    internal unsafe static void* AllocMemory(int nSize_)
    {
        return @new((uint)nSize_);
    }

    internal unsafe static void NcFree(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// Does the same as NcFree for callers that keep the address as an IntPtr. It unwraps the
    /// address with ToPointer before handing it to delete.
    /// </summary>
    internal unsafe static void Delete(IntPtr p)
    {
        delete(p.ToPointer());
    }

    /// <summary>首次使用时分配的管理器块（原为原生宿主的单例）</summary>
    private unsafe static void* ManagerBlock(ref IntPtr pBlock_, int nSize_)
    {
        // Each manager slot starts as IntPtr.Zero. The first reader of a slot allocates its block,
        // and every later read skips straight to the return.
        if (pBlock_ == IntPtr.Zero)
        {
            // Allocates a candidate block of nSize_ bytes before publishing it. Two threads can
            // both reach this line on the first access.
            IntPtr pNew = new IntPtr(@new((uint)nSize_));
            // CompareExchange stores pNew only if the slot still holds Zero. A non-zero result
            // means another thread published its block first.
            if (Interlocked.CompareExchange(ref pBlock_, pNew, IntPtr.Zero) != IntPtr.Zero)
            {
                // The thread that lost the race frees its own candidate. That way one block per
                // slot survives, and every caller gets the same address.
                delete(pNew.ToPointer());
            }
        }
        // Returns whatever block is in the slot, whether this call created it or an earlier one
        // did.
        return pBlock_.ToPointer();
    }
    #endregion

    #region 管理器单例
    /// <summary>
    /// Backing slots for the manager properties below. They are passed by ref to ManagerBlock,
    /// which fills each one the first time its property is read.
    /// </summary>
    private static IntPtr s_pStateManager, s_pStatisticManager, s_pTrackManager, s_pPulseRecordManager;
    private static IntPtr s_pLogManager, s_pEspContainer, s_pSpeedometerManager, s_pSpeedometerManagerMultiFrp;

    /// <summary>
    /// Every property here works the same way: it asks ManagerBlock for sizeof of its struct and
    /// casts the result. For example, this block is 32 bytes because CStateManager_CSharp declares
    /// Size = 32.
    /// </summary>
    internal unsafe static NcEditor.CStateManager_CSharp* stateManager
    {
        get { return (NcEditor.CStateManager_CSharp*)ManagerBlock(ref s_pStateManager, sizeof(NcEditor.CStateManager_CSharp)); }
    }

    /// <summary>
    /// This block is 16 bytes. The statistics themselves are held in the managed StatisticItems
    /// list, and AddStatisticItem ignores the pointer it receives.
    /// </summary>
    internal unsafe static NcEditor.CStatisticManager_CSharp* statisticManager
    {
        get { return (NcEditor.CStatisticManager_CSharp*)ManagerBlock(ref s_pStatisticManager, sizeof(NcEditor.CStatisticManager_CSharp)); }
    }

    internal unsafe static NcEditor.CTrackManager_CSharp* trackManager
    {
        // The track manager block is 16 bytes. The nodes go into the managed TrackNodes queue, not
        // into this block.
        get { return (NcEditor.CTrackManager_CSharp*)ManagerBlock(ref s_pTrackManager, sizeof(NcEditor.CTrackManager_CSharp)); }
    }

    internal unsafe static NcEditor.CPulseRecordManager_CSharp* pulseRecordManager
    {
        get { return (NcEditor.CPulseRecordManager_CSharp*)ManagerBlock(ref s_pPulseRecordManager, sizeof(NcEditor.CPulseRecordManager_CSharp)); }
    }

    internal unsafe static NcEditor.CLogManager_CSharp* logManager
    {
        get { return (NcEditor.CLogManager_CSharp*)ManagerBlock(ref s_pLogManager, sizeof(NcEditor.CLogManager_CSharp)); }
    }

    /// <summary>
    /// Allocates an 8-byte block. The points themselves go to the EspPoints queue, so this address
    /// only gives callers a non-null handle to pass around.
    /// </summary>
    internal unsafe static NcEditor.CESPContainer_CSharp* espContainer
    {
        get { return (NcEditor.CESPContainer_CSharp*)ManagerBlock(ref s_pEspContainer, sizeof(NcEditor.CESPContainer_CSharp)); }
    }

    internal unsafe static NcEditor.CSpeedometerManager_CSharp* speedometerManager
    {
        get { return (NcEditor.CSpeedometerManager_CSharp*)ManagerBlock(ref s_pSpeedometerManager, sizeof(NcEditor.CSpeedometerManager_CSharp)); }
    }

    internal unsafe static NcEditor.CSpeedometerManagerMultiFrp_CSharp* speedometerManagerMultiFrp
    {
        get { return (NcEditor.CSpeedometerManagerMultiFrp_CSharp*)ManagerBlock(ref s_pSpeedometerManagerMultiFrp, sizeof(NcEditor.CSpeedometerManagerMultiFrp_CSharp)); }
    }

    /// <summary>与原生编辑器通讯的目标：编辑器不在，始终为空</summary>
    internal unsafe static NcEditor.CCommunicateTarget_CSharp* communicateTarget;
    internal unsafe static NcEditor.CPPLuaState* luaState;
    internal unsafe static void* motionLeaveHandler;
    #endregion

    #region 托管存储
    /// <summary>轨迹管理器的队列：轨迹构件加入的节点，按加入的顺序取出</summary>
    internal static readonly ConcurrentQueue<Machining.TrackNode> TrackNodes = new ConcurrentQueue<Machining.TrackNode>();

    /// <summary>寻边容器：寻边构件记下的点</summary>
    internal static readonly ConcurrentQueue<Machining.ESPoint> EspPoints = new ConcurrentQueue<Machining.ESPoint>();

    /// <summary>速度计管理器的队列</summary>
    internal static readonly ConcurrentQueue<Machining.SpeedometerNode> SpeedometerNodes = new ConcurrentQueue<Machining.SpeedometerNode>();

    /// <summary>
    /// Copies the pointed-to struct into the queue by value, so the caller can reuse or free its
    /// buffer as soon as this returns.
    /// </summary>
    internal unsafe static void EnqueueEspPoint(Machining.ESPoint* pESPoint_)
    {
        EspPoints.Enqueue(*pESPoint_);
    }

    /// <summary>
    /// The EspPointQueue argument is ignored, so every caller shares the one static EspPoints
    /// queue.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool FetchEspPoint(EspPointQueue* e, Machining.ESPoint* pESPoint_)
    {
        // TryDequeue writes straight into *pESPoint_. When the queue is empty it returns false and
        // sets the caller's struct to default.
        return EspPoints.TryDequeue(out *pESPoint_);
    }

    /// <summary>
    /// Always returns true because ConcurrentQueue has no capacity limit. The queue argument is
    /// ignored.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool EnqueueSpeedometerNode(SpeedometerNodeQueue* e, Machining.SpeedometerNode* pNode_)
    {
        SpeedometerNodes.Enqueue(*pNode_);
        return true;
    }

    /// <summary>
    /// Follows the same rule as FetchEspPoint: on an empty queue it returns false and the target
    /// gets the default value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DequeueSpeedometerNode(SpeedometerNodeQueue* e, Machining.SpeedometerNode* pNode_)
    {
        return SpeedometerNodes.TryDequeue(out *pNode_);
    }

    /// <summary>统计管理器保存的加工统计</summary>
    internal static readonly List<Machining.StatisticItem> StatisticItems = new List<Machining.StatisticItem>();

    /// <summary>
    /// Nodes come out in the order they were added, across all callers, because the queue argument
    /// is not used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool EnqueueTrackNode(TrackNodeQueue* e, Machining.TrackNode* pTrackNode_)
    {
        TrackNodes.Enqueue(*pTrackNode_);
        return true;
    }

    /// <summary>
    /// Returns false with a default node when the queue is empty. Otherwise it removes the oldest
    /// node.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool DequeueTrackNode(TrackNodeQueue* e, Machining.TrackNode* pTrackNode_)
    {
        return TrackNodes.TryDequeue(out *pTrackNode_);
    }

    /// <summary>
    /// The manager pointer is ignored. The lock is needed because List is not thread-safe, unlike
    /// the concurrent queues above, and GetStatisticItems takes the same lock.
    /// </summary>
    internal unsafe static void AddStatisticItem(NcEditor.CStatisticManager_CSharp* e, Machining.StatisticItem* pStatisticItem_)
    {
        lock (StatisticItems)
        {
            StatisticItems.Add(*pStatisticItem_);
        }
    }

    /// <summary>取出最早保存的一条统计，没有时返回 false</summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetStatisticItems(Machining.StatisticItem* pStatisticItems_)
    {
        // Checking the count, copying and removing all happen under one lock, so two readers can
        // never receive the same item.
        lock (StatisticItems)
        {
            // An empty list leaves *pStatisticItems_ untouched and reports false.
            if (StatisticItems.Count == 0)
            {
                return false;
            }
            *pStatisticItems_ = StatisticItems[0];
            // RemoveAt(0) shifts the remaining items down. For example, with A, B, C stored, the
            // first call returns A and leaves B, C, and the second call returns B.
            StatisticItems.RemoveAt(0);
            return true;
        }
    }
    #endregion

    #region 后处理执行器（算法在原生库中，替身按原顺序转发指令）
    /// <summary>
    /// The native export is named ConstructDoer, but it is bound here under another name so that
    /// the generic managed ConstructDoer&lt;T&gt; can keep that name.
    /// </summary>
    [DllImport("NcEditor.Native.dll", EntryPoint = "ConstructDoer")]
    private unsafe static extern void ConstructDoerQueue(void* pDoer_);

    [DllImport("NcEditor.Native.dll", EntryPoint = "DestructDoer")]
    private unsafe static extern void DestructDoerQueue(void* pDoer_);

    /// <summary>
    /// U1 marshals the return value as a single byte, matching a one-byte native bool. Without it
    /// the default four-byte BOOL would be used.
    /// </summary>
    [DllImport("NcEditor.Native.dll")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool PutCommand(void* pDoer_, void* pCommandHeader_);

    [DllImport("NcEditor.Native.dll")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static extern bool GetCommand(void* pDoer_, void* pCommandHeader_);

    [DllImport("NcEditor.Native.dll")]
    internal unsafe static extern void ClearDoer(void* pDoer_);

    [DllImport("NcEditor.Native.dll")]
    internal unsafe static extern void ResetDoer(void* pDoer_);

    /// <summary>在 new 分配的块上构造执行器，返回同一指针</summary>
    internal unsafe static T* ConstructDoer<T>(T* e) where T : unmanaged
    {
        // Builds the command queue in place at e. The memory must already be allocated, because
        // nothing is allocated here. Returning e lets callers construct and assign in one
        // expression.
        ConstructDoerQueue(e);
        return e;
    }

    internal unsafe static void DestructDoer(void* e)
    {
        // A null pointer is ignored. Otherwise the native queue is torn down first, so it can
        // release what it holds, and only then is the block itself freed.
        if (e != null)
        {
            DestructDoerQueue(e);
            delete(e);
        }
    }

    /// <summary>只缓冲一条指令的后处理：槽已占用时不收，取出后清空（指令头的 Size 为 0 表示空）</summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool PutToSlot(void* pSlot_, void* pCommandHeader_)
    {
        // The slot begins with a CommandHeader, and a non-zero Size marks it as occupied. An
        // occupied slot is never overwritten; the caller gets false and must retry after
        // GetFromSlot.
        if (((Bravevia.MotionControl.Core.CommandHeader*)pSlot_)->Size != 0)
        {
            return false;
        }
        // Copies Size bytes, which include the header, so the slot's own Size becomes non-zero and
        // marks it as full. The 65536 is the destination capacity; since Size is a ushort (at most
        // 65535), the copy always fits that limit.
        Buffer.MemoryCopy(pCommandHeader_, pSlot_, 65536, ((Bravevia.MotionControl.Core.CommandHeader*)pCommandHeader_)->Size);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetFromSlot(void* pSlot_, void* pCommandHeader_)
    {
        // Reads the length before copying, because the copy target may be the caller's buffer and
        // the slot is cleared afterwards. The caller's buffer must hold nSize bytes.
        ushort nSize = ((Bravevia.MotionControl.Core.CommandHeader*)pSlot_)->Size;
        if (nSize == 0)
        {
            return false;
        }
        // For example, a slot holding a 40-byte command copies 40 bytes and then sets Size to 0.
        // The next GetFromSlot returns false until PutToSlot fills the slot again.
        Buffer.MemoryCopy(pSlot_, pCommandHeader_, 65536, nSize);
        ((Bravevia.MotionControl.Core.CommandHeader*)pSlot_)->Size = 0;
        return true;
    }

    /// <summary>蛙跳执行器一条指令的最大长度</summary>
    internal const int FrogLeapingCommandSize = 65536;

    /// <summary>
    /// Sets the speed ratio to 1.0 and the accumulated time to 0 before calling ResetTimeGear.
    /// Because of the aliasing in CTimeGear, m_nGear and m_nCurrentRunTime read back the same
    /// values.
    /// </summary>
    internal unsafe static CTimeGear* ConstructTimeGear(CTimeGear* e)
    {
        e->MachineSpeed = 1.0;
        e->SimulateTime = 0.0;
        ResetTimeGear(e);
        return e;
    }

    /// <summary>管材坐标变换器：变换库不可得，替身不做变换</summary>
    internal unsafe static tubecoortranslator.CTubeCoorTranslator* ConstructTubeCoorTranslator(tubecoortranslator.CTubeCoorTranslator* e)
    {
        // Returns e unchanged and writes no fields, so callers get the pointer back with nothing
        // initialised.
        return e;
    }

    /// <summary>矩形管绕轴转过 nPos_ 度后最高点比平放时高出的距离</summary>
    internal unsafe static double ComputeAxisFollowOffset(NcEditor.CAxisFollowHelper* e, double nPos_)
    {
        // NormalizeAngle360 receives the address of the local copy of nPos_. The normalised
        // degrees are then converted to radians.
        double nAngle = NormalizeAngle360(&nPos_) * Math.PI / 180.0;
        // Offsets 56 and 48 hold the corner angle and the half diagonal. CAxisFollowHelper
        // declares neither field, so they are read as raw doubles.
        double nCorner = *(double*)((byte*)e + 56);
        double nHalfDiagonal = *(double*)((byte*)e + 48);
        // The highest corner of the rotated rectangle sits at halfDiagonal × the larger of
        // |sin(a+c)| and |sin(a−c)|. Subtracting half the height gives the rise over the flat
        // position. For a 40×30 section (half diagonal 25, c ≈ 36.87°), a = 0 gives 25×0.6−15 = 0,
        // and a = 90° gives 25×0.8−15 = 5.
        return nHalfDiagonal * Math.Max(Math.Abs(Math.Sin(nAngle + nCorner)), Math.Abs(Math.Sin(nAngle - nCorner))) - e->m_nHeight / 2;
    }
    #endregion

    #region 激光器（串口或以太网，替身按名称保存激光器的数值）
    [DllImport("NcEditor.Native.dll", EntryPoint = "CreateRS232")]
    internal unsafe static extern RS232.CRS232* CreateRS232([MarshalAs(UnmanagedType.LPStr)] string strPort_, [MarshalAs(UnmanagedType.LPStr)] string strLaserType_);

    [DllImport("NcEditor.Native.dll")]
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe static extern bool RS232GetParameter(RS232.CRS232* pRS232_, [MarshalAs(UnmanagedType.LPStr)] string strKey_, RS232.Parameter* pParameter_);

    [DllImport("NcEditor.Native.dll")]
    [return: MarshalAs(UnmanagedType.U1)]
    private unsafe static extern bool RS232SetParameter(RS232.CRS232* pRS232_, [MarshalAs(UnmanagedType.LPStr)] string strKey_, RS232.Parameter* pParameter_);

    [DllImport("NcEditor.Native.dll")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsEthernetLaserEnabled();

    [DllImport("NcEditor.Native.dll")]
    internal static extern int GetEthernetLaserType();

    [DllImport("NcEditor.Native.dll")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SetEthernetLaserCurrent(int nLaserType_, int nCurrent_);

    [DllImport("NcEditor.Native.dll")]
    internal static extern void boardClose(int nLaserType_, int nBoard_);

    [DllImport("NcEditor.Native.dll")]
    internal static extern void laserClose(int nLaserType_, [MarshalAs(UnmanagedType.U1)] bool bEmission_);

    internal unsafe static void DestroyLaserCommObject(RS232.CRS232* pRS232_)
    {
        // Forwards to ReleaseRS232 unchanged, so a laser communication object is released exactly
        // as that routine releases it.
        ReleaseRS232(pRS232_);
    }

    /// <summary>读激光器的一个数值，激光器不在时为 0</summary>
    internal unsafe static double GetLaserValue(RS232.CRS232* pRS232_, string strKey_)
    {
        // The parameter is zero-initialised, so a null pRS232_ yields 0. The bool result of
        // RS232GetParameter is not checked, so a failed read returns whatever Value holds
        // afterwards.
        RS232.Parameter parameter = default(RS232.Parameter);
        if (pRS232_ != null)
        {
            RS232GetParameter(pRS232_, strKey_, &parameter);
        }
        return parameter.Value;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SetLaserValue(RS232.CRS232* pRS232_, string strKey_, double nValue_)
    {
        RS232.Parameter parameter = new RS232.Parameter { Value = nValue_ };
        // The && short-circuits on a null pointer, so the native setter is never reached and the
        // method reports false.
        return pRS232_ != null && RS232SetParameter(pRS232_, strKey_, &parameter);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLaserCommOpen()
    {
        unsafe
        {
            // Communication counts as open exactly when GetLaserCommComponent returns a non-null
            // object.
            return GetLaserCommComponent() != null;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetLaserCommParameter(sbyte* pszKey_, RS232.Parameter* pParameter_)
    {
        RS232.CRS232* pLaserComm = GetLaserCommComponent();
        // Converts the null-terminated key to a string, which the LPStr marshalling turns back
        // into a native char pointer for the call. Without a component the method returns false
        // and leaves *pParameter_ untouched.
        return pLaserComm != null && RS232GetParameter(pLaserComm, new string(pszKey_), pParameter_);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool SetLaserCommParameter(sbyte* pszKey_, RS232.Parameter* pParameter_)
    {
        RS232.CRS232* pLaserComm = GetLaserCommComponent();
        // Follows the same pattern as GetLaserCommParameter: a false result means either there is
        // no laser component or the native setter refused.
        return pLaserComm != null && RS232SetParameter(pLaserComm, new string(pszKey_), pParameter_);
    }
    #endregion

    #region 其它
    /// <summary>
    /// 带字符串的宿主消息（命名命令 0x8411：wParam 名称，lParam 控制码），入口同 Module1.cs 的 SendTargetMessage，指针为 64 位
    /// </summary>
    [DllImport("NcEditor.Native.dll", EntryPoint = "SendTargetMessage")]
    internal unsafe static extern int SendTargetMessage(uint p0, uint p1, sbyte* p2, sbyte* p3);

    internal static void EndPerforate()
    {
        // Does nothing when no dynamic-changes component instance exists, so callers need not
        // check for one.
        if (NcEditor.CDynamicChangesComponent.Instance != null)
        {
            NcEditor.CDynamicChangesComponent.Instance.EndPerforate();
        }
    }

    internal static string ReadIniValue(string strSection_, string strKey_, string strDefault_, string strFile_)
    {
        // A missing file returns the default and is not created. Only WriteIniValue creates files.
        if (!File.Exists(strFile_))
        {
            return strDefault_;
        }
        IniData data = new FileIniDataParser().ReadFile(strFile_);
        // A missing section yields null before the key is looked up. Either null result falls back
        // to strDefault_, while an empty value is returned as it is.
        string strValue = data.Sections.ContainsSection(strSection_) ? data[strSection_][strKey_] : null;
        return strValue ?? strDefault_;
    }

    internal static void WriteIniValue(string strSection_, string strKey_, string strValue_, string strFile_)
    {
        // Each write parses the whole file, changes one key and rewrites the file. Sections and
        // keys that are already there are carried over.
        FileIniDataParser parser = new FileIniDataParser();
        IniData data = File.Exists(strFile_) ? parser.ReadFile(strFile_) : new IniData();
        // Ensures the section exists, so the indexer on the next line has a section to write into
        // when the file or section is new.
        data.Sections.AddSection(strSection_);
        data[strSection_][strKey_] = strValue_;
        parser.WriteFile(strFile_, data);
    }

    internal static Bravevia.MotionControl.Core.ChannelState s_LastChannelState;
    internal static Bravevia.MotionControl.Core.ChannelState s_lastChannelState;
    internal static bool s_bEthernetLaserEnabled;
    internal static int s_nEthernetLaserType;
    internal static long s_nLastRunTime;
    internal static uint s_nLastRunTimeInitFlags;
    internal static uint s_nPerforateBeginTick;
    internal static uint s_nStaticInitFlags;
    internal static int s_nTimerTickCount;
    #endregion

    #region 原生回调与 C++/CLI 启动代码所用的成员（不会被调用）
    internal static int domainCount;
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static bool nativeInitializedFromStaticCtor;
    internal static bool initializedPerProcess;
    internal static bool initializedNative;
    internal static bool startupComplete;
    internal unsafe static delegate*<void>* exitListBegin;
    internal unsafe static delegate*<void>* exitListEnd;
    internal static uint exitListSize;

    /// <summary>
    /// Builds, but does not throw, the shared exception. The members below throw it, so every call
    /// fails with NotSupportedException instead of returning a dummy value.
    /// </summary>
    private static Exception NotNative()
    {
        return new NotSupportedException("原生宿主不可得");
    }

    /// <summary>
    /// This member and every one after it throw on any call, whatever the arguments. Their
    /// signatures exist only so that code referring to them compiles.
    /// </summary>
    internal static object GetLockObject() => throw NotNative();
    internal static void StoreGCHandleValue(object value) => throw NotNative();
    internal static void ReleaseLockObject() => throw NotNative();
    internal unsafe static int _atexit_m(delegate*<void> func) => throw NotNative();
    internal static void _exit_callback() => throw NotNative();
    internal static void _app_exit_callback() => throw NotNative();
    internal static void ExitHandler() => throw NotNative();
    internal static void InitializeDefaultDomain() => throw NotNative();
    internal static void UninitializeDefaultDomain() => throw NotNative();
    internal unsafe static void InitializeLanguageSupportCore(b.LanguageSupport* e) => throw NotNative();
    internal static bool HasPerProcessInitializer() => throw NotNative();
    internal static bool HasNativeInitializer() => throw NotNative();
    internal unsafe static void ___CxxCallUnwindDelDtor(delegate*<void*, void> pDtor, void* pThis) => throw NotNative();
    internal unsafe static AFX_MSGMAP* GetThisMessageMap() => throw NotNative();
    internal unsafe static NcEditor.CCommunicateTarget_CSharp* ConstructCommunicateTarget(NcEditor.CCommunicateTarget_CSharp* e) => throw NotNative();
    internal unsafe static void ClearCommunicateTarget(NcEditor.CCommunicateTarget_CSharp* e) => throw NotNative();
    internal unsafe static void NotifyCommunicateTarget(NcEditor.CCommunicateTarget_CSharp* e) => throw NotNative();
    internal unsafe static void DestructLaserCommMgr(NcEditor.CLaserCommMgr_CSharp* e) => throw NotNative();
    internal unsafe static void GetLaserCommErrorText(sbyte* pszError_, int nSize_) => throw NotNative();
    internal unsafe static NcEditor.CRS232PortImp_EX30A* ConstructRS232PortImp(NcEditor.CRS232PortImp_EX30A* e) => throw NotNative();
    internal static bool TryWriteSerialByte(uint nID_, byte nData_) => throw NotNative();
    internal unsafe static void HandleMotionLeave(void* pHandler_) => throw NotNative();
    internal unsafe static void ResetTubeCutOffState(NcEditor.CTubeCutOffDoer* e) => throw NotNative();
    internal unsafe static void ClearActionQueue(std.ActionQueue* e) => throw NotNative();
    internal unsafe static void ReserveStrings(std.StringVector* e, uint nCount_) => throw NotNative();
    internal unsafe static void SetStringArraySize(StringArray* e, int nSize_, int nGrowBy_) => throw NotNative();
    internal unsafe static void InsertPointer(std.PointerList* e, std.PointerListIterator* o, std.PointerListConstIterator _Where, void** _Val) => throw NotNative();
    internal unsafe static void PushSendNode(std.SendNodeVector* e, Machining.SendNode* pNode_) => throw NotNative();
    internal unsafe static void PushFeedbackNode(std.FeedbackNodeVector* e, Machining.FeedbackNode* pNode_) => throw NotNative();
    internal unsafe static void ClearSendNodes(std.SendNodeVector* e) => throw NotNative();
    internal unsafe static void ClearFeedbackNodes(std.FeedbackNodeVector* e) => throw NotNative();
    internal unsafe static bool EnqueueLogItem(LogItemQueue* e, Machining.LogItem* pLogItem_) => throw NotNative();
    internal unsafe static bool FetchEspPointAlt(EspPointQueue* e, Machining.ESPoint* pESPoint_) => throw NotNative();
    internal unsafe static NativeBuffer* CopyStrings(NativeBuffer* _First, NativeBuffer* _Last, NativeBuffer* _Ptr, NativeCopyHelper* _Al, int _Cat, std._Nonscalar_ptr_iterator_tag _Tag) => throw NotNative();
    internal unsafe static Machining.StatisticItem* CopyStatisticItems(Machining.StatisticItem* _First, Machining.StatisticItem* _Last, Machining.StatisticItem* _Ptr, NativeBlock* _Al, int _Cat, std._Nonscalar_ptr_iterator_tag _Tag) => throw NotNative();
    internal unsafe static Machining.SendNode* CopySendNodes(Machining.SendNode* _First, Machining.SendNode* _Last, Machining.SendNode* _Ptr, NativeAssignHelper* _Al, int _Cat, std._Nonscalar_ptr_iterator_tag _Tag) => throw NotNative();
    internal unsafe static Machining.FeedbackNode* CopyFeedbackNodes(Machining.FeedbackNode* _First, Machining.FeedbackNode* _Last, Machining.FeedbackNode* _Ptr, std.FeedbackNodeAllocator* _Al, int _Cat, std._Nonscalar_ptr_iterator_tag _Tag) => throw NotNative();
    internal unsafe static NcEditor.CScanCuttingDoer.PortPos* CopyPortPositions(NcEditor.CScanCuttingDoer.PortPos* _First, NcEditor.CScanCuttingDoer.PortPos* _Last, NcEditor.CScanCuttingDoer.PortPos* _Ptr, NativePair* _Al, int _Cat, std._Nonscalar_ptr_iterator_tag _Tag) => throw NotNative();
    #endregion
}

namespace NcEditor
{
    /// <summary>支路库：随动过棱执行器的随动记忆</summary>
    internal static class BranchDll
    {
        internal unsafe static void ResetFollowMomery(CFFOverArrisDoer* pDoer_)
        {
            // Passes the doer to ResetDoer, which takes a void*. This works because the native
            // command queue lives at offset 0 of every doer.
            Module1.ResetDoer(pDoer_);
        }
    }
}
