/*
 * Finds workpiece edge positions from Z-axis readings taken on each DeviceTimer tick, and
 * estimates a tube's centre X from measured heights. Setting IsDetectEdge or IsCicleTubeMidFind
 * records the current Z, clears EdgePort and registers a tick handler. That handler sets EdgePort
 * true and stores its result once Z has dropped far enough, then clears its flag so the next tick
 * unregisters it. IsCollectData gathers (X, Z minus follow height) samples, which GetMid combines
 * through GetMidXFromLine with a rotated reference line into MidX1 to MidX4. Configure must run
 * first, because the handlers use the port and components it fetches.
 */
using System;
using System.Collections.Generic;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.Axes;
using ZFollowSystem.DeviceConnect;
using ZFollowSystem.Override;
namespace ZFollowSystem.Actions.DetectEdgePointsAction
{
    public class EdgeFinder : SubComponent
    {
        /// <summary>
        /// Z captured when the centre search starts; a drop more than 0.01 below it ends that
        /// search.
        /// </summary>
        private double _orgZPos;

        private bool _isCicleTubeMidFind;

        /// <summary>
        /// Highest Z seen in the current centre search; starting at double.MinValue makes the first
        /// reading the maximum.
        /// </summary>
        private double _nMaxZPos = double.MinValue;

        /// <summary>
        /// Angle in degrees by which GetMid rotates its reference line about the offset point.
        /// </summary>
        public double rotate_angle = 30;

        public double m_nQuadTubeWith = 50;

        public double m_nQuadTubeHeight = 50;

        /// <summary>
        /// Height 1 sets the Y of GetMid's reference line and, with height 3, gives the Y offset;
        /// heights 2 and 4 give the X offset in GetOffsetXY.
        /// </summary>
        public double m_nGetEdgeHeiht1 = -137;

        public double m_nGetEdgeHeiht2 = -137;

        public double m_nGetEdgeHeiht3 = -133;

        public double m_nGetEdgeHeiht4 = -133;

        private double _XAxisPosWhenZPosMax;

        /// <summary>
        /// Single (X, height) point that GetMidXFromLine falls back on when no samples have been
        /// collected.
        /// </summary>
        public double m_nX5;

        public double m_nY5;

        /// <summary>
        /// MidX1 to MidX4 are written only by GetMid.
        /// </summary>
        public double m_nMidX1;

        public double m_nMidX2;

        public double m_nMidX3;

        public double m_nMidX4;

        public double m_nOffsetX;

        public double m_nOffsetY;

        /// <summary>
        /// Number of filled entries in _CollectData, never more than _MaxCollectCount.
        /// </summary>
        private int _CollectCount;

        private int _CalcCollectData;

        private int _MaxCollectCount = 30;

        private bool _isCollectData;

        /// <summary>
        /// Length matches _MaxCollectCount: both start at 30, and only the CollectDataCount setter
        /// changes them, together.
        /// </summary>
        private EdgeFinder.DPoint[] _CollectData = new EdgeFinder.DPoint[30];

        private ZfsAxes _zfsAxes;

        private DeviceControl _deviceControl;

        private double _edgeX;

        private double _edgeY;

        /// <summary>
        /// Z captured when edge detection starts, separate from the _orgZPos used by the centre
        /// search.
        /// </summary>
        private double _nOrgZPos;

        private bool _isDetectEdge;

        /// <summary>
        /// Drop below the starting Z that counts as leaving the edge; the setter keeps it within
        /// 0.1 to 10.
        /// </summary>
        private double _outEdgeFindHeight = 2.0;

        /// <summary>
        /// Compared against _signalCount times 2 in OnMmTimerElaspsed.
        /// </summary>
        private int _outEdgeeFindDetecDelay = 10;

        /// <summary>
        /// When true, edge detection also requires the follow status to be not ready.
        /// </summary>
        private bool _IsUseFollowReady = true;

        /// <summary>
        /// Consecutive ticks with the drop condition met; any tick without it resets the count to
        /// zero.
        /// </summary>
        private int _signalCount;

