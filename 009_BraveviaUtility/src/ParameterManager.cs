/*
 * Keeps a registry of named parameter categories and moves their values between registered
 * objects, an IParameterFile and text migration reports. Create registers categories. Load reads
 * the file source once into a cached dictionary, applies matching file categories to the registry
 * through SetParameter, and records which categories or keys exist on only one side. Save runs
 * GetParameter over every category and hands the registry to the file. Single values are addressed
 * by paths of the form category_key, and the report and static methods compare two category
 * dictionaries by key, node type and property text to write migration logs, check verify
 * expressions and merge templates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数管理类
    /// </summary>
    [Serializable]
    public class ParameterManager
    {
        /// <summary>
        /// 参数文件
        /// </summary>
        [NonSerialized]
        private IParameterFile parameterFile;

        /// <summary>
        /// 获取或设置参数文件
        /// </summary>
        public IParameterFile ParameterFile
        {
            // LoadSource and Save call through this without a null check, so it must be assigned
            // before loading or saving. It is NonSerialized, so a deserialized manager starts
            // without one.
            get { return parameterFile; }
            set { parameterFile = value; }
        }


        /// <summary>
        /// 分类信息
        /// </summary>
        [NonSerialized]
        internal ParameterCategoryDictionary categoryDictionary = new ParameterCategoryDictionary();
        /// <summary>
        /// 获取分类信息
        /// </summary>
        public ParameterCategoryDictionary Category
        {
            // Returns the live registry itself. Create fills it, and Load, Save and the UpdateTo
            // methods walk it, so changes made through this reference affect all of them.
            get { return categoryDictionary; }
        }


        /// <summary>
        /// 关于其他类的参数信息
        /// </summary >
        [NonSerialized]
        internal ParameterCategoryDictionary subcategoryDictionary = new ParameterCategoryDictionary();

        /// <summary>
        /// 包含验证的参数分类
        /// </summary>
        [NonSerialized]
        internal ParameterCategoryNodeContainsVerifyDictionary verifyDictionary
            = new ParameterCategoryNodeContainsVerifyDictionary();
        /// <summary>
        /// 获取包含验证的参数分类
        /// </summary>
        public ParameterCategoryNodeContainsVerifyDictionary VerifyCategory
        {
            // Categories created with a verify delegate are stored only here and never in
            // Category, so Load, Save and the UpdateTo methods do not visit them.
            get { return verifyDictionary; }
        }

        /// <summary>
        /// 注册中不存在的对象
        /// </summary>
        [NonSerialized]
        internal ParameterCategoryDictionary notFindRegisterDictionary = new ParameterCategoryDictionary();
        /// <summary>
        /// 获取注册中不存在的对象
        /// </summary>
        public ParameterCategoryDictionary NotRegister
        {
            // Load replaces this field with a new dictionary of file categories and keys that no
            // registered category has. A reference taken before a Load keeps the older result, and
            // the dictionary stays empty until a Load reaches that step.
            get { return notFindRegisterDictionary; }
        }


        /// <summary>
        /// 文件中不存在的对象
        /// </summary>
        [NonSerialized]
        internal ParameterCategoryDictionary notFindFileDictionary = new ParameterCategoryDictionary();
        /// <summary>
        /// 获取文件中不存在的对象
        /// </summary>
        public ParameterCategoryDictionary NotFile
        {
            // Load replaces this with the registered categories and keys that are absent from the
            // file. Like NotRegister, it is a fresh instance after each successful Load.
            get { return notFindFileDictionary; }
        }

        /// <summary>
        /// 文件数据源
        /// </summary>
        private ParameterCategoryDictionary fileSource = null;

        /// <summary>
        /// 文件数据源
        /// </summary>
        public ParameterCategoryDictionary SourceFromFileDictionary
        {
            // Only LoadSource assigns this, and only while it is null. After the first successful
            // read, every later Load reuses this cached dictionary instead of reading the file
            // again. Unlike the registries, the field is not NonSerialized.
            get { return fileSource; }
            private set { fileSource = value; }
        }

        /// <summary>
        /// 创建参数目录
        /// </summary>
        /// <param name="category">目录名称</param>
        /// <returns>参数目录</returns>
        public ParameterCategoryNode Create(string category)
        {
            ParameterCategoryNode node = null;
            // A null name is stored under the empty key, so Create(null) and Create(string.Empty)
            // return the same node.
            if (category == null) category = string.Empty;
            // Get-or-add: a second call with the same name returns the node registered first, not
            // a new one.
            if (categoryDictionary.TryGetValue(category, out node))
            {
                return node;
            }
            else
            {
                ParameterCategoryNode temp = new ParameterCategoryNode(category);
                categoryDictionary.Add(category, temp);
                return temp;
            }
        }

        /// <summary>
        /// 创建参数目录
        ///  用于限制类中的参数
        /// </summary>
        /// <param name="category">目录名称</param>
        /// <returns>参数目录</returns>
        public ParameterCategoryNode CreateByCategoryName(string category)
        {
            // Unlike Create, the node is not added to any dictionary, so Load, Save and the
            // UpdateTo methods never see it and the caller alone holds it.
            if (category == null) category = string.Empty;
            return new ParameterCategoryNode(category);            
        }

        /// <summary>
        /// 创建参数目录
        /// </summary>
        /// <param name="category">目录名称</param>
        /// <param name="verifyPara">验证参数</param>
        /// <param name="message">验证失败时的提示信息</param>
        /// <returns>参数目录</returns>
        public ParameterCategoryNodeContainsVerify
            Create(string category,
            Func<bool> verifyPara,
            string message)
        {
            ParameterCategoryNodeContainsVerify node = null;
            if (category == null) category = string.Empty;
            // When the name is already in verifyDictionary, the stored node is returned and the
            // verifyPara and message given in this call are discarded.
            if (verifyDictionary.TryGetValue(category, out node))
            {
                return node;
            }
            else
            {
                ParameterCategoryNodeContainsVerify temp
                    = new ParameterCategoryNodeContainsVerify(category, verifyPara, message);
                verifyDictionary.Add(category, temp);
                return temp;
            }
        }


        /// <summary>
        /// 获取参数的值
        /// </summary>
        /// <param name="path">参数路径</param>
        /// <returns>参数值</returns>
        public object GetParameterValue(string path)
        {
            IParameterNode parameterNode = GetParaemterNode(path);
            // Null means either that the path did not resolve or that the node's value is null,
            // and callers cannot tell the two apart from this result.
            return parameterNode == null ? null : parameterNode.Value;
        }


        /// <summary>
        /// Reads the value at path as a double, e.g. a boxed int 5 becomes 5.0. A null or
        /// unconvertible value makes Convert.ChangeType throw, and the catch fails a Debug.Assert
        /// in debug builds and returns 0, so 0 also stands for failure.
        /// </summary>
        internal double Verify(string path)
        {
            try
            {
                object speedTemp = GetParameterValue(path);
                return (double)Convert.ChangeType(speedTemp, typeof(double));
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
                return 0;
            }
        }


        /// <summary>
        /// 获取参数的节点
        /// </summary>
        /// <param name="path">参数路径</param>
        /// <returns>参数节点</returns>
        public virtual IParameterNode GetParaemterNode(string path)
        {
        	// Null, empty or whitespace paths return null before any split.
        	if (string.IsNullOrWhiteSpace(path))
        		return null;
            // Only the first two segments are used: "Motor_Speed_Max" looks up category "Motor"
            // and key "Speed" and ignores "Max". A category whose name contains '_' can therefore
            // never be reached by path.
            string[] information = path.Split('_');
            IParameterNode parameterNode = null;
            try
            {
                // With no underscore in the path, either the category lookup fails or reading
                // information[1] throws, and the catch below turns that into null.
                ParameterCategoryNode category = GetCategory(information[0]);
                if (category != null)
                {
                    category.ParameterNodes.TryGetValue(information[1], out parameterNode);
                }

                return parameterNode;
            }
            catch (Exception e)
            {
                // The path and exception message go to the debug output, and the failure is
                // swallowed, so callers only see null.
                Debug.WriteLine(path + e.Message);
                return null;
            }
        }

        /// <summary>
        /// 设置参数的值
        /// </summary>
        /// <param name="path">参数路径</param>
        /// <param name="value">参数值</param>
        public void SetParameterValue(string path, object value)
        {
            IParameterNode parameterNode = GetParaemterNode(path);
            // An unknown path is ignored silently, so a misspelled path leaves every value
            // unchanged.
            if (parameterNode == null) return;
            parameterNode.Value = value;
        }

        /// <summary>
        /// 获取参数种类
        /// </summary>
        /// <param name="category">参数种类节点名称</param>
        /// <returns>参数节点</returns>
        public ParameterCategoryNode GetCategory(string category)
        {
            // Passes throwException false, so a missing category yields null instead of an
            // exception.
            return GetCategory(category, false);
        }

        /// <summary>
        /// 获取参数种类
        /// </summary>
        /// <param name="category">参数种类节点名称</param>
        /// <param name="throwException">如果参数种类节点找不到，是否需要抛出异常</param>
        /// <returns>参数节点</returns>
        public ParameterCategoryNode GetCategory(string category, bool throwException)
        {
            ParameterCategoryNode cag = null;
            // The name is passed to TryGetValue as given. Unlike Create, null is not mapped to the
            // empty key here.
            if (categoryDictionary.TryGetValue(category, out cag))
            {
                return cag;
            }
            else
            {
                // When the flag is false, the helper returns normally and cag, still null from the
                // failed lookup, is returned.
                ThrowNotFindCategoryException(throwException);
                return cag;
            }
        }

        /// <summary>
        /// 更新对象到参数节点(无错误异常)
        /// </summary>
        /// <param name="category">参数种类节点名称</param>
        public void UpdateToObject(string category)
        {
            UpdateToObject(category, false);
        }

        /// <summary>
        /// 更新对象到参数节点
        /// </summary>
        /// <param name="category">参数种类节点名称</param>
        /// <param name="throwException">如果参数种类节点找不到，是否需要抛出异常</param>
        public void UpdateToObject(string category, bool throwException)
        {
            ParameterCategoryNode cag = null;
            if (categoryDictionary.TryGetValue(category, out cag))
            {
                // Runs SetParameter on the named category only. Other categories are untouched.
                cag.SetParameter();

            }
            else
            {
                // A missing category is either ignored or reported as
                // NotFindParameterCategoryException, depending on the flag.
                ThrowNotFindCategoryException(throwException);
            }
        }

        /// <summary>
        /// 抛出寻找不到Category节点异常
        /// </summary>
        /// <param name="throwException">如果没有找到，是否需要抛出异常</param>
        private void ThrowNotFindCategoryException(bool throwException)
        {
            if (throwException)
            {
                throw new NotFindParameterCategoryException();
            }
        }

        /// <summary>
        /// 更新对象到参数节点
        /// </summary>
        public void UpdateToObject()
        {
            // Runs the same SetParameter pass over every registered category. Verify categories
            // and nodes built by CreateByCategoryName are not included.
            foreach (KeyValuePair<string, ParameterCategoryNode> cag in categoryDictionary)
            {
                cag.Value.SetParameter();
            }
        }

        /// <summary>
        /// 更新参数节点到对象(无错误异常)
        /// </summary>
        /// <param name="category">参数种类节点名称</param>
        public void UpdateToParameterNode(string category)
        {
            UpdateToParameterNode(category, false);
        }

        /// <summary>
        /// 更新参数节点到对象
        /// </summary>
        /// <param name="category">参数种类节点名称</param>
        /// <param name="throwException">如果参数种类节点找不到，是否需要抛出异常</param>
        public void UpdateToParameterNode(string category, bool throwException)
        {
            ParameterCategoryNode cag = null;
            if (categoryDictionary.TryGetValue(category, out cag))
            {
                // Counterpart of UpdateToObject: runs GetParameter on this one category only.
                cag.GetParameter();
            }
            else
            {
                ThrowNotFindCategoryException(throwException);

            }
        }

        /// <summary>
        /// 更新参数节点到对象
        /// </summary>
        public void UpdateToParameterNode()
        {
            // Runs GetParameter over every registered category. Save performs this same pass
            // before writing.
            foreach (KeyValuePair<string, ParameterCategoryNode> cag in categoryDictionary)
            {
                cag.Value.GetParameter();
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            long start = 0;
            long end = 0;
            // Start resumes the shared stopwatch without zeroing it, which is why start is read
            // first and only end - start, the time spent in this call, is printed.
            sw.Start();
            start = sw.ElapsedMilliseconds;
            foreach (KeyValuePair<string, ParameterCategoryNode> cag in categoryDictionary)
            {
                // Repeats UpdateToParameterNode(), so the dictionary handed to the file holds what
                // this GetParameter pass stored in the nodes.
                cag.Value.GetParameter();
            }
            // Unlike Load, nothing here catches exceptions from the file, so they propagate to the
            // caller of Save.
            ParameterFile.Save(categoryDictionary);
            end = sw.ElapsedMilliseconds;
            sw.Stop();
            // Timing is printed only for the three known file types. Any other IParameterFile
            // saves without console output.
            if (ParameterFile is ParameterBinaryFormatterFile)
            {
               Console.WriteLine("Save Formatter " + (end - start));
            }
            else if (ParameterFile is ParameterBinaryFile)
            {
                Console.WriteLine("Save Bin " + (end - start));
            }
            else if (ParameterFile is ParameterXmlFile)
            {
                Console.WriteLine("Save XML " + (end - start));
            }
        }

        /// <summary>
        /// 从文件读取源数据
        /// </summary>
        public bool LoadSource()
        {
            // Returns true whenever a cached source exists, even if the file has changed since. A
            // null result from ParameterFile.Load leaves the cache empty, so the next call tries
            // the file again.
            if (SourceFromFileDictionary == null) SourceFromFileDictionary = ParameterFile.Load();
            return SourceFromFileDictionary != null;
        }

        /// <summary>
        /// 读取
        /// </summary>
        public bool Load()
        {
            try
            {
                long start = 0;
                long end = 0;
                // Restart zeroes the stopwatch, so start is 0 here and the printed figure is the
                // whole duration of this Load.
                sw.Restart();
                start = sw.ElapsedMilliseconds;
                LoadSource();
                // LoadSource's return value is not used, and this null check on the cached source
                // gives the same answer.
                if (SourceFromFileDictionary == null) return false;
                ParameterNodeDictionary subdic = null;
                subcategoryDictionary = new ParameterCategoryDictionary();
                foreach (KeyValuePair<string, ParameterCategoryNode> cag in categoryDictionary)
                {
                    ParameterCategoryNode tempcag = null;
                    // Registered categories absent from the file are skipped here and appear later
                    // in NotFile. File categories that nobody registered are never applied.
                    if (!SourceFromFileDictionary.TryGetValue(cag.Key, out tempcag))
                    {
                        continue;
                    }
                    else
                    {
                        // SetParameter with the file's category returns a node dictionary, which
                        // is kept for the second pass. An empty result records nothing for this
                        // category.
                        subdic = cag.Value.SetParameter(tempcag);
                        ParameterCategoryNode subcag = new ParameterCategoryNode(cag.Key);
                        if (subdic.Count != 0)
                        {
                            subcag.ParameterNodes = subdic;
                            // subcategoryDictionary is rebuilt on every Load call, so each category
                            // key is added at most once here.
                            subcategoryDictionary.Add(cag.Key, subcag);
                        }
                    }
                }
                // This second pass starts only after every registered category has received its
                // file values, then applies each collected dictionary to the registered category
                // with the same key.
                foreach (KeyValuePair<string, ParameterCategoryNode> cag in subcategoryDictionary)
                {
                    ParameterCategoryNode subCategory = null;
                    if (categoryDictionary.TryGetValue(cag.Key, out subCategory))
                        subCategory.SetParameter(cag.Value);
                }
                // Different(a, b) lists what a has and b lacks. NotFile therefore gets registered
                // entries missing from the file, and NotRegister gets file entries that nothing
                // registered.
                notFindFileDictionary = Different(categoryDictionary, SourceFromFileDictionary);
                notFindRegisterDictionary = Different(SourceFromFileDictionary, categoryDictionary);
                end = sw.ElapsedMilliseconds;
                sw.Stop();
                if (ParameterFile is ParameterBinaryFormatterFile)
                {
                    Console.WriteLine("Load Formatter " + (end - start));
                }
                else if (ParameterFile is ParameterBinaryFile)
                {
                    Console.WriteLine("Load Bin " + (end - start));
                }
                else if (ParameterFile is ParameterXmlFile)
                {
                    Console.WriteLine("Load XML " + (end - start));
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one from ParameterFile.Load or SetParameter, is printed
                // and turned into false. Categories already applied before the failure keep their
                // new values.
                Console.WriteLine( e.Message);
                return false;
            }
        }

        /// <summary>
        /// 两个集合中的差异对象
        /// </summary>
        /// <param name="compare1">集合1</param>
        /// <param name="compare2">集合2</param>
        static ParameterCategoryDictionary Different(ParameterCategoryDictionary compare1, ParameterCategoryDictionary compare2)
        {
            // Example: compare1 {Motor: Speed, Dir; Pump: Flow} against compare2 {Motor: Speed}
            // gives {Motor: a new node holding Dir; Pump: compare1's own Pump node}.
            ParameterCategoryDictionary result = new ParameterCategoryDictionary();
            if (compare1 == null) return result;
            // A null compare1 yields an empty result. A null compare2 returns compare1 itself, not
            // a copy, so the caller then shares that instance.
            if (compare2 == null) return compare1;
            foreach (KeyValuePair<string, ParameterCategoryNode> item1 in compare1)
            {
                ParameterCategoryNode compare2Item1 = null;
                if (!compare2.TryGetValue(item1.Key, out compare2Item1))
                {
                    // A category missing from compare2 is added as the same node object, with all
                    // its parameters.
                    result.Add(item1.Key, item1.Value);
                    continue;
                }
                ParameterNodeDictionary item1ParameterNodes = item1.Value.ParameterNodes;
                ParameterNodeDictionary compare2Item1ParameterNodes = compare2Item1.ParameterNodes;
                foreach (KeyValuePair<string, IParameterNode> pni in item1ParameterNodes)
                {
                    IParameterNode compare2pni = null;
                    if (compare2Item1ParameterNodes.TryGetValue(pni.Key, out compare2pni))
                    {
                        continue;
                    }
                    // 不存在
                    ParameterCategoryNode missingCategory = null;
                    // The result category is created on the first missing key, so categories whose
                    // keys all match never appear in the result.
                    if (!result.TryGetValue(item1.Key, out missingCategory))
                    {
                        missingCategory = new ParameterCategoryNode(item1.Key);
                        result.Add(item1.Key, missingCategory);
                    }
                    // The parameter nodes are the ones held by compare1, not copies.
                    missingCategory.ParameterNodes.Add(pni.Key, pni.Value); 
                }
            }
            return result;
        }

        /// <summary>
        /// 录入到文本log日志
        /// </summary>
        /// <param name="compare1">比较集合</param>
        /// <param name="compare2">比较集合</param>
        /// <param name="paralogPath">路径</param>
        public void WriteToTxtParamLog(ParameterCategoryDictionary compare1, ParameterCategoryDictionary compare2, string paralogPath)
        {
            int allSameTotalCount = 0, keySameTotalCount = 0, keyDiffTotalCount = 0;
            // This local sw shadows the stopwatch field. new StreamWriter(path) overwrites any
            // existing file at paralogPath.
            using (StreamWriter sw = new StreamWriter(paralogPath))
            {
                // The body is written in the order success (AllSame), anomaly (KeySame), failure
                // (KeyDiff), and each call passes out its own count.
                AllSameOrKeySameDifferent(compare1, compare2, out allSameTotalCount, sw, "AllSame");
                AllSameOrKeySameDifferent(compare1, compare2, out keySameTotalCount, sw, "KeySame");
                KeyDiffDifferent(compare1, compare2, sw, out keyDiffTotalCount);
            }

            // The finished body is read back and the file is rewritten so that the three totals
            // come first. The header lists failures before anomalies, which is not the body's
            // order.
            string all = File.ReadAllText(paralogPath);
            using (StreamWriter sw2 = new StreamWriter(paralogPath))
            {
                sw2.WriteLine(string.Format("迁移成功个数{0}", allSameTotalCount));
                sw2.WriteLine();
                sw2.WriteLine(string.Format("迁移失败个数{0}", keyDiffTotalCount));
                sw2.WriteLine();
                sw2.WriteLine(string.Format("迁移异常个数{0}", keySameTotalCount));
                sw2.WriteLine();
                sw2.Write(all);
            }
        }

        /// <summary>
        /// 缓存完全相同或者是键相同的参数
        /// </summary>
        /// <param name="compare1">比较集合</param>
        /// <param name="compare2">比较集合</param>
        /// <param name="sw">流写入器</param>
        /// <param name="count">个数输出</param>
        /// <param name="sign">区分两种情况</param>
        public void AllSameOrKeySameDifferent(ParameterCategoryDictionary compare1, ParameterCategoryDictionary compare2, out int count, StreamWriter sw, string sign)
        {
            count = 0;
            ParameterCategoryNode compare2Item1 = null;
            string strTemp = string.Empty;
            // Any sign other than "AllSame" or "KeySame" writes an empty header line and counts
            // nothing, because neither branch below matches it.
            if (sign == "AllSame")
                strTemp = "迁移成功";
            else if (sign == "KeySame")
                strTemp = "迁移异常";

            sw.WriteLine(strTemp);
            foreach (KeyValuePair<string, ParameterCategoryNode> item1 in compare1)
            {
                // Only categories present in both dictionaries are compared. Categories found on
                // one side only are reported by KeyDiffDifferent.
                if (!compare2.TryGetValue(item1.Key, out compare2Item1))
                    continue;
                ParameterNodeDictionary item1ParameterNodes = item1.Value.ParameterNodes;
                ParameterNodeDictionary compare2Item1ParameterNodes = compare2Item1.ParameterNodes;
                // These are fresh for every category. ToStreamSubWriter is still called for a
                // shared category that collected no keys, and it then writes nothing, not even the
                // blank separator.
                ParameterCategoryNode leftCategory = new ParameterCategoryNode(item1.Key);
                ParameterCategoryNode rightCategory = new ParameterCategoryNode(item1.Key);
                foreach (KeyValuePair<string, IParameterNode> pni in item1ParameterNodes)
                {
                    IParameterNode compare2pni = null;
                    // A key must exist on both sides, and both nodes must have the same runtime
                    // type. For example, ParameterNode<int> against ParameterNode<double> is
                    // skipped by both AllSame and KeySame.
                    if (!compare2Item1ParameterNodes.TryGetValue(pni.Key, out compare2pni))
                        continue;
                    // 必须类型相同
                    if (compare2Item1ParameterNodes[pni.Key].GetType() != pni.Value.GetType())
                        continue;
                    else
                    {
                        // Only Name, Desc and EffectTime of ParameterProperty are compared.
                        // Differences in Id, Level or ShowType do not affect which section a
                        // parameter lands in.
                        if (sign == "AllSame")
                        {
                            // "AllSame" counts a parameter when name and unit match and no verify
                            // rule or property present on both sides differs, which is exactly the
                            // complement of "KeySame".
                            if ((compare2Item1ParameterNodes[pni.Key].Name != pni.Value.Name) || (compare2Item1ParameterNodes[pni.Key].Unit != pni.Value.Unit)
                        || (compare2Item1ParameterNodes[pni.Key].ParameterVerify != null && pni.Value.ParameterVerify != null && compare2Item1ParameterNodes[pni.Key].ParameterVerify.Expression != pni.Value.ParameterVerify.Expression)
                        || (compare2Item1ParameterNodes[pni.Key].ParameterProperty != null && pni.Value.ParameterProperty != null && (compare2Item1ParameterNodes[pni.Key].ParameterProperty.Name != pni.Value.ParameterProperty.Name 
                        || compare2Item1ParameterNodes[pni.Key].ParameterProperty.Desc != pni.Value.ParameterProperty.Desc || compare2Item1ParameterNodes[pni.Key].ParameterProperty.EffectTime != pni.Value.ParameterProperty.EffectTime)))
                                continue;
                            else
                            {
                                // The same key is added to both categories, so ToStreamSubWriter
                                // can print the two nodes side by side.
                                count++;
                                leftCategory.ParameterNodes.Add(pni.Key, pni.Value);
                                rightCategory.ParameterNodes.Add(pni.Key, compare2Item1ParameterNodes[pni.Key]);
                            }
                        }
                        else if (sign == "KeySame")
                        {
                            // KeySame takes the negation of the AllSame test: same key and node
                            // type, but at least one compared field differs.
                            if (!((compare2Item1ParameterNodes[pni.Key].Name != pni.Value.Name) || (compare2Item1ParameterNodes[pni.Key].Unit != pni.Value.Unit)
                        || (compare2Item1ParameterNodes[pni.Key].ParameterVerify != null && pni.Value.ParameterVerify != null && compare2Item1ParameterNodes[pni.Key].ParameterVerify.Expression != pni.Value.ParameterVerify.Expression)
                        || (compare2Item1ParameterNodes[pni.Key].ParameterProperty != null && pni.Value.ParameterProperty != null && (compare2Item1ParameterNodes[pni.Key].ParameterProperty.Name != pni.Value.ParameterProperty.Name 
                        || compare2Item1ParameterNodes[pni.Key].ParameterProperty.Desc != pni.Value.ParameterProperty.Desc || compare2Item1ParameterNodes[pni.Key].ParameterProperty.EffectTime != pni.Value.ParameterProperty.EffectTime))))
                                continue;
                            else
                            {
                                count++;
                                leftCategory.ParameterNodes.Add(pni.Key, pni.Value);
                                rightCategory.ParameterNodes.Add(pni.Key, compare2Item1ParameterNodes[pni.Key]);
                            }
                        }
                    }
                }

                // leftCategory holds compare1's nodes and rightCategory compare2's, so each report line
                // shows the compare1 side on the left.
                ToStreamSubWriter(leftCategory, rightCategory, sw);
            }
        }

        /// <summary>
        /// 缓存键不相同的参数
        /// </summary>
        /// <param name="compare1">比较集合</param>
        /// <param name="compare2">比较集合</param>
        /// <param name="sw">流写入器</param>
        /// <param name="count">个数输出</param>
        public void KeyDiffDifferent(ParameterCategoryDictionary compare1, ParameterCategoryDictionary compare2, StreamWriter sw, out int count)
        {
            count = 0;
            // count covers every key of a category found on only one side, plus shared keys whose
            // values differ in support type.
            sw.WriteLine("迁移失败");
            foreach (KeyValuePair<string, ParameterCategoryNode> item1 in compare1)
            {
                // Categories only in compare1 are written in the "old" layout. For example, such a
                // category with 3 parameters adds 3 to count.
                if (!compare2.ContainsKey(item1.Key))
                {
                    ParameterCategoryNode node = new ParameterCategoryNode(item1.Key);
                    foreach (KeyValuePair<string, IParameterNode> item in item1.Value.ParameterNodes)
                    {
                        count++;
                        node.ParameterNodes.Add(item.Key, item.Value);
                    }
                    WriteToTxtLogWithFail(node, sw, "old");
                }
                else
                    continue;
            }

            // This loop handles both the categories found only in compare2, written in the "new"
            // layout, and the per-key check of categories both sides have.
            foreach (KeyValuePair<string, ParameterCategoryNode> item1 in compare2)
            {
                if(!compare1.ContainsKey(item1.Key))
                {
                    ParameterCategoryNode node = new ParameterCategoryNode(item1.Key);
                    foreach (KeyValuePair<string, IParameterNode> item in item1.Value.ParameterNodes)
                    {
                        count++;
                        node.ParameterNodes.Add(item.Key, item.Value);
                    }
                    WriteToTxtLogWithFail(node, sw, "new");
                    continue;
                }

                ParameterNodeDictionary item1ParameterNodes = item1.Value.ParameterNodes;
                // compare1 is known to hold this key, since the branch above handled every
                // category it lacks and moved on with continue.
                ParameterNodeDictionary compare1ParameterNodes = compare1[item1.Key].ParameterNodes;
                ParameterCategoryNode leftCategory = new ParameterCategoryNode(item1.Key);
                ParameterCategoryNode rightCategory = new ParameterCategoryNode(item1.Key);
                // Keys present on only one side of a shared category are not reported here, and
                // they are also not reported in the AllSame or KeySame sections.
                foreach (KeyValuePair<string, IParameterNode> item in compare1ParameterNodes)
                {
                    if (item1ParameterNodes.ContainsKey(item.Key))
                    {
                        // Pairs where either value is null are skipped, so a null on one side
                        // never counts as a failure.
                        if (item.Value.Value != null && item1ParameterNodes[item.Key].Value != null)
                        {
                            // A failure means ParameterXmlSupport.GetSupportType maps the two
                            // runtime value types to different results. Pairs with the same
                            // support type are not listed.
                            if (ParameterXmlSupport.GetSupportType(item.Value.Value.GetType()) != ParameterXmlSupport.GetSupportType(item1ParameterNodes[item.Key].Value.GetType()))
                            {
                                count++;
                                // Here leftCategory receives the compare2 node and rightCategory
                                // the compare1 node, so the left side of the printed line comes
                                // from compare2.
                                leftCategory.ParameterNodes.Add(item.Key, item1ParameterNodes[item.Key]);
                                rightCategory.ParameterNodes.Add(item.Key, item.Value);
                            }
                        }
                        
                    }
                }
                ToStreamSubWriter(leftCategory, rightCategory, sw);
            }
        }

        /// <summary>
        /// 本次只录入迁移失败的log日志
        /// </summary>
        /// <param name="dic">参数种类节点</param>
        /// <param name="sw">流写入器</param>
        /// <param name="sign">区分旧参数和新参数</param>
        public void WriteToTxtLogWithFail(ParameterCategoryNode dic, StreamWriter sw, string sign)
        {
            string firstStr = string.Empty;
            string lastStr = string.Empty;
            string keyName = "键名：";
            string valueName = "值：";
            string valueUnit = "\t单位：";
            string valueExpression = "\t验证表达式：";
            string valueDesc = "\t描述：";
            string descName = "名称：";

            // "old" prints an entry as 【info】 => 【】 and "new" as 【】 => 【info】. Any other sign
            // leaves both strings empty, so only the bare fields are written.
            if (sign == "old")
            {
                firstStr = "\t【参数信息-";
                lastStr = "】 => 【】";
            }
            else if (sign == "new")
            {
                firstStr = "\t【】 => 【参数信息-";
                lastStr = "】";
            }

            foreach (KeyValuePair<string, IParameterNode> item in dic.ParameterNodes)
            {
                // There are four layouts, chosen by which of ParameterProperty and ParameterVerify
                // are present. With a property, ParameterProperty.Name is printed in place of the
                // key.
                if (item.Value.ParameterProperty == null && item.Value.ParameterVerify == null)
                    sw.WriteLine(string.Format(firstStr + keyName + "{0}\t" + valueName + "{1}" + valueUnit + "{2}" + lastStr,
                        item.Key, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit)));
                else if (item.Value.ParameterProperty == null && item.Value.ParameterVerify != null)
                    sw.WriteLine(string.Format(firstStr + keyName + "{0}\t" + valueName + "{1}" + valueUnit + "{2}" + valueExpression + "{3}" + lastStr,
                        item.Key, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), item.Value.ParameterVerify.Expression));
                else if (item.Value.ParameterProperty != null && item.Value.ParameterVerify == null)
                    sw.WriteLine(string.Format(firstStr + descName + "{0}\t" + valueName + "{1}" + valueUnit + "{2}" + valueDesc + "{3}" + lastStr,
                        item.Value.ParameterProperty.Name, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), item.Value.ParameterProperty.Desc));
                else
                    sw.WriteLine(string.Format(firstStr + descName + "{0}" + valueName + "{1}" + valueUnit + "{2}" + valueExpression + "{3}" + valueDesc + "{4}" + lastStr,
                        item.Value.ParameterProperty.Name, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), item.Value.ParameterVerify.Expression, item.Value.ParameterProperty.Desc));
            }

            // A blank line separates categories, but only after a category that printed at least
            // one entry.
            if (dic.ParameterNodes.Count != 0)
                sw.WriteLine();
        }

        /// <summary>
        /// log结果写入器底层方法
        /// </summary>
        public void ToStreamSubWriter(ParameterCategoryNode dicOld, ParameterCategoryNode dicNew, StreamWriter sw)
        {
            // Entries are paired by key. Keys of dicOld missing from dicNew are skipped, and keys
            // only in dicNew are never printed.
            foreach (KeyValuePair<string, IParameterNode> item in dicOld.ParameterNodes)
            {
                if (!dicNew.ParameterNodes.ContainsKey(item.Key))
                    continue;

                string propertyName_1 = string.Empty;
                string propertyDesc_1 = string.Empty;
                string verifyExpression_1 = string.Empty;
                string propertyName_2 = string.Empty;
                string propertyDesc_2 = string.Empty;
                string verifyExpression_2 = string.Empty;

                // Missing property or verify data becomes an empty string, which the format choice
                // below tests against.
                if (item.Value != null && item.Value.ParameterProperty != null) { propertyName_1 = item.Value.ParameterProperty.Name; propertyDesc_1 = item.Value.ParameterProperty.Desc; }
                if (dicNew.ParameterNodes[item.Key] != null && dicNew.ParameterNodes[item.Key].ParameterProperty != null) { propertyName_2 = dicNew.ParameterNodes[item.Key].ParameterProperty.Name; propertyDesc_2 = dicNew.ParameterNodes[item.Key].ParameterProperty.Desc; }
                if (item.Value != null && item.Value.ParameterVerify != null) { verifyExpression_1 = item.Value.ParameterVerify.Expression; }
                if (dicNew.ParameterNodes[item.Key] != null && dicNew.ParameterNodes[item.Key].ParameterVerify != null) { verifyExpression_2 = dicNew.ParameterNodes[item.Key].ParameterVerify.Expression; }

                // Only entries with no property text on either side and no old verify expression
                // take the plain key, value and unit format. Entries with property names on only
                // one side, or otherwise matching no specific format, use the general format.
                if (propertyName_1 == string.Empty && propertyName_2 == string.Empty && verifyExpression_1 == string.Empty && propertyDesc_1 == string.Empty && propertyDesc_2 == string.Empty)
                    sw.WriteLine(string.Format("\t【参数信息-键名：{0}\t值：{1}\t单位：{2}】 => 【键名：{3}\t值：{4}\t单位：{5}】",
                        item.Key, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), item.Key, dicNew.ParameterNodes[item.Key].Value, ParameterUnitHelper.GetDescription(dicNew.ParameterNodes[item.Key].Unit)));
                else if (propertyName_1 != string.Empty && propertyName_2 != string.Empty)
                {
                    // When both sides have names, the layout depends on which descs and verify
                    // expressions exist on both sides. A desc or expression present on only one
                    // side is left out of the line.
                    if (propertyDesc_1 != string.Empty && propertyDesc_2 != string.Empty)
                    {
                        if (verifyExpression_1 != string.Empty && verifyExpression_2 != string.Empty)
                            sw.WriteLine(string.Format("\t【参数信息-名称：{0}\t值：{1}\t单位：{2}\t验证表达式：{3}\t描述：{4}】 => 【名称：{5}\t值：{6}\t单位：{7}\t验证表达式：{8}\t描述：{9}】",
                                propertyName_1, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), verifyExpression_1, propertyDesc_1, propertyName_2, dicNew.ParameterNodes[item.Key].Value, ParameterUnitHelper.GetDescription(dicNew.ParameterNodes[item.Key].Unit), verifyExpression_2, propertyDesc_2));
                        else
                        {
                            if (verifyExpression_1 == string.Empty || verifyExpression_2 == string.Empty)
                                sw.WriteLine(string.Format("\t【参数信息-名称：{0}\t值：{1}\t单位：{2}\t描述：{3}】 => 【名称：{4}\t值：{5}\t单位：{6}\t描述：{7}】",
                                propertyName_1, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), propertyDesc_1, propertyName_2, dicNew.ParameterNodes[item.Key].Value, ParameterUnitHelper.GetDescription(dicNew.ParameterNodes[item.Key].Unit), propertyDesc_2));
                        }
                    }
                    else if(verifyExpression_1 != string.Empty && verifyExpression_2 != string.Empty)
                        sw.WriteLine(string.Format("\t【参数信息-名称：{0}\t值：{1}\t单位：{2}\t验证表达式：{3}】 => 【名称：{4}\t值：{5}\t单位：{6}\t验证表达式：{7}】",
                                propertyName_1, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), verifyExpression_1, propertyName_2, dicNew.ParameterNodes[item.Key].Value, ParameterUnitHelper.GetDescription(dicNew.ParameterNodes[item.Key].Unit), verifyExpression_2));
                    else
                        sw.WriteLine(string.Format("\t【参数信息-名称：{0}\t值：{1}\t单位：{2}】 => 【名称：{3}\t值：{4}\t单位：{5}】",
                                propertyName_1, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), propertyName_2, dicNew.ParameterNodes[item.Key].Value, ParameterUnitHelper.GetDescription(dicNew.ParameterNodes[item.Key].Unit)));
                }
                else
                    sw.WriteLine(string.Format("\t【参数信息-键名：{0}\t名称：{1}\t值：{2}\t单位：{3}\t验证表达式：{4}\t描述：{5}】 => 【键名：{6}\t名称：{7}\t值：{8}\t单位：{9}\t验证表达式：{10}\t描述：{11}】",
                        item.Key, propertyName_1, item.Value.Value, ParameterUnitHelper.GetDescription(item.Value.Unit), verifyExpression_1, propertyDesc_1, item.Key, propertyName_2, dicNew.ParameterNodes[item.Key].Value, ParameterUnitHelper.GetDescription(dicNew.ParameterNodes[item.Key].Unit), verifyExpression_2, propertyDesc_2));
            }
            
            // A blank line follows any non-empty dicOld, even when every one of its keys was
            // skipped.
            if (dicOld.ParameterNodes.Count != 0)
                sw.WriteLine();
        }

        /// <summary>
        /// 解析所有参数，校验表达式
        /// </summary>
        public bool ParamVerifyExpression(ParameterCategoryDictionary pcd, out ParameterCategoryDictionary dic)
        {
            bool flagVerify = true;
            int errorCount = 0;
            // dic receives one category per input category, including empty ones when nothing
            // failed, so callers must test each category's ParameterNodes.Count rather than
            // dic.Count.
            dic = new ParameterCategoryDictionary();
            foreach (KeyValuePair<string, ParameterCategoryNode> item in pcd)
            {
                ParameterCategoryNode pct = new ParameterCategoryNode(item.Key);
                foreach (KeyValuePair<string, IParameterNode> i in item.Value.ParameterNodes)
                {
                    if (i.Value.ParameterVerify != null)
                    {
                        // Nodes whose expression Paraser rejects, such as one with a bound written
                        // as a parameter path, are not verified at all and never count as
                        // failures.
                        if(Paraser(i.Value.ParameterVerify.Expression))
                            if (!i.Value.ParameterVerify.Verify(i.Value.Value))
                            {
                                errorCount++;                                
                                pct.ParameterNodes.Add(i.Key, i.Value);
                            }
                    }
                }
                dic.Add(item.Key, pct);
            }

            if (errorCount != 0)
                flagVerify = false;

            // True only when no verified node failed. Each failing node is listed under its
            // category in dic.
            return flagVerify;
        }

        /// <summary>
        /// 表达式分解
        /// </summary>
        public bool Paraser(string expression)
        {
            try
            {
                // Example: "[0,100)" loses its brackets, splits into "0" and "100", and returns
                // true. TrimStart removes every repeated leading bracket of that kind, so
                // "((0,1))" also becomes "0,1". An empty string throws here and returns false
                // through the catch.
                if (expression[0] == '(')
                    expression = expression.TrimStart('(');
                else if (expression[0] == '[')
                    expression = expression.TrimStart('[');

                int lastIndex = expression.Length - 1;

                if (expression[lastIndex] == ')')
                    expression = expression.TrimEnd(')');
                else if (expression[lastIndex] == ']')
                    expression = expression.TrimEnd(']');

                // Only the first two comma-separated parts are checked. A missing second part
                // throws IndexOutOfRangeException, caught below as false, and any further parts
                // are ignored.
                string[] strRanges = expression.Split(',');

                // '_' is the separator GetParaemterNode splits paths on, so "(0,Motor_Max]" is
                // rejected because a bound looks like a parameter path.
                if (strRanges[0].IndexOf('_') != -1 || strRanges[1].IndexOf("_") != -1)
                {
                    return false;
                }
            }
            catch(Exception e)
            {
                // Null, empty or malformed expressions end up here and return false.
                System.Diagnostics.Debug.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 配置文件迁移，根据类型不同，保留之前的主体模板的参数的值
        /// </summary>
        /// <param name="dicAll">全部参数</param>
        /// <param name="dicChild">子参数</param>
        /// <returns>配置迁移之后的参数结果</returns>
        public static ParameterCategoryDictionary MergeTemplateInOrder(ParameterCategoryDictionary dicAll, ParameterCategoryDictionary dicChild)
        {
            ParameterCategoryDictionary result = new ParameterCategoryDictionary();
            if (dicAll == null) return result;
            // A null dicChild returns dicAll itself, not a copy.
            if (dicChild == null) return dicAll;
            ParameterCategoryNode node = null;
            foreach(KeyValuePair<string, ParameterCategoryNode> category in dicAll)
            {
                // Categories only in dicAll are kept as the same node object. Categories only in
                // dicChild never reach the result.
                if (!dicChild.TryGetValue(category.Key, out node))
                {
                    result.Add(category.Key, category.Value);
                    continue;
                }
                ParameterNodeDictionary compare1 = node.ParameterNodes;
                ParameterNodeDictionary compare2 = category.Value.ParameterNodes;
                IParameterNode optNode = null;
                ParameterCategoryNode mergedCategory = new ParameterCategoryNode(category.Key);

                foreach (KeyValuePair<string, IParameterNode> parameter in compare2)
                {
                    // A key the child lacks keeps dicAll's node. A key in both takes the child's
                    // node when both values are null or GetSupportType maps them alike, so the
                    // child's value replaces the template's. A key whose value types map
                    // differently is dropped.
                    if (!compare1.TryGetValue(parameter.Key, out optNode))
                        mergedCategory.ParameterNodes.Add(parameter.Key, parameter.Value);
                    else
                    {
                        // Two null values count as matching; a null value on one side only leaves
                        // the key out of the result.
                        if ((optNode.Value == null && parameter.Value.Value == null) || (optNode.Value != null && parameter.Value.Value != null && ParameterXmlSupport.GetSupportType(optNode.Value.GetType()) == ParameterXmlSupport.GetSupportType(parameter.Value.Value.GetType())))
                            mergedCategory.ParameterNodes.Add(parameter.Key, optNode);
                    }
                }
               
                // Every dicAll category shared with the child is added, even when all its keys
                // were dropped and it is empty.
                result.Add(category.Key, mergedCategory);
            }

            return result;
        }

        /// <summary>
        /// 子类的xml参数校验
        /// </summary>
        /// <param name="pcdAll">合并后的成员pcdAll参数</param>
        /// <param name="pcdChild">待检查的pcdChild子类参数</param>
        public static ParameterCategoryDictionary CheckChildXml(ParameterCategoryDictionary pcdAll, ParameterCategoryDictionary pcdChild)
        {
            // Collects child categories missing from pcdAll whole, and, for shared categories,
            // only the child keys that pcdAll lacks or whose node runtime type differs.
            ParameterCategoryDictionary result = new ParameterCategoryDictionary();
            foreach (KeyValuePair<string, ParameterCategoryNode> childCategory in pcdChild)
            {
                ParameterCategoryNode pcd1 = null;
                if (!pcdAll.TryGetValue(childCategory.Key, out pcd1))
                {
                    // The child's own node object is added, with all of its parameters.
                    result.Add(childCategory.Key, childCategory.Value);
                    continue;
                }
                ParameterNodeDictionary compare1 = pcd1.ParameterNodes;
                ParameterNodeDictionary compare2 = childCategory.Value.ParameterNodes;
                IParameterNode optNode = null;
                ParameterCategoryNode mismatchedCategory = new ParameterCategoryNode(childCategory.Key);
                foreach (KeyValuePair<string, IParameterNode> childParameter in compare2)
                {
                    if (!compare1.TryGetValue(childParameter.Key, out optNode))
                        mismatchedCategory.ParameterNodes.Add(childParameter.Key, childParameter.Value);
                    else
                    {
                        // This compares node types, not value types. For example, a
                        // ParameterNode<int> child against a ParameterNode<double> entry counts as
                        // mismatched.
                        if (optNode.GetType() != childParameter.Value.GetType())
                            mismatchedCategory.ParameterNodes.Add(childParameter.Key, childParameter.Value);
                        else
                            continue;
                    }
                }

                // Shared categories with no mismatched keys are left out, so an empty result means
                // every child category and key was found in pcdAll with the same node type.
                if(!result.ContainsKey(childCategory.Key) && mismatchedCategory.ParameterNodes.Count != 0)
                    result.Add(childCategory.Key, mismatchedCategory);
            }
            return result;
        }

        /// <summary>
        /// 计时器
        /// </summary>
        [NonSerialized]
        private Stopwatch sw = new Stopwatch();

    }





}
