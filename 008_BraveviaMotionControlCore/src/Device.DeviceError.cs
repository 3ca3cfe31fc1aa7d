/*
 * Holds one device error as its code type, its description text and an optional extra value, which
 * defaults to null.
 */
using System;
using Bravevia.Utility;




namespace Bravevia.MotionControl.Core
{
    struct DeviceErrorItem
    {
        internal DeviceErrorCodeType Type;
        internal string Description;
        internal string AppendValue;

        public DeviceErrorItem(DeviceErrorCodeType type, string des, string appendValue = null)
        {
            Type = type;
            Description = des;
            AppendValue = appendValue;
        }
    }

}
