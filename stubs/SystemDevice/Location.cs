// Stands in for the .NET Framework's System.Device location API, which Mono does not ship: without
// it, any code naming these types (RestAPI.GetGeoCoordinate, AccessMgr.register) fails to load
// under Mono. Only the members the library calls. The watcher behaves as on a machine without a
// location sensor: it never starts, and its position is unknown. The test project carries it;
// on Windows the framework's own assembly is used.
using System;

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate(double.NaN, double.NaN);

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        public bool IsUnknown
        {
            get { return double.IsNaN(Latitude) || double.IsNaN(Longitude); }
        }

        public static bool operator ==(GeoCoordinate left, GeoCoordinate right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(GeoCoordinate left, GeoCoordinate right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            GeoCoordinate other = obj as GeoCoordinate;
            return !ReferenceEquals(other, null) && Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; private set; }
    }

    public class GeoCoordinateWatcher : IDisposable
    {
        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            return false;
        }

        public GeoPosition<GeoCoordinate> Position
        {
            get { return new GeoPosition<GeoCoordinate>(GeoCoordinate.Unknown); }
        }

        public void Dispose()
        {
        }
    }
}
