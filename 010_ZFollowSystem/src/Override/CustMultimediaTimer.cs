/*
 * Wraps a MultimediaTimer so that handlers are attached at most once and can all be detached
 * together. The handler list mirrors what is subscribed. DeviceTimer and DeviceTimer20 are shared
 * single instances, the second with Interval 20.
 */
using System;
using System.Collections.Generic;
using Bravevia.Utility;

namespace ZFollowSystem.Override
{
    public class CustMultimediaTimer
    {
        public CustMultimediaTimer ( ) 
        {
        }

        public CustMultimediaTimer ( int interval )
        {
            _multimediaTimer.Interval = ( uint ) interval;
        }

        public void AddElapsedEventHandler ( EventHandler elapsed )
        {
            // A handler already in the list is ignored, so it never fires twice per tick.
            if ( _eventList.Contains ( elapsed ) )
            {
                return;
            }

            _multimediaTimer.Elapsed += elapsed;
            _eventList.Add ( elapsed );

            Console.WriteLine ( " _eventList.Count: " + _eventList.Count ) ;
        }

        public void RemoveElapsedEventHandler ( EventHandler elapsed )
        {
            _multimediaTimer.Elapsed -= elapsed;
            _eventList.Remove ( elapsed );
        }

        /// <summary>
        /// Detaches only handlers added through AddElapsedEventHandler.
        /// </summary>
        public void RemoveAllElapsedEventHandler ( )
        {
            foreach ( var handler in _eventList )
            {
                _multimediaTimer.Elapsed -= handler;
            }
            _eventList.Clear ( );
        }

        public void Start ( ) { _multimediaTimer.Start ( ); }

        public void Stop ( ) { _multimediaTimer.Stop ( ); }

        public void Dispose ( ) { _multimediaTimer.Dispose ( ); }

        /// <summary>
        /// Built with 1u and 2u; the int constructor then overrides Interval.
        /// </summary>
        private readonly MultimediaTimer _multimediaTimer = new MultimediaTimer ( 1u, 2u );
        private readonly List < EventHandler > _eventList = new List < EventHandler > ( );
    }

    public static class DeviceTimer
    {
        public static CustMultimediaTimer Instance { get { return SingletonInstance; } }

        /// <summary>
        /// Static readonly, so every caller shares this one timer and its handlers.
        /// </summary>
        private static readonly CustMultimediaTimer SingletonInstance = new CustMultimediaTimer ( );
    }

    public static class DeviceTimer20
    {
        public static CustMultimediaTimer Instance { get { return SingletonInstance; } }

        private static readonly CustMultimediaTimer SingletonInstance = new CustMultimediaTimer ( 20 );
    }
}
