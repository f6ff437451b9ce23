using System.Numerics;

namespace BPTestServer.Models {
    /// <summary>
    /// One later row of a unit's recording, applied once its time has come.
    /// </summary>
    public class StaticUpdate {
        public double Timestamp { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 BodyRot { get; set; }
        public Vector3 HeadRot { get; set; }
        public int SensorID { get; set; }
    }
}
