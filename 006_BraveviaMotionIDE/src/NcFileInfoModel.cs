/*
 * Holds a file's full name, name, last time, length and FileType as bindable properties. Each
 * setter stores the value and raises OnPropertyChanged with the property's name only when the new
 * value differs, so assigning an equal value notifies no one.
 */
using System;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    public class NcFileInfoModel : ModelBase
    {

        private string fullName;
        public string FullName
        {
            get { return fullName; }
            set
            {
                // Strings are compared by value with ==, so an equal string from another source
                // still raises no notification.
                if (fullName == value)
                { return; }
                fullName = value;
                OnPropertyChanged("FullName");
            }
        }


        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                { return; }
                name = value;
                OnPropertyChanged("Name");
            }
        }

        private DateTime lastTime;
        public DateTime LastTime
        {
            get { return lastTime; }
            set
            {
                // DateTime == compares ticks and ignores Kind, so a value that differs only in
                // Kind raises no notification.
                if (lastTime == value)
                { return; }
                lastTime = value;
                OnPropertyChanged("LastTime");
            }
        }


        private long length;
        public long Length
        {
            get { return length; }
            set
            {
                if (length == value)
                { return; }
                length = value;
                OnPropertyChanged("Length");
            }
        }

        private FileType ncFileInfoType;
        public FileType NcFileInfoType
        {
            get { return ncFileInfoType; }
            set
            {
                if (ncFileInfoType == value)
                { return; }
                ncFileInfoType = value;
                OnPropertyChanged("NcFileInfoType");
            }
        }
    }
}
