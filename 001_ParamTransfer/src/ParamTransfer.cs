/*
 * A command-line tool that copies parameter values from a backed-up binary parameter file into a
 * default XML parameter template, then saves the merged result as a new binary file. Main takes
 * three paths in a fixed order (backup bin, template xml, output bin), then optional switches: /y
 * turns on prompting, and /l is followed by a log path that is resolved through Tool.FullPath. It
 * loads the backup through ParameterBinaryFile and the template through Load. UpdateParam3 then
 * writes matching backup values into the template's own nodes, and the template object is saved to
 * the output path. The exit code is 0 for success or help and 1 for any failure.
 */
using System;
using System.Linq;
using Bravevia.Utility;
using System.IO;

namespace ParamTransfer
{
    class ParamTransfer
    {
        private string parameterBin = string.Empty;
        private string parameterXmlBin = string.Empty;
        private string parameterTemplateXml = string.Empty;
        /// <summary>
        /// Load and UpdateParam3 both work through this one instance: Load sets its ParameterFile
        /// and UpdateParam3 uses it to write the log. Neither uses the Parameter or ParameterXml
        /// properties.
        /// </summary>
        private ParameterManager paramManager = new ParameterManager();
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ParamTransfer()
        {
            Parameter = new ParameterManager();
            ParameterXml = new ParameterManager();
        }
        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="parameterBin">备份的路径</param>
        /// <param name="parameterXmlBin">迁移后的执行bin路径</param>
        /// <param name="parameterTemplateXml">程序本身参数xml模板路径</param>
        public ParamTransfer(string parameterBin, string parameterTemplateXml, string parameterXmlBin)
        {
            Parameter = new ParameterManager();
            ParameterXml = new ParameterManager();
            // The constructor takes the backup, the template and the output path in that order,
            // and Main passes args[0], args[1] and args[2] in the same order.
            this.parameterBin = parameterBin;
            this.parameterXmlBin = parameterXmlBin;
            this.parameterTemplateXml = parameterTemplateXml;
        }

        /// <summary>
        /// 本身的参数
        /// </summary>
        public ParameterManager Parameter
        {
            get;
            protected set;
        }

        public ParameterManager ParameterXml
        {
            get;
            protected set;
        }
        /// <summary>
        /// 备份的路径
        /// </summary>
        public string ParameterBin
        {
            get { return parameterBin; }
        }

        /// <summary>
        /// 迁移后的执行bin路径
        /// </summary>
        public string ParameterXmlBin
        {
            get { return parameterXmlBin; }
        }

