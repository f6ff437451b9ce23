using System.Numerics;

namespace BPTestServer.Models {
    /// <summary>
    /// An object of the recording, with the state that its wire record carries.
    /// </summary>
    public abstract class Unit {
        // Bytes of one record: int Id, double Timestamp, nine floats, four ints.
        public const int Length = 64;
        public int Id { get; }
        public double Timestamp { get; protected set; }
        public Vector3 Position { get; protected set; }
        public int SensorID { get; protected set; }
        public int TypeID { get; }
        public bool Valid { get; protected set; }
        public int BotColor { get; }
        public int TopColor { get; }
        protected Unit(int id, double timestamp, Vector3 position, int sensorID, int typeID) {
            this.Id = id;
            this.Timestamp = timestamp;
            this.Position = position;
            this.SensorID = sensorID;
            this.TypeID = typeID;
        }

        public abstract void Update(double time);

        public abstract byte[] GetByteRep();
    }
}
