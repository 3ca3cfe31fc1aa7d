/*
 * Serves lines of a task file to a host element through a sliding cache. GetLine fetches a block
 * of PageCount × ShowUICount lines around the requested index and answers later requests from that
 * block until one falls outside it. Assigning FileInformation resets the cache and line total and
 * asks the host to redraw; changing either size only drops the cache.
 */
using System.Collections.Specialized;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public class HighPerformanceDocment : IHighPerformanceDocment
    {
        private int From;
        private readonly System.Windows.FrameworkElement hostElement;

        private StringCollection cacheStringCollection;

        private ITaskFile fileInformation;

        private int showUICount = 50;
        private int pageCount;
        private int cacheTotal; //!< 缓存结果的总数。

        public HighPerformanceDocment(System.Windows.FrameworkElement hostElement)
        {
            this.hostElement = hostElement;
            showUICount = 50;
            pageCount = 10;
            cacheStringCollection = null;
        }
        private int To()
        {
            // Returns the inclusive last index of the cached window; with the defaults of 10 × 50,
            // the window spans 500 lines starting at From.
            return From + pageCount * showUICount - 1;
        }
        /// <summary>
        /// 获取或设置与UI文档关联的文档文件信息。
        /// </summary>
        public ITaskFile FileInformation
        {
            get
            {
                return fileInformation;
            }
            set
            {
                if (fileInformation != value)
                {
                    fileInformation = value;
                    From = 0;
                    cacheStringCollection = null;
                    // The total is captured once here from UiEndPostion and truncated to int.
                    cacheTotal = value == null ? 0 : (int)value.UiEndPostion;
                    hostElement.InvalidateVisual();
                }
            }
        }
        /// <summary>
        /// 从当前设备缓存模块获取指定索引的字符串。
        /// </summary>
        /// <param name="lineNo"></param>
        /// <returns></returns>
        public string GetLine(int lineNo)
        {
            if (fileInformation == null || lineNo < 0 || lineNo >= cacheTotal)
            {
                return null;
            }
            if (cacheStringCollection == null || lineNo < From || lineNo > To())
            {
                // Centres the new window on lineNo. Example: with the defaults, lineNo 1000 gives
                // From 751 and To 1250, so the line sits at offset 249. LineNo 100 would give
                // -149, which is clamped to 0.
                From = lineNo - PageCount * ShowUICount / 2 + 1;
                if (From < 0)
                {
                    From = 0;
                }
                cacheStringCollection = fileInformation.GetLines(From, To() + 1);
            }
            // The offset into the cached block runs from 0 up to the window size minus one.
            return cacheStringCollection[lineNo - From];
        }
        /// <summary>
        /// 获取或设置每次显示UI的内容数量。
        /// </summary>
        public int ShowUICount
        {
            private get
            {
                return showUICount;
            }
            set
            {
                // Dropping the cache makes the next GetLine refetch with the new window size.
                if (showUICount != value)
                {
                    showUICount = value;
                    cacheStringCollection = null;
                }
            }
        }
        /// <summary>
        /// 获取或设置每页内显示的数量。
        /// </summary>
        public int PageCount
        {
            get
            {
                return pageCount;
            }
            set
            {
                if (pageCount != value)
                {
                    pageCount = value;
                    cacheStringCollection = null;
                }
            }
        }
        /// <summary>
        /// 获取或设置此索引器中元素的个数。
        /// </summary>
        public int Total
        {
            get
            {
                return cacheTotal;
            }
        }
    }
}
