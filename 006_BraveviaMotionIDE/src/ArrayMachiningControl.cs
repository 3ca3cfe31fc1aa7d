/*
 * Dialog control that turns one program file into a grid of copies. The user picks a source file
 * and sets row and column counts and spacings, and a new file is saved that repeats the source
 * text Row × Column times with G992 offset moves between the copies. The constructor wires up the
 * generate and choose-file commands. Generating runs GenerateArrayFile, which does the checks and
 * the save dialog, then GenerateArrayCode, which checks the size limit, reads the file, strips
 * codes through ProcessSourceData and writes the output. All state lives in dependency properties,
 * and the cancel button is caught by the routed click handler added in OnApplyTemplate.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;


namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// Hosted in a window built by DialogControlBase; Show(owner, caption) creates that window
    /// before it is displayed.
    /// </summary>
    public class ArrayMachiningControl : DialogControlBase
    {         
        #region 依赖属性

        #region 命令
        /// <summary>
        /// Set in the constructor to a command that runs GenerateArrayFile.
        /// </summary>
        public static readonly DependencyProperty GenerateArrayFileCommandProperty =
            DependencyProperty.Register("GenerateArrayFileCommand", typeof(ICommand), typeof(ArrayMachiningControl));

        public ICommand GenerateArrayFileCommand
        {
            get { return (ICommand)GetValue(GenerateArrayFileCommandProperty); }
            set { SetValue(GenerateArrayFileCommandProperty, value); }
        } 

        /// <summary>
        /// Set in the constructor to a command that runs ChangeFile, replacing FilePath when the
        /// user confirms a choice.
        /// </summary>
        public static readonly DependencyProperty ChangeFileCommandProperty =
            DependencyProperty.Register("ChangeFileCommand", typeof(ICommand), typeof(ArrayMachiningControl));

        public ICommand ChangeFileCommand
        {
            get { return (ICommand)GetValue(ChangeFileCommandProperty); }
            set { SetValue(ChangeFileCommandProperty, value); }
        } 
        #endregion

        #region 文件
        /// <summary>
        /// Two-way by default so a bound text box can edit it; the default is a resource text
        /// rather than a path, so File.Exists is false until a real file is set.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty =
            DependencyProperty.Register("FilePath", typeof(string), typeof(ArrayMachiningControl), new FrameworkPropertyMetadata(Properties.Resources.Log_HasnotFile, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }
         
        #endregion

        #region 行列
        /// <summary>
        /// Default 2; every new value passes through CoeValueCallbackInt, and negative counts are
        /// accepted here and only refused when generating.
        /// </summary>
        public static readonly DependencyProperty RowProperty =
            DependencyProperty.Register("Row", typeof(int), typeof(ArrayMachiningControl), new FrameworkPropertyMetadata(2, null, new CoerceValueCallback(CoeValueCallbackInt)));

        public int Row
        {
            get { return (int)GetValue(RowProperty); }
            set
            {
                SetValue(RowProperty, value);
            }
        }

        /// <summary>
        /// Same default and coercion as Row.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.Register("Column", typeof(int), typeof(ArrayMachiningControl), new FrameworkPropertyMetadata(2, null, new CoerceValueCallback(CoeValueCallbackInt)));

        public int Column
        {
            get { return (int)GetValue(ColumnProperty); }
            set
            {
                SetValue(ColumnProperty, value);
            }
        }
        #region 验证输入
        /// <summary>
        /// 验证回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="basevalue"></param>
        /// <returns></returns>
        private static object CoeValueCallbackInt(DependencyObject d, object basevalue)
        {
            int val = 0;
            string _baseValue = basevalue.ToString();
            // If the value's text form does not parse as an int, returning UnsetValue makes WPF
            // discard the new value and keep the current one; otherwise the value passes through
            // unchanged.
            if (!int.TryParse(_baseValue, out val))
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return basevalue;
            }
        }
        #endregion
        #endregion

        #region 行列间距
        /// <summary>
        /// Spacing between rows, default 50.0; written as the J value of the step between rows.
        /// </summary>
        public static readonly DependencyProperty RowSpaceProperty =
            DependencyProperty.Register("RowSpace", typeof(float), typeof(ArrayMachiningControl), new FrameworkPropertyMetadata(50.0f, null, new CoerceValueCallback(CoeValueCallbackFloat)));

        public float RowSpace
        {
            get { return (float)GetValue(RowSpaceProperty); }
            set
            {
                this.SetValue(RowSpaceProperty, value);
            }
        }

        public static readonly DependencyProperty ColumnSpaceProperty =
            DependencyProperty.Register("ColumnSpace", typeof(float), typeof(ArrayMachiningControl), new FrameworkPropertyMetadata(50.0f, null, new CoerceValueCallback(CoeValueCallbackFloat)));

        public float ColumnSpace
        {
            get { return (float)GetValue(ColumnSpaceProperty); }
            set
            {
                SetValue(ColumnSpaceProperty, value);
            }
        }

        private static object CoeValueCallbackFloat(DependencyObject d, object basevalue)
        {
            float val = 0;
            string _baseValue = basevalue.ToString();
            // Same rule as CoeValueCallbackInt, using float.TryParse with the current culture.
            if (!float.TryParse(_baseValue, out val))
            {
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return basevalue;
            }
        }
        #endregion
        #endregion

        #region 构造方法 
        /// <summary>
        /// 静态构造方法
        /// </summary>
        static ArrayMachiningControl()
        {
            // Points the default style key at this type so the theme's style and template for
            // ArrayMachiningControl are applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ArrayMachiningControl), new FrameworkPropertyMetadata(typeof(ArrayMachiningControl)));
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ArrayMachiningControl(string filePath)
        {
            // A missing or nonexistent path leaves FilePath at its default, so the second lambda
            // below returns false until ChangeFile sets a real file.
            if (File.Exists(filePath))
            {
                FilePath = filePath;
            }
            //模板命令初始化
            this.GenerateArrayFileCommand = new DelegateCommand(
                d => { GenerateArrayFile(); },
                o => { return File.Exists(FilePath); });
            this.ChangeFileCommand = new DelegateCommand(d => { ChangeFile(); });
        } 
        #endregion

        #region 重写基类方法
        /// <summary>
        /// 重写应用模板
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Click is a bubbling routed event, so clicks from any Button inside the template
            // reach OnButtonClick.
            base.OnApplyTemplate();
            //路由事件
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));  
        }
        #endregion

        #region 实现的方法
        /// <summary>
        /// 打开文件
        /// </summary>
        private void ChangeFile()
        {
            // Single-file chooser that starts in DirectoryList.RootDirectoryFolder; FilePath
            // changes only when the user confirms, and cancelling leaves it unchanged.
            OpenFileDialog file = new OpenFileDialog();
            file.InitialDirectory = DirectoryList.RootDirectoryFolder;
            file.Filter = Properties.Resources.PropOpenFile_Filter;
            file.FilterIndex = 1;
            file.RestoreDirectory = true;
            file.Title =Properties.Resources.ProOpenFile_Title; 
            file.Multiselect = false;
            if (file.ShowDialog() == true)
            {
                FilePath = file.FileName; 
            }

        }
        /// <summary>
        /// 生成文件
        /// </summary>
        private void GenerateArrayFile()
        {
            // Checks run in order: file exists, template inputs valid, counts not negative; the
            // first failure returns before any dialog opens or file is written.
            if (!File.Exists(FilePath))
            {
                return;
            }
            // The template's PART_DialogDecorator part is passed to ValidateInput.IsValid, and a
            // false result shows the data-type error.
            if (!ValidateInput.IsValid(this.GetTemplateChild("PART_DialogDecorator")))
            {
                MessageBox.Show(Properties.Resources.MC_DataTypeError, Properties.Resources.MC_InputError);
                return;
            }
            // Zero passes this check; with Row 0 the loops write nothing and the file holds only
            // the final M30.
            if (Row < 0 || Column < 0)
            {
                MessageBox.Show(Properties.Resources.MC_RowColumnError, Properties.Resources.MC_InputError);
                return;
            }
            SaveFileDialog file = new SaveFileDialog();
            file.Filter = Properties.Resources.PropOpenFile_Filter;
            file.InitialDirectory = DirectoryList.RootDirectoryFolder;
            // Suggested name is the source name plus the counts, e.g. part.nc with Row 3 and
            // Column 4 gives part_3×4; the invariant culture keeps the digits plain.
            file.FileName = Path.GetFileNameWithoutExtension(FilePath) + "_" + Row.ToString(CultureInfo.InvariantCulture) + "×" + Column.ToString(CultureInfo.InvariantCulture);
            // Exceptions from the save dialog or from generating are caught and dropped with no
            // message.
            try
            { 
                if (file.ShowDialog()== true)
                {
                    GenerateArrayCode(file.FileName);
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 处理原始数据
        /// </summary>
        /// <returns></returns>
        private void ProcessSourceData(ref string gFileStr)
        {
            // Removed from the source; M30 comes before M3 so M30 is removed whole instead of
            // leaving a stray 0, and Replace removes every occurrence wherever it appears in the
            // text.
            string[] preoccupyMCode = { "M30", "M2", "M02", "MO1", "M1", "M03", "M3", "M04", "M4", "M05", "M5" };
            string[] preoccupyFunctionCode = { "G92", "G65", "M17", "#1", "#2", "#3", "#4", "#5", "#6" };
            foreach (var Mcode in preoccupyMCode)
            {
                gFileStr = gFileStr.Replace(Mcode,"");
            }
            // These codes are only reported, not removed: each one found writes a console warning
            // and the text stays as it is.
            foreach (var gCode in preoccupyFunctionCode)
            {
                if (gFileStr.Contains(gCode))
                {
                    Console.WriteLine(Properties.Resources.Exception_ArrayDontSupportFunction,gCode);
                }
            }
        }
        /// <summary>
        /// 生成阵列文件的函数
        /// </summary>
        /// <param name="destFilePath"></param>
        /// <returns></returns>
        private void GenerateArrayCode(string destFilePath)
        {
            try
            {
                // Size limit: source length times the copy count must not exceed 52,428,800 bytes
                // (50 MiB). For example, a 1 MiB source with Row 10 and Column 6 gives 60 MiB and
                // is refused; Length is a long, so the product is computed as a long.
                if (new FileInfo(FilePath).Length * Column * Row > 1048576 * 50)
                {
                    MessageBox.Show(Properties.Resources.Exception_ArrayResultFileTooLarge);
                    return;
                }
                if (!File.Exists(FilePath))
                {
                    return;
                }
                // The whole source is read into memory once and written out again for every copy.
                string gFileStr = File.ReadAllText(FilePath);
                //结尾加上回车和空行
                gFileStr = gFileStr + "\r\n";
                // The end and spindle codes are taken out, so every copy runs.
                ProcessSourceData(ref gFileStr);
                // eDis is the total column travel across one row: ColumnSpace added Column − 1
                // times, e.g. Column 3 and ColumnSpace 50 give 100.
                double eDis = 0;
                for (int i = 0; i < Column - 1; i++)
                {
                    eDis += ColumnSpace;
                }
                
                using (StreamWriter sw = new StreamWriter(destFilePath, false))
	            {
                    for (int i = 0; i < Row; i++)
                    {                        
                        for (int j = 0; j < Column; j++)
                        {
                            sw.Write(gFileStr);
                            // A G65 call of CYCLESUB follows every copy, including the last.
                            sw.Write("G65 P\"CYCLESUB\" L1\n");
                            //最后一列不添加
                            if (j!= Column-1)
                            {
                                sw.Write("\r\nG992 I{0}\r\n", ColumnSpace);
                            }
                           
                        }
                        
                        //最后一行不添加
                        if (i != Row - 1)
                        {
                            // Example with Column 3, ColumnSpace 50 and RowSpace 50: this writes
                            // G992 I-100 J50.
                            sw.Write("\r\nG992 I{0} J{1}\r\n", -eDis,RowSpace);
                        }
                    }
                    //结束符处理
                    sw.Write("\r\nM30\r\n");
                    sw.Flush();
                    sw.Close();
                } 
            }
            catch (Exception e)
            {
                // Read and write errors, including FileInfo finding no source file, are only
                // written to the console.
                Console.WriteLine(e.Message);
            }

        }


        #endregion

        #region 公开方法
        /// <summary>
        /// 显示模板对话框
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="caption"></param>
        public void Show(Window owner, string caption)
        {
            // Initialize builds the hosting window, then Show opens it modally and blocks until it
            // closes; any exception from either is swallowed.
            try
            {
                Initialize(owner, caption);
                Show();
            }
            catch (Exception)
            { }
        }

        public virtual void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Only clicks whose original source is a Button are handled; all other clicks are
            // ignored.
            if (e.OriginalSource == null || !(e.OriginalSource is Button))
            {
                return;
            }

            // Buttons are matched by their template Name, and only btnCancel is handled, by
            // closing the hosting window.
            switch (((Button)e.OriginalSource).Name)
            {

                case "btnCancel":
                    this.Container.Close();
                    break;
            }


        } 
        #endregion

    }//Class end
}//NameSpace End