        /// <summary>
        /// Bit output set false when a search starts and true when it finishes with a result;
        /// fetched in Configure.
        /// </summary>
        private IMCBitPort EdgePort;

        public bool IsCicleTubeMidFind
		{
			get
			{
				return this._isCicleTubeMidFind;
			}
			set
			{
				if (this._isCicleTubeMidFind != value)
				{
					this._isCicleTubeMidFind = value;
					// Starting resets the port, the start height, the maximum and the X list
					// before registering, so the first tick sees fresh state. Setting false only
					// clears the flag, and the handler removes itself on its next tick.
					if (this._isCicleTubeMidFind)
					{
						this.EdgePort.Value = false;
						this._orgZPos = this.CurrentZ;
                        this._nMaxZPos = double.MinValue;
						this._listXPosWhenZMax.Clear();
						DeviceTimer.Instance.AddElapsedEventHandler(new EventHandler(this.OnCircleTubeMidFindMmTimerElaspsed));
					}
				}
			}
		}

		public double XAxisPosWhenZPosMax
		{
			get
			{
				return this._XAxisPosWhenZPosMax;
			}
			set
			{
				this._XAxisPosWhenZPosMax = value;
			}
		}

		private void OnCircleTubeMidFindMmTimerElaspsed(object o, EventArgs e)
		{
			if (!this.IsCicleTubeMidFind)
			{
				DeviceTimer.Instance.RemoveElapsedEventHandler(new EventHandler(this.OnCircleTubeMidFindMmTimerElaspsed));
			}
			else
			{
				// A drop of more than 0.01 below the starting Z ends the search. The result is the
				// midpoint of the first and last X seen at the highest Z, so a flat top of equal
				// maxima gives its centre. If the drop happens on the very first tick, the list is
				// still empty, so the search ends on a later tick once an X has been recorded.
				if (this._zfsAxes.CurrentZ < this._orgZPos - 0.01 && this._listXPosWhenZMax.Count > 0)
				{
					this.EdgePort.Value = true;
					this._XAxisPosWhenZPosMax = (this._listXPosWhenZMax[0] + this._listXPosWhenZMax[this._listXPosWhenZMax.Count - 1]) / 2.0;
					this.IsCicleTubeMidFind = false;
				}
				// Tracking runs after the end check, so the tick that ends the search still
				// updates the maximum. A reading within 1E-05 of the maximum extends the X list,
				// and a higher reading restarts it. Example: Z 5, 6, 6 at X 10, 11, 12 leaves {11,
				// 12}, so the result would be 11.5.
				if (Math.Abs(this._zfsAxes.CurrentZ - this._nMaxZPos) < 1E-05)
				{
					this._listXPosWhenZMax.Add(this._zfsAxes.CurrentX);
				}
				else if (this._zfsAxes.CurrentZ > this._nMaxZPos)
				{
                    this._nMaxZPos = this._zfsAxes.CurrentZ;
                    this._listXPosWhenZMax.Clear();
                    this._listXPosWhenZMax.Add(this._zfsAxes.CurrentX);
				}
			}
		}

		/// <summary>
		/// X positions recorded at the current maximum Z, in tick order; only the first and last
		/// entries feed the result.
		/// </summary>
		private List<double> _listXPosWhenZMax = new List<double>();

		private EdgeFinder.DPoint Addition(EdgeFinder.DPoint pt1, EdgeFinder.DPoint pt2)
		{
			return new EdgeFinder.DPoint
			{
				x = pt1.x + pt2.x,
				y = pt1.y + pt2.y
			};
		}

		private EdgeFinder.DPoint Subduction(EdgeFinder.DPoint pt1, EdgeFinder.DPoint pt2)
		{
			return new EdgeFinder.DPoint
			{
				x = pt1.x - pt2.x,
				y = pt1.y - pt2.y
			};
		}

