/*
 * Compensates position errors for the axes of the owning Channel, with one
 * AxisErrorCompensationHelper per axis. Initialize registers Mode and a backlash value per axis as
 * parameters and exposes each helper's FifoDirection as a dynamic value. Build resolves the
 * compensation file name. Configure hooks the channel's CurrentMotionEnter event and loads tables
 * according to Mode: none for ClosedLoop, a two-point table from the backlash values, or the axis
 * error file. On each motion entry every helper refreshes its down FIFO, and Dispose disables the
 * helpers and unhooks the event.
 */
using System;
using System.IO;
using System.Xml;

using Bravevia.Utility;
using Bravevia.MotionControl.Core.Native;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    [AddInTypeClass(typeof(Channel))]
    public class AxisErrorCompensation : MCAbstractComponent<Channel>
    {
        public AxisErrorCompensationMode Mode { get; set; }
        /// <summary>
        /// 背隙值
        /// </summary>
        public double[] Backlash { get; set; }

        private string fileName = "axeserr.dat";
        public string FileName { get { return fileName; } set { fileName = value; } }

        public override void Initialize()
        {
            // Sized from the owner's axes, so Backlash[i] and compensations[i] both belong to
            // Owner.Axes[i].
            Backlash = new double[Owner.Axes.Length];

            ParameterCategoryNode p = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            p.CreateParamterNode<int>("Mode", () => ((int)Mode), d => { Mode = (AxisErrorCompensationMode)d; },
                () => new ParameterProperty { Name = Resources.Parameter_Mode_Name, Desc = Resources.Parameter_Mode_Desc, EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manager },
                () => new ParameterOptionalVerify("0,1,2"));

            for (int i = 0; i < Backlash.Length; i++)
            {
                // A copy of the loop variable, so each getter and setter closure keeps its own
                // axis index instead of the final value of i.
                int j = i;
                var axis = Owner.Axes[i];
                // Names append the axis description, so an axis described as X gets "BacklashX";
                // values are limited to the range 0 to 0.1 in length units.
                p.CreateParamterNode<double>("Backlash" + axis.Description, ParameterUnit.Length,
                    () => Backlash[j], d => { Backlash[j] = d; },
                    () => new ParameterProperty { Name = Resources.Parameter_Nagetive_Name + axis.Description, Desc = string.Format(Resources.Parameter_Nagetive_Desc, axis.Description), EffectTime = ParameterEffectTime.Now, Level = ParameterLevel.Manager },
                    () => new ParameterRangeVerify("[0,0.1]"));
            }

            // Helpers are built here or in LoadAxisError, whichever runs first, so the dynamic
            // nodes and the loader share the same instances.
            if (compensations == null)
            {
                var length = Owner.Axes.Length;
                compensations = new AxisErrorCompensationHelper[length];
                for (int i = 0; i < length; i++)
                {
                    compensations[i] = new AxisErrorCompensationHelper(Owner.Axes[i]);
                }
            }

            ParameterCategoryNode dynamicNode = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
            for (int i = 0; i < Backlash.Length; i++)
            {
                var index = i;
                var axis = Owner.Axes[i];
                var cpt = compensations[index];
                // Each closure captures its own helper, so reading or writing the dynamic value
                // goes straight to that axis's FifoDirection.
                dynamicNode.CreateParamterNode<int>("FifoDirection" + axis.Description, () => (int)cpt.FifoDirection, v => { cpt.FifoDirection = (Direction)v; });
            }

            base.Initialize();
        }

        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                
                XmlElement element = addInType.Element;
                // A FileName attribute overrides the default name; SearchFile then resolves it for
                // the add-in, and any exception ends in buildError and a false result.
                string fileName = element.GetAttribute("FileName");
                if (!String.IsNullOrWhiteSpace(fileName))
                {
                    this.fileName = fileName;
                }

                FileName = MCRuntime.Instance.SearchFile(addInType, FileName);
                return base.Build(addInType, ref buildError);
            }
            catch (Exception e)
            {
                buildError = Information() + e.Message;
            }
            return false;
        }

        public override void Configure()
        {
            Owner.CurrentMotionEnter += OnCurrentMotionEnter;
            LoadAxisError();
            IsConfigured = true;
        }

        #region Core
        private void OnCurrentMotionEnter(object sender, EventArgs e)
        {
            // Runs on each CurrentMotionEnter of the channel and updates every helper's down FIFO,
            // whatever its Enable state.
            foreach (var i in compensations)
            {
                i.UpdateDownFifo();
            }
        }

        private AxisErrorCompensationHelper[] compensations;

        public void LoadAxisError()
        {
            if (compensations == null)
            {
                var length = Owner.Axes.Length;
                compensations = new AxisErrorCompensationHelper[length];
                for (int i = 0; i < length; i++)
                {
                    compensations[i] = new AxisErrorCompensationHelper(Owner.Axes[i]);
                }
            }

            // Every helper is disabled and cleared first, so a reload never mixes old and new
            // points and ClosedLoop leaves all of them off.
            foreach (var item in compensations)
            {
                item.Enable = false;
                item.Clear();
            }

            if (Mode == AxisErrorCompensationMode.ClosedLoop)
            {
                return;
            }

            if (Mode == AxisErrorCompensationMode.Backlash)
            {
                LoadBacklash();
            }
            else if (Mode == AxisErrorCompensationMode.AxisError)
            {
                AxisErrorCompensationFile file;

                try
                {
                    // A missing file is only logged; the load is still attempted, and any
                    // exception it throws is handled by the catch.
                    if (!File.Exists(fileName))
                    {
                        Log.ShowEvent("o.AxisErrorCompensation.loadFile", LogLevel.Error, Resources.Log_LoadFailed);
                    }

                    file = new AxisErrorCompensationFile();
                    file.Load(FileName, compensations);
                }
                catch (Exception e)
                {
                    Log.ShowEvent("o.AxisErrorCompensation.loadFile", LogLevel.Error, Resources.Log_LoadFailed1 + e.Message);
                    // After a failed load, each helper goes through LoadAxisError while disabled,
                    // and the method returns before the enable loop.
                    foreach (var item in compensations)
                    {
                        item.Enable = false;
                        item.LoadAxisError();
                    }
                    return;
                }
            }

            // Reached for Backlash, for a successful file load, or for any other mode value; each
            // helper is enabled and then loads its table.
            foreach (var item in compensations)
            {
                item.Enable = true;
                item.LoadAxisError();
            }
        }

        private void LoadBacklash()
        {
            for (int i = 0; i < Backlash.Length; i++)
            {
                var item = compensations[i];
                // Two points per axis: the negative side equals nominal, and the positive side
                // sits one backlash below it. With Backlash 0.02 the points are (0, 0, -0.02) and
                // (100, 100, 99.98) as nominal, negative, positive.
                item.Compensation.Add(new AxisErrorCheckPoint
                {
                    Nominal = 0,
                    NegativePhysical = 0,
                    PositivePhysical = -Backlash[i],
                });
                item.Compensation.Add(new AxisErrorCheckPoint
                {
                    Nominal = 100,
                    NegativePhysical = 100,
                    PositivePhysical = 100 - Backlash[i],
                });
            }
        }
        #endregion

        #region IDispose Pattern
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Helpers are disabled before the event handler is removed.
                foreach (var item in compensations)
                {
                    item.Enable = false;
                }
                Owner.CurrentMotionEnter -= OnCurrentMotionEnter;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
