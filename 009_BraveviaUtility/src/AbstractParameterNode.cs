/*
 * Wraps one typed parameter of type T behind delegates, so callers read and write it through the
 * untyped Value property while the real storage lives wherever the delegates point. Each read of
 * Value calls the getter delegate and refreshes the cached _value. Each write is type-checked,
 * verified if a verifier exists, cached, pushed through setParameter and announced with
 * PropertyChanged. Metadata (ParameterProperty) and the verifier come lazily from factory
 * delegates on first access and are then kept. SetParameter(IParameterNode) copies the value,
 * verifier, unit and metadata from another node of the same T.
 */
using System;

namespace Bravevia.Utility
{
    [Serializable]
    public abstract class AbstractParameterNode<T> : ModelBase, IParameterNode
    {
        /// <summary>
        /// These delegates are excluded from serialization, so a deserialized node has null
        /// delegates; Value then just returns the cached _value, and writes only update the cache.
        /// </summary>
        [NonSerialized]
        protected Func<T> getParameter;
        [NonSerialized]
        public Action<T> setParameter;
        [NonSerialized]
        protected Action<T> initParameter;
        [NonSerialized]
        protected Func<ParameterProperty> getParameterProperty;
        [NonSerialized]
        protected Func<IParameterVerify> getParameterVerify;
        protected T _value = default(T);
        protected ParameterProperty _parameterProperty;
        protected IParameterVerify _parameterVerify;
        private string _name;
        private ParameterUnit _unit;

        /// <summary>
        /// A null getter throws ArgumentNullException, but setParameter and both factories may be
        /// null. With a null setParameter, the Value setter only caches the value, with no
        /// verification or notification.
        /// </summary>
        internal AbstractParameterNode(string name,ParameterUnit parameterUnit, Func<T> getParameter, Action<T> setParameter, Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify)
        {
            if (getParameter == null)
                throw new ArgumentNullException();
            this.Name = name;
            this.Unit = parameterUnit;
            this.getParameter = getParameter;
            this.setParameter = setParameter;
            this.getParameterProperty = funParameterProperty;
            this.getParameterVerify = funParameterVerify;
        }

        /// <summary>
        /// Same as the other constructor, but it also stores initParameter, which both SetParameter
        /// overloads prefer for pushing the cached value.
        /// </summary>
        internal AbstractParameterNode(string name,ParameterUnit parameterUnit, Func<T> getParameter, Action<T> setParameter,Action<T> initParameter, Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify)
        {
            if (getParameter == null)
                throw new ArgumentNullException();
            this.Name = name;
            this.Unit = parameterUnit;
            this.getParameter = getParameter;
            this.setParameter = setParameter;
            this.getParameterProperty = funParameterProperty;
            this.getParameterVerify = funParameterVerify;
            this.initParameter = initParameter;
        }

        /// <summary>
        /// Leaves every delegate null, so Value simply stores and returns _value.
        /// </summary>
        internal AbstractParameterNode() { }

        /// <summary>
        /// Replaces the metadata factory; it has no effect once ParameterProperty has returned a
        /// non-null value, because that result stays cached in _parameterProperty.
        /// </summary>
        public void ApplendParameterProperty(Func<ParameterProperty> funParameterProperty)
        {
            getParameterProperty = funParameterProperty;
        }

        #region IParameterNode 成员

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public virtual object Value
        {
            get
            {
                // Reading through getParameter also overwrites the cache, so _value holds the last
                // value read from the source.
                if (getParameter != null)
                    _value = getParameter();
                return _value;
            }
            set
            {
                // Values of another type are ignored without error; null also fails the is test,
                // so null can't be assigned even when T is a reference type.
                if (!(value is T))
                    return;
                // Verification runs only when a setter exists; a rejected value throws
                // ArgumentException before the cache is touched.
                if (setParameter != null)
                {
                    // Reads the ParameterVerify property, so a verifier supplied through the
                    // factory applies as well.
                    if (ParameterVerify != null)
                        if (!ParameterVerify.Verify(value))
                            throw new ArgumentException();
                }
                // The cache is updated before pushing, so even without a setter delegate the value
                // is kept locally.
                _value = (T)value;
                if (setParameter != null)
                {
                    this.setParameter((T)value);
                    OnPropertyChanged("Value");
                }
            }
        }