		/// <summary>
		/// Rotates spt about the centre dpt by shifting it to the origin, rotating, and shifting
		/// back.
		/// </summary>
		private EdgeFinder.DPoint Rotate2D(EdgeFinder.DPoint spt, EdgeFinder.DPoint dpt, double angle)
		{
			EdgeFinder.DPoint relative = this.Subduction(spt, dpt);
			EdgeFinder.DPoint rotated = this.Rotate2D(relative, angle);
			return this.Addition(rotated, dpt);
		}

		/// <summary>
		/// Counter-clockwise rotation by angle degrees about the origin using the standard matrix;
		/// (1, 0) at 90 gives about (0, 1), with the zero exact only up to rounding in cos.
		/// </summary>
		private EdgeFinder.DPoint Rotate2D(EdgeFinder.DPoint pt, double angle)
		{
			double radian = this.Angle2Radian(angle);
			double cos = Math.Cos(radian);
			double sin = Math.Sin(radian);
			double x = pt.x;
			double y = pt.y;
			return new EdgeFinder.DPoint
			{
				x = x * cos - y * sin,
				y = x * sin + y * cos
			};
		}

		/// <summary>
		/// Degrees to radians: 180 gives π, and 90 gives π/2.
		/// </summary>
		private double Angle2Radian(double angle)
		{
			return angle / 180.0 * 3.141592653589793;
		}

		/// <summary>
		/// With the defaults (heights -137 and -133, tube height 50), OffsetY = 2 + (-137 - 25) =
		/// -160 and OffsetX = (-133 + 137) / 2 = 2.
		/// </summary>
		public void GetOffsetXY()
		{
			this.m_nOffsetY = (this.m_nGetEdgeHeiht3 - this.m_nGetEdgeHeiht1) * 0.5 + (this.m_nGetEdgeHeiht1 - this.m_nQuadTubeHeight * 0.5);
			this.m_nOffsetX = (this.m_nGetEdgeHeiht4 - this.m_nGetEdgeHeiht2) * 0.5;
		}

		/// <summary>
		/// Returns the X at which the line through pt1 and pt2 reaches height nY. If both points
		/// share a Y there is no single answer, so it returns -1.0. If nY equals pt2.y it returns
		/// pt2.x directly, which also keeps the ratio's denominator from being zero. Example: pt1
		/// (0, 0), pt2 (2, 2), nY 1 gives ratio -1 and X = (-2 - 0) / (-2) = 1.
		/// </summary>
		public double GetXFromLine(EdgeFinder.DPoint pt1, EdgeFinder.DPoint pt2, double nY)
		{
			if (Math.Abs(pt1.y - pt2.y) < 1E-07)
			{
				return -1.0;
			}
			if (Math.Abs(nY - pt2.y) < 1E-07)
			{
				return pt2.x;
			}
			// ratio is the ratio of the Y distances from nY to each point. Solving ratio*(X - pt2.x) =
			// X - pt1.x for X gives the intersection.
			double ratio = (nY - pt1.y) / (nY - pt2.y);
			return (ratio * pt2.x - pt1.x) / (ratio - 1.0);
		}

		/// <summary>
		/// For each collected sample, subtracts the line's X at the sample's height from the
		/// sample's X and averages the differences. It writes each term, plus a summary of the
		/// average, the single-point result, the fallback point and the follow height, to a text
		/// file before returning the average. With no samples it returns the same difference for
		/// the stored point m_nX5, m_nY5.
		/// </summary>
		public double GetMidXFromLine(EdgeFinder.DPoint pt1, EdgeFinder.DPoint pt2)
		{
			if (this._CollectCount > 0)
			{
				string logPath = "c:\\getMidX.txt";
				// Sized with room after the sample lines for the three summary lines written at
				// count, count + 1 and count + 2.
				string[] logLines = new string[this._MaxCollectCount + 15];
				double sum = 0.0;
				int count = 0;
				for (int i = 0; i < this._CollectCount; i++)
				{
					double midX = this._CollectData[i].x - this.GetXFromLine(pt1, pt2, this._CollectData[i].y);
					sum += midX;
					logLines[i] = string.Concat(new string[]
					{
						"x:",
						this._CollectData[i].x.ToString(),
						"y:",
						this._CollectData[i].y.ToString(),
						"getMidX:",
						midX.ToString()
					});
					count++;
				}
				logLines[count] = "AllX:" + (sum / (double)count).ToString() + "OldX:" + (this.m_nX5 - this.GetXFromLine(pt1, pt2, this.m_nY5)).ToString();
				logLines[count + 1] = "OldX:" + this.m_nX5.ToString() + "OldY:" + this.m_nY5.ToString();
				logLines[count + 2] = "FollowHeight:" + this._deviceControl.OtherPrmtMgr.FollowHeight.ToString();
				System.IO.File.WriteAllLines(logPath, logLines);
				return sum / (double)count;
			}
			return this.m_nX5 - this.GetXFromLine(pt1, pt2, this.m_nY5);
		}

