/*
 * Gathers licence and identity details from the board device into bindable string and flag
 * properties for display. The constructor runs Update once, which, outside designer mode, copies
 * the device's fields and turns raw registration codes and remaining-minute counts into localized
 * text through GetRegType and GetRegTimeLeft. Every setter stores its value and raises a change
 * notification named after the property, even when the value is unchanged, so bound views refresh
 * on each assignment. Nothing here reads the device again later; a new instance is needed for
 * fresh values.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class MCBoardInfomation : ModelBase
    {
        AbstractDevice device;
        /// <summary>
        /// Resolved at a fixed path and cached once non-null, so after a successful lookup later
        /// reads reuse the same device object.
        /// </summary>
        public AbstractDevice Device
        {
            get
            {
                return device ?? (device = MCRuntime.Instance.GetComponent<AbstractDevice>("/Kernel0/Device0"));
            }
        }

        #region property

        string companyName;
        public string CompanyName
        {
            get
            {
                return this.companyName;
            }
            set
            {
                this.companyName = value;
                this.OnPropertyChanged("CompanyName");
            }
        }

        string boardDescription;
        public string BoardDescription
        {
            get
            {
                return this.boardDescription;
            }
            set
            {
                this.boardDescription = value;
                this.OnPropertyChanged("BoardDescription");
            }
        }

        string serialNumber;
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
            set
            {
                this.serialNumber = value;
                this.OnPropertyChanged("SerialNumber");
            }
        }

        string oemSerialNumber;
        public string OemSerialNumber
        {
            get
            {
                return this.oemSerialNumber;
            }
            set
            {
                this.oemSerialNumber = value;
                this.OnPropertyChanged("OemSerialNumber");
            }
        }

        string selfTest;
        public string SelfTest
        {
            get
            {
                return this.selfTest;
            }
            set
            {
                this.selfTest = value;
                this.OnPropertyChanged("SelfTest");
            }
        }

        bool enableOemLimit;
        public bool EnableOemLimit
        {
            get
            {
                return this.enableOemLimit;
            }
            set
            {
                this.enableOemLimit = value;
                this.OnPropertyChanged("EnableOemLimit");
            }
        }

        bool isExpired;
        public bool IsExpired
        {
            get
            {
                return this.isExpired;
            }
            set
            {
                this.isExpired = value;
                this.OnPropertyChanged("IsExpired");
            }
        }

        bool isOemExpired;
        public bool IsOemExpired
        {
            get
            {
                return this.isOemExpired;
            }
            set
            {
                this.isOemExpired = value;
                this.OnPropertyChanged("IsOemExpired");
            }
        }
        string expiredTimeLeft;
        public string ExpiredTimeLeft
        {
            get
            {
                return this.expiredTimeLeft;
            }
            set
            {
                this.expiredTimeLeft = value;
                this.OnPropertyChanged("ExpiredTimeLeft");
            }
        }

        string expiredTimeOemLeft;
        public string ExpiredTimeOemLeft
        {
            get
            {
                return this.expiredTimeOemLeft;
            }
            set
            {
                this.expiredTimeOemLeft = value;
                this.OnPropertyChanged("ExpiredTimeOemLeft");
            }
        }

        string regType;
        public string RegType
        {
            get
            {
                return this.regType;
            }
            set
            {
                this.regType = value;
                this.OnPropertyChanged("RegType");
            }
        }

        string oemRegType;
        public string OemRegType
        {
            get
            {
                return this.oemRegType;
            }
            set
            {
                this.oemRegType = value;
                this.OnPropertyChanged("OemRegType");
            }
        }

        string version;
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
                this.OnPropertyChanged("Version");
            }
        }

        #endregion

        /// <summary>
        /// Code 1 maps to the time-based text, 5 or 6 to the date-based text, and any other value,
        /// including 0 or negatives, to the unknown text.
        /// </summary>
        private string GetRegType(int regType)
        {
            return regType == 1 ? Properties.Resources.MCBoardInfomation_Time_Type :
                   regType == 5 || regType == 6 ? Properties.Resources.MCBoardInfomation_Date_Type : Properties.Resources.MCBoardInfomation_UnKnown;
        }

        public MCBoardInfomation()
        {
            this.Update();
        }

        /// <summary>
        /// -1 means unlimited. Otherwise the remaining minutes are the count minus the base: with
        /// 3000 and a base of 2880, 120 minutes become 2.0 hours in the formatted text; a result of
        /// 0 or less shows as expired.
        /// </summary>
        private string GetRegTimeLeft(int expired, int regType, int expiredTimeBase)
        {
            if (expired == -1)
                return Properties.Resources.MCBoardInfomation_UnLimint;

            int timeRemain = expired - expiredTimeBase;
            if (timeRemain <= 0)
                return Properties.Resources.MCBoardInfomation_Expired;

            // TimeSpan only converts minutes to hours here; the hours are rounded to one decimal
            // place.
            TimeSpan ts = TimeSpan.FromMinutes(timeRemain);
            return String.Format(Properties.Resources.MCBoardInfomation_Hour, Math.Round(ts.TotalHours, 1));
        }


        /// <summary>
        /// In designer mode nothing is assigned, so every property keeps its default.
        /// </summary>
        private void Update()
        {
            if (MCRuntime.IsDesignerMode)
                return;

            // Version is a fixed literal, not read from the device.
            this.Version = "1.0.0.1";
            this.CompanyName = Properties.Resources.MCBoardInfomation_CompanyName;
            this.BoardDescription = Device.BoardDescription;
            this.SerialNumber = Device.SerialNumber;
            this.SelfTest = Device.SelfTest;
            this.OemSerialNumber = Device.OemSerialNumber;
            this.EnableOemLimit = Device.EnableOemLimit;
            this.IsExpired = Device.IsExpired;
            this.IsOemExpired = Device.IsOemExpired;
            // Standard and OEM limits are formatted the same way, each with its own remaining
            // count and base.
            this.ExpiredTimeLeft = this.GetRegTimeLeft(Device.ExpiredTimeLeft, Device.RegType, Device.ExpiredTimeBase);
            this.ExpiredTimeOemLeft = this.GetRegTimeLeft(Device.ExpiredTimeOemLeft, Device.OemRegType, Device.ExpiredTimeOemBase);
            this.RegType = this.GetRegType(Device.RegType);
            this.OemRegType = this.GetRegType(Device.OemRegType);
        }
    }
}
