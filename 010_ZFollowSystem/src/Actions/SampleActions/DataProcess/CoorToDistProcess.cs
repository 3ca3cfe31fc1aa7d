/*
 * Trims a list of sampled distance and count pairs in place and rebases its distances; lists under
 * 100 entries are returned untouched. Four stages run in order, and every removal takes entries
 * off the front. First it cuts at a sharp drop in counts while more than 100 entries remain. Next
 * it sorts the counts of the first fifth and cuts at a large step found there. It then drops
 * leading entries whose count is not above collideValue, and finally makes the first distance zero
 * and scales all distances by 100 with rounding. It keeps no state and is reached through one
 * shared instance.
 */
using System.Collections.Generic;
using System;
//处理坐标转距离的
//时间：2015年9月23日
namespace ZFollowSystem.Actions.SampleActions.DataProcess
{
    //坐标转距离的过程
    public class CoorToDistProcess
    {
        //单例
        private static readonly CoorToDistProcess SingletonInstance = new CoorToDistProcess();

        /// <summary>
        /// 获取 CoorToDistProcess 类 的单例对象
        /// </summary>
        public static CoorToDistProcess Instance
        {
            get { return SingletonInstance; }
        }

        private CoorToDistProcess()
        {

        }

        /// <summary>
        /// 坐标转距离
        /// </summary>
        /// <param name="sampleOriginalData"></param>
        /// <param name="collideValue"></param>
        public void CoorToDist( List<DistAndCptValue> sampleOriginalData, int collideValue )
        {
            //1
            //少于100个数则不处理，超过100则去掉尾巴
            #region 去掉坐标图的尾部

            if( sampleOriginalData.Count >= 100 )
            {
                // Each pass either removes at least one leading entry or exits, because MinPlace
                // can only be kept when it is above RisePlace. So the loop ends once 100 or fewer
                // entries remain or no drop-and-level pattern is found.
                while( sampleOriginalData.Count > 100 )
                {
                    int RisePlace = -1; //上升的部分
                    int top;
                    for( top = 0; top < 100 - 60; top++ ) // 2015831[100] -> [100-60]
                    {
                        if( sampleOriginalData[top].CptValue > 2 * sampleOriginalData[top + 1].CptValue )
                        {
                            RisePlace = top;
                            break;
                        }
                    }

                    if( RisePlace >= 0 ) // 有上升点
                    {
                        int MinPlace = RisePlace; // 最小的部分
                        int i;
                        // The scan starts at the drop itself, whose test always fails, and finds
                        // the first later index up to 40 where a count is no longer above twice
                        // the next one. Example: counts 10, 4, 3 give a drop at 0 and a level
                        // point at 1, so one entry is removed.
                        for( i = MinPlace; i <= 100 - 60; i++ )
                        {
                            if( sampleOriginalData[i].CptValue <= 2 * sampleOriginalData[i + 1].CptValue )
                            {
                                MinPlace = i;
                                break;
                            }
                        }
                        if( MinPlace > RisePlace ) // 有最小点
                        {
                            for( i = 0; i < MinPlace; i++ ) // 截去最小点之前的部分。
                            {
                                sampleOriginalData.RemoveAt(0);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                return;
            }
            #endregion

            //2
            //为了滤除初始过渡过程的错误坐标值
            #region 去掉坐标图的头部
            int every = sampleOriginalData.Count / 5;

            List<double> valueList = new List<double>();
            //获取前oneOfList/5个脉冲数

            for( int i = 0; i < sampleOriginalData.Count && i < every; i++ )
            {
                valueList.Add( sampleOriginalData[i].CptValue );
            }

            // Only the CptValue of the first fifth is rewritten in ascending order; their Distance
            // values stay in place, so pairs in that range no longer match as sampled.
            valueList.Sort();
            for( int j = 0; j < valueList.Count; j++ )
            {
                sampleOriginalData[j].CptValue = valueList[j];
            }

            //计算平均差[=最后oneOfList/5 - 前oneOfList/5]
            double sum = 0;
            int count = 0;
            // Averages how far each count in the second fifth lies above the first count of that
            // fifth, as an absolute value. Example: counts 50, 52, 54, 56 give (0+2+4+6)/4 = 3.
            for( int i = every; i < sampleOriginalData.Count && i < 2 * every; i++ )
            {
                count++;
                sum += sampleOriginalData[i].CptValue - sampleOriginalData[every].CptValue;
            }
            double everageofDiffer = Math.Abs( sum / count );

            //寻找最后一个不符合预期的两个数: 在1/5之后开始寻找是否有2倍的差距：给出终点
            int incorrectZone = -1; //表示错误的区域
            int end;
            // Walks backward from index every towards 1 and stops at the highest index whose step
            // from its predecessor is at least twice that average; with an average of 3, a step of
            // 6 or more qualifies. If none is found, incorrectZone stays -1 and the removal below
            // does nothing.
            for( end = every; end < sampleOriginalData.Count && end > 0; end-- )
            {
                int back = end;
                int front = back - 1;
                if( Math.Abs(sampleOriginalData[back].CptValue - sampleOriginalData[front].CptValue) >= 2 * everageofDiffer )
                {
                    incorrectZone = back;
                    break;
                }
            }

            //截去终点之前的部分
            for( int i = 0; i < incorrectZone; i++ )
            {
                sampleOriginalData.RemoveAt(0);
            }

            //找到最后一个不符合规则的部分
            //开始：1/5之前找2倍的距离间隔
            //就获取该标记

            // 窗体移除的状态
            for( int i = 0; i < sampleOriginalData.Count - 1 && i < every; i++ )
            {
                DistAndCptValue front = sampleOriginalData[0];
                DistAndCptValue back = sampleOriginalData[1];

                // At most every leading entries are dropped here; the first count above
                // collideValue stops the cut.
                if( front.CptValue > collideValue )
                {
                    break;
                }
                else
                {
                    sampleOriginalData.RemoveAt( 0 );
                }
            }
            #endregion

            //3
            //坐标-距离 过程
            #region 坐标转化为距离
            double start = sampleOriginalData[0].Distance;
            // Each distance is shifted by the first entry's distance, so the first becomes 0. It
            // is then multiplied by 100 and truncated after adding 0.5: 0.123 gives 12.8, stored
            // as 12, while -0.013 gives -0.8, which truncates toward zero to 0.
            foreach( DistAndCptValue distAndCptValue in sampleOriginalData )
            {
                distAndCptValue.Distance -= start;
                distAndCptValue.Distance = ( int )( distAndCptValue.Distance * 100 + 0.5 );//这样才可以不丢失数据
            }
            #endregion

            //4
            //去掉0距离以以下的部分
            #region 去掉0距离以以下的部分
            //把距离不为0的开头部分都去掉

            for( int i = 0; i < sampleOriginalData.Count; i++ )
            {
                DistAndCptValue front = sampleOriginalData[0];
                // A tolerance is used because Distance is a double; leading entries are removed
                // until one with distance zero is at the front.
                if( Math.Abs( front.Distance - 0 ) < 0.00000001 )
                {
                    break;
                }
                else
                {
                    sampleOriginalData.RemoveAt( 0 );
                }
            }
            #endregion
        }
    }
}
