/*
 * Assembles and drives the motion-control kernel. Build creates the add-in components whose
 * OwnerName matches this kernel's Name and sorts axes and channels by Index. Initialize registers
 * kernel parameters, then initialises the device, bit ports, axes, channel manager, channels and
 * finally the remaining components, in that order. Configure creates the timer, Initiate starts
 * the device, FIFO pumping and timer, and Process passes an instruction to component readers.
 * Halt, called from Dispose, stops them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravevia.Utility;
namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// MotionControl内核
    /// </summary>
    public class MCKernel : MCAbstractComponentCollection<MCKernel, MCRuntime>, IMCReadInstruction
    {
        public AbstractDevice Device { get; protected set; }
        public Counter Counter { get; protected set; }
        /// <summary>
        /// 轴坐标系中所有的轴，按Index排序
        /// </summary>
        public AbstractAxis[] Axes { get; private set; }
        public MCAbstractComponent<MCKernel> HandWheel { get; protected set; }
        public MCChannelManager ChannelManager { get; protected set; }
        public AbstractBitPortManager BitPortManager { get; protected set; }
        /// <summary>
        /// 所有通道，按通道Index排序
        /// </summary>
        public Channel[] Channels { get; private set; }

        public Channel CurrentChannel
        {
            // Returns the channel with the lowest Index after the sort in Build. If Channels is
            // empty, the indexer throws.
            get { return Channels[0]; }
        }
        public Bravevia.Utility.MultimediaTimer MultimediaTimer { get; private set; }
        public uint Interval { get; set; }
        private int dynSaveInterval;
        /// <summary>
        /// Clamped to the range 100 to 60000, so 50 is stored as 100 and 90000 as 60000.
        /// </summary>
        public int DynSaveInterval
        {
            get { return dynSaveInterval; }
            set
            {
                if (value < 100)
                {
                    value = 100;
                }
                if (value > 60000)
                {
                    value = 60000;
                }
                this.dynSaveInterval = value;
            }
        }

        public MCKernel()
            : this(string.Empty)
        { }

        /// <summary>
        /// Holds the devices found by Build. They are not added as components there, and
        /// InitializeDevice uses only the first one.
        /// </summary>
        List<AbstractDevice> devices = new List<AbstractDevice>();
        public MCKernel(string name)
            : base()
        {
            this.Name = name;
            Interval = 10;
            this.dynSaveInterval = 5000;
        }

        public override bool Build( IAddInType addInType, ref string buildError )
        {
            try
            {
                bool success = base.Build( addInType, ref buildError );
                List<IAddInType> partType = MCRuntime.Instance.AddIns.GetAddInTypes( @"/NcStudio/Runtime/Kernel", false );
                List<AbstractAxis> axes = new List<AbstractAxis>();
                List<Channel> channels = new List<Channel>();
                foreach ( IAddInType item in partType )
                {
                    if ( item.Element.Attributes["OwnerName"].Value != this.Name )
                    {
                        continue;
                    }
                    MCAbstractComponent<MCKernel> component = MCRuntime.Instance.AddIns.BuildAddIn( item ) as
                        MCAbstractComponent<MCKernel>;
                    // Add-ins that do not build into a kernel component are ignored.
                    if ( (object) component == null )
                    {
                        continue;
                    }
                    if ( component is AbstractDevice )
                    {
                        //因为配置会顺序进行，所以设备一定要在轴之前才能保证正确性
                        devices.Add( component as AbstractDevice );
                    }
                    else
                    {
                        if ( component is Counter )
                        {
                            Counter = component as Counter;
                        }
                        else if ( component is AbstractBitPortManager )
                        {
                            this.BitPortManager = component as AbstractBitPortManager;
                        }
                        else if ( component is MCChannelManager )
                        {
                            this.ChannelManager = component as MCChannelManager;
                        }
                        else if ( component is AbstractAxis )
                        {
                            axes.Add( component as AbstractAxis );
                        }
                        else if ( component is Channel )
                        {
                            channels.Add( component as Channel );
                        }
                        else if ( component is AbstractHandWheel )
                        {
                            this.HandWheel = component;
                        }
                        // Every non-device component is added, including types that match none of
                        // the branches above.
                        this.AddComponent( component );
                    }
                }
                // Sorting makes array position follow Index: axes with indices 2, 0, 1 become
                // Axes[0..2] with Index 0, 1, 2.
                axes.Sort( ( a, b ) => a.Index - b.Index );
                channels.Sort( ( a, b ) => a.Index - b.Index );
                this.Axes = axes.ToArray();
                this.Channels = channels.ToArray();
                return success;
            }
            catch ( Exception )
            {
                // Any exception during building is reported as failure without being rethrown.
                return false;
            }
        }

        public override void Initialize()
        {
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.Parameter.Create( this.Name );
            node.CreateParamterNode( "Interval"
                , () => this.Interval, ( d ) => { this.Interval = d; } );
            node.CreateParamterNode( "DynSaveInterval"
                , () => this.DynSaveInterval, ( d ) => { this.DynSaveInterval = d; } );
            // InitializeDevice also adds the device as a component. That is why the final loop
            // skips AbstractDevice along with the types initialised explicitly here, so no
            // component is initialised twice.
            this.InitializeDevice();
            this.BitPortManager.Initialize();
            foreach ( AbstractAxis axis in this.Axes )
            {
                axis.Initialize();
            }
            this.ChannelManager.Initialize();
            // The channels build their components in Initialize, which the other components of the
            // kernel may reference in their own Initialize.
            foreach ( Channel channel in this.Channels )
            {
                channel.Initialize();
            }
            foreach ( MCAbstractComponent<MCKernel> item in this.InternalComponents )
            {
                if ( item is AbstractAxis ||
                    item is Channel ||
                    item is MCChannelManager ||
                    item is AbstractBitPortManager ||
                    item is AbstractDevice )
                {
                    continue;
                }
                item.Initialize();
            }
        }

        protected virtual void InitializeDevice()
        {
            if ( devices.Count == 0 )
            {
                // If no device was found, the process ends with exit code 0.
                Environment.Exit( 0 );
            }
            this.Device = devices[0];
            this.Device.Owner = this;
            this.Device.Initialize();
            this.Device.Open();
            // The device is added as a component only after Configure succeeds. A failure is
            // wrapped in an exception carrying a resource message.
            try
            {
                this.Device.Configure();
                AddComponent( this.Device );
            }
            catch ( Exception ex )
            {
                throw new Exception( Properties.Resources.Exception_MCKernelInitializeDevice, ex );
            }
        }

        public override void Configure()
        {
            if ( this.MultimediaTimer == null )
            {
                // An Interval below 5 is raised to 5 before the timer is created. The timer is
                // created only once, so later Interval changes do not affect an existing timer.
                if ( Interval < 5 )
                {
                    Interval = 5;
                }
                this.MultimediaTimer = new MultimediaTimer( 1, Interval );
            }
            base.Configure();
        }

        public virtual void Initiate()
        {
            // Start order matters: the device first, then the channel manager becomes ready and
            // starts pumping its FIFO, and the timer last.
            this.Device.Initiate();
            this.ChannelManager.SetReady();
            this.ChannelManager.StartPumpFifo();
            this.MultimediaTimer.Start();
        }

        public virtual bool Process( IntPtr commandPtr )
        {
            bool success = false;
            // Channels are skipped. Every other reader gets the command in Components order, and
            // the first false ends the loop and is returned. If there are no readers, the result
            // is true.
            foreach ( IMCName component in Components )
            {
                IMCReadInstruction instructionReader = component as IMCReadInstruction;
                if ( instructionReader == null || instructionReader is Channel )
                {
                    continue;
                }
                success = instructionReader.Process( commandPtr );
                if ( !success )
                {
                    return false;
                }
            }
            return true;
        }

        protected virtual void Halt()
        {
            this.Device.Halt();
            this.MultimediaTimer.Stop();
            this.ChannelManager.StopPumpFifo();
        }

        protected override void Dispose( bool disposing )
        {
            // Halt runs only on explicit disposal, and only when Build produced a channel manager.
            if ( disposing && this.ChannelManager != null )
            {
                this.Halt();
                this.MultimediaTimer.Dispose();
            }
            base.Dispose( disposing );
        }
    }
}