        /// <summary>
        /// 程序本身参数xml模板路径
        /// </summary>
        public string ParameterTemplateXml
        {
            get { return parameterTemplateXml; }
        }
        /// <summary>
        /// main函数
        /// </summary>
        /// <param name="args">最多传六个参数，分别是 备份的路径 迁移后的执行bin路径 程序本身参数xml模板路径 和/q，/t是否提示，然后是/l是否产生日志 最后一个是日志记录路径</param>
        /// <returns>成功与否</returns>
        static int Main(string[] args)
        {
            string prm_err = string.Empty;//记录被迁移的代码的参数错误信息
            bool prompt = false;
            string paralog = string.Empty;//记录参数迁移和默认参数比较日志
            // Help is shown only when the first argument contains "/?". It waits for a key and
            // then exits with 0 without touching any file.
            if (args.Length > 0 && args[0].Contains("/?"))
            {
                Console.WriteLine("参数迁移工具帮助");
                Console.WriteLine("-----------------------------------------------------------");
                Console.WriteLine("本工具使用时可传入五个参数，分别为：");
                Console.WriteLine("path1:此参数为备份参数文件parameter.bin的完整路径,必须有");
                Console.WriteLine("path2:此参数为提供的默认参数模板文件parameter.xml，必须有");
                Console.WriteLine("path3:此参数代表迁移后的bin文件完整存放路径，必须有");
                Console.WriteLine("/q，其表示迁移过程中没有对话框提示,默认情况,可以省略; /y，其表示迁移过程中有对话框提示操作结果");
                Console.WriteLine("/l，其表示参数迁移的日志信息,后跟日志的路径信息，支持绝对路径以及相对路径，默认省略，代表不产生日志。");
                Console.WriteLine("示例：C:\\ParamTransfer.exe \"C:\\parameter.bin\" \"C:\\parameter.xml\" \"C:\\parametertmp.bin\" /y /l \"C:\\parameterLog.txt\" ");
                Console.Write("输入Enter键继续：");
                Console.Read();
                return 0;
            }
            else if (args.Length >= 3)
            {
                try
                {
                    //确定交互操作
                    if ((args.Length > 3 && args[3].Contains("/y")) || (args.Length > 5 && args[5].Contains("/y")))
                    {
                        // The test uses Contains, so /y counts at index 3, or at index 5 when /l
                        // and its path come first.
                        prompt = true;
                    }
                    // /l is accepted at index 3 with its path at index 4, or at index 4 with its
                    // path at index 5 after a /y or /q. For example, with "a.bin b.xml c.bin /y /l
                    // log.txt", args[4] is /l, so the log path is FullPath("log.txt").
                    if (args.Length > 3 && args[3].Contains("/l") && (args[4] != null))
                    {
                        paralog = Tool.FullPath(args[4]);
                    }
                    if (args.Length > 4 && args[4].Contains("/l") && (args[5] != null))
                    {
                        paralog = Tool.FullPath(args[5]);
                    }
                    ParamTransfer pt = new ParamTransfer(args[0], args[1], args[2]);

                    ParameterBinaryFile paraBinFile = new ParameterBinaryFile(pt.ParameterBin);
                    ParameterCategoryDictionary paraBin = paraBinFile.Load();
                    // Load returns an empty dictionary when the template file does not exist.
                    // UpdateParam3 then throws unless the backup is also empty.
                    ParameterCategoryDictionary pcd2 = pt.Load(pt.ParameterTemplateXml);
                    ParameterCategoryDictionary pcdfinal = new ParameterCategoryDictionary();


                    // In UpdateParam3, failure shows up as an exception. It is caught below and
                    // reported with exit code 1.
                    if (pt.UpdateParam3(paraBin, pcd2, out pcdfinal, paralog))
                    {
                        ParameterBinaryFile paraXmlBinFile = new ParameterBinaryFile(pt.parameterXmlBin);
                        // pcdfinal is the template dictionary, with backup values written into it
                        // in place.
                        paraXmlBinFile.Save(pcdfinal);
                        prm_err = "迁移成功！";
                        ShowConsoleError(prompt, prm_err);
                        return 0;
                    }
                    else
                    {
                        prm_err = "参数迁移出错，请反馈具体情况已进行检查";
                        ShowConsoleError(prompt, prm_err);
                        return 1;
                    }
                }
                catch (Exception ex)
                {
                    prm_err = "参数验证出错，请确保文件路径传入正确 " + ex.Message;
                    ShowConsoleError(prompt, prm_err);
                    return 1;
                }
            }
            else
            {
                prm_err = "ERROR!需要传递参数，具体可查看帮助信息";
                ShowConsoleError(prompt, prm_err);
                return 1;
            }
        }


        /// <summary>
        /// 命令行控制错误提示
        /// </summary>
        /// <param name="prompt">交互开关，如果为true则交互；如果为false不交互</param>
        /// <param name="message">弹出框内容提示</param>
        public static void ShowConsoleError(bool prompt, string message)
        {
            // When prompting is off, the message is not printed at all, so a silent run shows
            // nothing about success or failure.
            if (prompt)
            {

                Console.Write(message + "\n输入Enter键继续：");
                Console.Read();
            }
        }



        /// <summary>
        /// 加载参数文件
        /// </summary>
        /// <param name="fileNamePath">要加载的参数文件的路径</param>
        /// <returns>参数字典</returns>
        public ParameterCategoryDictionary Load(string fileNamePath)
        {
            ParameterCategoryDictionary value = null;
            // ParameterFile is set before the existence check, so paramManager keeps this path
            // even when the file is missing and an empty dictionary is returned.
            paramManager.ParameterFile = new ParameterXmlFile(fileNamePath);
            if (File.Exists(fileNamePath))
            {
                value = paramManager.ParameterFile.Load();
            }
            else
            {
                value = new ParameterCategoryDictionary();
            }
            return value;
        }


