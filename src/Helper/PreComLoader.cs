/*
 * Builds units from a comma-separated text file, read one line at a time, where the first field is
 * an integer object id. The first line for an id becomes a StaticUnit through ParseNewItem, and
 * each later line with that id becomes a StaticUpdate queued on that unit through AddUpdate. Both
 * parsers read the same columns: 1 is the timestamp, 2 to 4 the position, 5 to 7 the body
 * rotation, 8 to 10 the head rotation and 14 the sensor id. Column 13, the type id, is read only
 * from the first line, and columns 11 and 12 are not read.
 */
using BPTestServer.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;

namespace BPTestServer.Helper {
    public static class PreComLoader {
        public static List<Unit> LoadData(string path) {
            Dictionary<int, Unit> units = new Dictionary<int, Unit>();

            // Any parse failure throws out of the loop and the using block, so one bad line aborts
            // the whole load and no partial list is returned.
            using (StreamReader sr = new StreamReader(path)) {
                string line;
                while ((line = sr.ReadLine()) != null) {
                    int id = GetID(line);
                    // The cast holds because every value in the dictionary was created by
                    // ParseNewItem, which returns a StaticUnit.
                    if (units.Keys.Contains(id)) {
                        (units[id] as StaticUnit).AddUpdate(ParseUpdate(line));
                    }
                    else {
                        units.Add(id, ParseNewItem(line));
                    }
                }
            }
            // The result holds one unit per distinct id, with all later lines for that id already
            // queued as updates.
            return units.Values.ToList();
        }

        public static int GetID(string line) {
            // An empty or non-numeric first field fails TryParse; for example an empty line splits
            // into a single empty string, and the exception stops the load.
            if (!int.TryParse(line.Split(",")[0], out int id)) {
                throw new Exception("Unable to parse object ID. Aborting...");
            }
            else
                return id;
        }

        public static StaticUpdate ParseUpdate(string line) {
            StaticUpdate update = new StaticUpdate();

            string[] sline = line.Split(",");

            // InvariantCulture makes "1.5" parse as one and a half on any machine locale; a line
            // with fewer than 15 fields throws an index error.
            update.Position = new Vector3(float.Parse(sline[2], CultureInfo.InvariantCulture), float.Parse(sline[3], CultureInfo.InvariantCulture), float.Parse(sline[4], CultureInfo.InvariantCulture));
            update.BodyRot = new Vector3(float.Parse(sline[5], CultureInfo.InvariantCulture), float.Parse(sline[6], CultureInfo.InvariantCulture), float.Parse(sline[7], CultureInfo.InvariantCulture));
            update.HeadRot = new Vector3(float.Parse(sline[8], CultureInfo.InvariantCulture), float.Parse(sline[9], CultureInfo.InvariantCulture), float.Parse(sline[10], CultureInfo.InvariantCulture));

            // This timestamp becomes the key that AddUpdate stores and StaticUnit.Update compares
            // against.
            update.Timestamp = double.Parse(sline[1], CultureInfo.InvariantCulture);

            update.SensorID = int.Parse(sline[14], CultureInfo.InvariantCulture);

            return update;
        }

        public static StaticUnit ParseNewItem(string line) {
            // The id is parsed again from the same line, so it always matches the key used by
            // LoadData.
            int id = GetID(line);

            string[] sline = line.Split(",");

            double time = double.Parse(sline[1], CultureInfo.InvariantCulture);

            Vector3 spawnPoint = new Vector3(float.Parse(sline[2], CultureInfo.InvariantCulture), float.Parse(sline[3], CultureInfo.InvariantCulture), float.Parse(sline[4], CultureInfo.InvariantCulture));
            Vector3 bodyRot = new Vector3(float.Parse(sline[5], CultureInfo.InvariantCulture), float.Parse(sline[6], CultureInfo.InvariantCulture), float.Parse(sline[7], CultureInfo.InvariantCulture));
            Vector3 headRot = new Vector3(float.Parse(sline[8], CultureInfo.InvariantCulture), float.Parse(sline[9], CultureInfo.InvariantCulture), float.Parse(sline[10], CultureInfo.InvariantCulture));

            int sensorId = int.Parse(sline[14], CultureInfo.InvariantCulture);

            int typeId = int.Parse(sline[13], CultureInfo.InvariantCulture);

            return new StaticUnit(id, time, spawnPoint, bodyRot, headRot, sensorId, typeId);
        }
    }
}
