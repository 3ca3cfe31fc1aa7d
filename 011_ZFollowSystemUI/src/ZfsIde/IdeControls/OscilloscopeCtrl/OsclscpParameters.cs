/*
 * Holds one oscilloscope view's axis ranges, scale units, auto-setup flag and jump limit,
 * identified by the inherited Name, and raises PropertyChanged for bindings. Every constructed
 * instance adds itself to a static list, which GetObjects searches by Name. InitializeParameter
 * links the properties to software parameter nodes under the nnt category through getter and
 * setter lambdas, so values move between the parameter system and this object. The *Path
 * properties rebuild those same node keys with the "ZFollow0_" prefix. RefreshUi lets an owner run
 * a UI refresh callback that it assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Bravevia.Utility;
using ZFollowSystem;
namespace ZFollowSystemUI.ZfsIde.IdeControls.OscilloscopeCtrl
{
    /// <summary>
    ///     示波器的配置参数
    /// </summary>
    public class OsclscpParameters : SubComponent, INotifyPropertyChanged
    {
	    /// <summary>
	    /// This is the prefix of every *Path string. The rest of each path is Name plus the
	    /// property name, which is exactly the node key created in InitializeParameter.
	    /// </summary>
	    private const string ZfsName = "ZFollow0_";
          private bool   _isAutoSetParameter;             //是否自动设置示波器的水平轴和竖直轴
        private double _hrzntlMaxValue ;                //水平轴最大值
        private double _hrzntlMinValue ;                //水平轴最小值
        private double _hrzntlScaleUnitValue ;          //水平轴刻度单位值
        private string _hrzntlScaleUnitName = "Hz";      //水平轴的刻度单位名称
        private double _vrtclMaxValue  ;                //竖直轴最大值
        private double _vrtclMinValue  ;                //竖直轴的最小值
        private double _vrtclScaleUnitValue;          //竖直轴的刻度单位数
        private string _vrtclScaleUnitName   = "mm";   //竖直轴的刻度单位名称
        private double _maxJumpyValue;                //最大的突变值
	    /// <summary>
            /// 构造函数
            /// </summary>
            public OsclscpParameters()
            {
                  // Every instance is appended here, including those that GetObjects creates on a
                  // miss. This class never removes entries, so the list keeps every instance ever
                  // constructed.
                  PrmtrObjects.Add(this);
            }
            /// <summary>
            /// 通过名称获取示例对象
            /// </summary>
            /// <param name="name">轴名</param>
            /// <returns></returns>
            public static OsclscpParameters GetObjects(string name)
            {
                  // A linear search that returns the first registered instance whose Name equals
                  // name. If several instances share a Name, the earliest one registered wins.
                  foreach (var prmtr in PrmtrObjects)
                  {
                        if (prmtr.Name == name)
                        {
                              return prmtr;
                        }
                  }
                  // On a miss, a fresh instance is returned and its constructor adds it to
                  // PrmtrObjects. The requested name is not assigned to it here.
                  return new OsclscpParameters();
            }
            /// <summary>
            /// 静态示例集合
            /// </summary>
            private static readonly List<OsclscpParameters> PrmtrObjects = new List<OsclscpParameters>();

        /// <summary>
        ///     是否自动设置示波器的水平轴和竖直轴
        /// </summary>
        public bool IsAutoSetParameter
        {
            get { return _isAutoSetParameter; }
            // These setters assign and notify without comparing, so every assignment raises
            // PropertyChanged, even one that repeats the current value.
            set { _isAutoSetParameter = value; OnPropertyChanged("IsAutoSetParameter"); }
           
        }
        /// <summary>
        ///     水平轴最大值
        /// </summary>
        public double HrzntlMaxValue
        {
          get { return _hrzntlMaxValue; }
          // Values are stored exactly as given. Nothing here enforces that a maximum exceeds its
          // minimum or that a scale unit is non-zero.
          set { _hrzntlMaxValue = value; OnPropertyChanged("HrzntlMaxValue"); }
        }
        /// <summary>
        ///     水平轴最小值
        /// </summary>
        public double HrzntlMinValue
        {
          get { return _hrzntlMinValue; }
          set { _hrzntlMinValue = value; OnPropertyChanged("HrzntlMinValue"); }
        }
        /// <summary>
        ///     水平轴刻度单位值
        /// </summary>
        public double HrzntlScaleUnitValue
        {
          get { return _hrzntlScaleUnitValue; }
            set { _hrzntlScaleUnitValue = value; OnPropertyChanged("HrzntlScaleUnitValue"); }
        }
        /// <summary>
        ///     水平轴的刻度单位名称
        /// </summary>
        public string HrzntlScaleUnitName
        {
          get { return _hrzntlScaleUnitName; }
          // The string setters accept any value, including null or empty, and pass it straight to
          // the parameter node's getter.
          set { _hrzntlScaleUnitName = value; OnPropertyChanged("HrzntlScaleUnitName"); }
        }
        /// <summary>
        ///     竖直轴最大值
        /// </summary>
        public double VrtclMaxValue
        {
          get { return _vrtclMaxValue; }
          set
          {
            _vrtclMaxValue = value;
            OnPropertyChanged("VrtclMaxValue");
          }

        }
        /// <summary>
        ///     竖直轴的最小值
        /// </summary>
        public double VrtclMinValue
        {
          get { return _vrtclMinValue; }
          set
          {
            _vrtclMinValue = value;
            OnPropertyChanged("VrtclMinValue");
          }

        }
        /// <summary>
        ///     竖直轴的刻度单位数
        /// </summary>
        public double VrtclScaleUnitValue
        {
          get { return _vrtclScaleUnitValue; }
          set
          {
            _vrtclScaleUnitValue = value;
            OnPropertyChanged("VrtclScaleUnitValue");
          }
        }
        /// <summary>
        ///     竖直轴的刻度单位名称
        /// </summary>
        public string VrtclScaleUnitName
        {
          get { return _vrtclScaleUnitName; }
          set
          {
            _vrtclScaleUnitName = value;
            OnPropertyChanged("VrtclScaleUnitName");
          }
        }
        /// <summary>
        ///     最大的突变值
        /// </summary>
        public double MaxJumpyValue
        {
          get { return _maxJumpyValue; }
          set
          {
            // MaxJumpyValue has no node in InitializeParameter and no *Path property, unlike the
            // axis settings.
            _maxJumpyValue = value; OnPropertyChanged("MaxJumpyValue");
          }
        }


	    #region 参数路径

	    public string HrzntlMaxValuePath
	    {
		    // Example: with Name "X", this returns "ZFollow0_XHrzntlMaxValue", which is the prefix
		    // followed by the node key Name + "HrzntlMaxValue" registered in InitializeParameter.
		    get {return ZfsName + Name + "HrzntlMaxValue";}
	    }

	    public string HrzntlMinValuePath
	    {
		    get { return ZfsName + Name + "HrzntlMinValue"; }
	    }

	    public string HrzntlScaleUnitValuePath
	    {
		    get { return ZfsName + Name + "HrzntlScaleUnitValue"; }
	    }

	    public string HrzntlScaleUnitNamePath
	    {
		    get { return ZfsName + Name + "HrzntlScaleUnitName"; }
	    }

	    public string VrtclMaxValuePath
	    {
		    get { return ZfsName + Name + "VrtclMaxValue"; }
	    }

	    public string VrtclMinValuePath
	    {
		    get { return ZfsName + Name + "VrtclMinValue"; }
	    }

	    public string VrtclScaleUnitValuePath
	    {
		    get { return ZfsName + Name + "VrtclScaleUnitValue"; }
	    }

	    public string VrtclScaleUnitNamePath
	    {
		    get { return ZfsName + Name + "VrtclScaleUnitName"; }
	    }
	
	
	    #endregion
	
	
	    /// <summary>
      /// 初始化软件参数
      /// </summary>
      /// <param name="nnt"></param>
      /// <param name="state"></param>
      public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
      {
            // All nine nodes go under nnt, and the state argument is not used in this method. Each
            // call passes lambdas that read and write this instance's properties, so writes from
            // the parameter system go through the setters and raise notifications. Numeric values
            // use CreateParamterNode with ParameterUnit.None, the two unit names use
            // CreateRefParamterNode, and every node is marked to take effect on restart.
            IsAutoSetParameter = true; //因为插件类只有该参数会在程序开始后改变，所以初始化时要设为默认值
            #region 关联软件参数
           
	          //是否自动设置示波器的水平轴和竖直轴
          nnt.CreateParamterNode(Name + "IsAutoSetParameter", () => IsAutoSetParameter, d => IsAutoSetParameter = d, () => new ParameterProperty { EffectTime = ParameterEffectTime.Restart });
     
          //水平轴最大值
          nnt.CreateParamterNode(Name + "HrzntlMaxValue", ParameterUnit.None, () => HrzntlMaxValue, d => HrzntlMaxValue = d, () => new ParameterProperty { Name = "水平标尺最大值", EffectTime = ParameterEffectTime.Restart, Desc = "水平标尺最大值", Level = ParameterLevel.Manager });
        
          //水平轴最小值
          nnt.CreateParamterNode(Name + "HrzntlMinValue", ParameterUnit.None, () => HrzntlMinValue, d => HrzntlMinValue = d, () => new ParameterProperty { Name = "水平标尺最小值", EffectTime = ParameterEffectTime.Restart, Desc = "水平标尺最小值", Level = ParameterLevel.Manager });
         
          //水平轴刻度单位值
          nnt.CreateParamterNode(Name + "HrzntlScaleUnitValue", ParameterUnit.None, () => HrzntlScaleUnitValue, d => HrzntlScaleUnitValue = d, () => new ParameterProperty { Name = "水平标尺刻度单位值", EffectTime = ParameterEffectTime.Restart, Desc = "水平标尺刻度单位值", Level = ParameterLevel.Manager });
          
          //水平轴的刻度单位名称
          nnt.CreateRefParamterNode(Name + "HrzntlScaleUnitName", () => HrzntlScaleUnitName, d => HrzntlScaleUnitName = d, () => new ParameterProperty { Name = "水平标尺单位", EffectTime = ParameterEffectTime.Restart, Desc = "水平标尺单位", Level = ParameterLevel.Manager });
         

          //竖直轴最大值
        nnt.CreateParamterNode(Name + "VrtclMaxValue", ParameterUnit.None, () => VrtclMaxValue, d => VrtclMaxValue = d, () => new ParameterProperty { Name = "竖直标尺最大值", EffectTime = ParameterEffectTime.Restart, Desc = "竖直标尺最大值", Level = ParameterLevel.Manager });
        
          //竖直轴的最小值
          nnt.CreateParamterNode(Name + "VrtclMinValue", ParameterUnit.None, () => VrtclMinValue, d => VrtclMinValue = d, () => new ParameterProperty { Name = "竖直标尺最小值", EffectTime = ParameterEffectTime.Restart, Desc = "竖直标尺最小值", Level = ParameterLevel.Manager });

          //竖直轴的刻度单位数
          nnt.CreateParamterNode(Name + "VrtclScaleUnitValue", ParameterUnit.None, () => VrtclScaleUnitValue, d => VrtclScaleUnitValue = d, () => new ParameterProperty { Name = "竖直标尺刻度单位值", EffectTime = ParameterEffectTime.Restart, Desc = "竖直标尺刻度单位值", Level = ParameterLevel.Manager });
          
          //竖直轴的刻度单位名称
          nnt.CreateRefParamterNode(Name + "VrtclScaleUnitName", () => VrtclScaleUnitName, d => VrtclScaleUnitName = d, () => new ParameterProperty { Name = "竖直标尺的刻度单位名", EffectTime = ParameterEffectTime.Restart, Desc = "竖直标尺的刻度单位名", Level = ParameterLevel.Manager });
         
          
            #endregion
      }

	    #region INotifyPropertyChanged Members

	    /// <summary>
	    /// Bindings subscribe here, and the event is raised only through OnPropertyChanged.
	    /// </summary>
	    public event PropertyChangedEventHandler PropertyChanged;

	    private void OnPropertyChanged(string name)
	    {
		    var temp = PropertyChanged;
		    // Notifications are dropped while Application.Current is null, that is, when no WPF
		    // Application object exists, so in that case the setters only store values.
		    if (temp != null&&Application.Current!=null)
		    {
			    // The local copy taken above keeps a handler that is unsubscribed concurrently
			    // from causing a null invocation between the check and the call.
			    temp(this, new PropertyChangedEventArgs(name));
		    }
	    }

	    #endregion

        /// <summary>
        /// Ui刷新
        /// </summary>
        public Action RefreshUiEvent;
   
        /// <summary>
        /// Ui刷新
        /// </summary>
        public void RefreshUi()
        {
              // RefreshUiEvent is a public Action field rather than an event, so any holder can
              // replace it with plain assignment. RefreshUi does nothing while it is null.
              if (RefreshUiEvent != null)
              {
                    RefreshUiEvent();
              }
        }

    }
}