        /// <summary>
        /// 当参数集合需要更新一个字段时，将参数1的值更新到参数2中，用以检查出参数2更新时遗漏的剩余自己没记到的删除了的参数项目
        /// 比如原来参数2删除了A，但将A参数还原到参数1中的时候，此时就形成了一个参数3
        /// </summary>
        /// <param name="compare1">进行修改的值</param>
        /// <param name="compare2">没有进行更改的值</param>
        /// <param name="compare3">产生的值</param>
        /// <returns>是否成功</returns>
        public bool UpdateParam3(ParameterCategoryDictionary compare1, ParameterCategoryDictionary compare2, out ParameterCategoryDictionary compare3, string paralogPath)
        {
            //如果paralog不为空的话，则写入日志
            if (!string.IsNullOrEmpty(paralogPath))
            {
                // The log compares the raw backup and the raw template before any merge. It is
                // written even when a check below ends the call early.
                paramManager.WriteToTxtParamLog(compare1, compare2, paralogPath);
            }
            // An empty or null backup means nothing to migrate, so the template is returned
            // unchanged and this counts as success.
            if (compare1 == null || compare1.Count == 0)
            {
                Console.WriteLine("无需更新");
                compare3 = compare2;
                return true;
            }
            // A non-empty backup with no template values cannot be merged. The exception reaches
            // the catch in Main.
            if (compare2 == null || compare2.Count == 0)
            {
                compare3 = null;
                throw new Exception("没有默认参数");
            }

            // The template decides which keys exist. Backup-only categories and parameters are
            // dropped, and template-only ones keep their defaults. A value is copied only when
            // both category nodes map to the same SupportType and both values are null or both map
            // to the same SupportType. For example, if template parameter "A" is a double 1.0 and
            // the backup "A" is a double 2.5, the result is 2.5; if the backup "A" is a string,
            // the result stays 1.0.
            foreach (var item in compare2)
            {
                ParameterCategoryNode node1 = null;
                if (compare1.TryGetValue(item.Key, out node1))
                {
                    SupportType t2 = ParameterXmlSupport.GetSupportType(item.Value.GetType());
                    if (ParameterXmlSupport.GetSupportType(node1.GetType()) == t2)//保证同一个分类下的参数存储值类型相同
                    {
                        // This indexer lookup returns the same node that TryGetValue put into
                        // node1.
                        ParameterCategoryNode node2 = compare1[item.Key];
                        foreach (var parameter in item.Value.ParameterNodes)
                        {
                            IParameterNode ipn = null;
                            if (node2.ParameterNodes.TryGetValue(parameter.Key, out ipn))
                            {
                                {
                                    if ((parameter.Value.Value == null && ipn.Value == null)
                                        || (parameter.Value.Value != null && ipn.Value != null
                                        && ParameterXmlSupport.GetSupportType(parameter.Value.Value.GetType())
                                        == ParameterXmlSupport.GetSupportType(ipn.Value.GetType())))
                                    parameter.Value.Value = node2.ParameterNodes[parameter.Key].Value;
                                }
                            }
                        }
                    }
                }
            }
            // compare3 is the caller's compare2 object itself, changed in place, not a copy.
            compare3 = compare2;
            return true;
        }

    }


    static public class Tool
    {
        /// <summary>
        /// 得到全路径
        /// </summary>
        /// <param name="path">路径信息</param>
        /// <returns>系统可以识别的全路径信息</returns>
        public static string FullPath(string path)
        {
            // Relative paths are resolved against the process's current working directory.
            string sql = System.IO.Directory.GetCurrentDirectory();
            if (!System.IO.Path.IsPathRooted(path))
            {
                // The path is split only on backslashes. Each leading segment that contains ".."
                // moves up one directory, and the first other segment stops the climb. The
                // remaining segments are appended with backslashes. For example, with current
                // directory C:\a\b, "..\logs\x.txt" goes up to C:\a and becomes C:\a\logs\x.txt.
                string[] pivotpath = path.Split('\\');
                int point = 0;
                for (point = 0; point < pivotpath.Length; ++point)
                {
                    if (!pivotpath[point].Contains(".."))
                        break;
                    else
                    {
                        sql = System.IO.Directory.GetParent(sql).FullName;
                    }
                }
                //生成路径信息
                for (int i = point; i < pivotpath.Length; ++i)
                {
                    sql = sql + "\\" + pivotpath[i];
                }
                return sql;
            }
            else
            {
                // A rooted path is returned exactly as passed, with no normalisation.
                return path;    //返回绝对路径
            }

        }

    }
}
