using System;
using System.Linq.Expressions;
using System.Collections.Generic;
namespace Bravevia.Utility
{
    // Представляет категорию параметров, позволяет инициализировать параметры, извлекать и устанавливать параметры
    [Serializable]
    public class ParameterCategoryNode
    {
        #region Конструкторы и общие свойства
        /// <summary>
        /// Представляет категорию параметров
        /// </summary>
        /// <param name="name">Имя категории</param>
        internal ParameterCategoryNode(string name)
        {
            // Categories are only created inside this assembly, which controls which names exist.
            this.Name = name;
        }

        /// <summary>
        /// Возвращает или задает имя категории
        /// </summary>
        public string Name
        {
            get;
            protected set;
        }

        /// <summary>
        /// Словарь, содержащий все параметры
        /// </summary>
        private ParameterNodeDictionary parameterNodes = new ParameterNodeDictionary();
        /// <summary>
        /// Словарь, содержащий все параметры
        /// </summary>
        public ParameterNodeDictionary ParameterNodes
        {
            get { return parameterNodes; }
            // Replacing the dictionary leaves nodes registered in the old one outside GetParameter
            // and SetParameter, even though callers still hold references to them.
            internal set { parameterNodes = value; }
        }
        #endregion

        #region Создание параметров
        /// <summary>
        /// Создает параметр, явно задает делегат, который определяет порядок доступа к параметру
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="name">Имя параметра</param>
        /// <param name="getParameter">Делегат, который определяет порядок доступа к параметру</param>
        public ParameterNode<T> CreateParamterNode<T>(string name,
            Func<T> getParameter) where T : struct
        {
            // All shorter overloads end in the six-argument overload, so the duplicate-name rule
            // applies to every one of them. Missing delegates are passed as null.
            return CreateParamterNode<T>(name, getParameter, null, null);
        }

        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit parameterUnit,
                        Func<T> getParameter) where T : struct
        {
            return CreateParamterNode<T>(name, parameterUnit, getParameter, null, null);
        }