        public ParameterUnit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        /// <summary>
        /// 如果你不取参数而是直接绑定实参对象，那么GetParameter将不起作用。
        /// 不过这种做法请酌情考虑，也就是你最好就直接在委托中赋值，这样在上位机中只需调用Set。
        /// </summary>
        public virtual void GetParameter()
        {
            // Pulls from the source into the cache without raising PropertyChanged.
            if (this.getParameter != null)
                this._value = this.getParameter();
        }
        /// <summary>
        /// 如果你不取参数而是直接绑定实参对象，那么GetParameter将不起作用。
        /// 不过这种做法请酌情考虑，也就是你最好就直接在委托中赋值，这样在上位机中只需调用Set。
        /// </summary>
        public virtual void SetParameter()
        {
            // Pushes the cached value through initParameter only; setParameter is not used here,
            // so with no init delegate this does nothing.
            if (this.initParameter != null)
                this.initParameter(this._value);
        }
        /// <summary>
        /// 设置参数结点值
        /// </summary>
        /// <param name="parameterNode"></param>
        public virtual void SetParameter(IParameterNode parameterNode)
        {
            // Only a node of exactly the same closed generic type can be copied from; anything
            // else, including null, throws with the Exception_CannotSwitch resource text.
            AbstractParameterNode<T> apn = parameterNode as AbstractParameterNode<T>;
            if (apn == null)
                throw new Exception(Utility.Properties.Resources.Exception_CannotSwitch);
            // The source verifier is copied only when it exists; otherwise this node keeps its
            // own. Reading apn.ParameterVerify may call the source's factory.
            if (apn.ParameterVerify != null)
                this.ParameterVerify = apn.ParameterVerify;
            // apn.Value calls the source node's getter, so the copied value is current rather than
            // cached.
            this._value = (T)apn.Value;
            // The value goes through initParameter when present, otherwise through setParameter;
            // unlike the Value setter, this path skips verification and PropertyChanged.
            if (this.initParameter != null)
                this.initParameter(this._value);
            else if(this.setParameter!=null)
                this.setParameter(this._value);
            this.Unit = apn.Unit;
            this.SetParameterProperty(apn);
        }
        /// <summary>
        /// Runs only when both nodes produce metadata. For name and description, if StringCache
        /// resolves the source's cache text to a non-blank string, that string becomes this node's
        /// text and the cache text is copied. Otherwise this node keeps its text, and its cache
        /// becomes the source cache followed by WriteParseProperty of that text. Id, EffectTime,
        /// Level and ShowType are always copied.
        /// </summary>
        internal void SetParameterProperty(AbstractParameterNode<T> apn)
        {
            if (this.ParameterProperty != null && apn.ParameterProperty != null)
            {
                string nameCache = string.Empty;
                string descCache = string.Empty;
                if (StringCache.Instance.DealWithStr(apn.ParameterProperty.NameCache, out nameCache)
                    && !string.IsNullOrWhiteSpace(nameCache))
                {
                    this.ParameterProperty.Name = nameCache;
                    this.ParameterProperty.NameCache = apn.ParameterProperty.NameCache;
                }
                else
                {
                    this.ParameterProperty.NameCache = apn.ParameterProperty.NameCache + StringCache.Instance.WriteParseProperty(this.ParameterProperty.Name);
                }
                if (StringCache.Instance.DealWithStr(apn.ParameterProperty.DescCache, out descCache)
                    && !string.IsNullOrWhiteSpace(descCache))
                {
                    this.ParameterProperty.Desc = descCache;
                    this.ParameterProperty.DescCache = apn.ParameterProperty.DescCache;
                }
                else
                {
                    this.ParameterProperty.DescCache = apn.ParameterProperty.DescCache + StringCache.Instance.WriteParseProperty(this.ParameterProperty.Desc);
                }
                this.ParameterProperty.Id = apn.ParameterProperty.Id;
                this.ParameterProperty.EffectTime = apn.ParameterProperty.EffectTime;
                this.ParameterProperty.Level = apn.ParameterProperty.Level;
                this.ParameterProperty.ShowType = apn.ParameterProperty.ShowType;
            }
        }

        public ParameterProperty ParameterProperty
        {
            get
            {
                // A null result from the factory leaves the cache empty, so the factory is called
                // again on the next read.
                if (this._parameterProperty == null
                    && this.getParameterProperty != null)
                    this._parameterProperty = this.getParameterProperty();
                return this._parameterProperty;
            }
            set
            {
                this._parameterProperty = value;
            }
        }
        public IParameterVerify ParameterVerify
        {
            get
            {
                // Same lazy pattern as ParameterProperty. Assigning a verifier through the setter
                // bypasses the factory, and assigning null makes the next read call the factory
                // again.
                if (this._parameterVerify == null
                    && this.getParameterVerify != null)
                    this._parameterVerify = this.getParameterVerify();
                return this._parameterVerify;
            }
            set
            {
                this._parameterVerify = value;
            }
        }
        #endregion
    }
}
