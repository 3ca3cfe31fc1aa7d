/*
 * Builds a component from an XML add-in element and prepares its helper managers. Build takes the
 * element from IAddInType and sets Name from its ComponentName attribute. It reports that name
 * through the MCRuntime message event, then passes the same element to four managers in turn:
 * extend properties, referenced components, data parameters and bit ports. Initialize later hands
 * Name to two of those managers, so it uses whatever name Build stored. Build failures are caught
 * and returned as text instead of thrown.
 */
using System;
using Bravevia.Utility;
using System.Xml;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
	/// <summary>
	/// 控制模块抽象类，所有控制器模块不要继承这个类，应该继承这个类的派生类
	/// </summary>
    /// <typeparam name="T">这个类所属的其他类型</typeparam>
    public abstract class MCAbstractComponent<T> :        
        IMCName, IMCConfigure, IMCInitialize, IMCUnInitialize, IAddIn, IDisposable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        protected MCAbstractComponent() { }

        /// <summary>
        /// 配置函数
        /// </summary>
        public abstract void Configure();

        /// <summary>
        /// 拥有这个对象的其他类，某些类中存在这个，比如MCRuntime，
        /// 某些类则不存在，比如AxisBase
        /// </summary>
        public T Owner { get; set; }

        /// <summary>
        /// 模块名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 附属属性，用来储存外部信息
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// 是否已经构建好
        /// </summary>
        public virtual bool IsConfigured { get; protected set; }

        /// <summary>
        /// 扩展属性的管理器
        /// </summary>
        public MCExtendPropertyManager ExtendPropertyManager
        {
            get
            {
                return extendPropertyManager;
            }
            protected set
            {
                extendPropertyManager = value;
            }
        }

        /// <summary>
        /// 组件中引用其他组件的管理器
        /// </summary>
        public MCRefComponentManager RefComponentManager
        {
            get
            {
                return refComponentManager;
            }
            protected set
            {
                refComponentManager = value;
            }
        }

        /// <summary>
        /// 对数值参数的管理器
        /// </summary>
        public MCRefParameterManager RefDataParameterManager
        {
            get
            {
                return refDataParameterManager;
            }
            protected set
            {
                refDataParameterManager = value;
            }
        }

        /// <summary>
        /// 对位IO引用的管理器
        /// </summary>
        public MCRefBitPortManager RefBitPortManager
        {
            get
            {
                return refBitPortManager;
            }
            protected set
            {
                refBitPortManager = value;
            }
        }

        /// <summary>
        /// 判断这个控制器是否构建完成
        /// </summary>
        protected void VerifyConfigure()
        {
            // IsConfigured has only a protected setter and is not set in this class, so derived
            // classes must set it before this check can pass; the exception carries the
            // Information() text.
            if (IsConfigured == false)
                throw new ComponentNotConfiguredException(Information());
        }

        /// <summary>
        /// 先判断Owner是否被初始化
        /// </summary>
        protected void VerityOwer()
        {
            // Throws when Owner has not been assigned.
            if (Owner == null)
                throw new ArgumentNullException(string.Format(Properties.Resources.Exception_ObjectHaveNotInitialize, Owner));
        }

        /// <summary>
        /// 构建失败
        /// </summary>
        protected void ThrowConifgureFaile()
        {
            throw new ComponentConfigureFalieException(Information());
        }

        /// <summary>
        /// 控制器构建信息
        /// </summary>
        /// <returns></returns>
        protected string Information()
        {
            // Produces a multi-line description of the type, Name, ToString() result and assembly
            // full name, which is used in the configure exceptions and in Build's error text.
            string information = "Component Information:" + System.Environment.NewLine + "Type:" + this.GetType() + System.Environment.NewLine + "Component Name:" + Name + System.Environment.NewLine + "String:" + this.ToString() + System.Environment.NewLine + "Assembly:" + this.GetType().Assembly.FullName;
            return information;
        }

		#region IMCInitialize 成员
		/// <summary>
		/// 初始化函数
		/// </summary>
		public virtual void Initialize()
		{
            // Only the extend-property and bit-port managers are initialized here; the component
            // and parameter managers get no Initialize call from this class.
            ExtendPropertyManager.Initialize(Name);
            RefBitPortManager.Initialize(Name);
        }
		#endregion

		#region IMCConfigure 成员
         /// <summary>
         /// The managers are created by field initializers, so the properties return usable objects
         /// unless a subclass replaces them through the protected setters.
         /// </summary>
         MCExtendPropertyManager extendPropertyManager = new MCExtendPropertyManager();
        MCRefComponentManager refComponentManager = new MCRefComponentManager();

        private MCRefParameterManager refDataParameterManager = new MCRefParameterManager();

        private MCRefBitPortManager refBitPortManager = new MCRefBitPortManager();

		/// <summary>
		/// 构建函数
		/// </summary>
        /// <param name="addInType">解析参数</param>
		public virtual bool Build(IAddInType addInType, ref string buildError)
		{
            try
            {
                // Cleared first so that a successful build leaves no earlier message in the
                // caller's variable.
                buildError = string.Empty;

                XmlElement component = addInType.Element;

                string name = component.GetAttribute("ComponentName");
                this.Name = name;

                // Sets Message on a shared static argument object before raising the runtime
                // event, so listeners receive the name of the component being built.
                MCRuntime.MessageEventArgs.arg.Message = string.Format("{0}", Name);
                MCRuntime.Instance.RaiseMessageEvent(MCRuntime.MessageEventArgs.arg);
                /*扩展属性*/
                ExtendPropertyManager.Build(addInType.Element);

                /*组件*/
                RefComponentManager.Build(addInType.Element);

                /*参数类型数据类型*/
                RefDataParameterManager.Build(addInType.Element);

                /*位IO端子*/
                RefBitPortManager.Build(addInType.Element);
                // Reached only when all four manager builds finish; an exception in any one skips
                // the managers after it and goes to the catch.
                return true;

            }
            catch (Exception ex)
            {
                // The error text is Information() followed directly by the exception message; Name
                // may already hold the new value when this runs.
                buildError = Information() + ex.Message;
            }

            // Only the catch path reaches this return.
            return false;
		}
		#endregion

		#region IMCUnInitialize 成员

		/// <summary>
		/// 反初始化函数
		/// </summary>
		public virtual void UnInitialize()
		{
            
		}
		#endregion
                     
        #region IDisposable 成员

		/// <summary>
		/// 安全释放对象
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{

		}

		/// <summary>
		/// 释放对象
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Stops the finalizer from running later, so Dispose(false) is not called after an
			// explicit Dispose.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 安全释放该对象
		/// </summary>
		~MCAbstractComponent()
		{
			// Passes false to show the call comes from the finalizer rather than from Dispose().
			Dispose(false);
		}
		#endregion    
    }
}
