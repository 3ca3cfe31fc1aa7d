/*
 * Contract for components that filter and receive PLC messages.
 */
using Bravevia.MotionControl.Core;

namespace GuttaPlcManager
{
    public interface IPlcMsg
    {
        bool Condition (int msg, int value1, int value2);

        void PlcMessage (int msg, int value1, int value2);
    }
}