		/// <summary>
		/// Refreshes the offsets, finds MidX1 from the rotated reference line, then rotates three
		/// points on the tube outline about the offset point shifted by MidX1 to get MidX2 to
		/// MidX4. It returns MidX1.
		/// </summary>
		public double GetMid()
		{
			this.GetOffsetXY();
			EdgeFinder.DPoint offset;
			offset.x = this.m_nOffsetX;
			offset.y = this.m_nOffsetY;
			EdgeFinder.DPoint lineStart;
			lineStart.x = 0.0;
			lineStart.y = this.m_nGetEdgeHeiht1;
			EdgeFinder.DPoint lineEnd;
			// Two points 5 apart on a horizontal line at height 1; rotated about the offset by
			// rotate_angle, they define the sloped line. A rotate_angle that is a multiple of 180
			// leaves the line horizontal, and GetXFromLine then returns -1.0.
			lineEnd.x = 5.0;
			lineEnd.y = this.m_nGetEdgeHeiht1;
			EdgeFinder.DPoint rotatedStart = this.Rotate2D(lineStart, offset, this.rotate_angle);
			EdgeFinder.DPoint rotatedEnd = this.Rotate2D(lineEnd, offset, this.rotate_angle);
			double midXFromLine = this.GetMidXFromLine(rotatedStart, rotatedEnd);
			this.m_nMidX1 = midXFromLine;
			// Middle points of the tube's right side, bottom and left side, built from MidX1 and
			// the tube width and height.
			EdgeFinder.DPoint rightSide;
			rightSide.x = midXFromLine + this.m_nQuadTubeWith * 0.5;
			rightSide.y = this.m_nGetEdgeHeiht1 - this.m_nQuadTubeHeight * 0.5;
			EdgeFinder.DPoint bottomSide;
			bottomSide.x = midXFromLine;
			bottomSide.y = this.m_nGetEdgeHeiht1 - this.m_nQuadTubeHeight;
			EdgeFinder.DPoint leftSide;
			leftSide.x = midXFromLine - this.m_nQuadTubeWith * 0.5;
			leftSide.y = this.m_nGetEdgeHeiht1 - this.m_nQuadTubeHeight * 0.5;
			EdgeFinder.DPoint rotationCenter;
			rotationCenter.x = offset.x + midXFromLine;
			rotationCenter.y = offset.y;
			// With default values and MidX1 = m, the right point (m + 25, -162) sits at (23, -2)
			// relative to the centre (m + 2, -160). Rotating by 90 gives (2, 23), so MidX2 is
			// about m + 4.
			EdgeFinder.DPoint rotatedRight = this.Rotate2D(rightSide, rotationCenter, 90.0);
			EdgeFinder.DPoint rotatedBottom = this.Rotate2D(bottomSide, rotationCenter, 180.0);
			EdgeFinder.DPoint rotatedLeft = this.Rotate2D(leftSide, rotationCenter, 270.0);
			this.m_nMidX2 = rotatedRight.x;
			this.m_nMidX3 = rotatedBottom.x;
			this.m_nMidX4 = rotatedLeft.x;
			return this.m_nMidX1;
		}

