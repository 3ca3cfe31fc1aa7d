/*
 * Runs a stepwise downward Z move while the GradualPiece input bit is on, and clears that bit once
 * the live count reaches the count for a configured height. Configure wires everything: a port
 * change is marshalled to OnGradualDown, which starts the move on true and asks a matching motion
 * to leave on false. A shared device timer calls GoingDown, which raises GradualDownReady and
 * clears GradualPiece after two consecutive height matches; the step motion's NextReady does the
 * same through ZMotionNextReady. Entering lock, pausing or braking on Channel0 also clears the
 * input. _signalCount is shared by OnGradualDown and GoingDown.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using ZFollowSystem.Motions;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Actions.SampleActions;
using System.Windows;

namespace ZFollowSystem.Actions.ZAxeActions.PunchAction
{
    /// <summary>
    ///  渐进向下运动
    /// </summary>
    class GradualDown : SubComponent
    {
        #region 参数

        /// <summary>
        /// This value is negated and passed to MoveDistValue. Its sign also selects which way the
        /// count comparison in GoingDown runs.
        /// </summary>
        double _maxDownDis = 1000; // 最大下降距离

        double _maxOrMinPunchHeight = 5; //最大或最小渐进高度

        double _gradualSpeed = 5; // 渐进速度

        public double MaxDownDis
        {
            get { return _maxDownDis; }
            set
            {
                if( _maxDownDis == value )
                {
                    return;
                }
                _maxDownDis = value;
            }
        }

        public double MaxOrMinPunchHeight
        {
            get { return _maxOrMinPunchHeight; }
            set
            {
                if( _maxOrMinPunchHeight == value )
                {
                    return;
                }
                _maxOrMinPunchHeight = value;
            }
        }

        public double GradualSpeed
        {
            get { return _gradualSpeed; }
            set
            {
                if( _gradualSpeed == value )
                {
                    return;
                }

                // The upper bound is read from the Z feedback axis, so Owner must be set before
                // this setter runs. A value that CheckScope rejects against the range 0 to that
                // maximum is ignored, and the old speed is kept.
                double maxSpeed = ((PhysicalAxis)Owner.AxisFeedbackZ.Axis).MaxVelocity;

                if( !ParameterScope.CheckScope<double>( value, 0, maxSpeed, "" ) )
                {
                    return;
                }

                _gradualSpeed = value;
            }
        }

        /// <summary>
        /// Registers the three values in state with immediate effect. The first two go through the
        /// properties, so GradualSpeed keeps its range check; the third writes the field directly.
        /// </summary>
        public override void InitializeParameter( ParameterCategoryNode nnt, ParameterCategoryNode state )
        {
            state.CreateParamterNode<double>( "GradualSpeed", ParameterUnit.Degree
                , () => { return GradualSpeed; }

                , ( double d ) => { GradualSpeed = d; }
               , () =>
               {
                   return new ParameterProperty()
                   {
                       EffectTime = ParameterEffectTime.Now,
                       Name = "渐进速度",
                       Desc = "渐进速度",
                   };

               }
               );

            state.CreateParamterNode<double>( "GradualMaxDis", ParameterUnit.Degree
               , () => { return MaxDownDis; }

               , ( double d ) => { MaxDownDis = d; }
              , () =>
              {
                  return new ParameterProperty()
                  {
                      EffectTime = ParameterEffectTime.Now,
                      Name = "最大渐进距离",
                      Desc = "最大渐进距离",
                  };

              }
              );

            state.CreateParamterNode<double>( "MaxOrMinPunchHeight", ParameterUnit.Length
              , () => { return _maxOrMinPunchHeight; }

              , ( double d ) => { _maxOrMinPunchHeight = d; }
             , () =>
             {
                 return new ParameterProperty()
                 {
                     EffectTime = ParameterEffectTime.Now,
                     Name = "最大或最小渐近高茺",
                     Desc = "最大或最小渐近高茺",
                 };

             }
             );
        }

        #endregion 参数

        #region 配置

        // 渐进向下信号
        IMCBitPort GradualPiece;

        // 渐进向下信号
        IMCBitPort GradualDownReady;

        ZMotion _zMotion;

        DeviceControl _deviceControl;

        SampleDataManager _sampleDataManager;

        // 进入的计数
        uint _enterCout = 0;

        // 信号计数
        uint _signalCount = 0;

        /// <summary>
        /// This tag is passed with the move and compared against EnteredMotionType, so the handlers
        /// act only on a move this component started.
        /// </summary>
        VarStepMotionType _MyMotionType = new VarStepMotionType( 2, "GradualPieceDown" );

        public override void Configure()
        {
            IMCBitPort bitPort = Owner.RefBitPortManager.GetBitPort( "GradualPiece" );
            if( bitPort != null )
            {
                GradualPiece = bitPort;
                // BeginInvoke queues OnGradualDown on the WPF dispatcher, so it runs later on the
                // UI thread rather than on the thread that raised the port event.
                GradualPiece.ValueChanged += ( object o, BitStateChangedEventAgrs e ) =>
                {
                    Application.Current.Dispatcher.BeginInvoke( new Action( () =>
                    {
                        OnGradualDown( e.NewValue );
                    } )

                     );

                };
            }

            GradualDownReady = Owner.RefBitPortManager.GetBitPort( "GradualDownReady" );

            _zMotion = Owner.GetSubComponent<ZMotion>();
            _deviceControl = Owner.GetSubComponent<DeviceControl>();
            _sampleDataManager = Owner.GetSubComponent<SampleDataManager>();

            Override.DeviceTimer.Instance.AddElapsedEventHandler( GoingDown ); // 进行定时器

             //  进行中的渐进运动位置
            //运动完成，计算机超时，跟随到位发送位
            _zMotion.VarStepMotion.NextReady += ZMotionNextReady;

            Owner.Channel0.StateChanged += OnChannelStateChange;
        }

        /// <summary>
        /// 切换渐进向下信号 位
        /// </summary>
        /// <param name="bValue_"></param>
        protected void OnGradualDown( bool bValue_ )
        {
            // Either edge clears the run of matching ticks that GoingDown counts, so each new move
            // needs two fresh matches.
            _signalCount = 0;

            if( bValue_ == false )
            {
                // Only a variable step motion on Channel1 that was entered with this component's
                // tag is asked to leave; other motions keep running.
                VariableStepMotion vm = Owner.Channel1.CurrentMotion as VariableStepMotion;
                if( vm != null && vm.EnteredMotionType == _MyMotionType && vm.IsEntered )
                {
                    Owner.Channel1.CurrentMotion.BeginLeave( false, null, null );

                    RecordData.RecordRunString( "渐进向下关闭，运动离开" );
                }
                return; // 如果是否，则不进行操作。
            }

            _zMotion.MoveDistValue( -1 * MaxDownDis, GradualSpeed, _MyMotionType );
        }

        /// <summary>
        /// 通道的当前运动为渐进向下时，表明运动为渐进向下
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        void GoingDown( object o, EventArgs e )
        {
            _enterCout++;
            // Every fifth tick is skipped. The counter wraps back to 1 only after passing 60000:
            // since 60000 is itself a skipped tick, the reset happens at 60001.
            if( _enterCout % 5 == 0 )
            {
                return;
            }

            if( _enterCout > 60000 )
            {
                _enterCout = 1;
            }

            if( GradualPiece == null )
            {
                return;
            }

            if( GradualPiece.Value == false )
            {
                return;
            }

            //进行位置的判断:获取跟随到位的位置的计数值。@2016年5月12日
            
            int currCptValue = _deviceControl.CptValueMgr.CpctValue;

            // The height is scaled by 100 before being compared with MaxDistValue. A height beyond
            // that value resets the run instead of matching.
            if( ( int )( _maxOrMinPunchHeight * 100 ) <= _sampleDataManager.MaxDistValue )
            {
                int cptValue = _sampleDataManager.GetCptValue( _maxOrMinPunchHeight );

                // The match direction follows the sign of _maxDownDis: a positive setting needs
                // the live count at or below the height's count, and a negative one at or above
                // it.
                if( ( currCptValue <= cptValue && _maxDownDis > 0 )
                    || ( currCptValue >= cptValue && _maxDownDis < 0 ) )
                {
                    /// 高度可以使用
                    _signalCount++;

                    // Two consecutive checked ticks must match; any miss in between sets the count
                    // back to 0 in the else branches.
                    if( _signalCount >= 2 )  // 如果当前计数大于或等于设置的计数则开启
                    {
                        //运动配置文件中对应的信号启用
                        if( GradualDownReady != null )
                        {
                            GradualDownReady.Value = true;
                        } 

                        // Clearing the input makes later ticks return early at the GradualPiece
                        // check, so the ready bit is not driven again until the input turns on.
                        GradualPiece.Value = false;

                        RecordData.RecordRunString( "渐进向下遇到跟随到位，关闭渐进向下" );
                    }
                }
                else
                {
                    _signalCount = 0;
                }
            }
            else
            {
                _signalCount = 0;
            }
        }

        /// <summary>
        /// 在该渐进向下状态下运动，运动在进行中表示该运动的改变. 
        /// 运动到达时表示挥向超时器.
        /// 电机到达:已经是通过跟随到位处理
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        void ZMotionNextReady( object o, MotionNextReadyEventArgs e )
        {
            // When the input is on and this component's move is still the entered one, this raises
            // the same ready bit and clears the input as a height match does. The run can
            // therefore end through this path even when the height check has not fired.
            if( GradualPiece != null && GradualPiece.Value && _zMotion.VarStepMotion.EnteredMotionType == _MyMotionType )
            {
                //运动配置文件中对应的信号启用
                if( GradualDownReady != null )
                {
                    GradualDownReady.Value = true;
                }

                if( GradualPiece != null )
                {
                    GradualPiece.Value = false;
                }
            }
        }

        /// <summary>
        /// 通道进入复位、暂停或停止时关闭渐进向下信号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnChannelStateChange( object sender, ChannelStateChangeEventArgs e )
        {
            // Only the entry edge into lock, pausing or braking clears the input, not repeats of the
            // same state.
            if( ( e.OldState != ChannelState.Lock
                && e.NewState == ChannelState.Lock )
                || ( e.OldState != ChannelState.Pausing
                && e.NewState == ChannelState.Pausing )
                || ( e.OldState != ChannelState.Braking
                && e.NewState == ChannelState.Braking ) )
            {
                if( GradualPiece != null )
                {
                    GradualPiece.Value = false;
                }
            }
        }

        /// <summary>
        /// Removing the handler stops the shared timer from calling GoingDown after disposal; the
        /// base class then releases its own part.
        /// </summary>
        public override void DisposeUnmanagerResource()
        {
            ZFollowSystem.Override.DeviceTimer.Instance.RemoveElapsedEventHandler( GoingDown );

            base.DisposeUnmanagerResource();
        }

        #endregion 配置
    }
}
