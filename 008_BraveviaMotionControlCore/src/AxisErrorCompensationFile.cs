/*
 * Parses a text table of per-axis check points and installs it into the matching compensation
 * helpers all at once or not at all. Load reads every line, skips blank and comment lines, maps
 * the first field to a helper by its axis description ignoring case, parses three
 * invariant-culture numbers, and groups the points per helper in a dictionary. Only after each
 * group has been sorted by nominal position and has passed Verify does a second pass append the
 * points to each helper's Compensation list. So any FormatException leaves every helper untouched,
 * and the helpers still need LoadAxisError before the new points affect conversion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 轴误差补偿文件（文本文件，默认 axeserr.dat）。
    /// <para>每行一个检查点：轴名 名义位置 正向物理位置 负向物理位置</para>
    /// <para>轴名为轴的 Description（如 X，不分大小写）；位置为机床坐标，单位毫米，数字用不变区域格式（小数点为“.”）；
    /// 各项以空格、制表符或逗号分隔。空行和以 # 或 ; 开头的行忽略。物理位置即从正向、负向到达该名义位置时实际所在的位置。</para>
    /// <para>同一轴的名义位置不能重复；按名义位置排序后，正向、负向物理位置都须严格递增。文件中没有的轴不补偿。</para>
    /// </summary>
    /// <example>
    /// <code>
    /// # 轴 名义 正向物理 负向物理
    /// X 0 0 -0.004
    /// X 100 100.012 100.008
    /// X 200 200.018 200.015
    /// </code>
    /// </example>
    public class AxisErrorCompensationFile
    {
        /// <summary>
        /// Any run of these characters separates fields, because Split is called with
        /// RemoveEmptyEntries; "X,  0" yields two items.
        /// </summary>
        private static readonly char[] Separators = new char[] { ' ', '\t', ',' };

        /// <summary>
        /// 读取补偿文件，把各轴的检查点加到对应补偿对象的 Compensation 中；
        /// 文件不存在或有错时抛出异常，且不改动任何补偿对象
        /// </summary>
        /// <param name="fileName">补偿文件</param>
        /// <param name="compensations">各轴的补偿对象</param>
        public void Load(string fileName, AxisErrorCompensationHelper[] compensations)
        {
            // Holds the points per helper, so that no helper is written to until the whole file
            // has parsed and verified.
            var table = new Dictionary<AxisErrorCompensationHelper, List<AxisErrorCheckPoint>>();
            string[] lines = File.ReadAllLines(fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#' || line[0] == ';')
                {
                    continue;
                }

                // One-based line number for error messages; blank and comment lines still count,
                // so the number matches the file.
                int lineNo = i + 1;
                string[] items = line.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length != 4)
                {
                    throw new FormatException(string.Format("第{0}行应为：轴名 名义位置 正向物理位置 负向物理位置", lineNo));
                }

                // The first helper whose axis description matches, ignoring case, wins; null
                // entries in the array are skipped.
                AxisErrorCompensationHelper helper = Array.Find(compensations,
                    d => d != null && string.Equals(d.Axis.Description, items[0], StringComparison.OrdinalIgnoreCase));
                if (helper == null)
                {
                    throw new FormatException(string.Format("第{0}行：没有名为 {1} 的轴", lineNo, items[0]));
                }

                var point = new AxisErrorCheckPoint(
                    ParseNumber(items[1], lineNo),
                    ParseNumber(items[2], lineNo),
                    ParseNumber(items[3], lineNo));

                List<AxisErrorCheckPoint> points;
                if (!table.TryGetValue(helper, out points))
                {
                    points = new List<AxisErrorCheckPoint>();
                    table.Add(helper, points);
                }
                points.Add(point);
            }

            // Every axis is verified before any helper is changed, so a bad axis anywhere in the
            // file stops all updates.
            foreach (var item in table)
            {
                item.Value.Sort((a, b) => a.Nominal.CompareTo(b.Nominal));
                Verify(item.Key.Axis.Description, item.Value);
            }

            foreach (var item in table)
            {
                // AddRange appends the file's points after any that are already in Compensation.
                item.Key.Compensation.AddRange(item.Value);
            }
        }

        private static double ParseNumber(string text, int lineNo)
        {
            double value;
            // Float style with the invariant culture accepts a sign, a '.' decimal point and
            // exponents such as 1e2; there is no thousands separator, and ',' has already split
            // the fields.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException(string.Format("第{0}行：{1} 不是数字", lineNo, text));
            }
            return value;
        }

        /// <summary>
        /// 名义位置不重复，正向、负向物理位置严格递增，补偿才能反算
        /// </summary>
        private static void Verify(string axisName, List<AxisErrorCheckPoint> points)
        {
            for (int i = 1; i < points.Count; i++)
            {
                AxisErrorCheckPoint previous = points[i - 1];
                AxisErrorCheckPoint current = points[i];
                // The list is already sorted, so an equal nominal is the only way this can hold,
                // and it is reported as a duplicate.
                if (current.Nominal <= previous.Nominal)
                {
                    throw new FormatException(string.Format("{0}轴：名义位置 {1} 重复", axisName, current.Nominal));
                }
                // Each direction's physical column must rise strictly so that ToNominal can invert
                // the interpolation; physical 100.012 followed by 100.010 is rejected.
                if (current.PositivePhysical <= previous.PositivePhysical || current.NegativePhysical <= previous.NegativePhysical)
                {
                    throw new FormatException(string.Format("{0}轴：名义位置 {1} 与 {2} 之间的物理位置不递增", axisName, previous.Nominal, current.Nominal));
                }
            }
        }
    }
}
