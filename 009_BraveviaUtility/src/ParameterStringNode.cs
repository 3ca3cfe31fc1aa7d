/*
 * Holds a string parameter together with its raw stored text, so text this program cannot fully
 * parse survives a load and a save. The loader fills the raw text through the ValueCache setter,
 * which also extracts the usable value. The saver reads ValueCache, whose getter merges the
 * current value back into the raw text before returning it. SetParameter copies another node's raw
 * text, verify rule and property into this one and pushes the resulting value through the init or
 * set callback. All text conversion goes through the StringCache singleton.
 */
using System;

namespace Bravevia.Utility
{
    /// <summary>
    ///  包含原始格式数据的字符串类型参数。解决btc中返回值存在的问题。
    /// </summary>
    [Serializable]
    public class ParameterStringNode : AbstractParameterNode<string>
    {
        //  直接使用  _value 字段。不需要处理。影响程序执行效率。而对于序列化操作的实际应用场景来言，影响较小。
        private string _valueCache = String.Empty;
       
        /// <summary>
        /// 基本构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="getParameter"></param>
        /// <param name="setParameter"></param>
        /// <param name="funParameterProperty"></param>
        /// <param name="funParameterVerify"></param>
        internal ParameterStringNode(string name, Func<string> getParameter, Action<string> setParameter,
            Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify)
            : 
         base(name, ParameterUnit.None, getParameter, setParameter, funParameterProperty, funParameterVerify)
        {
        }

        /// <summary>
        /// 基本构造函数
        /// </summary>
        /// <param name="name"></param>
        /// <param name="getParameter"></param>
        /// <param name="setParameter"></param>
        /// <param name="initParameter"></param>
        /// <param name="funParameterProperty"></param>
        /// <param name="funParameterVerify"></param>
        internal ParameterStringNode(string name, Func<string> getParameter, Action<string> setParameter, Action<string> initParameter,
            Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify)
            :
         base(name,  ParameterUnit.None,getParameter, setParameter,initParameter, funParameterProperty, funParameterVerify)
        {
        }

        /// <summary>
        /// 序列化需使用 
        /// </summary>
        internal ParameterStringNode()
        {
        }



        /// <summary>
        /// 参数值的切换。
        /// Value为优先处理类型。没有为ValueCache。
        /// </summary>
        /// <param name="parameterNode"></param>
        public override void SetParameter(IParameterNode parameterNode)
        {
            // A null source is rejected before anything changes, so this node keeps its old value
            // and verify rule.
            if (parameterNode == null)
                throw new Exception(Bravevia.Utility.Properties.Resources.Exception_CannotSwitch);

            // The verify rule is replaced only when the source has one; otherwise the current rule
            // stays.
            if (parameterNode.ParameterVerify != null)
                this.ParameterVerify = parameterNode.ParameterVerify;

            var node   = parameterNode as ParameterStringNode;
            var valueS = String.Empty;                          //  写入  c# 值的试试性。
            var value  = node._valueCache;                      //  开始为 实例的值
            // With non-blank raw text, DealWithStr decides: on success the source text is kept
            // as-is and valueS carries the parsed value; otherwise this node's converted current
            // value is put in front of the source text. Blank source text is replaced by the
            // converted current value alone.
            if(!String.IsNullOrWhiteSpace(value))
            {
                //  如果时应用无法处理的 原始格式。
                if(StringCache.Instance.DealWithStr(value,out valueS))
                    this._valueCache = value;
                else
                {
                    //  如果应用可以处理。解析并添加。
                    this._valueCache = StringCache.Instance.WriteParseProperty((string)this.Value) + value;
                }
            }
            else
                this._valueCache = StringCache.Instance.WriteParseProperty((string)this.Value);

            // The parsed source value wins only when it is non-blank and differs from the current
            // Value; otherwise the current Value's string is kept. For example, a parsed "abc"
            // over a current "xyz" sets _value to "abc".
            if(!String.IsNullOrWhiteSpace(valueS) &&( this.Value == null || (this.Value != null && valueS != this.Value.ToString())))
            {
                this._value = valueS;
            }
            else if(this.Value != null)
                this._value = this.Value.ToString();

            // _value is set first so the callback receives the final string; initParameter takes
            // precedence, and setParameter runs only when there is no init callback.
            if (initParameter != null)
                initParameter(_value);
            else if (setParameter != null)
                setParameter(_value);

            SetParameterProperty(parameterNode as AbstractParameterNode<string>);
        }


        /// <summary>
        /// 普通字符串参数值。
        /// 支持  &#xA;&#xD;。
        /// 将特殊属性转换为此类可解析的属性。
        /// </summary>
        internal string ValueCache
        {
            get
            {
                //  为与.net 里的整数处理方式统一。和空字符串或者空白字符串都为空。
                var v = this.Value;
                if(v == null || String.IsNullOrWhiteSpace((string)v))
                    return _valueCache;
                else
                {
                    // When the raw text parses, a blank result or a result that differs from the
                    // current value makes rebuildString rewrite the cache around the value; when
                    // it does not parse, the converted current value is appended to the end.
                    var parameterV = String.Empty;
                    //  此值为 .net中可解析的值。
                    //  如果不为空，可解析，解析的值不同于 .net 值。
                    if (!String.IsNullOrWhiteSpace(_valueCache) && StringCache.Instance.DealWithStr(_valueCache, out parameterV))
                    {
                        //  如果返回为空。表示无法全部处理。
                        if(String.IsNullOrWhiteSpace(parameterV))
                            this._valueCache = StringCache.Instance.rebuildString(_valueCache,parameterV);

                        //  如果解析到的值和  .net中的字符串不同。重建字符串。
                        if (!String.IsNullOrWhiteSpace(parameterV) && parameterV != (string)v)
                            this._valueCache = StringCache.Instance.rebuildString(_valueCache, (string)v);
                    }
                    else
                        _valueCache = _valueCache + StringCache.Instance.WriteParseProperty((string)v);

                    // The returned text is the updated raw cache, which Save writes as the Value
                    // attribute.
                    return _valueCache;
                }
            }
            // The loader restores the raw text as-is and takes the value from this program's part
            // of it.
            set
            {
                _valueCache = value;
                string parsed;
                // If DealWithStr fails, _value keeps whatever it held and only the raw text is
                // stored.
                if (StringCache.Instance.DealWithStr(value, out parsed))
                    _value = parsed;
            }
        }

    }

}
