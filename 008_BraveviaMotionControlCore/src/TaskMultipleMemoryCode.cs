/*
 * A task motion carrying several named codes read from MemoryCodes/Code XML entries, one of which
 * is passed to StartCode each time the motion is entered. A plain entry selects the first code;
 * Run(name) selects a code by name and sets isFromOther so OnEnterImplement keeps that choice for
 * one entry only. Description and CurrentCode report the selected code, or empty text before any
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.Utility;
using System.Xml;


namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示与内码相关的内码组合
    /// </summary>
    public class CodeDescription
    {
        /// <summary>
        /// 对应的名称，简称
        /// </summary>
        public string Name;
        /// <summary>
        /// 对应的内码，
        /// </summary>
        public string Code;
        /// <summary>
        /// 对应的描述，全称
        /// </summary>
        public string Description;
    }

    /// <summary>
    /// 表示支持激活多个子程序的任务动作
    /// </summary>
    public class TaskMultipleMemoryCode : AbstractTaskMotion, ITaskMultipleMemoryCode
    {
        /// <summary>
        /// 当前代码编码
        /// </summary>
        private CodeDescription currentCode;

        public override string Description
        {
            get {
                if (currentCode == null)
                {
                    return string.Empty;
                }
                else
                {
                return currentCode.Description;
                }
            }
        }
        public TaskMultipleMemoryCode()
            :this(string.Empty)
        {

        }

        /// <summary>
        /// Codes in XML order; Codes[0] is the default selection.
        /// </summary>
        protected List<CodeDescription> Codes = new List<CodeDescription>();

        public TaskMultipleMemoryCode(string name)
        {
            base.Name = name;
        }

        public string  CurrentCode
        {
            get 
            {
                if (currentCode == null)
                {
                    return string.Empty;
                }
                return currentCode.Name;
            }
        }

        /// <summary>
        /// Each Code element needs Name, Description and Code attributes; a missing one throws and
        /// Build returns false, keeping codes already added. Descriptions pass through
        /// StringParser.Parse before being stored.
        /// </summary>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                XmlElement element = addInType.Element;
                XmlNodeList list = element.SelectNodes("MemoryCodes/Code");
                foreach (object item in list)
                {
                    XmlElement codeElement = item as XmlElement;
                    string codeName = codeElement.Attributes["Name"].Value;
                    string codeDescription = StringParser.Parse(codeElement.Attributes["Description"].Value);
                    string code = codeElement.Attributes["Code"].Value;
                    CodeDescription description = new CodeDescription();
                    description.Name = codeName;
                    description.Code = code;
                    description.Description = codeDescription;
                    Codes.Add(description);
                }
                return base.Build(addInType, ref buildError);
            }
            catch (Exception)
            {
                return false;
            }


        }

        private bool isFromOther = false;
        /// <summary>
        /// Relies on currentCode having been chosen in OnEnterImplement for this entry.
        /// </summary>
        protected override void OnEntered(object sender, EventArgs e)
        {
            // Starts the subprogram named by the selected code.
            StartCode(currentCode.Code);
            base.OnEntered(sender, e);
        }
        protected override bool OnEnterImplement()
        {
            if (Codes.Count == 0)
            {
                return false;
            }
            // With a single code the selection is always Codes[0], even after Run with another
            // name; with several, a Run selection survives only while isFromOther is set.
            if(Codes.Count==1||!this.isFromOther)
            {
                currentCode = Codes[0];
            }
            // Clearing the flag makes the next plain entry fall back to Codes[0].
            this.isFromOther = false;
            return base.OnEnterImplement();
            
        }

        public void Run(string name)
        {
            if (this.Codes == null || this.Codes.Count == 0)
            {
                return;
            }
            this.isFromOther = true;
            // FirstOrDefault takes the first code with that name; later codes with the same name
            // are never selected.
            CodeDescription description = this.Codes.FirstOrDefault(d => d.Name == name);
            this.currentCode = description;
            this.Enter();

        }

    }
}
