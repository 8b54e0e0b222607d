// Stand-in for UnityEngine's LocationService, LocationInfo and LocationServiceStatus (the engine is not rebuilt): Start runs at once and reports lastData, which a host may set (0, 0 by default).
using System;

namespace UnityEngine
{
    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public double timestamp { get; set; }
    }

    public class LocationService
    {
        private LocationInfo last;

        public LocationServiceStatus status { get; private set; }

        public LocationInfo lastData
        {
            get { return last; }
            set { last = value; }
        }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters)
        {
            last.timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
            status = LocationServiceStatus.Running;
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }
    }
}
