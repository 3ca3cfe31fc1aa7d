/*
 * Runs selected line ranges without a dialog, taking them from a string parameter of the form
 * "start,end;start,end". The text is split into rows and each row into two numbers. Every pair is
 * added as a selection before the selection run starts, and the other enabling conditions come
 * from TaskSelectCommand.
 */
using System;
using System.Windows;

using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    //用于将命令直接绑定在控件的Click事件上，无需弹框设置选段起始行
    /// <summary>不弹窗选段</summary>
    public class TaskSelectionWithoutDialog : TaskSelectCommand
    {
        //用于Parameter的为字符串
        /// <summary>能否执行</summary>
        public override bool CanExecute(object parameter)
        {
            // With values null, TryConvert only checks that GetparmsNumber is positive, which
            // holds for any non-null string; the numbers themselves are first parsed in Execute.
            return parameter != null && parameter is string && TryConvert((string)parameter, null) && base.CanExecute(parameter);
        }

        /// <summary>通过；分割，通过，分割多行 </summary>
        public bool TryConvert(string parameter, string[] values)
        {
            if (GetparmsNumber(parameter) <= 0)
            {
                return false;
            }

            try
            {
                string[] strArray = parameter.Split(';');
                // When values is given, it needs at least as many slots as there are rows; Execute
                // sizes it with GetparmsNumber.
                if (values != null)
                {//为空时仅用于校验

                    for (int i = 0; i < strArray.Length; i++)
                    {
                        values[i] = strArray[i];
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>  获取参数的数量</summary>
        public int GetparmsNumber(string parameter)
        {
            try
            {
                // A null string makes Split throw, which is caught and reported as 0 rows.
                string[] strArray = parameter.Split(';');

                int parmsNum = strArray.Length;

                return parmsNum;
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>执行   </summary>
        public override void Execute(object parameter)
        {
            int strArrayNum = GetparmsNumber((string)parameter);
            string[] strArray = new string[strArrayNum];

            this.TryConvert((string)parameter, strArray);

            AbstractTaskMotionWithSelection selectionMotion =
               (AbstractTaskMotionWithSelection)this.AbstractTaskMotion;

            selectionMotion.ClearAllSelection();

            for (int i = 0; i < strArray.Length; i++)
            {
                // For "0,10;20,30" the rows give AddSelection(0, 10) and then AddSelection(20,
                // 30).
                string[] row = strArray[i].Split(',');

                long start = long.Parse(row[0]);
                long end = long.Parse(row[1]);

                selectionMotion.AddSelection(start, end);
            }

            selectionMotion.StartSelection();

        }

    }
}
