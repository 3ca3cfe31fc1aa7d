/*
 * Publishes tube dimensions and rotary-axis motion settings as named entries in the runtime data
 * manager, and converts between the values a user enters and the values the axis stores
 * internally. The constructor fills in defaults. Initialize then registers each entry with its
 * getter, setter, initializer, display-property and verify delegates, and fetches the rotary axis
 * and the task. Configure fetches the work coordinate and the jog and incremental motion
 * components, finds the rotary axis's index, and recovers an axis position that has grown too
 * large. Tube dimensions are kept in this class's fields. Speed and acceleration values are kept
 * on the axis, the task engine data or the motion objects, and are converted on every read and
 * write.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;
using Bravevia.Utility;
using System.Linq;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace NcEditor
{
    public partial class CTubeComponent : MCAbstractComponent<MCKernel>	
    {
        #region 构造函数
        /// <summary>
        /// Puts every registered field in a known state before Initialize runs. The tube type and
        /// geometry defaults (type 1; rectangle 50 by 50 with radius 1.5, thickness 2 and length
        /// 1500) fall inside the range strings their verify methods return. The MiddleOffset fields
        /// are not set here, so they start at 0.
        /// </summary>
        public CTubeComponent()
        {
            try
            {
                #region 构造函数
              
                m_Task = null;
                m_nTubeType = 1;
              
                m_pRefMockRotaryAxis = null;
                m_pRefGWorkcoor = null;
                // -1 means the rotary axis has not yet been found. Configure replaces it with the
                // axis's position in the work coordinate owner's Axes array.
                m_nIndexOfAxis = -1;
                m_pRefJogMotion = null;
                m_pRefIncMotion = null;
                m_nConfigWidth = 50;
                m_nConfigHeight = 50;
                m_nConfigRadius = 1.5;
                m_nConfigThickness = 2;
                m_nTubeLength = 1500;

                m_nCircleTubeRadiu = 50;
               
                m_nWaistTubeWidth = 100;
                m_nWaistTubeHeight = 50;
              
                m_nOvalTubeLongRadius = 100;
                m_nOvalTubeShortRadius = 50;
               
                m_strSetLastError = String.Empty;
                // DiameterError keeps -1 until SetDiameterError writes a new value.
                m_nDiameterError = -1;
                #endregion
              
            }
            catch
            {
                // If any assignment throws, the base part is disposed with true. The bare throw
                // then passes on the same exception with its original stack.
                base.Dispose(true);
                throw;
            }
        }


        #endregion

        /// <summary>
        /// Passes the add-in type and error text straight to the base build and returns its result
        /// unchanged.
        /// </summary>
        public override bool Build(IAddInType addInType_, ref String buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            // Base initialization runs first. Name, used below as the key of both categories,
            // comes from the base class.
            base.Initialize();
            #region	Param
            // Each node ties a key and unit to five delegates: getter, setter, initializer,
            // display property and verify. Geometry values are stored in fields of this class.
            ParameterCategoryNode paramCateNode = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            paramCateNode.CreateParamterNode<int>("TubeType",
               ParameterUnit.None,
               this.GetTubeType,this.SetTubeType,this.InitializeTubeType,
               GetTubeTypeProperty,
               GetTubeTypeVerify);
            paramCateNode.CreateParamterNode<double>("ConfigWidth",
               ParameterUnit.Length,
               this.GetConfigWidth, this.SetConfigWidth, this.InitializeConfigWidth,
               GetConfigWidthProperty,
               GetConfigWidthVerify);
            paramCateNode.CreateParamterNode<double>("ConfigHeight",
                ParameterUnit.Length,
                this.GetConfigHeight, this.SetConfigHeight, this.InitializeConfigHeight,
                GetConfigHeightProperty,
                GetConfigHeightVerify);
            paramCateNode.CreateParamterNode<double>("ConfigRadius",
            ParameterUnit.Length,
            this.GetConfigRadius, this.SetConfigRadius, this.InitializeConfigRadius,
            GetConfigRadiusProperty,
            GetConfigRadiusVerify);
            paramCateNode.CreateParamterNode<double>("ConfigThickness",
                ParameterUnit.Length,
                this.GetConfigThickness, this.SetConfigThickness, this.InitializeConfigThickness,
                GetConfigThicknessProperty,
                GetConfigThicknessVerify);
            paramCateNode.CreateParamterNode<double>("TubeLength",
                ParameterUnit.Length,
                this.GetTubeLength, this.SetTubeLength, this.InitializeTubeLength,
                GetTubeLengthProperty,
                GetTubeLengthVerify);
            paramCateNode.CreateParamterNode<double>("CircleTubeRadius",
               ParameterUnit.Length,
               this.GetCircleTubeRadius,this.SetCircleTubeRadius,this.InitializeCircleTubeRadius,
               GetCircleTubeRadiusProperty,
               GetCircleTubeRadiusVerify);
            
            paramCateNode.CreateParamterNode<double>("WaistTubeWidth",
                ParameterUnit.Length,
                this.GetWaistTubeWidth, this.SetWaistTubeWidth, this.InitializeWaistTubeWidth,
                GetWaistTubeWidthProperty,
                GetWaistTubeWidthVerify);
            paramCateNode.CreateParamterNode<double>("WaistTubeHeight",
                ParameterUnit.Length,
                this.GetWaistTubeHeight, this.SetWaistTubeHeight, this.InitializeWaistTubeHeight,
                GetWaistTubeHeightProperty,
                GetWaistTubeHeightVerify);
            
            paramCateNode.CreateParamterNode<double>("OvalTubeLongRadius",
               ParameterUnit.Length,
               this.GetOvalTubeLongRadius,  this.SetOvalTubeLongRadius, this.InitializeOvalTubeLongRadius,
               GetOvalTubeLongRadiusProperty,
               GetOvalTubeLongRadiusVerify);
            paramCateNode.CreateParamterNode<double>("OvalTubeShortRadius",
                ParameterUnit.Length,
                this.GetOvalTubeShortRadius, this.SetOvalTubeShortRadius, this.InitializeOvalTubeShortRadius,
                GetOvalTubeShortRadiusProperty,
                GetOvalTubeShortRadiusVerify);



            #endregion
            // The axis and task references are set here, and Configure reads the axis to find its
            // index, so Initialize must run before Configure. The state getters and setters below
            // use both references.
            m_pRefMockRotaryAxis = RefComponentManager.GetComponent<MockRotaryAxis>("Axis");
            m_Task = RefComponentManager.GetComponent<Task>("Task");
            // State nodes go under a second category with the same Name. The three degree nodes
            // get only a getter, so they are read-only and are recomputed from the axis and the
            // work coordinate on every read.
            ParameterCategoryNode stateCateNode = MCRuntime.Instance.DataManager.State.Create(Name);
            stateCateNode.CreateParamterNode<double>("DegreePosition",
                ParameterUnit.Degree,
                this.GetDegreePosition
                );
            stateCateNode.CreateParamterNode<double>("DegreeWorkcoor",
               ParameterUnit.Degree,
               this.GetDegreeWorkcoor
               );
            stateCateNode.CreateParamterNode<double>("DegreeTaskStart",
              ParameterUnit.Degree,
              this.GetDegreeTaskStart
              );
            // No verify delegate is given for the velocity nodes. Instead, their setters catch any
            // ParameterRangeOutOfArgumentException raised while writing and rethrow it with the
            // bounds converted to the user's units.
            stateCateNode.CreateParamterNode<double>("StartupVelocity",
                ParameterUnit.VelocitySecond,
                this.GetStartupVelocity, this.SetStartupVelocity, this.InitializeStartupVelocity,
                GetStartupVelocityProperty, null);
            stateCateNode.CreateParamterNode<double>("SpeedG00Rev",
              ParameterUnit.VelocitySecond,
              this.GetSpeedG00Rev, this.SetSpeedG00Rev, this.InitializeSpeedG00Rev,
              GetSpeedG00RevProperty, null);
            stateCateNode.CreateParamterNode<double>("MaxVelocity",
                ParameterUnit.VelocitySecond,
                this.GetMaxVelocity, this.SetMaxVelocity, this.InitializeMaxVelocity,
                GetMaxVelocityProperty, null);
            // Of the motion nodes, only MaxAcceleration and MaxAccAcc get a verify delegate. Their
            // setters also check that range themselves before writing.
            stateCateNode.CreateParamterNode<double>("MaxAcceleration",
                ParameterUnit.Accelerator,
                this.GetMaxAcceleration, this.SetMaxAcceleration, this.InitializeMaxAcceleration,
                GetMaxAccelerationProperty,
                GetMaxAccelerationVerify);
            stateCateNode.CreateParamterNode<double>("MaxAccAcc",
                ParameterUnit.AccAccelerator,
                this.GetMaxAccAcc, this.SetMaxAccAcc, this.InitializeMaxAccAcc,
                GetMaxAccAccProperty, GetMaxAccAccVerify);
            stateCateNode.CreateParamterNode<double>("JogVelocityQuick",
                ParameterUnit.VelocitySecond,
                this.GetJogVelocityQuick, this.SetJogVelocityQuick, this.InitializeJogVelocityQuick,
                GetJogVelocityQuickProperty, null);
            stateCateNode.CreateParamterNode<double>("JogVelocity",
                ParameterUnit.VelocitySecond,
                this.GetJogVelocity, this.SetJogVelocity, this.InitializeJogVelocity,
                GetJogVelocityProperty, null);
            stateCateNode.CreateParamterNode<double>("IncVelocity",
                ParameterUnit.VelocitySecond,
                this.GetIncVelocity, this.SetIncVelocity, this.InitializeIncVelocity,
                GetIncVelocityProperty, null);
            
            // The MiddleOffset nodes pass null for both the display property and the verify
            // delegate, so nothing in this class limits their values.
            stateCateNode.CreateParamterNode<double>("MiddleOffset2",
                  ParameterUnit.None,
                  this.GetMiddleOffset2, this.SetMiddleOffset2, this.InitializeMiddleOffset2,
                  null, null);
            stateCateNode.CreateParamterNode<double>("MiddleOffset3",
                  ParameterUnit.None,
                  this.GetMiddleOffset3, this.SetMiddleOffset3, this.InitializeMiddleOffset3,
                  null, null);
            stateCateNode.CreateParamterNode<double>("MiddleOffset4",
                  ParameterUnit.None,
                  this.GetMiddleOffset4, this.SetMiddleOffset4, this.InitializeMiddleOffset4,
                  null, null);
            // DiameterError gets only a getter and a setter, with no initializer, display property
            // or verify delegate.
            stateCateNode.CreateParamterNode<int>("DiameterError",
               ParameterUnit.None,
               this.GetDiameterError, this.SetDiameterError);
        }
        /// <summary>
        /// Must run after Initialize, because it compares m_pRefMockRotaryAxis with the work
        /// coordinate's axes. Once it returns, the degree getters, CutWorkcoor and the jog and
        /// incremental velocity accessors have the references they need.
        /// </summary>
        public override void Configure()
        {
            //获取各种轴接口
            
            m_pRefGWorkcoor = RefComponentManager.GetComponent<GWorkcoor>("Workcoor");
            // The loop never stops early, so if the same axis object appears more than once, the
            // last index wins. If the axis is not found, m_nIndexOfAxis stays -1.
            for (int i = 0; i < m_pRefGWorkcoor.Owner.Axes.Length;++i )
            {
                if (m_pRefGWorkcoor.Owner.Axes[i] == m_pRefMockRotaryAxis)
                {
                    m_nIndexOfAxis = i;
                }
            }
            m_pRefJogMotion = RefComponentManager.GetComponent<IJogMotion>("JogMotion");
            m_pRefIncMotion = RefComponentManager.GetComponent<IIncreaseMotion>("IncMotion");  
        
             unsafe
            {
                // GetCommunicateTarget returns a raw pointer, so this needs an unsafe block. The
                // notification is sent only when the pointer is non-null.
                CCommunicateTarget_CSharp* targeT = Module1.GetCommunicateTarget();
               if(targeT!=null)
               {
                   Module1.NotifyCommunicateTarget(targeT);
               }
            }
             // Runs only when the axis position is above 1e8, and both branches clear the workcoor
             // offset to 0. For example, position 2e8 with work coordinate 45 gives position 45,
             // while position 2e8 with work coordinate 3e8 gives position 0.
             double tempWorkCoorDegree = m_pRefMockRotaryAxis.Position;
             if (tempWorkCoorDegree > 100000000)//（实际轴坐标到了无穷大，需要归零）
             {
                 double holdtemp;
                 holdtemp = m_pRefGWorkcoor.GetWorkcoor(m_nIndexOfAxis);
                 // A work coordinate at least as large as the runaway position is no use as a new
                 // position, so the position restarts at 0 instead.
                 if (holdtemp >= tempWorkCoorDegree)//未归零
                 {
                     m_pRefMockRotaryAxis.Position = 0;
                     m_pRefGWorkcoor.SetWorkcoorOffset(m_nIndexOfAxis, 0);
                 }
                 else
                 {
                     m_pRefMockRotaryAxis.Position = holdtemp;
                     m_pRefGWorkcoor.SetWorkcoorOffset(m_nIndexOfAxis, 0);
                 }
             }
        }
        
        public int GetTubeType()
        {
            return m_nTubeType;
        }
        public void SetTubeType(int nTubeType_)
        {
            if (nTubeType_ != m_nTubeType)
            {
                m_nTubeType = nTubeType_;
            }
        }
        public void InitializeTubeType(int nTubeType_)
        {
            m_nTubeType = nTubeType_;
        }
        public IParameterVerify GetTubeTypeVerify()
        {
            // The TubeType node gets the range string [0,3]. SetTubeType and InitializeTubeType
            // store any int they are given.
            return ParameterVerifyFactory.Create("[0,3]");
        }
        
      
        #region Tube参数设置

        #region 矩形管
        /// <summary>
        /// 矩形管宽度
        /// </summary>
        public double GetConfigWidth()
        {
            return m_nConfigWidth;
        }
        public void SetConfigWidth(double nWidth_)
        {
            // A new value within 1e-9 of the stored width leaves the field unchanged. The other
            // rectangle setters use the same tolerance.
            if (Math.Abs(nWidth_ - m_nConfigWidth) >= 0.000000001)
            {
                m_nConfigWidth = nWidth_;
            }
        }
        public void InitializeConfigWidth(double nWidth_)
        {
            m_nConfigWidth = nWidth_;
        }
        public IParameterVerify GetConfigWidthVerify()
        {
            // The range string goes to the parameter manager through the verify delegate. The
            // setter does not check it.
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        /// <summary>
        /// 矩形管高度
        /// </summary>
        public double GetConfigHeight()
        {
            return m_nConfigHeight;
        }
        public void SetConfigHeight(double nHeight_)
        {
            if (Math.Abs(nHeight_ - m_nConfigHeight) >= 0.000000001)
            {
                m_nConfigHeight = nHeight_;
            }
        }
        public void InitializeConfigHeight(double nHeight_)
        {
            m_nConfigHeight = nHeight_;
        }
        public IParameterVerify GetConfigHeightVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        /// <summary>
        /// 矩形管拐角半径
        /// </summary>
        public double GetConfigRadius()
        {
            return m_nConfigRadius;
        }
        public void SetConfigRadius(double nRadius_)
        {
            if (Math.Abs(nRadius_ - m_nConfigRadius) >= 0.000000001)
            {
                m_nConfigRadius = nRadius_;
            }
        }
        public void InitializeConfigRadius(double nRadius_)
        {
            m_nConfigRadius = nRadius_;
        }
        public IParameterVerify GetConfigRadiusVerify()
        {
            // The corner radius range starts at 0, so a sharp corner is accepted, while width and
            // height start at 1.
            return ParameterVerifyFactory.Create("[0,10000]");
        }
        /// <summary>
        /// 矩形管壁厚
        /// </summary>
        public double GetConfigThickness()
        {
            return m_nConfigThickness;
        }
        public void SetConfigThickness(double nThickness_)
        {
            if (Math.Abs(nThickness_ - m_nConfigThickness) >= 0.000000001)
            {
                m_nConfigThickness = nThickness_;
            }
        }
        public void InitializeConfigThickness(double nThickness_)
        {
            m_nConfigThickness = nThickness_;
        }
        public IParameterVerify GetConfigThicknessVerify()
        {
            // Wall thickness has a lower bound of 0.01 rather than 0.
            return ParameterVerifyFactory.Create("[0.01,10000]");
        }
        /// <summary>
        /// 矩形管长度
        /// </summary>
        public double GetTubeLength()
        {
            return m_nTubeLength;
        }
        public void SetTubeLength(double nLength_)
        {
            if (Math.Abs(nLength_ - m_nTubeLength) >= 0.000000001)
            {
                m_nTubeLength = nLength_;
            }
        }
        public void InitializeTubeLength(double nLength_)
        {
            m_nTubeLength = nLength_;
        }
        public IParameterVerify GetTubeLengthVerify()
        {
            // Tube length has its own range, [100,100000], wider than the [1,10000] used for the
            // cross-section sizes.
            return ParameterVerifyFactory.Create("[100,100000]");
        }
        #endregion

        #region 异型管

       
        #region 腰型管
        /// <summary>
        /// 腰型管宽度
        /// </summary>
        public double GetWaistTubeWidth()
        {
            return m_nWaistTubeWidth;
        }
        public void SetWaistTubeWidth(double nWidth_)
        {
            // Unlike the rectangle setters, the waist, oval and circle setters assign the value
            // directly, with no tolerance check.
            m_nWaistTubeWidth = nWidth_;
        }
        public void InitializeWaistTubeWidth(double nWidth_)
        {
            m_nWaistTubeWidth = nWidth_;
        }
        public IParameterVerify GetWaistTubeWidthVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        /// <summary>
        /// 腰型管高度
        /// </summary>
        public double GetWaistTubeHeight()
        {
            return m_nWaistTubeHeight;
        }
        public void SetWaistTubeHeight(double nHeight_)
        {
            m_nWaistTubeHeight = nHeight_;
        }
        public void InitializeWaistTubeHeight(double nHeight_)
        {
            m_nWaistTubeHeight = nHeight_;
        }
        public IParameterVerify GetWaistTubeHeightVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }

        #endregion

        #region 椭圆管
        /// <summary>
        /// 椭圆管长半径
        /// </summary>
        public double GetOvalTubeLongRadius()
        {
            return m_nOvalTubeLongRadius;
        }
        public void SetOvalTubeLongRadius(double nLongRadius_)
        {
            m_nOvalTubeLongRadius = nLongRadius_;
        }
       
        public void InitializeOvalTubeLongRadius(double nLongRadius_)
        {
            m_nOvalTubeLongRadius = nLongRadius_;
        }
        public IParameterVerify GetOvalTubeLongRadiusVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        /// <summary>
        /// 椭圆管短半径
        /// </summary>
        public double GetOvalTubeShortRadius()
        {
            return m_nOvalTubeShortRadius;
        }
        public void SetOvalTubeShortRadius(double nShortRadius_)
        {
            m_nOvalTubeShortRadius = nShortRadius_;
        }
        public void InitializeOvalTubeShortRadius(double nShortRadius_)
        {
            m_nOvalTubeShortRadius = nShortRadius_;
        }
        public IParameterVerify GetOvalTubeShortRadiusVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        #endregion
        #endregion

        #region 圆管
        /// <summary>
        /// 圆管半径
        /// </summary>
        public double GetCircleTubeRadius()
        {
            return m_nCircleTubeRadiu;
        }
        public void SetCircleTubeRadius(double nRadius_)
        {
            m_nCircleTubeRadiu = nRadius_;
        }
        public void InitializeCircleTubeRadius(double nRadius_)
        {
            m_nCircleTubeRadiu = nRadius_;
        }
        public IParameterVerify GetCircleTubeRadiusVerify()
        {
            return ParameterVerifyFactory.Create("[1,10000]");
        }
        #endregion

        #endregion
        
        #region 状态参数设置
        #region 规划轴参数设置
        public double GetDegreePosition()
        {
            // Converts the axis position to degrees with the axis's own ArcToAngle, the inverse of
            // the AngleToArc used when writing.
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefMockRotaryAxis.Position);
        }
        public double GetDegreeWorkcoor()
        {
            // Reads the work coordinate at m_nIndexOfAxis, so Configure must already have set both
            // that index and m_pRefGWorkcoor.
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefGWorkcoor.GetWorkcoor(m_nIndexOfAxis));
        }
        /// <summary>
        /// Shifts the work coordinate angle by whole turns into the window from -30 to 330. For
        /// example, 400 gives 40, -100 gives 260, and 700 gives 340 and then -20. The values -30
        /// and 330 are left as they are.
        /// </summary>
        public double GetDegreeTaskStart()
        {
            double tempDegreeTaskStart;
            tempDegreeTaskStart = GetDegreeWorkcoor();
            while(tempDegreeTaskStart<-30)
            {
                tempDegreeTaskStart = tempDegreeTaskStart + 360;
            }
            while(tempDegreeTaskStart>330)
            {
                tempDegreeTaskStart = tempDegreeTaskStart - 360;
            }
             return tempDegreeTaskStart;
        }
      
        public double GetStartupVelocity()
        {
            // Multiplies the stored value by 60, converts it to degrees and divides by 360.
            // SetStartupVelocity undoes these steps in reverse order: times 360, AngleToArc,
            // divided by 60.
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefMockRotaryAxis.StartupVelocity * 60) / 360;
        }
       
        public void SetStartupVelocity(double nStartupVelocity_)
        {
            try
            {
                double temp;
                double tempStartupVelocity_;
                tempStartupVelocity_ = nStartupVelocity_ * 360;
                temp = m_pRefMockRotaryAxis.AngleToArc(tempStartupVelocity_) / 60;
                // If the converted value is above the axis MaxVelocity by less than 1e-6, it is
                // stored as MaxVelocity minus 1e-6. A value entered equal to the maximum, but just
                // above it after conversion, therefore ends up just below it. Any other value is
                // written exactly as converted.
                if ((temp - m_pRefMockRotaryAxis.MaxVelocity < 0.000001) && (temp - m_pRefMockRotaryAxis.MaxVelocity > 0))
                {
                    m_pRefMockRotaryAxis.StartupVelocity = m_pRefMockRotaryAxis.MaxVelocity - 0.000001;
                }
                  
                else
               {
                   m_pRefMockRotaryAxis.StartupVelocity = m_pRefMockRotaryAxis.AngleToArc(tempStartupVelocity_) / 60;  
               }
              
            }
            catch (ParameterRangeOutOfArgumentException e)
            {
                // Reports the user's original input, and converts the arc-unit bounds e.Min and
                // e.Max back with the same steps as GetStartupVelocity, so the message bounds are
                // in the units the user typed.
                throw new ParameterRangeOutOfArgumentException(nStartupVelocity_, m_pRefMockRotaryAxis.ArcToAngle(e.Min * 60) / 360, m_pRefMockRotaryAxis.ArcToAngle(e.Max * 60) / 360);
            }
        }
        public void InitializeStartupVelocity(double nStartupVelocity_)
        {
            // Startup values go through the full setter, so they get the same conversion, clamping
            // and error rewrapping as a normal write.
            SetStartupVelocity(nStartupVelocity_);
        }
        public double GetSpeedG00Rev()
        {

            // SpeedG00Rev is stored on the task engine data, not on the axis, but is converted
            // with the rotary axis's ArcToAngle in the same way as the axis velocities.
            return m_pRefMockRotaryAxis.ArcToAngle(m_Task.EngineData.SpeedG00Rev * 60) / 360;

        }
       public void SetSpeedG00Rev(double nSpeedG00Rev_)
        {
            try
            {
                // The inverse conversion: times 360, AngleToArc, divided by 60. A range error is
                // rethrown with its bounds converted back.
                m_Task.EngineData.SpeedG00Rev = m_pRefMockRotaryAxis.AngleToArc(nSpeedG00Rev_ * 360) / 60;
            }
            catch (ParameterRangeOutOfArgumentException e)
            {
                throw new ParameterRangeOutOfArgumentException(nSpeedG00Rev_, m_pRefMockRotaryAxis.ArcToAngle(e.Min * 60) / 360, m_pRefMockRotaryAxis.ArcToAngle(e.Max * 60) / 360);
            }
        }
        public void InitializeSpeedG00Rev(double nSpeedG00Rev_)
        {
            SetSpeedG00Rev(nSpeedG00Rev_);
        }
        public double GetMaxVelocity()
        {
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefMockRotaryAxis.MaxVelocity * 60) / 360;
        }
        public void SetMaxVelocity(double nMaxVelocity_)
        {
            try
            {
                // per2 is PerPulse times MaxPpc divided by the device's T; the cast to int drops
                // any fraction of MaxPpc. The converted velocity is compared with per2 below.
                int nMaxPpc = (int)m_pRefMockRotaryAxis.Owner.Device.MaxPpc;
                double per1 = m_pRefMockRotaryAxis.PerPulse * nMaxPpc;
                double per2 = per1 / m_pRefMockRotaryAxis.Owner.Device.T;
                double nDegPerMin = nMaxVelocity_ * 360;
                double nArcVelocity = m_pRefMockRotaryAxis.AngleToArc(nDegPerMin) / 60;
                // If the converted velocity is above per2 by less than 1e-6, it is stored minus
                // 1e-6, which puts it just below per2. For example, per2 = 10 and nArcVelocity =
                // 10.0000004 stores 9.9999994. Larger excesses and values under per2 are written
                // unchanged.
                double nExcess = nArcVelocity - per2;
                if ((nExcess < 0.000001) && (nExcess > 0))
                {
                    m_pRefMockRotaryAxis.MaxVelocity = nArcVelocity - 0.000001;
                }
                else
                {
                    m_pRefMockRotaryAxis.MaxVelocity = m_pRefMockRotaryAxis.AngleToArc(nDegPerMin) / 60;
                }
            }
            catch (ParameterRangeOutOfArgumentException e)
            {
                // Rethrows the range error with the user's input and with e.Min and e.Max
                // converted back to the user's units.
                throw new ParameterRangeOutOfArgumentException(nMaxVelocity_, m_pRefMockRotaryAxis.ArcToAngle(e.Min * 60) / 360, m_pRefMockRotaryAxis.ArcToAngle(e.Max * 60) / 360);
            }
        }
        public void InitializeMaxVelocity(double nMaxVelocity_)
        {
            SetMaxVelocity(nMaxVelocity_);
        }
     
        public double GetMaxAcceleration()
        {
            // Acceleration is converted only between arc and degree units. Unlike the velocities,
            // it gets no scaling by 60 or 360.
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefMockRotaryAxis.MaxAcceleration);
        }
        public void SetMaxAcceleration(double nMaxAcceleration_)
        {
            // The input is checked against [0,100000] in degree units before conversion. Input
            // outside that range throws with those bounds as they are. A range error from the axis
            // itself is rethrown with its bounds converted by ArcToAngle.
            if (GetMaxAccelerationVerify().Verify(nMaxAcceleration_))
            {
                try
                {
                    m_pRefMockRotaryAxis.MaxAcceleration = m_pRefMockRotaryAxis.AngleToArc(nMaxAcceleration_);
                }
                catch (ParameterRangeOutOfArgumentException e)
                {
                    throw new ParameterRangeOutOfArgumentException(nMaxAcceleration_, m_pRefMockRotaryAxis.ArcToAngle(e.Min), m_pRefMockRotaryAxis.ArcToAngle(e.Max));
                }
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nMaxAcceleration_, 0, 100000);
            }
            
        }
        public void InitializeMaxAcceleration(double nMaxAcceleration_)
        {
            // Going through the setter means a loaded acceleration is range-checked and converted
            // exactly like one entered later.
            SetMaxAcceleration(nMaxAcceleration_);
        }
        public IParameterVerify GetMaxAccelerationVerify()
        {
            return ParameterVerifyFactory.Create("[0,100000]");
        }
        
        public double GetMaxAccAcc()
        {
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefMockRotaryAxis.MaxAccAcc);
        }
        public void SetMaxAccAcc(double nMaxAccAcc_)
        {
            // MaxAccAcc uses the same two-level check as SetMaxAcceleration: the local range
            // first, then the axis's own bounds converted back to degrees.
            if (GetMaxAccAccVerify().Verify(nMaxAccAcc_))
            {
                try
                {
                    m_pRefMockRotaryAxis.MaxAccAcc = m_pRefMockRotaryAxis.AngleToArc(nMaxAccAcc_);
                }
                catch (ParameterRangeOutOfArgumentException e)
                {
                    throw new ParameterRangeOutOfArgumentException(nMaxAccAcc_, m_pRefMockRotaryAxis.ArcToAngle(e.Min), m_pRefMockRotaryAxis.ArcToAngle(e.Max));
                }
            }
            else
            {
                throw new ParameterRangeOutOfArgumentException(nMaxAccAcc_, 0, 100000);
            }
           
        }
        public void InitializeMaxAccAcc(double nMaxAccAcc_)
        {
            // Like InitializeMaxAcceleration, this sends the initial value through the checking
            // setter.
            SetMaxAccAcc(nMaxAccAcc_);
        }
        public IParameterVerify GetMaxAccAccVerify()
        {
            return ParameterVerifyFactory.Create("[0,100000]");
        }
        #endregion
        #region JOG轴参数设置
       
        public double GetJogVelocityQuick()
        {
            // The fast and slow jog speeds are stored on the IJogMotion fetched in Configure. The
            // rotary axis's ArcToAngle and AngleToArc convert them, with the same scaling by 60
            // and 360 as the axis velocities.
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefJogMotion.VelocityQuick * 60) / 360;
        }
        public void SetJogVelocityQuick(double nVelocityQuick_)
        {
            try
            {
                m_pRefJogMotion.VelocityQuick = m_pRefMockRotaryAxis.AngleToArc(nVelocityQuick_ * 360) / 60;
            }
            catch (ParameterRangeOutOfArgumentException e)
            {
                throw new ParameterRangeOutOfArgumentException(nVelocityQuick_, m_pRefMockRotaryAxis.ArcToAngle(e.Min * 60) / 360, m_pRefMockRotaryAxis.ArcToAngle(e.Max * 60) / 360);
            }
        }
        public void InitializeJogVelocityQuick(double nVelocityQuick_)
        {
            SetJogVelocityQuick(nVelocityQuick_);
        }
        public double GetJogVelocity()
        {
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefJogMotion.Velocity * 60) / 360;
        }
        public void SetJogVelocity(double nVelocity_)
        {
            try
            {
                m_pRefJogMotion.Velocity = m_pRefMockRotaryAxis.AngleToArc(nVelocity_ * 360) / 60;
            }
            catch (ParameterRangeOutOfArgumentException e)
            {
                throw new ParameterRangeOutOfArgumentException(nVelocity_, m_pRefMockRotaryAxis.ArcToAngle(e.Min * 60) / 360, m_pRefMockRotaryAxis.ArcToAngle(e.Max * 60) / 360);
            }
        }
        public void InitializeJogVelocity(double nVelocity_)
        {
            SetJogVelocity(nVelocity_);
        }
        public double GetIncVelocity()
        {
            // The incremental velocity is stored on the IIncreaseMotion from Configure and uses
            // the same conversion as the jog speeds.
            return m_pRefMockRotaryAxis.ArcToAngle(m_pRefIncMotion.Velocity * 60) / 360;
        }
        public void SetIncVelocity(double nVelocity_)
        {
            try
            {
                m_pRefIncMotion.Velocity = m_pRefMockRotaryAxis.AngleToArc(nVelocity_ * 360) / 60;
            }
            catch (ParameterRangeOutOfArgumentException e)
            {
                throw new ParameterRangeOutOfArgumentException(nVelocity_, m_pRefMockRotaryAxis.ArcToAngle(e.Min * 60) / 360, m_pRefMockRotaryAxis.ArcToAngle(e.Max * 60) / 360);
            }
        }
        public void InitializeIncVelocity(double nVelocity_)
        {
            SetIncVelocity(nVelocity_);
        }
        #endregion

        #region 异型管参数设置
        #region 腰型管参数设置
        public double GetMiddleOffset2()
        {
            return m_nMiddleOffset2;
        }
        /// <summary>
        /// After storing the value, the setter sends the same communicate-target notification as
        /// Configure, and only when a target pointer exists. InitializeMiddleOffset2 stores the
        /// value without notifying.
        /// </summary>
        public void SetMiddleOffset2(double nValue_)     
        {
            m_nMiddleOffset2 = nValue_;
           
            unsafe
            {
                CCommunicateTarget_CSharp* targeT = Module1.GetCommunicateTarget();
               if(targeT!=null)
               {
                   Module1.NotifyCommunicateTarget(targeT);
               }
            }
        }
        public void InitializeMiddleOffset2(double nValue_)
        {
           m_nMiddleOffset2 = nValue_;
           
        }

        public double GetMiddleOffset3()
        {
            return m_nMiddleOffset3;
        }
        /// <summary>
        /// Same as SetMiddleOffset2: store the value, then notify only if a target exists. The
        /// initializer does not notify.
        /// </summary>
        public void SetMiddleOffset3(double nValue_)
        {
            m_nMiddleOffset3 = nValue_;
           
            unsafe
            {
                CCommunicateTarget_CSharp* targeT = Module1.GetCommunicateTarget();
                if (targeT != null)
                {
                    Module1.NotifyCommunicateTarget(targeT);
                }
            }
        }
        public void InitializeMiddleOffset3(double nValue_)
        {
            m_nMiddleOffset3 = nValue_;

        }
        public double GetMiddleOffset4()
        {
            return m_nMiddleOffset4;
        }
        /// <summary>
        /// Same store-then-notify sequence for the third offset. InitializeMiddleOffset4 only
        /// assigns.
        /// </summary>
        public void SetMiddleOffset4(double nValue_)
        {
            m_nMiddleOffset4 = nValue_;
           
              unsafe
              {
                  CCommunicateTarget_CSharp* targeT = Module1.GetCommunicateTarget();
                  if (targeT != null)
                  {
                      Module1.NotifyCommunicateTarget(targeT);
                  }
              }
        }
       public void InitializeMiddleOffset4(double nValue_)
        {
           m_nMiddleOffset4 = nValue_;
           
        }
        #endregion
        
        #endregion

        #endregion

        #region  方法
        #region 切割用到的方法
        /// <summary>
        /// Applies the same [-30, 330] degree fold as GetDegreeTaskStart. It then writes the result
        /// back, converted to arc, as the work coordinate of the rotary axis. Because of this, a task
        /// starts within one turn of its current angle.
        /// </summary>
        public void CutWorkcoor()
        {
            double tempDegreeTaskStart;
            tempDegreeTaskStart = GetDegreeWorkcoor();
            while (tempDegreeTaskStart < -30)
            {
                tempDegreeTaskStart = tempDegreeTaskStart + 360;
            }
            while (tempDegreeTaskStart > 330)
            {
                tempDegreeTaskStart = tempDegreeTaskStart - 360;
            }
            // The folded angle is converted back with AngleToArc, matching how GetDegreeWorkcoor
            // converts the work coordinate out. For example, a work coordinate reading 400 degrees
            // is written back as AngleToArc(40).
            m_pRefGWorkcoor.SetWorkcoor(m_nIndexOfAxis,m_pRefMockRotaryAxis.AngleToArc(tempDegreeTaskStart));
        }
        /// <summary>
        /// A plain int with no range check. It reads -1 from the constructor until SetDiameterError
        /// writes a new value.
        /// </summary>
        public int GetDiameterError()
        {
            return m_nDiameterError;
        }
        public void SetDiameterError(int nDiameterError_)
        {
            m_nDiameterError = nDiameterError_;
        }
        #endregion

        #endregion
        /// <summary>
        /// Both branches pass the disposing flag to the base class unchanged.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDisposing_)
        {
            if (bDisposing_)
            {
                base.Dispose(true);
            }
            
            else
            {
                base.Dispose(false);
            }
        }

        #region 参数属性
        /// <summary>
        /// Each property method returns a new ParameterProperty with the same text in Name and Desc
        /// and with EffectTime Load. The tube geometry entries use Manager level.
        /// </summary>
        public ParameterProperty GetTubeTypeProperty()
        {
            return new ParameterProperty { Name = "管体类型", Desc = "管体类型", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetConfigWidthProperty()
        {
            return new ParameterProperty { Name = "矩形管宽度", Desc = "矩形管宽度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetConfigHeightProperty()
        {
            return new ParameterProperty { Name = "矩形管高度", Desc = "矩形管高度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetConfigRadiusProperty()
        {
            return new ParameterProperty { Name = "矩形管拐角半径", Desc = "矩形管拐角半径", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetConfigThicknessProperty()
        {
            return new ParameterProperty { Name = "矩形管壁厚", Desc = "矩形管壁厚", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetTubeLengthProperty()
        {
            return new ParameterProperty { Name = "管长", Desc = "管长", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetCircleTubeRadiusProperty()
        {
            return new ParameterProperty { Name = "圆管半径", Desc = "圆管半径", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetWaistTubeWidthProperty()
        {
            return new ParameterProperty { Name = "腰型管宽度", Desc = "腰型管宽度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetWaistTubeHeightProperty()
        {
            return new ParameterProperty { Name = "腰型管高度", Desc = "腰型管高度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetOvalTubeLongRadiusProperty()
        {
            return new ParameterProperty { Name = "椭圆管长半径", Desc = "椭圆管长半径", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetOvalTubeShortRadiusProperty()
        {
            return new ParameterProperty { Name = "椭圆管短半径", Desc = "椭圆管短半径", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        /// <summary>
        /// Startup velocity, maximum velocity, maximum acceleration and MaxAccAcc require
        /// Manufacturer level. The rapid, jog and incremental speeds use Manager level.
        /// </summary>
        public ParameterProperty GetStartupVelocityProperty()
        {
            return new ParameterProperty { Name = "旋转轴起跳速度", Desc = "旋转轴起跳速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }
        public ParameterProperty GetSpeedG00RevProperty()
        {
            return new ParameterProperty { Name = "旋转轴空程速度", Desc = "旋转轴空程速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetMaxVelocityProperty()
        {
            return new ParameterProperty { Name = "旋转轴最大速度", Desc = "旋转轴最大速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }
        public ParameterProperty GetMaxAccelerationProperty()
        {
            return new ParameterProperty { Name = "旋转轴最大加速度", Desc = "旋转轴最大加速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }
        public ParameterProperty GetMaxAccAccProperty()
        {
            return new ParameterProperty { Name = "旋转轴最大加加速度", Desc = "旋转轴最大加加速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }
        public ParameterProperty GetJogVelocityQuickProperty()
        {
            return new ParameterProperty { Name = "旋转轴手动高速", Desc = "旋转轴手动高速", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetJogVelocityProperty()
        {
            return new ParameterProperty { Name = "旋转轴手动低速", Desc = "旋转轴手动低速", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        public ParameterProperty GetIncVelocityProperty()
        {
            return new ParameterProperty { Name = "旋转轴步进速度", Desc = "旋转轴步进速度", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }
        #endregion

        #region 字段声明
        
        

        string m_strParameterName;
        String m_strSetLastError;
        int m_nDiameterError;
        /// <summary>
        /// Fetched in Initialize and used only to read and write SpeedG00Rev on its engine data.
        /// </summary>
        Bravevia.Motion.Task.Task m_Task;
        /// <summary>
        /// Fetched in Initialize. Its ArcToAngle and AngleToArc perform every angle, velocity and
        /// acceleration conversion in this class.
        /// </summary>
        Bravevia.MotionControl.Core.MockRotaryAxis m_pRefMockRotaryAxis;//虚拟轴接口
        /// <summary>
        /// Fetched in Configure. It supplies the axis list used to find m_nIndexOfAxis and holds
        /// the work coordinate read and written through that index.
        /// </summary>
        Bravevia.MotionControl.Core.GWorkcoor m_pRefGWorkcoor;//虚拟轴, 自己配置的工件坐标接口
        /// <summary>
        /// Position of the rotary axis in the work coordinate owner's Axes array. It is -1 until
        /// Configure finds the axis.
        /// </summary>
        int m_nIndexOfAxis;//切割轴，虚拟轴的坐标
        /// <summary>
        /// Fetched in Configure. It holds the fast and slow jog speeds.
        /// </summary>
        Bravevia.MotionControl.Core.IJogMotion m_pRefJogMotion;//JOG轴接口
        /// <summary>
        /// Fetched in Configure. It holds the incremental velocity.
        /// </summary>
        Bravevia.MotionControl.Core.IIncreaseMotion m_pRefIncMotion;//增量轴接口


        

        /// <summary>
        /// 管体类型
        /// </summary>
        int m_nTubeType;

        /// <summary>
        /// 方管尺寸
        /// </summary>
        double m_nConfigWidth;
        /// <summary>
        /// Height, corner radius and thickness make up the rest of the rectangular profile. Each
        /// setter leaves its field unchanged when the new value is within 1e-9.
        /// </summary>
        double m_nConfigHeight;
        double m_nConfigRadius;
        double m_nConfigThickness;

        /// <summary>
        /// 4种类型的尺寸
        /// </summary>
        double m_nTubeLength;
       

        /// <summary>
        /// Read and written by the CircleTubeRadius accessors. The constructor sets it to 50.
        /// </summary>
        double m_nCircleTubeRadiu;
        
        /// <summary>
        /// Waist tube width and height. Their setters assign without any tolerance check.
        /// </summary>
        double m_nWaistTubeWidth;
        double m_nWaistTubeHeight;
       
        /// <summary>
        /// Oval tube long and short radius. The constructor sets them to 100 and 50.
        /// </summary>
        double m_nOvalTubeLongRadius;
        double m_nOvalTubeShortRadius;
        

        #region 腰型管参数设置
       
       
        /// <summary>
        /// The three MiddleOffset values start at 0. Writing them through their setters also
        /// notifies the communicate target.
        /// </summary>
        double m_nMiddleOffset2;
        double m_nMiddleOffset3;
        double m_nMiddleOffset4;
        #endregion


        #endregion
    
    }


    
}
