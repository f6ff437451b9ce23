/*
 * A unit that adds body and head rotation to the base unit and holds a queue of timestamped
 * updates loaded in advance. AddUpdate appends to the queue, Update(time) applies the newest due
 * entry, and GetByteRep serializes the current state in a fixed field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BPTestServer.Models {
    public class StaticUnit: Unit {
        /// <summary>
        /// The first tuple item repeats the update's own timestamp. The list is not kept sorted, so
        /// Update sorts it on every call.
        /// </summary>
        public List<Tuple<double, StaticUpdate>> Updates { get; set; }
        protected Vector3 BodyRot { get; set; }
        protected Vector3 HeadRot { get; set; }
        public StaticUnit(int id, double timestamp, Vector3 position, Vector3 bodyRot, Vector3 headRot, int sensorID, int typeID) : base(id, timestamp, position, sensorID, typeID) {
            this.Updates = new List<Tuple<double, StaticUpdate>>();
            this.BodyRot = bodyRot;
            this.HeadRot = headRot;
        }

        /// <summary>
        /// Example: with queued updates at 1.0, 2.0 and 3.0 and time 2.5, the update at 2.0 is
        /// applied, 1.0 and 2.0 are removed, and 3.0 waits. Valid is set only once an update has
        /// been applied.
        /// </summary>
        public override void Update(double time) {
            // Picks the newest update not later than time; older pending ones are dropped with it and
            // never applied once a newer one is consumed.
            var update = Updates.Where(x => x.Item1 <= time).OrderBy(x => x.Item1).LastOrDefault();
            // LastOrDefault gives null when no update is due, and all state stays unchanged.
            if (update != null) {
                this.Position = update.Item2.Position;
                this.Timestamp = update.Item2.Timestamp;
                this.SensorID = update.Item2.SensorID;
                this.BodyRot = update.Item2.BodyRot;
                this.HeadRot = update.Item2.HeadRot;
                // Removing the applied update and the older ones means a later call with the same
                // time does nothing until a newer update is due.
                this.Updates.RemoveAll(x => x.Item1 <= update.Item1);
                this.Valid = true;
            }
        }

        /// <summary>
        /// Fields are written back to back with no separators, in host byte order as BitConverter
        /// produces it. The nine vector components take 4 bytes each, 36 bytes in total, in X, Y, Z
        /// order. A reader must follow this exact order.
        /// </summary>
        public override byte[] GetByteRep() {
            // Length only sets the starting capacity; the output is as long as the fields written.
            List<byte> bytes = new List<byte>(Length);

            bytes.AddRange(BitConverter.GetBytes(Id));
            bytes.AddRange(BitConverter.GetBytes(this.Timestamp));

            bytes.AddRange(BitConverter.GetBytes(Position.X));
            bytes.AddRange(BitConverter.GetBytes(Position.Y));
            bytes.AddRange(BitConverter.GetBytes(Position.Z));

            bytes.AddRange(BitConverter.GetBytes(BodyRot.X));
            bytes.AddRange(BitConverter.GetBytes(BodyRot.Y));
            bytes.AddRange(BitConverter.GetBytes(BodyRot.Z));

            bytes.AddRange(BitConverter.GetBytes(HeadRot.X));
            bytes.AddRange(BitConverter.GetBytes(HeadRot.Y));
            bytes.AddRange(BitConverter.GetBytes(HeadRot.Z));

            bytes.AddRange(BitConverter.GetBytes(BotColor));
            bytes.AddRange(BitConverter.GetBytes(TopColor));
            bytes.AddRange(BitConverter.GetBytes(TypeID));

            bytes.AddRange(BitConverter.GetBytes(SensorID));

            return bytes.ToArray();
        }

        /// <summary>
        /// The update is appended unsorted, so updates may be added in any time order.
        /// </summary>
        public void AddUpdate(StaticUpdate update) {
            Updates.Add(Tuple.Create(update.Timestamp, update));
        }
    }
}
