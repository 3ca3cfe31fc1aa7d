/*
 * Supplies the capacitance reading. Each read of CpctValue pulls the analog port value, smooths it
 * against the previous reading using the weight from SetPreParameters, and then lets the
 * simulation hook adjust it. Until Configure is called, reads return the cached value (0 at start)
 * without touching the port.
 */
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using ZFollowSystem.DeviceConnect.DeviceSimu;

namespace ZFollowSystem.DeviceConnect
{
    public class GetFollowCptValue
    {
        private SetPreParameters _preParameters;
        private bool _isConfigured;

        public SimuCapacitance SimuCpt = new SimuCapacitance();//用于Cpt仿真

        private AnalogPort _cptValueAnlgPrt;

        private AnalogPort CptValueAnlgPrt
        {
            get
            {
                // A failed lookup leaves the field null, so the lookup is retried on the next
                // access.
                if (_cptValueAnlgPrt == null)
                {
                    _cptValueAnlgPrt = MCRuntime.Instance
                        .GetComponent<AnalogPort>("/Kernel0/CptVluAnlgPrt");
                }
                return _cptValueAnlgPrt;
            }
        }


        private int _cpctValue;
        public int CpctValue
        {
            get
            {
                UpdateCptValue();
                return _cpctValue;
            }
            
        }

        private void UpdateCptValue()
        {
            if (!_isConfigured)
            {
                return;
            }
            if (CptValueAnlgPrt != null)
            {
                _cpctValue = (int)CptValueAnlgPrt.Value;
                FilterMethod();
                // Runs after filtering, so the simulated adjustment is not fed back into the
                // filter history.
                SimuCpt.GenerateSimuCptValue(ref _cpctValue);
            }
        }

        private void FilterMethod()
        {
            // -1 marks that there is no previous reading; the first reading seeds the history
            // unfiltered.
            if (_lastCptValue == -1)
            {
                _lastCptValue = _cpctValue;
                return;
            }
            double lastCptWeight = _preParameters.CnfgFilterA;
            double curCptWeight = 65536 - lastCptWeight;
            // Fixed-point weighting over 65536: e.g. CnfgFilterA 49152, last 1000 and new 2000
            // give (49152·1000 + 16384·2000)/65536 = 1250.
            _cpctValue = (int)((lastCptWeight * _lastCptValue + curCptWeight * _cpctValue) / (65536));
            _lastCptValue = _cpctValue;
        }

        private int _lastCptValue = -1;

        public void InitializeParameter(
            ParameterCategoryNode nnt, ParameterCategoryNode state)
        {
            // The state node reads through CpctValue, so each read of it also advances the filter.
            state.CreateParamterNode("CpctValue", () => CpctValue);
        }

        public void Configure(SetPreParameters preParameters)
        {
            _isConfigured = true;
            _preParameters = preParameters;
        }
    }
}