		/// <summary>
		/// Stores a sample as X and Z minus the current follow height. After the first sample, a
		/// tick is stored only if X has moved more than 0.1 from the last stored X, so a stationary
		/// axis does not fill the array. Once the array is full, later ticks do nothing.
		/// </summary>
		private void OnMmTimerCollectHeight(object o, EventArgs e)
		{
			if (this._CollectCount < this._MaxCollectCount)
			{
				double currentZ = this.CurrentZ;
				double currentX = this.CurrentX;
				if (this._CollectCount > 0)
				{
					if (Math.Abs(this._CollectData[this._CollectCount - 1].x - currentX) > 0.1)
					{
						this._CollectData[this._CollectCount].x = currentX;
						this._CollectData[this._CollectCount].y = currentZ - this._deviceControl.OtherPrmtMgr.FollowHeight;
						this._CollectCount++;
						// A sample after the first that fills the array also unregisters this
						// handler.
						if (this._CollectCount >= this._MaxCollectCount)
						{
							DeviceTimer.Instance.RemoveElapsedEventHandler(new EventHandler(this.OnMmTimerCollectHeight));
						}
					}
				}
				else
				{
					this._CollectData[this._CollectCount].x = currentX;
					this._CollectData[this._CollectCount].y = currentZ - this._deviceControl.OtherPrmtMgr.FollowHeight;
					this._CollectCount++;
				}
			}
		}

		/// <summary>
		/// The getter returns the capacity, not the number collected. A new value reallocates the
		/// array and resets the count, which discards collected samples; setting the same value
		/// keeps them.
		/// </summary>
		public int CollectDataCount
		{
			get
			{
				return this._MaxCollectCount;
			}
			set
			{
				if (this._MaxCollectCount != value)
				{
					this._MaxCollectCount = value;
					this._CollectData = new EdgeFinder.DPoint[this._MaxCollectCount];
					this._CollectCount = 0;
				}
			}
		}

		public int CalcCollectData
		{
			get
			{
				return this._CalcCollectData;
			}
			set
			{
				if (this._CalcCollectData != value)
				{
					this._CalcCollectData = value;
				}
			}
		}

		public bool IsCollectData
		{
			get
			{
				return this._isCollectData;
			}
            set
            {
                if (this._isCollectData != value)
                {
                    this._isCollectData = value;
                    // Starting resets the count, so new samples overwrite earlier ones from the
                    // first slot.
                    if (this._isCollectData)
                    {
                        this._CollectCount = 0;
                        DeviceTimer.Instance.AddElapsedEventHandler(new EventHandler(this.OnMmTimerCollectHeight));
                    }
                    else
                    {
                        DeviceTimer.Instance.RemoveElapsedEventHandler(new EventHandler(this.OnMmTimerCollectHeight));
                    }
                }
            }
		}

		private double CurrentX
		{
			get
			{
				// Uses the feedback's own Position when its FrequencyDividingRatio is non-zero,
				// otherwise the Position of its Axis; CurrentY follows the same rule.
				if (Math.Abs(base.Owner.AxisFeedbackX.FrequencyDividingRatio) > 1E-08)
				{
					return base.Owner.AxisFeedbackX.Position;
				}
				return base.Owner.AxisFeedbackX.Axis.Position;
			}
		}

		private double CurrentY
		{
			get
			{
				if (Math.Abs(base.Owner.AxisFeedbackY.FrequencyDividingRatio) > 1E-08)
				{
					return base.Owner.AxisFeedbackY.Position;
				}
				return base.Owner.AxisFeedbackY.Axis.Position;
			}
		}

		private double CurrentZ
		{
			get
			{
				return this._zfsAxes.CurrentZ;
			}
		}

		public double EdgeX
		{
			get
			{
				return this._edgeX;
			}
		}

		public double EdgeY
		{
			get
			{
				return this._edgeY;
			}
		}

		public bool IsDetectEdge
		{
			get
			{
				return this._isDetectEdge;
			}
			set
			{
				if (this._isDetectEdge != value)
				{
					this._isDetectEdge = value;
					// Starting resets the tick counter, captures the start Z and clears the port
					// before registering. Setting false leaves removal to the handler's next tick.
					if (this._isDetectEdge)
					{
						this._signalCount = 0;
						this._nOrgZPos = this.CurrentZ;
						this.EdgePort.Value = false;
						DeviceTimer.Instance.AddElapsedEventHandler(new EventHandler(this.OnMmTimerElaspsed));
					}
				}
			}
		}