        /// <summary>
        /// Возвращает или задает параметр, устанавливаает делегаты, которые определяет порядок доступа к параметру
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="name">Имя параметра</param>
        /// <param name="getParameter">Делегат, который определяет порядок доступа к параметру</param>
        /// <param name="setParameter">Делегат, который определяет порядок задания параметра</param>
        public ParameterNode<T> CreateParamterNode<T>(string name,
            Func<T> getParameter, Action<T> setParameter) where T : struct
        {
            return CreateParamterNode<T>(name, getParameter, setParameter, null, null);
        }

        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit parameterUnit,
                            Func<T> getParameter, Action<T> setParameter) where T : struct
        {
            return CreateParamterNode<T>(name, parameterUnit, getParameter, setParameter, null, null);
        }

        /// <summary>
        /// Возвращает или задает параметр, устанавливаает делегаты, которые определяет порядок доступа к параметру
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="name">Имя параметра</param>
        /// <param name="funParameterProperty">Делегат, определяющий свойства параметра</param>
        /// <param name="getParameter">Делегат, который определяет порядок доступа к параметру</param>
        /// <param name="setParameter">Делегат, который определяет порядок задания параметра</param>
        public ParameterNode<T> CreateParamterNode<T>(string name, Func<T> getParameter,
                        Action<T> setParameter, Func<ParameterProperty> funParameterProperty) where T : struct
        {
            // Overloads without a unit pass default(ParameterUnit), so such nodes carry the enum's
            // zero value.
            return CreateParamterNode<T>(name, default(ParameterUnit), getParameter,
                        setParameter, funParameterProperty, null);
        }

        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit parameterUnit, Func<T> getParameter,
                        Action<T> setParameter, Func<ParameterProperty> funParameterProperty) where T : struct
        {
            return CreateParamterNode<T>(name, parameterUnit, getParameter,
                        setParameter, funParameterProperty, null);
        }

        /// <summary>
        /// Возвращает или задает параметр, устанавливаает делегаты, которые определяет порядок доступа к параметру
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="name">Имя параметра</param>
        /// <param name="funParameterProperty">Делегат, определяющий свойства параметра</param>
        /// <param name="getParameter">Делегат, который определяет порядок доступа к параметру</param>
        /// <param name="setParameter">Делегат, который определяет порядок задания параметра</param>
        /// <param name="funParameterVerify">Делегат, определяющий проверки обращения к параметру</param>
        public ParameterNode<T> CreateParamterNode<T>(string name, Func<T> getParameter, Action<T> setParameter,
                Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify) where T : struct
        {
            return CreateParamterNode<T>(name, default(ParameterUnit), getParameter, setParameter, funParameterProperty, funParameterVerify);
        }

        /// <summary>
        /// Возвращает или задает параметр, устанавливаает делегаты, которые определяет порядок доступа к параметру
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        /// <param name="name">Имя параметра</param>
        /// <param name="funParameterProperty">Делегат, определяющий свойства параметра</param>
        /// <param name="getParameter">Делегат, который определяет порядок доступа к параметру</param>
        /// <param name="setParameter">Делегат, который определяет порядок задания параметра</param>
        /// <param name="funParameterVerify">Делегат, определяющий проверки обращения к параметру</param>
        /// <exception cref="Exception">Параметр с таким именем уже существует</exception>
        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit unit, Func<T> getParameter, Action<T> setParameter,
                Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify) where T : struct
        {
            ParameterNode<T> paramNode = new ParameterNode<T>(name, unit, getParameter,
                                        setParameter, funParameterProperty, funParameterVerify);
            //параметры проверяем на уникальность бросаем исключение
            try
            {
                // Any failure from Add, such as a name already in use, is rethrown as a plain
                // Exception whose message starts with the name. Callers must catch Exception
                // rather than the type Add threw.
                ParameterNodes.Add(name, paramNode);
            }
            catch (Exception ex)
            {
                throw new Exception(name + ": " + ex.Message);
            }
            return paramNode;
        }

        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit unit, Func<T> getParameter, Action<T> setParameter,
                Action<T> initParameter) where T : struct
        {
            return CreateParamterNode<T>(name, unit, getParameter, setParameter, initParameter, null, null);
        }

        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit unit, Func<T> getParameter, Action<T> setParameter,
                Action<T> initParameter, Func<ParameterProperty> funParameterProperty) where T : struct
        {
            return CreateParamterNode<T>(name, unit, getParameter, setParameter, initParameter, funParameterProperty, null);
        }

        public ParameterNode<T> CreateParamterNode<T>(string name, ParameterUnit unit, Func<T> getParameter, Action<T> setParameter,
                Action<T> initParameter, Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify) where T : struct
        {
            ParameterNode<T> paramNode = new ParameterNode<T>(name, unit, getParameter,
                                        setParameter, initParameter, funParameterProperty, funParameterVerify);
            //параметры проверяем на уникальность бросаем исключение
            try
            {
                // Same rule as the overload without initParameter: a duplicate name leaves the
                // dictionary unchanged and surfaces as a plain Exception prefixed with the name.
                ParameterNodes.Add(name, paramNode);
            }
            catch (Exception ex)
            {
                throw new Exception(name + ": " + ex.Message);
            }
            return paramNode;
        }


        /// <summary>
        /// -Возвращает или указывает ссылочный параметр
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        public ParameterStringNode CreateRefParamterNode<T>(string name,
            Func<string> getParameter)
        {
            // Reference overloads funnel into the five-argument string overload. Missing setter,
            // property or verify delegates are passed as null.
            return CreateRefParamterNode(name, getParameter, null, null);
        }

        /// <summary>
        /// -Возвращает или указывает ссылочный параметр
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        public ParameterStringNode CreateRefParamterNode<T>(string name,
            Func<string> getParameter, Action<string> setParameter)
        {
            return CreateRefParamterNode(name, getParameter, setParameter, null, null);
        }

        public ParameterStringNode CreateRefParamterNode(string name,
            Func<string> getParameter)
        {
            return CreateRefParamterNode(name, getParameter, null, null, null);
        }

        public ParameterStringNode CreateRefParamterNode(string name,
            Func<string> getParameter, Action<string> setParameter)
        {
            return CreateRefParamterNode(name, getParameter, setParameter, null, null);
        }

        /// <summary>
        /// Возвращает или указывает ссылочный параметр
        /// </summary>
        public ParameterStringNode CreateRefParamterNode(string name,
            Func<string> getParameter, Action<string> setParameter,
            Func<ParameterProperty> funParameterProperty)
        {
            return CreateRefParamterNode(name, getParameter, setParameter, funParameterProperty, null);
        }

        /// <summary>
        /// Возвращает или указывает ссылочный параметр(тип буффера)
        /// </summary>
        public ParameterBufferNode CreateBufferParameterNode(string name,
            Func<byte[]> getParameter, Action<byte[]> setParameter)
        {
            ParameterBufferNode paramNode = new ParameterBufferNode(name, getParameter, setParameter);
            // Unlike the value-type overloads, a failure from Add here is not rewrapped and
            // reaches the caller as Add threw it.
            ParameterNodes.Add(name, paramNode);
            return paramNode;
        }
        
        /// <summary>
        /// Возвращает или задает параметр, устанавливаает делегаты, которые определяет порядок доступа к параметру
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <param name="funParameterProperty">Делегат, определяющий свойства параметра</param>
        /// <param name="getParameter">Делегат, который определяет порядок доступа к параметру</param>
        /// <param name="setParameter">Делегат, который определяет порядок задания параметра</param>
        public ParameterStringNode CreateRefParamterNode(string name,
            Func<string> getParameter, Action<string> setParameter,
            Func<ParameterProperty> funParameterProperty, Func<IParameterVerify> funParameterVerify)
        {
            // The node is built before the uniqueness check. On a duplicate name it is discarded
            // and the existing entry is kept.
            ParameterStringNode paramNode = new ParameterStringNode(name, getParameter,
                                        setParameter, funParameterProperty, funParameterVerify);
            //параметры проверяем на уникальность бросаем исключение
            ParameterNodes.Add(name, paramNode);
            return paramNode;
        }
        #endregion

        #region Доступ к параметрам
        /// <summary>
        /// Извлекает параметры
        /// </summary>
        public void GetParameter()
        {
            // Calls each node's own getter in dictionary order. An exception from one node ends
            // the loop, so the nodes after it are not read.
            foreach (KeyValuePair<string, IParameterNode> subNode in ParameterNodes)
            {
                subNode.Value.GetParameter();
            }
        }
        /// <summary>
        /// Устанавливает параметры
        /// </summary>
        public void SetParameter()
        {
            // Pushes each node's value through its setter in dictionary order. A throwing setter
            // stops the loop, and the nodes after it are not written.
            foreach (KeyValuePair<string, IParameterNode> subNode in ParameterNodes)
            {
                subNode.Value.SetParameter();
            }
        }
        /// <summary>
        /// Устанавливает параметры
        /// </summary>
        public ParameterNodeDictionary SetParameter(ParameterCategoryNode categoryNode)
        {
            // Only names present in both categories are copied. Names missing from the source are
            // skipped, and extra names in the source are ignored.
            ParameterNodeDictionary cpndList = categoryNode.ParameterNodes;
            ParameterNodeDictionary pnvList = ParameterNodes;
            // Collects the names whose copy failed. It stays empty when every shared name
            // succeeds.
            ParameterNodeDictionary errorNodes = new ParameterNodeDictionary();
            //基本信息设定
            IParameterNode cpn;
            foreach (KeyValuePair<string, IParameterNode> subNode in pnvList)
            {
                cpn = null;
                try
                {
                    // cpn is only non-null past this point. A name that is absent continues before
                    // SetParameter runs.
                    if (!cpndList.TryGetValue(subNode.Key, out cpn)) continue;
                    subNode.Value.SetParameter(cpn);

                }
                catch (Exception)
                {
                    // The type is taken from the source node's current value, so a null value
                    // leaves objType null.
                    Type objType = null;
                    if (cpn.Value != null) objType = cpn.Value.GetType();
                    SupportType sType = ParameterXmlSupport.GetSupportType(objType);
                    // This must run before the node is added to errorNodes. The failed source node
                    // then carries this category's setter when both node types match, so the
                    // caller can apply its value later.
                    try
                    {
                        SetNodeSetParameter(sType, cpn, subNode.Value);
                    }
                    catch (NullReferenceException)
                    {
                    }
                    errorNodes.Add(subNode.Key, cpn);
                }
            }
            // Keys are parameter names and values are the source nodes, not the nodes of this
            // category.
            return errorNodes;
        }

        /// <summary>
        /// 设置节点
        /// </summary>
        public void SetNodeSetParameter(SupportType supportType, IParameterNode ipn, IParameterNode ipn1)
        {
            // ipn receives the setter of ipn1. supportType must match the generic type of both
            // nodes, because the as casts give null for any other ParameterNode type. A
            // supportType not listed here changes nothing.
            if (supportType == SupportType.Double) (ipn as ParameterNode<Double>).setParameter = (ipn1 as ParameterNode<Double>).setParameter;
            if (supportType == SupportType.Int32) (ipn as ParameterNode<Int32>).setParameter = (ipn1 as ParameterNode<Int32>).setParameter;
            if (supportType == SupportType.Boolen) (ipn as ParameterNode<Boolean>).setParameter = (ipn1 as ParameterNode<Boolean>).setParameter;
            if (supportType == SupportType.Uint32) (ipn as ParameterNode<UInt32>).setParameter = (ipn1 as ParameterNode<UInt32>).setParameter;
            if (supportType == SupportType.Short) (ipn as ParameterNode<Int16>).setParameter = (ipn1 as ParameterNode<Int16>).setParameter;
            if (supportType == SupportType.UShort) (ipn as ParameterNode<UInt16>).setParameter = (ipn1 as ParameterNode<UInt16>).setParameter;
            if (supportType == SupportType.Long) (ipn as ParameterNode<Int64>).setParameter = (ipn1 as ParameterNode<Int64>).setParameter;
            if (supportType == SupportType.Byte) (ipn as ParameterNode<Byte>).setParameter = (ipn1 as ParameterNode<Byte>).setParameter;
            if (supportType == SupportType.SByte) (ipn as ParameterNode<SByte>).setParameter = (ipn1 as ParameterNode<SByte>).setParameter;
            if (supportType == SupportType.ULong) (ipn as ParameterNode<UInt64>).setParameter = (ipn1 as ParameterNode<UInt64>).setParameter;
            if (supportType == SupportType.Decimal) (ipn as ParameterNode<Decimal>).setParameter = (ipn1 as ParameterNode<Decimal>).setParameter;
            if (supportType == SupportType.Float) (ipn as ParameterNode<float>).setParameter = (ipn1 as ParameterNode<float>).setParameter;
            if (supportType == SupportType.Char) (ipn as ParameterNode<char>).setParameter = (ipn1 as ParameterNode<char>).setParameter;
        }
        #endregion

        /// <summary>
        /// 清空参数字典
        /// </summary>
        public void Clear()
        {
            // Nodes returned earlier keep working on their own. They are no longer reached by
            // GetParameter or SetParameter, and their names can be registered again.
            parameterNodes.Clear();
        }
    }

    /// <summary>
    /// Pairs a name with a check delegate and the message to report for that check.
    /// </summary>
    [Serializable]
    public class ParameterCategoryNodeContainsVerify
    {
        /// <summary>
        /// Only code in this assembly creates these checks. The expression is stored as given, with
        /// no evaluation at construction.
        /// </summary>
        internal ParameterCategoryNodeContainsVerify(string name, Func<bool> expression,
            string exception)
        {
            this.Name = name;
            this.ExpressPara = expression;
            this.ExceptionMessage = exception;
        }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// 验证方法，如果返回为false则出现异常
        /// </summary>
        [NonSerialized]
        protected Func<bool> expressPara;
        /// <summary>
        /// 验证方法，如果返回为false则出现异常
        /// </summary>
        public Func<bool> ExpressPara
        {
            get { return expressPara; }
            // Must be reassigned after deserialization, because the backing field is not
            // serialized and comes back null.
            set { expressPara = value; }
        }

        /// <summary>
        /// 异常信息
        /// </summary>
        public string ExceptionMessage
        {
            get;
            // The message is fixed at construction and is not rebuilt when the check runs.
            protected set;
        }
    }
}
