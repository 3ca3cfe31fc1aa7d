/*
 * Describes an extended parameter. MCExtendObject holds a key and its value, and MCExtendProperty
 * adds display and control metadata. Parse builds a property from text, converting the value to
 * the named type and mapping each metadata string onto its enum.
 */
using System;
using Bravevia.Utility;
namespace Bravevia.MotionControl.Core
{
    public class MCExtendObject
    {
        public string Key
        {
            get;
            set;
        }
        public object Value
        {
            get;
            set;
        }
        internal MCExtendObjectType MCExtendObjectType
        {
            get;
            set;
        }
    }

    public class MCExtendProperty : MCExtendObject
    {
        public string Name
        {
            get;
            set;
        }
        public string Desc
        {
            get;
            set;
        }
        public ParameterUnit Unit
        {
            get;
            set;
        }
        public ParameterEffectTime EffectTime
        {
            get;
            set;
        }
        public ParameterLevel Level
        {
            get;
            set;
        }
        public ParameterOperateWay OperateWay
        {
            get;
            set;
        }
        public string VerifyExpression
        {
            get;
            set;
        }
        /// <summary>
        /// type must be a name that Type.GetType resolves, so type System.Int32 with value 42 gives
        /// a boxed int 42; an unresolved name returns null and ChangeType then throws. Enum names
        /// match without regard to case and unknown names throw. A blank unit, effectTime, level or
        /// operateWay defaults to None, Now, Manufacturer or Show.
        /// </summary>
        public static MCExtendProperty Parse(string key, string type, string value, string name, string description, string unit, string effectTime, string level, string operateWay, string verifyExpression = "")
        {
            return new MCExtendProperty()
            {
                Key = key,
                Value = Convert.ChangeType(value, Type.GetType(type)),
                Name = name,
                Desc = description,
                Unit = String.IsNullOrWhiteSpace(unit) ? ParameterUnit.None : (ParameterUnit)Enum.Parse(typeof(ParameterUnit), unit, true),
                EffectTime = String.IsNullOrWhiteSpace(effectTime) ? ParameterEffectTime.Now : (ParameterEffectTime)Enum.Parse(typeof(ParameterEffectTime), effectTime, true),
                Level = String.IsNullOrWhiteSpace(level) ? ParameterLevel.Manufacturer : (ParameterLevel)Enum.Parse(typeof(ParameterLevel), level, true),
                OperateWay = string.IsNullOrWhiteSpace(operateWay) ? ParameterOperateWay.Show : (ParameterOperateWay)Enum.Parse(typeof(ParameterOperateWay), operateWay, true),
                VerifyExpression = verifyExpression
            };
        }
    }
}