		public double OutEdgeFindHeight
		{
			get
			{
				return this._outEdgeFindHeight;
			}
			set
			{
				// A value outside 0.1 to 10 fails CheckScope and is not stored, so the previous
				// height stays.
				if (ParameterScope.CheckScope<double>(value, 0.1, 10.0, "出边参照高度"))
				{
					this._outEdgeFindHeight = value;
				}
			}
		}

		public int OutEdgeFindDetecDelay
		{
			get
			{
				return this._outEdgeeFindDetecDelay;
			}
			set
			{
				// A value outside 1 to 500 fails CheckScope and is not stored.
				if (ParameterScope.CheckScope<int>(value, 1, 500, "出边感应延时"))
				{
					this._outEdgeeFindDetecDelay = value;
				}
			}
		}

		public bool IsUseFollowReady
		{
			get
			{
				return this._IsUseFollowReady;
			}
			set
			{
				if (this._IsUseFollowReady != value)
				{
					this._IsUseFollowReady = value;
				}
			}
		}

		/// <summary>
		/// Registers named getters, and setters where present, in two trees. The state tree holds
		/// runtime values, and the nnt tree holds three settings that take effect immediately.
		/// Nodes without a setter are read-only.
		/// </summary>
		public override void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state)
		{
			state.CreateParamterNode<bool>("IsCicleTubeMidFind", () => this.IsCicleTubeMidFind, delegate(bool d)
			{
				this.IsCicleTubeMidFind = d;
			});
			state.CreateParamterNode<double>("XAxisPosWhenZPosMax", () => this._XAxisPosWhenZPosMax, delegate(double d)
			{
				this._XAxisPosWhenZPosMax = d;
			});
			state.CreateParamterNode<bool>("IsDetectEdge", () => this.IsDetectEdge, delegate(bool d)
			{
				this.IsDetectEdge = d;
			});
			state.CreateParamterNode<double>("EdgeX", () => this.EdgeX);
			state.CreateParamterNode<double>("EdgeY", () => this.EdgeY);
			nnt.CreateParamterNode<double>("OutEdgeFindHeight", () => this.OutEdgeFindHeight, delegate(double d)
			{
				this.OutEdgeFindHeight = d;
			}, delegate()
			{
                return new ParameterProperty
                {
                    EffectTime = ParameterEffectTime.Now,
                    Name = "",
                    Desc = ""
                };
			});
			nnt.CreateParamterNode<int>("OutEdgeFindDetecDelay", () => this.OutEdgeFindDetecDelay, delegate(int d)
			{
				this.OutEdgeFindDetecDelay = d;
			}, delegate()
			{
                return new ParameterProperty
                {
                    EffectTime = ParameterEffectTime.Now,
                    Name = "",
                    Desc = ""
                };
			});
			nnt.CreateParamterNode<bool>("EdgeFindIsUseFollowReady", () => this.IsUseFollowReady, delegate(bool d)
			{
				this.IsUseFollowReady = d;
			}, delegate()
			{
                return new ParameterProperty
                {
                    EffectTime = ParameterEffectTime.Now,
                    Name = "是否使用随动到位信号寻边",
                    Desc = "是否使用随动到位信号寻边"
                };
			});
			state.CreateParamterNode<bool>("CollectData", () => this.IsCollectData, delegate(bool d)
			{
				this.IsCollectData = d;
			});
			state.CreateParamterNode<int>("CollectDataCount", () => this.CollectDataCount, delegate(int d)
			{
				this.CollectDataCount = d;
			});
			state.CreateParamterNode<double>("TubeEdgeHeight1", () => this.m_nGetEdgeHeiht1, delegate(double d)
			{
				this.m_nGetEdgeHeiht1 = d;
			});
			state.CreateParamterNode<double>("TubeEdgeHeight2", () => this.m_nGetEdgeHeiht2, delegate(double d)
			{
				this.m_nGetEdgeHeiht2 = d;
			});
			state.CreateParamterNode<double>("TubeEdgeHeight3", () => this.m_nGetEdgeHeiht3, delegate(double d)
			{
				this.m_nGetEdgeHeiht3 = d;
			});
			state.CreateParamterNode<double>("TubeEdgeHeight4", () => this.m_nGetEdgeHeiht4, delegate(double d)
			{
				this.m_nGetEdgeHeiht4 = d;
			});
			state.CreateParamterNode<double>("TubeEdgeHeight5", () => this.m_nY5, delegate(double d)
			{
				this.m_nY5 = d;
			});
			state.CreateParamterNode<double>("TubeEdgeX5", () => this.m_nX5, delegate(double d)
			{
				this.m_nX5 = d;
			});
			// Reading EdgeMidX1 calls GetMid, which recomputes MidX2 to MidX4 and may write the
			// log file, so those three are fresh only after EdgeMidX1 has been read.
			state.CreateParamterNode<double>("EdgeMidX1", () => this.GetMid());
			state.CreateParamterNode<double>("EdgeMidX2", () => this.m_nMidX2);
			state.CreateParamterNode<double>("EdgeMidX3", () => this.m_nMidX3);
			state.CreateParamterNode<double>("EdgeMidX4", () => this.m_nMidX4);
			state.CreateParamterNode<double>("TubeRotateAngle", () => this.rotate_angle, delegate(double d)
			{
				this.rotate_angle = d;
			});
			state.CreateParamterNode<double>("TubeShortEdge", () => this.m_nQuadTubeHeight, delegate(double d)
			{
				this.m_nQuadTubeHeight = d;
			});
			state.CreateParamterNode<double>("TubeLongEdge", () => this.m_nQuadTubeWith, delegate(double d)
			{
				this.m_nQuadTubeWith = d;
			});
		}

