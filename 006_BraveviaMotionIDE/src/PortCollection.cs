/*
 * Keeps an observable list of PortModel wrappers for the bit ports held by a BitPortManager found
 * at the given virtual-directory path.
 */
using System;
using System.Collections.ObjectModel;
using Bravevia.MotionControl.Core;

namespace Bravevia.Motion.IDE
{
    public class PortCollection : ObservableCollection<PortModel>
    {
		#region property

        private string virtualDirectory;
		public string VirtualDirectory
		{
			get
			{
				return this.virtualDirectory;
			}
			set
			{
				// Every assignment, even of the same path, rebuilds the list.
				this.virtualDirectory = value;
				this.Initialize();
			}
		}

		#endregion


		protected virtual void Initialize()
		{
            if (MCRuntime.IsDesignerMode)
                return;

			try
			{
                BitPortManager manager = MCRuntime.Instance.GetComponent<BitPortManager>(this.virtualDirectory);
                // If no manager is found the old items stay, since the list is only cleared after
                // this check; ports that are null or not IBitPort are skipped.
                if (manager == null)
                    return;
                this.Clear();
                foreach (IMCBitPort port in manager)
                {
                    if (port == null)
                        continue;
                    IBitPort bitPort = port as IBitPort;
                    if (bitPort != null)
                        this.Add(new PortModel(bitPort));
                }
			}
			catch (Exception)
			{
			}
        
        }

        public void TestCance()
        {
            foreach (PortModel model in this)
            {
                model.TestCancel();
            }
        }
    }
}
