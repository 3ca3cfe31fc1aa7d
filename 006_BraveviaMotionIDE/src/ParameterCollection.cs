/*
 * Holds the shared base for parameter data sources assembled from add-in XML, along with the
 * column-mapping record and a bool-to-text converter used by the parameter views. Build reads the
 * source name and every Maps/Map element into a list of column-to-parameter index pairs.
 * VertifyEdit and ConvertEdit later look up a grid column in that list: the first decides whether
 * a read-only cell may be edited, the second gives the parameter index the column stands for.
 * Subclasses fill the collection itself in Initialize. The converter shows bool values as
 * configurable strings and turns exactly those strings back into bool.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Xml;
using System.Windows;
using System.Globalization;
using System.Windows.Data;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 参数数据源基类
    /// </summary>
    public abstract class AbstractParameterCollection : ObservableCollection<ParameterNodeViewCollection>, IAddIn
    {
        /// <summary>
        /// 模型数据类属性索引与参数节的映射表（编辑）
        /// </summary>
        protected List<ParameterColumnIndexMap> editMaps;

        #region 属性

        /// <summary>
        /// 属性：数据源名称
        /// </summary>
        public string Name { get; set; }

        #endregion

        #region 方法
        /// <summary>
        /// 虚方法：初始化对象
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// 虚方法：执行组装
        /// </summary>
        /// <param name="addInType">插接件数据</param>
        /// <param name="buildError">组装过程发生的异常</param>
        /// <returns>组装成功则返回 true</returns>
        public virtual bool Build(IAddInType addInType, ref string buildError)
        { 
            try
            {
                // ParameterViewFactory.GetView finds a cached data source by this Name, so the
                // ComponentName attribute is the lookup key.
                this.Name = addInType.Element.GetAttribute(@"ComponentName");
                // The path is relative to this element, so only Map elements under a direct Maps
                // child are found; when none exist, no maps are added and the build still
                // succeeds.
                XmlNodeList maps = addInType.Element.SelectNodes(@"Maps/Map");
                int length = maps.Count;
                XmlElement element;
                string columnIndex;
                string parameterIndex;
                int columnIndexValue;
                int parameterIndexValue;

                for (int i = 0; i < length; i++)
                {
                    // Nodes that are not elements, such as comments, are skipped.
                    element = maps[i] as XmlElement;
                    if (element == null)
                    {
                        continue;
                    }
                    columnIndex = element.GetAttribute(@"ColumnIndex");
                    parameterIndex = element.GetAttribute(@"ParameterIndex");
                    
                    // A missing or blank attribute becomes 0. A non-numeric one makes Int32.Parse
                    // throw, which ends the build with false but keeps the maps already added. For
                    // example, ColumnIndex="3" with no ParameterIndex gives the pair (3, 0).
                    columnIndexValue = string.IsNullOrWhiteSpace(columnIndex) ? 0 : Int32.Parse(columnIndex);
                    parameterIndexValue = string.IsNullOrWhiteSpace(parameterIndex) ? 0 : Int32.Parse(parameterIndex);

                    // Going through EditMaps rather than the field creates the list on first use.
                    // A repeated Build appends again, and duplicate column indices are kept.
                    this.EditMaps.Add(new ParameterColumnIndexMap()
                    {
                        ColumnIndex = columnIndexValue,
                        ParameterIndex = parameterIndexValue
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                // The message is appended to whatever error text the caller passed in.
                buildError += ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 虚方法：判断只读单元格是否可编辑
        /// </summary>
        /// <param name="columnIndex">列编号</param>
        /// <returns>true 表示可编辑</returns>
        public virtual bool VertifyEdit(int columnIndex)
        {
            // Find stops at the first entry for the column, so when a column is listed twice only
            // its earliest entry matters.
            if (this.editMaps ==null || this.editMaps.Find(d => d.ColumnIndex == columnIndex) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 虚方法：将在界面上的修改的单元格编号转为视图编号
        /// </summary>
        /// <param name="columnIndex">列编号</param>
        /// <returns>映射编号</returns>
        public virtual int ConvertEdit(int columnIndex)
        {
            ParameterColumnIndexMap map = null;
            // With the maps (3, 7) and (5, 2), ConvertEdit(3) returns 7 and ConvertEdit(4) returns
            // -1. A list that was never created also gives -1.
            if (this.editMaps == null || (map = this.editMaps.Find(d => d.ColumnIndex == columnIndex)) == null)
            {
                return -1;
            }
            return map.ParameterIndex;
        }
        #endregion


       #region 属性
       
     
        /// <summary>
        /// 属性：映射编辑单元格类型列表
        /// </summary>
        public List<ParameterColumnIndexMap> EditMaps
        {
            get
            {
                // Created on first read, so callers never see null.
                if (this.editMaps == null)
                {
                    this.editMaps = new List<ParameterColumnIndexMap>();
                }
                return this.editMaps;
            }
        }

        #endregion
    }

    /// <summary>
    /// 字段索引与参数类型的映射
    /// </summary>
    public class ParameterColumnIndexMap
    {
        /// <summary>
        /// 属性：列索引
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// 属性：属性参数节类型
        /// </summary>
        public int ParameterIndex { get; set; }
    }
    
    /// <summary>
    /// 参数视图：数据转换
    /// </summary>
    public class ParameterDataConvert : IValueConverter
    {
        public ParameterDataConvert()
        {
            this.TrueString = "True";
            this.FalseString = "False";
        }

        /// <summary>
        /// 属性：是真值
        /// </summary>
        public string TrueString
        {
            get; set;
        }

        /// <summary>
        /// 属性：是假值
        /// </summary>
        public string FalseString
        {
            get; set;
        }

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a value that is exactly bool, bound to a string target, is changed. Null, other
            // types and other targets pass through unchanged.
            if (value != null && value.GetType() == typeof(bool) && targetType == typeof(string))
            {
                return ((bool)value) ? TrueString : FalseString;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && targetType == typeof(bool))
            {
                // A value arriving here for a bool target is expected to be a string; any other
                // type makes the cast throw.
                string str = (string)value;
                // The comparison is ordinal and case-sensitive. With the defaults, "True" gives
                // true, but "true" matches neither string and is returned unchanged as text.
                if (str == TrueString)
                {
                    return true;
                }
                if (str == FalseString)
                {
                    return false;
                }
            }
            return value;
        }

        #endregion
    }
}