		/// <summary>
		/// Fetches the port and sibling components used by the handlers and setters, so it must run
		/// before any search or collection flag is set.
		/// </summary>
		public override void Configure()
		{
			this.EdgePort = base.Owner.RefBitPortManager.GetBitPort("EdgFindPort");
			this._zfsAxes = base.Owner.GetSubComponent<ZfsAxes>();
			this._deviceControl = base.Owner.GetSubComponent<DeviceControl>();
			base.Configure();
		}

		private void OnMmTimerElaspsed(object o, EventArgs e)
		{
			if (!this.IsDetectEdge)
			{
				DeviceTimer.Instance.RemoveElapsedEventHandler(new EventHandler(this.OnMmTimerElaspsed));
			}
			else
			{
				// While the port is already true, ticks do nothing.
				if (this.EdgePort.Value)
				{
					return;
				}
				double currentZ = this.CurrentZ;
				bool isFollowReady = false;
				if (this._IsUseFollowReady)
				{
					isFollowReady = this._deviceControl.StatusMgr.IsReady;
				}
				// Counts consecutive ticks in which Z is at least OutEdgeFindHeight below the
				// start and, when that option is enabled, the follow status is not ready.
				if (currentZ <= this._nOrgZPos - this._outEdgeFindHeight && !isFollowReady)
				{
					this._signalCount++;
					int delayPerTick = 2;
					// Example: with a delay of 10 at 2 per tick, the fifth consecutive qualifying
					// tick sets the port and records the X and Y positions.
					if (this._signalCount * delayPerTick >= this._outEdgeeFindDetecDelay)
					{
						this.EdgePort.Value = true;
						this._edgeX = this.CurrentX;
						this._edgeY = this.CurrentY;
						this.IsDetectEdge = false;
					}
				}
				else
				{
					this._signalCount = 0;
				}
			}
		}

		/// <summary>
		/// A pair of coordinates as a value type; the geometry methods return new points and leave
		/// their arguments unchanged.
		/// </summary>
		public struct DPoint
		{
			public double x;

			public double y;
		}
	}
}
