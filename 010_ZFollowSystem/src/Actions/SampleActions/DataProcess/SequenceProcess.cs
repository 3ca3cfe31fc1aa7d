/*
 * Sorts the DistValue and CptValue columns independently and pairs them by rank into new points,
 * so both come out ascending; e.g. (3,10),(1,20) become (1,10),(3,20). A single shared instance is
 * used, each call returns a fresh list, and an empty input gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    //distanceValue和CptValue分别排序
    public class SequenceProcess
    {
        private static readonly SequenceProcess SingletonInstance = new SequenceProcess();

        public static SequenceProcess Instance { get { return SingletonInstance; } }

        private SequenceProcess()
        { ;}
        public List<CstmPoint> Process(List<CstmPoint> inputList)
        {
            List<int> distValueList = inputList.Select(data => data.DistValue).ToList();
            List<int> cptValueList = inputList.Select(data => data.CptValue).ToList();
            distValueList.Sort();
            cptValueList.Sort();
            List<CstmPoint> retuenPointsList = new List<CstmPoint>();
            for (int i = 0; i < distValueList.Count; i++)
            {
                retuenPointsList.Add(new CstmPoint(distValueList[i], cptValueList[i]));
            }
            return retuenPointsList;
        }
    }
}
