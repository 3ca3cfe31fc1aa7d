/*
 * Holds the interpolation engine's tuning values for one channel, range-checks the numeric and
 * option values it overrides against fixed or channel-derived limits, and copies live machine
 * state into the engine's base data. Initialize registers these values as nodes in the runtime's
 * Parameter, Dynamic and State categories under the channel's Name, so reads and writes through
 * those trees go through the properties here. Update gathers speed, device, axis, tool and
 * work-coordinate data into the base class in that order; UpdateSynInformation is a lighter
 * refresh of positions, active tool offsets and work offsets. Several speeds live in private
 * fields and reach the base only when UpdateSpeed copies them, replaced by the State filter values
 * inside a 20 ms window. Tool and work-coordinate components are looked up by path on first use
 * and cached in fields shared by both refresh paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;

using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task.Properties;
using Bravevia.Utility;

namespace Bravevia.Motion.Task
{
	/// <summary>
	/// Only the first MaxAxes axes of the channel are copied by the refresh loops, and Channel must
	/// be set before the channel-bounded speed setters or any refresh method runs, since they read
	/// it.
	/// </summary>
	[Serializable()]
	public class EngineData : InterpolatorEngine.InterpEngineData, ITaskOperational, IMCInitialize
	{
		/// <summary>
		/// Separator that marks a name in SetNamedParam and GetNamedParam as a parameter-tree path;
		/// every occurrence becomes '/', so "A_B" is looked up as "A/B".
		/// </summary>
		private const char SpitChar = '_';

		/// <summary>
		/// Name is used by Initialize as the category key in all three parameter trees.
		/// </summary>
		public EngineData(Channel channel, string name)
		{
			Channel = channel;
			Name = name;
            // Accurate resumption starts enabled; the IsAccuratelyResumption node can change it
            // later.
            IsAccuratelyResumption = true;
		}

		/// <summary>
		/// Found by path on first use and shared by UpdateSynCoor and UpdateCoor; while the lookup
		/// returns null it stays null and is retried on the next call.
		/// </summary>
		private ICoor gwc;
		/// <summary>
		/// Same lazy lookup as gwc, shared by UpdateSynTool and UpdateTool.
		/// </summary>
		private ITool tool;

		public Channel Channel { get; protected set; }

		public string Name { get; set; }

		/// <summary>
		/// Refreshes axis positions, then active tool offsets, then work offsets. Unlike Update it
		/// skips speeds, device data, limits and tool geometry, and any exception reaches the
		/// caller instead of becoming a false result.
		/// </summary>
		public override void UpdateSynInformation()
		{
			UpdateSynChannel();
			UpdateSynTool();
			UpdateSynCoor();
		}

		/// <summary>
		/// Copies the public offset and, for each WorkcoorType value, that type's offset for each
		/// axis up to MaxAxes. With 3 axes and, say, 6 enum values that is 3 public and 18 per-type
		/// writes. Returns without change when the component cannot be found.
		/// </summary>
		private void UpdateSynCoor()
		{
			if (gwc == null) gwc = MCRuntime.Instance.GetComponent<ICoor>("/Kernel0/Channel0/GWorkcoor0");
			if (gwc == null) return;
			int size = Channel.Axes.Length;
			// Caps the loop so a 5-axis channel with MaxAxes 3 copies indices 0 to 2 only.
			if (size > MaxAxes) size = MaxAxes;
			WorkcoorNo = (int)gwc.WorkcoorType;
			Array enumIter = Enum.GetValues(typeof(WorkcoorType));
			for (int i = 0; i < size; i++)
			{
				SetWorkCoorPubOffset(i, gwc.GetPublicOffset(i));
				foreach (WorkcoorType iter in enumIter)
				{
					SetWorkCoorOffset(i, (int)iter, gwc.GetWorkcoorOffset(iter)[i]);
				}
			}
		}

		/// <summary>
		/// ToolIndex is taken from the tool manager first and then used to index its Tools list, so
		/// the offsets written are those of the active tool.
		/// </summary>
		private void UpdateSynTool()
		{
			if (tool == null) tool = MCRuntime.Instance.GetComponent<ITool>("/Kernel0/Channel0/ToolManager0");
			if (tool == null) return;
			int size = Channel.Axes.Length;
			if (size > MaxAxes) size = MaxAxes;
			ToolIndex = tool.Index;
			for (int i = 0; i < size; i++)
			{
				SetToolOffset(i, tool.Tools[ToolIndex].GetOffset(i));
			}
		}

		/// <summary>
		/// Copies the position of each axis up to MaxAxes; an axis is skipped when
		/// CanUpdateAxisPosition returns false for its index, and all are copied when no filter is
		/// set. A null Channel returns quietly here.
		/// </summary>
		private void UpdateSynChannel()
		{
			if (Channel == null) return;
			int size = Channel.Axes.Length;
			if (size > MaxAxes) size = MaxAxes;
			for (int i = 0; i < size; i++)
			{
				if (CanUpdateAxisPosition == null || CanUpdateAxisPosition(i))
					SetCurPos(i, Channel.Axes[i].Position);
			}
		}

		/// <summary>
		/// Names containing SpitChar go to the runtime parameter tree; if the lookup or conversion
		/// throws, the value is stored in tempDict under the original name and the call still
		/// returns true. Names without SpitChar go straight to tempDict. False comes only when the
		/// tempDict write itself throws, as for a null name.
		/// </summary>
		public override bool SetNamedParam(string nameParam, double value)
		{
			try
			{
				try
				{
					if (nameParam.Contains(SpitChar))
					{
						string path = nameParam.Replace(SpitChar, '/');
						IParameterNode node = MCRuntime.Instance.DataManager.GetParaemterNode(path);
						// Converting to the type of the node's existing value keeps the node's
						// type; an int node given 2.7 receives 3 because Convert rounds. A node
						// whose value is null throws here and the value falls through to tempDict.
						node.Value = Convert.ChangeType(value, node.Value.GetType());
						return true;
					}
				}
				catch (Exception)
				{
				}
				tempDict[nameParam] = value;
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads with the same routing as SetNamedParam: the tree first for names with SpitChar,
		/// tempDict when the name has none or the tree read throws. A name never seen before is
		/// stored as 0 and reported as 0 with true, so later reads of it stay consistent.
		/// </summary>
		public override bool GetNamedParam(string nameParam, ref double value)
		{
			try
			{
				try
				{
					if (nameParam.Contains(SpitChar))
					{
						string path = nameParam.Replace(SpitChar, '/');
						object paramValue = MCRuntime.Instance.DataManager.GetParameterValue(path);
						// Any convertible tree value comes back as a double, e.g. an int 5 becomes
						// 5.0; one that cannot convert throws and the read falls through to
						// tempDict.
						value = (double)Convert.ChangeType(paramValue, typeof(double));
						return true;
					}
				}
				catch (Exception)
				{
				}
				if (!tempDict.TryGetValue(nameParam, out value))
				{
					tempDict[nameParam] = 0;
					value = 0;
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The range checks in these setters are inclusive and throw
		/// ParameterRangeOutOfArgumentException before the base is touched, so the stored value is
		/// unchanged on failure; here both 0.001 and 9999999 are accepted.
		/// </summary>
		public override double AccAcc
		{
			get { return base.AccAcc; }
			set
			{
				if (value > 9999999 || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, 9999999);
				base.AccAcc = value;
			}
		}

		public override double AccAccG00
		{
			get { return base.AccAccG00; }
			set
			{
				if (value > 9999999 || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, 9999999);
				base.AccAccG00 = value;
			}
		}

		/// <summary>
		/// AccG00 and AccGxx share the 100 to 100000 range; 99.9 is rejected and 100 is accepted.
		/// </summary>
		public override double AccG00
		{
			get { return base.AccG00; }
			set
			{
				if (value > 100000 || value < 100)
					throw new ParameterRangeOutOfArgumentException(value, 100, 100000);
				base.AccG00 = value;
			}
		}

		public override double AccGxx
		{
			get { return base.AccGxx; }
			set
			{
				if (value > 100000 || value < 100)
					throw new ParameterRangeOutOfArgumentException(value, 100, 100000);
				base.AccGxx = value;
			}
		}

		public override double AngleAcc
		{
			get { return base.AngleAcc; }
			set
			{
				if (value > 100000 || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, 100000);
				base.AngleAcc = value;
			}
		}

		public override double ApproachSpeed
		{
			get { return base.ApproachSpeed; }
			set
			{
				if (value > 99999 || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, 99999);
				base.ApproachSpeed = value;
			}
		}

		/// <summary>
		/// Zero is a valid value here, unlike the accelerations above.
		/// </summary>
		public override double BrakingDistance
		{
			get { return base.BrakingDistance; }
			set
			{
				if (value > 999 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 999);
				base.BrakingDistance = value;
			}
		}

		/// <summary>
		/// Only the three listed codes are accepted; any other int, such as 3 or -1, throws with
		/// the allowed choices attached.
		/// </summary>
		public override int CmdOption
		{
			get { return base.CmdOption; }
			set
			{
				if (value == 0 || value == 1 || value == 2)
				{
					base.CmdOption = value;
					return;
				}
				throw new ParameterOptionalOutOfArgumentException(value, new string[] { "0", "1", "2" });
			}
		}

		public override double ExactStopTime
		{
			get { return base.ExactStopTime; }
			set
			{
				if (value > 999 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 999);
				base.ExactStopTime = value;
			}
		}

		/// <summary>
		/// A bool has no invalid value, so this override only forwards to the base.
		/// </summary>
		public override bool IgnoreProgSpindleRev
		{
			get { return base.IgnoreProgSpindleRev; }
			set { base.IgnoreProgSpindleRev = value; }
		}

		public override double LookAheadDistance
		{
			get { return base.LookAheadDistance; }
			set
			{
				if (value > 999 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 999);
				base.LookAheadDistance = value;
			}
		}

		/// <summary>
		/// The "&lt;= 0" test rejects zero and negatives, which is why the reported lower bound is
		/// 1.
		/// </summary>
		public override int PrePeekNum
		{
			get { return base.PrePeekNum; }
			set
			{
				if (value > 1000 || value <= 0)
					throw new ParameterRangeOutOfArgumentException(value, 1, 1000);
				base.PrePeekNum = value;
			}
		}

		public override double MaxConnectAngle
		{
			get { return base.MaxConnectAngle; }
			set
			{
				if (value > 180 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 180);
				base.MaxConnectAngle = value;
			}
		}

		/// <summary>
		/// The upper bound follows the channel's current MaxVelocity, so a value accepted now can
		/// fall outside the range after that limit drops; Initialize's group check covers that
		/// case.
		/// </summary>
		public override double MinSpeedOfSpeedTable
		{
			get { return base.MinSpeedOfSpeedTable; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				base.MinSpeedOfSpeedTable = value;
			}
		}

		public override double RadiusTolerance
		{
			get { return base.RadiusTolerance; }
			set
			{
				if (value > 9999 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 9999);
				base.RadiusTolerance = value;
			}
		}

		/// <summary>
		/// RefMaxSpeed and RefMinSpeed bound each other by whichever value is stored now, so write
		/// order matters. With min 10 and max 100, moving to min 200 and max 500 needs RefMaxSpeed
		/// set to 500 first; setting RefMinSpeed to 200 first throws because 200 exceeds 100.
		/// </summary>
		public override double RefMaxSpeed
		{
			get { return base.RefMaxSpeed; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < RefMinSpeed)
					throw new ParameterRangeOutOfArgumentException(value, RefMinSpeed, max);
				base.RefMaxSpeed = value;
			}
		}

		/// <summary>
		/// The upper bound is the current RefMaxSpeed, read from the base through its getter.
		/// </summary>
		public override double RefMinSpeed
		{
			get { return base.RefMinSpeed; }
			set
			{
				if (value > RefMaxSpeed || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, RefMaxSpeed);
				base.RefMinSpeed = value;
			}
		}

		public override double SafeHeight
		{
			get { return base.SafeHeight; }
			set
			{
				if (value > 1000 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 1000);
				base.SafeHeight = value;
			}
		}

		public override double SpeedSlideTime
		{
			get { return base.SpeedSlideTime; }
			set
			{
				if (value > 1 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 1);
				base.SpeedSlideTime = value;
			}
		}

		public override double SpeedSlideTimeIntervalRate
		{
			get { return base.SpeedSlideTimeIntervalRate; }
			set
			{
				if (value > 10 || value < 0.01)
					throw new ParameterRangeOutOfArgumentException(value, 0.01, 10);
				base.SpeedSlideTimeIntervalRate = value;
			}
		}

		/// <summary>
		/// NaN passes this check because every comparison with NaN is false, which is why
		/// UpdateChannel can store NaN here as its starting value.
		/// </summary>
		public override double StartUpSpeed
		{
			get { return base.StartUpSpeed; }
			set
			{
				double max = Channel.MaxVelocity;
				if (value > max || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, max);
				base.StartUpSpeed = value;
			}
		}

		/// <summary>
		/// The upper bound is 0.064; a value such as 0.1 throws.
		/// </summary>
		public override double TrackSlideTime
		{
			get { return base.TrackSlideTime; }
			set
			{
				if (value > 0.064 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 0.064);
				base.TrackSlideTime = value;
			}
		}

		public override double TrackTolerance
		{
			get { return base.TrackTolerance; }
			set
			{
				if (value > 0.1 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 0.1);
				base.TrackTolerance = value;
			}
		}

		/// <summary>
		/// Checked through the enum's integer value, so a cast such as (VelocityProfileStyle)3
		/// throws even though C# allows the cast itself.
		/// </summary>
		public override InterpolatorEngine.VelocityProfileStyle VelocityProfile
		{
			get { return base.VelocityProfile; }
			set
			{
				int style = (int)value;
				if (style == 0 || style == 1 || style == 2)
				{
					base.VelocityProfile = value;
					return;
				}
				throw new ParameterOptionalOutOfArgumentException(value, new string[] { "0", "1", "2" });
			}
		}

		public override double ZAcc
		{
			get { return base.ZAcc; }
			set
			{
				if (value > 100000 || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, 100000);
				base.ZAcc = value;
			}
		}

		public override InterpolatorEngine.ZDownOption ZAxisDownOption
		{
			get { return base.ZAxisDownOption; }
			set
			{
				int option = (int)value;
				if (option == 0 || option == 1 || option == 2)
				{
					base.ZAxisDownOption = value;
					return;
				}
				throw new ParameterOptionalOutOfArgumentException(value, new string[] { "0", "1", "2" });
			}
		}

		public override double ZDownSpeed
		{
			get { return base.ZDownSpeed; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				base.ZDownSpeed = value;
			}
		}

		/// <summary>
		/// UpdateChannel converts rotary per-pulse values with AngleToArc when this is 1. Failure
		/// throws ArgumentOutOfRangeException with a resource message rather than the parameter
		/// exceptions used by the other setters.
		/// </summary>
		public override int RevAxisProgUnit
		{
			get { return base.RevAxisProgUnit; }
			set
			{
				if (value == 0 || value == 1)
				{
					base.RevAxisProgUnit = value;
					return;
				}
				throw new ArgumentOutOfRangeException(Resources.Exception_ProgramingUnitError);
			}
		}

		public override double BezierError
		{
			get { return base.BezierError; }
			set
			{
				if (value > 1 || value < 0)
					throw new ParameterRangeOutOfArgumentException(value, 0, 1);
				base.BezierError = value;
			}
		}

		/// <summary>
		/// Integer view of VelocityAssignment; the cast here is unchecked, so the range check
		/// happens in VelocityAssignment's setter.
		/// </summary>
		public int VelocityAssignmentStyle
		{
			get { return (int)VelocityAssignment; }
			set { VelocityAssignment = (InterpolatorEngine.VelocityAssignmentStyle)value; }
		}

		/// <summary>
		/// Stored in the private field that hides the base member, not in the base; the base sees
		/// the value only when UpdateSpeed copies it.
		/// </summary>
		public override InterpolatorEngine.VelocityAssignmentStyle VelocityAssignment
		{
			get { return velocityAssignment; }
			set
			{
				int style = (int)value;
				if (style == 0 || style == 1)
				{
					velocityAssignment = value;
					return;
				}
				throw new ParameterOptionalOutOfArgumentException(value, new string[] { "0", "1" });
			}
		}

		/// <summary>
		/// Upper bound for the linear speed setters; with a null Channel it throws
		/// NullReferenceException.
		/// </summary>
		private double GetChannelMaxVelocity()
		{
			return Channel.MaxVelocity;
		}

		/// <summary>
		/// Upper bound for SpeedG00Rev, taken from MaxMockRotaryAxisVelocity instead of
		/// MaxVelocity.
		/// </summary>
		private double GetChannelRotaryMaxVelocity()
		{
			return Channel.MaxMockRotaryAxisVelocity;
		}

		/// <summary>
		/// SpeedG00, SpeedG00Rev, SpeedGxx, SpeedEnterIntro and SpeedExitIntro live in private
		/// fields with defaults 50, 50, 20, 20 and 20; UpdateSpeed is what copies them to the base.
		/// </summary>
		public override double SpeedG00
		{
			get { return speedG00; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				speedG00 = value;
			}
		}

		public override double SpeedG00Rev
		{
			get { return speedG00Rev; }
			set
			{
				double max = GetChannelRotaryMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				speedG00Rev = value;
			}
		}

		public override double SpeedGxx
		{
			get { return speedGxx; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				speedGxx = value;
			}
		}

		public override double SpeedEnterIntro
		{
			get { return speedEnterIntro; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				speedEnterIntro = value;
			}
		}

		public override double SpeedExitIntro
		{
			get { return speedExitIntro; }
			set
			{
				double max = GetChannelMaxVelocity();
				if (value > max || value < 0.001)
					throw new ParameterRangeOutOfArgumentException(value, 0.001, max);
				speedExitIntro = value;
			}
		}

		/// <summary>
		/// Backed by its own field, default true, and copied to the base only by UpdateSpeed.
		/// </summary>
		public override bool EnableSlowlyStart
		{
			get { return enableSlowlyStart; }
			set { enableSlowlyStart = value; }
		}

		/// <summary>
		/// These integer views are what the parameter nodes bind to; range checks run in the typed
		/// properties they forward to.
		/// </summary>
		public int ZAxisDownOptionStyle
		{
			get { return (int)ZAxisDownOption; }
			set { ZAxisDownOption = (InterpolatorEngine.ZDownOption)value; }
		}

		public int VelocityProfileStyle
		{
			get { return (int)VelocityProfile; }
			set { VelocityProfile = (InterpolatorEngine.VelocityProfileStyle)value; }
		}

		#region IMCInitialize 成员

		/// <summary>
		/// Registers this instance's values in the runtime data manager under Name. The Parameter
		/// category gets a group check and one node per tunable value, Dynamic gets the WCS
		/// adjustment values, and State gets the speed filter fields. Every node is bound by
		/// delegates, so later reads and writes through the trees act on this instance.
		/// </summary>
		public void Initialize()
		{

			ParameterCategoryNode cat = MCRuntime.Instance.DataManager.Parameter.Create(Name);
			// The group check evaluates to false when any dependent speed no longer fits its
			// current bound, e.g. SpeedG00 of 6000 after the channel's MaxVelocity drops to 5000,
			// and carries the resource message for that case.
			MCRuntime.Instance.DataManager.Parameter.Create(Name,
				() => MinSpeedOfSpeedTable >= 0.001 && MinSpeedOfSpeedTable <= GetChannelMaxVelocity() &&
						RefMinSpeed >= 0.001 && RefMinSpeed <= RefMaxSpeed && RefMaxSpeed <= GetChannelMaxVelocity() &&
						SpeedG00 >= 0.001 && SpeedG00 <= GetChannelMaxVelocity() &&
						SpeedG00Rev >= 0.001 && SpeedG00Rev <= GetChannelRotaryMaxVelocity() &&
						SpeedGxx >= 0.001 && SpeedGxx <= GetChannelMaxVelocity() &&
						ZDownSpeed >= 0.001 && ZDownSpeed <= GetChannelMaxVelocity() &&
						StartUpSpeed >= 0 && StartUpSpeed <= Channel.MaxVelocity &&
						SpeedEnterIntro >= 0.001 && SpeedEnterIntro <= GetChannelMaxVelocity() &&
						SpeedExitIntro >= 0.001 && SpeedExitIntro <= GetChannelMaxVelocity(),
				Resources.ParameterVerify_EngineDataOfSpeed);


			// Nodes with a third delegate pair the range-checked property setter with a SetBase
			// helper that writes the base value without the check; the last delegate builds the
			// display name, description, effect time and access level.
			cat.CreateParamterNode("AccAcc", ParameterUnit.Accelerator,
				() => AccAcc, p => AccAcc = p,
				p => { SetBaseAccAcc(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataAccAcc_Name,
					Desc = Resources.Parameter_EngineDataAccAcc_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("AccAccG00", ParameterUnit.Accelerator,
				() => AccAccG00, p => AccAccG00 = p,
				p => { SetBaseAccAccG00(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataAccAccG00_Name,
					Desc = Resources.Parameter_EngineDataAccAccG00_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("AccG00", ParameterUnit.Accelerator,
				() => AccG00, p => AccG00 = p,
				p => { SetBaseAccG00(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataAccG00_Name,
					Desc = Resources.Parameter_EngineDataAccG00_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("AccGxx", ParameterUnit.Accelerator,
				() => AccGxx, p => AccGxx = p,
				p => { SetBaseAccGxx(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataAccGxx_Name,
					Desc = Resources.Parameter_EngineDataAccGxx_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			// Nodes without the third delegate have only the getter and the range-checked property
			// setter.
			cat.CreateParamterNode("AdjustToIntegerFeedrate",
				() => AdjustToIntegerFeedrate, p => AdjustToIntegerFeedrate = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataAdjustToIntegerFeedrate_Name,
					Desc = Resources.Parameter_EngineDataAdjustToIntegerFeedrate_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("AngleAcc", ParameterUnit.Accelerator,
				() => AngleAcc, p => AngleAcc = p,
				p => { SetBaseAngleAcc(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataAngleAcc_Name,
					Desc = Resources.Parameter_EngineDataAngleAcc_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("ApproachSpeed", ParameterUnit.VelocityMinute,
				() => ApproachSpeed, p => ApproachSpeed = p,
				p => { SetBaseApproachSpeed(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataApproachSpeed_Name,
					Desc = Resources.Parameter_EngineDataApproachSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("BrakingDistance", ParameterUnit.Length,
				() => BrakingDistance, p => BrakingDistance = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataBrakingDistance_Name,
					Desc = Resources.Parameter_EngineDataBrakingDistance_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("CmdOption",
				() => CmdOption, p => CmdOption = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataCmdOption_Name,
					Desc = Resources.Parameter_EngineDataCmdOption_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("EnableCircleLimit",
				() => EnableCircleLimit, p => EnableCircleLimit = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataEnableCircleLimit_Name,
					Desc = Resources.Parameter_EngineDataEnableCircleLimit_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("EnableMachineCalmly",
				() => EnableMachineCalmly, p => EnableMachineCalmly = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataEnableMachineCalmly_Name,
					Desc = Resources.Parameter_EngineDataEnableMachineCalmly_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("EnableQEC",
				() => EnableQEC, p => EnableQEC = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataEnableQEC_Name,
					Desc = Resources.Parameter_EngineDataEnableQEC_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("EnableSelfAdaptSpeed",
				() => EnableSelfAdaptSpeed, p => EnableSelfAdaptSpeed = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataEnableSelfAdaptSpeed_Name,
					Desc = Resources.Parameter_EngineDataEnableSelfAdaptSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("ExactStopTime", ParameterUnit.Millisecond,
				() => ExactStopTime, p => ExactStopTime = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataExactStopTime_Name,
					Desc = Resources.Parameter_EngineDataExactStopTime_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("IgnoreProgSpindleRev",
				() => IgnoreProgSpindleRev, p => IgnoreProgSpindleRev = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIgnoreProgSpindleRev_Name,
					Desc = Resources.Parameter_EngineDataIgnoreProgSpindleRev_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("IJKIncreaseMode",
				() => IJKIncreaseMode, p => IJKIncreaseMode = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIJKIncreaseMode_Name,
					Desc = Resources.Parameter_EngineDataIJKIncreaseMode_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("IsAccuratelyResumption",
				() => IsAccuratelyResumption, p => IsAccuratelyResumption = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIsAccuratelyResumption_Name,
					Desc = Resources.Parameter_EngineDataIsAccuratelyResumption_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("IsCCAvailability",
				() => IsCCAvailability, p => IsCCAvailability = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIsCCAvailability_Name,
					Desc = Resources.Parameter_EngineDataIsCCAvailability_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("IsUseIntroSpeed",
				() => IsUseIntroSpeed, p => IsUseIntroSpeed = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIsUseIntroSpeed_Name,
					Desc = Resources.Parameter_EngineDataIsUseIntroSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("EnableSlowlyStart",
				() => EnableSlowlyStart, p => EnableSlowlyStart = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataEnableSlowlyStart_Name,
					Desc = Resources.Parameter_EngineDataEnableSlowlyStart_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("IsDryRun",
				() => IsDryRun, p => IsDryRun = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIsDryRun_Name,
					Desc = Resources.Parameter_EngineDataIsDryRun_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("IsPromptingToolChanger",
				() => IsPromptingToolChanger, p => IsPromptingToolChanger = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataIsPromptingToolChanger_Name,
					Desc = Resources.Parameter_EngineDataIsPromptingToolChanger_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("LookAheadDistance", ParameterUnit.Length,
				() => LookAheadDistance, p => LookAheadDistance = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataLookAheadDistance_Name,
					Desc = Resources.Parameter_EngineDataLookAheadDistance_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("PrePeekNum",
				() => PrePeekNum, p => PrePeekNum = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataPrePeekNum_Name,
					Desc = Resources.Parameter_EngineDataPrePeekNum_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("MaxConnectAngle", ParameterUnit.Degree,
				() => MaxConnectAngle, p => MaxConnectAngle = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataMaxConnectAngle_Name,
					Desc = Resources.Parameter_EngineDataMaxConnectAngle_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("MinSpeedOfSpeedTable", ParameterUnit.VelocityMinute,
				() => MinSpeedOfSpeedTable, p => MinSpeedOfSpeedTable = p,
				p => { SetBaseMinSpeedOfSpeedTable(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataMinSpeedOfSpeedTable_Name,
					Desc = Resources.Parameter_EngineDataMinSpeedOfSpeedTable_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("OptimizeZUpSpeed",
				() => OptimizeZUpSpeed, p => OptimizeZUpSpeed = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataOptimizeZUpSpeed_Name,
					Desc = Resources.Parameter_EngineDataOptimizeZUpSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("RadiusTolerance", ParameterUnit.Length,
				() => RadiusTolerance, p => RadiusTolerance = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataRadiusTolerance_Name,
					Desc = Resources.Parameter_EngineDataRadiusTolerance_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("RefMaxSpeed", ParameterUnit.VelocityMinute,
				() => RefMaxSpeed, p => RefMaxSpeed = p,
				p => { SetBaseRefMaxSpeed(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataRefMaxSpeed_Name,
					Desc = Resources.Parameter_EngineDataRefMaxSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("RefMinSpeed", ParameterUnit.VelocityMinute,
				() => RefMinSpeed, p => RefMinSpeed = p,
				p => { SetBaseRefMinSpeed(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataRefMinSpeed_Name,
					Desc = Resources.Parameter_EngineDataRefMinSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("SafeHeight", ParameterUnit.Length,
				() => SafeHeight, p => SafeHeight = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSafeHeight_Name,
					Desc = Resources.Parameter_EngineDataSafeHeight_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			// For speeds kept in private fields, the direct delegate writes the field without a
			// range check, so the value still reaches the base only through UpdateSpeed.
			cat.CreateParamterNode("SpeedG00", ParameterUnit.VelocityMinute,
				() => SpeedG00, p =>
				{
					SpeedG00 = p;
				},
				p =>
				{
					speedG00 = p;
				},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedG00_Name,
					Desc = Resources.Parameter_EngineDataSpeedG00_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("SpeedG00Rev", ParameterUnit.VelocityMinute,
				() => SpeedG00Rev, p =>
				{
					SpeedG00Rev = p;
				},
				p =>
				{
					speedG00Rev = p;
				},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedG00Rev_Name,
					Desc = Resources.Parameter_EngineDataSpeedG00Rev_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("SpeedGxx", ParameterUnit.VelocityMinute,
				() => SpeedGxx, p =>
				{
					SpeedGxx = p;
				},
				p =>
				{
					speedGxx = p;
				},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedGxx_Name,
					Desc = Resources.Parameter_EngineDataSpeedGxx_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("SpeedEnterIntro", ParameterUnit.VelocityMinute,
				() => SpeedEnterIntro, p =>
				{
					SpeedEnterIntro = p;
				},
				p =>
				{
					speedEnterIntro = p;
				},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedEnterIntro_Name,
					Desc = Resources.Parameter_EngineDataSpeedEnterIntro_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("SpeedExitIntro", ParameterUnit.VelocityMinute,
				() => SpeedExitIntro, p =>
				{
					SpeedExitIntro = p;
				},
				p =>
				{
					speedExitIntro = p;
				},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedExitIntro_Name,
					Desc = Resources.Parameter_EngineDataSpeedExitIntro_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("SpeedSlideTime", ParameterUnit.Millisecond,
				() => SpeedSlideTime, p => SpeedSlideTime = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedSlideTime_Name,
					Desc = Resources.Parameter_EngineDataSpeedSlideTime_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("SpeedSlideTimeIntervalRate",
				() => SpeedSlideTimeIntervalRate, p => SpeedSlideTimeIntervalRate = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataSpeedSlideTimeIntervalRate_Name,
					Desc = Resources.Parameter_EngineDataSpeedSlideTimeIntervalRate_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("TrackSlideTime", ParameterUnit.Millisecond,
				() => TrackSlideTime, p => TrackSlideTime = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataTrackSlideTime_Name,
					Desc = Resources.Parameter_EngineDataTrackSlideTime_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("TrackTolerance", ParameterUnit.Length,
				() => TrackTolerance, p => TrackTolerance = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataTrackTolerance_Name,
					Desc = Resources.Parameter_EngineDataTrackTolerance_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			// Enum.IsDefined checks the integer first and the typed setter then checks for 0 or 1,
			// so an undefined value throws here and a defined but unlisted value throws from the
			// property.
			cat.CreateParamterNode("VelocityAssignmentStyle",
				() => VelocityAssignmentStyle, p =>
					{
						if (Enum.IsDefined(typeof(InterpolatorEngine.VelocityAssignmentStyle), p))
							VelocityAssignmentStyle = p;
						else
							throw new ParameterOptionalOutOfArgumentException(p, new string[] { "0", "1" });
					},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataVelocityAssignmentStyle_Name,
					Desc = Resources.Parameter_EngineDataVelocityAssignmentStyle_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("VelocityProfileStyle",
				() => VelocityProfileStyle, p =>
						{
							if (Enum.IsDefined(typeof(InterpolatorEngine.VelocityProfileStyle), p))
								VelocityProfileStyle = p;
							else
								throw new ParameterOptionalOutOfArgumentException(p, new string[] { "0", "1", "2" });
						},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataVelocityProfileStyle_Name,
					Desc = Resources.Parameter_EngineDataVelocityProfileStyle_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("ZAcc", ParameterUnit.Accelerator,
				() => ZAcc, p => ZAcc = p,
				p => { SetBaseZAcc(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataZAcc_Name,
					Desc = Resources.Parameter_EngineDataZAcc_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			cat.CreateParamterNode("ZAxisDownOptionStyle",
				() => ZAxisDownOptionStyle, p =>
						{
							if (Enum.IsDefined(typeof(InterpolatorEngine.ZDownOption), p))
								ZAxisDownOptionStyle = p;
							else
								throw new ParameterOptionalOutOfArgumentException(p, new string[] { "0", "1", "2" });
						},
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataZAxisDownOptionStyle_Name,
					Desc = Resources.Parameter_EngineDataZAxisDownOptionStyle_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			cat.CreateParamterNode("ZDownSpeed", ParameterUnit.VelocityMinute,
				() => ZDownSpeed, p => ZDownSpeed = p,
				p => { SetBaseZDownSpeed(p); },
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataZDownSpeed_Name,
					Desc = Resources.Parameter_EngineDataZDownSpeed_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			// Out-of-range values throw ArgumentOutOfRangeException from the RevAxisProgUnit
			// property.
			cat.CreateParamterNode("RevAxisProgUnit", ParameterUnit.None,
				() => RevAxisProgUnit, d => RevAxisProgUnit = d,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataRevAxisProgUnit_Name,
					Desc = Resources.Parameter_EngineDataRevAxisProgUnit_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manager
				});

			// Registered with no ParameterProperty factory and no range check; reads and writes go
			// straight to the base methods.
			cat.CreateParamterNode("EnableAngleToArc", ParameterUnit.None,
				() => GetEnableAngleToArc(), p => SetEnableAngleToArc(p)
				);

			cat.CreateParamterNode("BezierError", ParameterUnit.Length,
				() => BezierError, p => BezierError = p,
				() =>
				new ParameterProperty
				{
					Name = Resources.Parameter_EngineDataBezierError_Name,
					Desc = Resources.Parameter_EngineDataBezierError_Desc,
					EffectTime = ParameterEffectTime.Now,
					Level = ParameterLevel.Manufacturer
				});

			// X, Y and Z use axis indices 0, 1 and 2, and the theta angle has its own pair; all go
			// to base methods without checks here.
			ParameterCategoryNode funCat = MCRuntime.Instance.DataManager.Dynamic.Create(Name);

			funCat.CreateParamterNode("WCSAdjustOffsetX",
				() => GetWCSOffset(0), p => SetWCSOffset(0, p)
				);
			funCat.CreateParamterNode("WCSAdjustOffsetY",
				() => GetWCSOffset(1), p => SetWCSOffset(1, p)
				);
			funCat.CreateParamterNode("WCSAdjustOffsetZ",
				() => GetWCSOffset(2), p => SetWCSOffset(2, p)
				);
			funCat.CreateParamterNode("WCSAdjustThetaAngle",
				() => GetWCSThetaAngle(), p => SetWCSThetaAngle(p)
				);


			// Exposes the public fields read by UpdateSpeed, so writing SpeedFilterStamp opens a
			// new 20 ms window for the filter values.
			ParameterCategoryNode stateCat = MCRuntime.Instance.DataManager.State.Create(Name);
			stateCat.CreateParamterNode("VelocityAssignmentFilter",
				() => VelocityAssignmentFilter, p => VelocityAssignmentFilter = p);
			stateCat.CreateParamterNode("SpeedG00Filter",
				() => SpeedG00Filter, p => SpeedG00Filter = p);
			stateCat.CreateParamterNode("SpeedGxxFilter",
				() => SpeedGxxFilter, p => SpeedGxxFilter = p);
			stateCat.CreateParamterNode("SlowlyStartFilter",
				() => SlowlyStartFilter, p => SlowlyStartFilter = p);
			stateCat.CreateParamterNode("SpeedFilterStamp",
				() => SpeedFilterStamp, p => SpeedFilterStamp = p);
		}

		#endregion

		/// <summary>
		/// 更新数据
		/// </summary>
		/// <returns></returns>
		public override bool Update()
		{
			// Runs the five copy steps in fixed order. The first exception stops the rest and
			// yields false, but values written by earlier steps stay; a cast failure in
			// UpdateCoor, for example, leaves the new speed, device, axis and tool data applied.
			try
			{
				UpdateSpeed();
				UpdateDevice();
				UpdateChannel();
				UpdateTool();
				UpdateCoor();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Filter value used in place of VelocityAssignment inside the window; kept as an int and
		/// cast to the enum in UpdateSpeed.
		/// </summary>
		public int VelocityAssignmentFilter;
		public bool SlowlyStartFilter;
		/// <summary>
		/// Environment.TickCount value, in milliseconds, at which the filter window opens.
		/// </summary>
		public int SpeedFilterStamp;
		/// <summary>
		/// Takes the axis index; when null, every axis position is copied, otherwise only indices
		/// for which it returns true.
		/// </summary>
		public Func<int, bool> CanUpdateAxisPosition;
		/// <summary>
		/// Fallback store for names that are not tree paths or whose tree access throws; keys are
		/// the original names with SpitChar intact.
		/// </summary>
		private Dictionary<string, double> tempDict = new Dictionary<string, double>();
		private double speedG00 = 50, speedG00Rev = 50,speedGxx = 20,speedEnterIntro = 20,speedExitIntro = 20;
		bool enableSlowlyStart = true;
		/// <summary>
		/// Defaults match those of speedG00 and speedGxx.
		/// </summary>
		public double SpeedG00Filter = 50, SpeedGxxFilter = 20;
		/// <summary>
		/// Upper limit on axes copied by every refresh loop; a channel with fewer axes uses its own
		/// count.
		/// </summary>
		public int MaxAxes = 3;
		/// <summary>
		/// Hides the base's member of the same name; the VelocityAssignment property reads and
		/// writes this field.
		/// </summary>
		private new InterpolatorEngine.VelocityAssignmentStyle velocityAssignment;

		/// <summary>
		/// While TickCount lies between SpeedFilterStamp and SpeedFilterStamp + 20 inclusive, the
		/// State filter values go to the base; otherwise the properties do. With a stamp of 1000,
		/// ticks 1000 to 1020 pick the filter values and 1021 picks the properties. The filter
		/// branch copies four values and leaves SpeedEnterIntro and SpeedExitIntro at whatever the
		/// base last held.
		/// </summary>
		private void UpdateSpeed()
		{
			int i = Environment.TickCount;
			if (i >= SpeedFilterStamp && i <= SpeedFilterStamp + 20)// 20ms过滤器
			{
				base.VelocityAssignment = (InterpolatorEngine.VelocityAssignmentStyle)this.VelocityAssignmentFilter;
				base.SpeedG00 = this.SpeedG00Filter;
                base.SpeedGxx = this.SpeedGxxFilter;
                base.EnableSlowlyStart = this.SlowlyStartFilter;
            }
			else
			{
				base.VelocityAssignment = this.VelocityAssignment;
				base.SpeedG00 = this.SpeedG00;
                base.SpeedGxx = this.SpeedGxx;
                base.EnableSlowlyStart = this.EnableSlowlyStart;
                base.SpeedEnterIntro = this.SpeedEnterIntro;
                base.SpeedExitIntro = this.SpeedExitIntro;
         }
         // Copied outside both branches, so SpeedG00Rev never takes a filter value.
         base.SpeedG00Rev = this.SpeedG00Rev;
        }

		private void UpdateDevice()
		{
			// Copies the controller cycle and the per-cycle pulse limit from the channel's owning
			// device; MaxPpc is cast to int.
			HardwareCycle = Channel.Owner.Device.T;// 控制器周期
			HardwareMaxPpc = (int)Channel.Owner.Device.MaxPpc;// 硬件每周期插补脉冲上限
		}

		/// <summary>
		/// Copies per-axis position, per-pulse value, speed limit, reference data and rotary data,
		/// and derives the channel start-up speed. StartUpSpeed is reset to NaN and then lowered to
		/// each IKinetic axis's StartupVelocity when smaller: axes of 120 and 80 give 80, and no
		/// IKinetic axis leaves NaN. A value above Channel.MaxVelocity or below 0 makes that setter
		/// throw and Update return false.
		/// </summary>
		private void UpdateChannel()
		{
			// Throws instead of returning, so Update reports false, unlike the early return in
			// UpdateSynChannel.
			if (Channel == null) throw new NullReferenceException(Resources.Exception_ChannelNullUse);
			int size = Channel.Axes.Length;
			if (size > MaxAxes) size = MaxAxes;
			StartUpSpeed = double.NaN;
			// Called before the loop, so the per-axis SetIsRefered calls for IReferencePoint axes
			// come after it.
			SetIsRefered(false);
		    for (int i = 0; i < size; i++)
			{
                AbstractAxis axis = Channel.Axes[i];
                if (CanUpdateAxisPosition == null || CanUpdateAxisPosition(i))
                    SetCurPos(i, axis.Position); // 此位置等于 逻辑位置 - 绝对零点
                // Set for every axis here, then replaced for rotary axes when RevAxisProgUnit is
                // 1.
                SetPerPulse(i, axis.PerPulse); // 每脉冲对应mm
			    var kinetic = axis as IKinetic;
                if (kinetic != null)
                {
                    SetMaxSpeed(i, ((IKinetic)axis).MaxVelocity);
                }
                var referencePoint = axis as IReferencePoint;
                if (referencePoint != null)
                {
                    SetIsRefered(i, referencePoint.IsRefered);
                    SetRefPoint(i, referencePoint.ReferencePoint);
                }
                var rotary = axis as IRotary;
                if (rotary != null)
                {
                    // Only a rotary axis at index 1 fills the Revolving data, taking its speed and
                    // acceleration limits from the same axis's IKinetic view.
                    if (i == 1)
                    {
                        Revolving = true;
                        RevDiameter = rotary.Diameter;
                        RevaxisRevMax = kinetic.MaxVelocity;
                        RevAccMax = kinetic.MaxAcceleration;
                    }
                    if (RevAxisProgUnit == 1)
                    {
                        SetPerPulse(i, rotary.AngleToArc(axis.PerPulse));
                    }
                }
                // Tested by concrete type, separately from the IRotary test above.
                var mockRotary = axis as MockRotaryAxis;
                if (mockRotary != null)
                {
                    SetAngleToArcDiameter(i, mockRotary.Diameter);
                }
                // Only axes implementing IKinetic contribute a startup velocity.
                if (kinetic != null && (double.IsNaN(StartUpSpeed) || StartUpSpeed > kinetic.StartupVelocity))
                    StartUpSpeed = kinetic.StartupVelocity; // 此轴的起始速度 < 通道的起始速度
            }
        }

		/// <summary>
		/// Extends UpdateSynTool with the tool library: the library size is set before the loop
		/// that writes each tool's diameter and length for indices 0 to Count - 1, and the active
		/// tool's offsets come from Tools[ToolIndex].
		/// </summary>
		private void UpdateTool()
		{
			if (tool == null) tool = MCRuntime.Instance.GetComponent<ITool>("/Kernel0/Channel0/ToolManager0");
			if (tool == null) return;
			int size = Channel.Axes.Length;
			if (size > MaxAxes) size = MaxAxes;
			ToolIndex = tool.Index;
			int toolLibSize = tool.Tools.Count;
            SetToolLibSize(toolLibSize); // 要对刀库尺寸赋值
			for (int i = 0; i < size; i++)
			{
                SetToolOffset(i, tool.Tools[ToolIndex].GetOffset(i));
            }
			for (int i = 0; i < toolLibSize; i++)
			{
				SetToolDiameter(i, tool.Tools[i].Diameter);
				SetToolLength(i, tool.Tools[i].Length);
			}
		}

		/// <summary>
		/// Extends UpdateSynCoor with limit data: for each axis up to MaxAxes it copies every
		/// WorkcoorType offset, the public offset, whether the limit check is on, and the lower and
		/// upper limits. The cast to IWorkcoorLimit throws if gwc does not implement it, and Update
		/// then returns false after the earlier steps have run.
		/// </summary>
		private void UpdateCoor()
		{
            if (gwc == null) gwc = MCRuntime.Instance.GetComponent<ICoor>("/Kernel0/Channel0/GWorkcoor0");
			if (gwc == null ) return;
			int size = Channel.Axes.Length;
			if (size > MaxAxes) size = MaxAxes;
			Array enumIter = Enum.GetValues(typeof(WorkcoorType));
			WorkcoorNo = (int)gwc.WorkcoorType;
			IWorkcoorLimit limit = (IWorkcoorLimit)gwc;
			for (int i = 0; i < size; i++)
			{
				foreach (WorkcoorType iter in enumIter)
				{
                    SetWorkCoorOffset(i, (int)iter, gwc.GetWorkcoorOffset(iter)[i]); // 工件坐标偏置数据
                }
                SetWorkCoorPubOffset(i, gwc.GetPublicOffset(i));
                SetEnableWCSLimitCheck(i, limit.GetIsCheckedLimit(i));
                SetWCSMin(i, limit.GetLowerLimit(i));
                SetWCSMax(i, limit.GetUpperLimit(i));
            }
        }

		#region HACK:为了性能，简单调用可以减少语句数且方便debug

        /// <summary>
        /// Each helper writes one base property directly, bypassing this class's range-checked
        /// override; Initialize passes them as the direct-write delegates.
        /// </summary>
        void SetBaseAccAcc(double t)
        {
            base.AccAcc = t;
        }
        void SetBaseAccAccG00(double t)
        {
            base.AccAccG00 = t;
        }
        void SetBaseAccG00(double t)
        {
            base.AccG00 = t;
        }
        void SetBaseAccGxx(double t)
        {
            base.AccGxx = t;
        }
        void SetBaseAngleAcc(double t)
        {
            base.AngleAcc = t;
        }
        void SetBaseApproachSpeed(double t)
        {
            base.ApproachSpeed = t;
        }
        void SetBaseMinSpeedOfSpeedTable(double t)
        {
            base.MinSpeedOfSpeedTable = t;
        }
        void SetBaseRefMaxSpeed(double t)
        {
            base.RefMaxSpeed = t;
        }
        void SetBaseRefMinSpeed(double t)
        {
            base.RefMinSpeed = t;
        }
        void SetBaseZAcc(double t)
        {
            base.ZAcc = t;
        }
        void SetBaseZDownSpeed(double t)
        {
            base.ZDownSpeed = t;
        }
		#endregion
	}
}
