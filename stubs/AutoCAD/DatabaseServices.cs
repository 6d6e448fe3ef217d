// Stand-in for the host's Autodesk.AutoCAD.DatabaseServices API: only the members that src/ calls. Its
// drawing is a text file, one object a line, the lines of a block below its BLOCK line:
//   BLOCK name | INSERT block x y z rotation | SOLID layer x y z | any other word: WORD layer x y z
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DwgVersion
    {
        AC1032
    }

    /// <summary>
    /// Names one object of a database.
    /// </summary>
    public struct ObjectId
    {
        internal readonly DBObject Target;

        internal ObjectId(DBObject target)
        {
            Target = target;
        }
    }

    public class ObjectIdCollection : List<ObjectId>
    {
    }

    public abstract class DBObject : IDisposable
    {
        public ObjectId OwnerId { get; internal set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// An object stays in its database when the code that opened it lets it go.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A drawn object: its word in the drawing, a layer and the one point that stands for its geometry.
    /// </summary>
    public class Entity : DBObject
    {
        internal readonly string Word;
        internal Point3d Point;

        internal Entity(string word, string layer, Point3d point)
        {
            Word = word;
            Layer = layer;
            Point = point;
        }

        public string Layer { get; set; }

        public void TransformBy(Matrix3d transform)
        {
            Point = transform.Apply(Point);
        }

        internal virtual string ToLine()
        {
            return string.Join(" ", Word, Layer, Database.Number(Point.X), Database.Number(Point.Y), Database.Number(Point.Z));
        }
    }

    public class Solid3d : Entity
    {
        internal Solid3d(string layer, Point3d point) : base("SOLID", layer, point)
        {
        }
    }

    public class BlockReference : Entity
    {
        internal readonly string BlockName;
        private readonly double _rotation;

        internal BlockReference(string blockName, Point3d position, double rotation) : base("INSERT", "0", position)
        {
            BlockName = blockName;
            _rotation = rotation;
        }

        public Matrix3d BlockTransform => new Matrix3d(Point, _rotation);

        internal override string ToLine()
        {
            return string.Join(" ", Word, BlockName, Database.Number(Point.X), Database.Number(Point.Y), Database.Number(Point.Z), Database.Number(_rotation));
        }
    }

    public class BlockTable : DBObject, IEnumerable<ObjectId>
    {
        internal readonly List<BlockTableRecord> Records = new List<BlockTableRecord>();

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return Records.Select(r => new ObjectId(r)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<Entity> Entities = new List<Entity>();
        private readonly BlockTable _table;

        internal BlockTableRecord(BlockTable table, string name)
        {
            _table = table;
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The references, in every record of the database, that place this record.
        /// </summary>
        public ObjectIdCollection GetBlockReferenceIds(bool directOnly, bool forceValidity)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            ids.AddRange(_table.Records.SelectMany(r => r.Entities).OfType<BlockReference>()
                .Where(br => string.Equals(br.BlockName, Name, StringComparison.OrdinalIgnoreCase))
                .Select(br => new ObjectId(br)));
            return ids;
        }

        public ObjectId AppendEntity(Entity entity)
        {
            entity.OwnerId = new ObjectId(this);
            Entities.Add(entity);
            return new ObjectId(entity);
        }

        public IEnumerator<ObjectId> GetEnumerator()
        {
            return Entities.Select(e => new ObjectId(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Database
    {
        private readonly BlockTable _blockTable = new BlockTable();

        internal Database()
        {
            Record(BlockTableRecord.ModelSpace);
        }

        public ObjectId BlockTableId => new ObjectId(_blockTable);

        public TransactionManager TransactionManager { get; } = new TransactionManager();

        /// <summary>
        /// Reads a drawing; lines before the first BLOCK line belong to model space.
        /// </summary>
        internal static Database Open(string fileName)
        {
            Database db = new Database();
            BlockTableRecord record = db.Record(BlockTableRecord.ModelSpace);
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0)
                {
                    continue;
                }
                if (f[0] == "BLOCK")
                {
                    record = db.Record(f[1]);
                    continue;
                }
                Point3d point = new Point3d(double.Parse(f[2], CultureInfo.InvariantCulture), double.Parse(f[3], CultureInfo.InvariantCulture), double.Parse(f[4], CultureInfo.InvariantCulture));
                if (f[0] == "INSERT")
                {
                    record.AppendEntity(new BlockReference(f[1], point, double.Parse(f[5], CultureInfo.InvariantCulture)));
                }
                else
                {
                    record.AppendEntity(f[0] == "SOLID" ? new Solid3d(f[1], point) : new Entity(f[0], f[1], point));
                }
            }
            return db;
        }

        /// <summary>
        /// The record of that name, made when the database has none.
        /// </summary>
        private BlockTableRecord Record(string name)
        {
            BlockTableRecord record = _blockTable.Records.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
            if (record == null)
            {
                record = new BlockTableRecord(_blockTable, name);
                _blockTable.Records.Add(record);
            }
            return record;
        }

        /// <summary>
        /// A new database whose model space holds copies of the given entities.
        /// </summary>
        public Database Wblock(ObjectIdCollection outObjIds, Point3d basePoint)
        {
            Database db = new Database();
            BlockTableRecord modelSpace = db.Record(BlockTableRecord.ModelSpace);
            foreach (ObjectId id in outObjIds)
            {
                modelSpace.AppendEntity((Entity)id.Target.Clone());
            }
            return db;
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            File.WriteAllLines(fileName, _blockTable.Records.SelectMany(r => new[] { "BLOCK " + r.Name }.Concat(r.Entities.Select(e => e.ToLine()))));
        }

        /// <summary>
        /// Rounded to 6 decimals in the invariant culture; adding 0.0 turns -0 into 0.
        /// </summary>
        internal static string Number(double value)
        {
            return (Math.Round(value, 6) + 0.0).ToString(CultureInfo.InvariantCulture);
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }

    public class Transaction : IDisposable
    {
        private readonly List<DBObject> _added = new List<DBObject>();

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return id.Target;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            return id.Target;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add)
            {
                _added.Add(obj);
            }
        }

        /// <summary>
        /// The stand-in has no Commit: as in the host, a transaction ended without one takes back
        /// the objects added through it.
        /// </summary>
        public void Dispose()
        {
            foreach (DBObject obj in _added)
            {
                ((BlockTableRecord)obj.OwnerId.Target).Entities.Remove((Entity)obj);
            }
        }
    }

    public class HostApplicationServices
    {
        public static HostApplicationServices Current { get; } = new HostApplicationServices();

        public static Database WorkingDatabase { get; internal set; }

        /// <summary>
        /// The product root key, as the host of release R23 names it.
        /// </summary>
        public string MachineRegistryProductRootKey => @"Software\Autodesk\AutoCAD\R23.0\ACAD-3001:409";
    }
}
