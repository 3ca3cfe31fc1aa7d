/*
 * Publishes read-only state values for the current machining layer. Initialize creates a state
 * category under the component's Name and binds four parameter nodes to the getter methods, so
 * each read of a node calls its getter at that moment.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using NcEditor;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CCLInformationComponent : MCAbstractComponent<MCKernel>
    {
        public override void Initialize()
        {
            base.Initialize();
            ParameterCategoryNode node = MCRuntime.Instance.DataManager.State.Create(Name);
            // Each node gets only a getter delegate, so all four are read-only, and Index follows
            // the layer component's current value on every read.
            node.CreateParamterNode<int>("Index", new Func<int>(GetIndex));
            node.CreateParamterNode<uint>("Color", new Func<uint>(GetColor));
            node.CreateParamterNode<uint>("Speed", new Func<uint>(GetSpeed));
            node.CreateParamterNode<uint>("Power", new Func<uint>(GetPower));
        }

        public override void Configure()
        {
        }

        // 当前加工图层的序号取自图层构件，没有图层构件时为 -1；图层的颜色、速度和功率没有来源，为 0
        public int GetIndex()
        {
            return CMachiningLayerInfo.Instance != null ? CMachiningLayerInfo.Instance.GetCurParamIndex() : -1;
        }

        public uint GetColor()
        {
            return 0;
        }

        public uint GetSpeed()
        {
            return 0;
        }

        public uint GetPower()
        {
            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            base.Dispose(e);
        }
    }
}
