// Stand-in for the CAD program's managed API: an in-memory working drawing with text-style and line-type tables, and the application's support path.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static object AcadApplication { get; } = new AcadApplicationObject();
    }

    public class AcadApplicationObject
    {
        public AcadPreferences Preferences { get; } = new AcadPreferences();
    }

    public class AcadPreferences
    {
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
    }

    public class AcadPreferencesFiles
    {
        /// <summary>
        /// Starts empty and only keeps in memory what is set, whereas AutoCAD returns the support
        /// search path of its current profile.
        /// </summary>
        public string SupportPath { get; set; } = string.Empty;
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point3d
    {
        public double X, Y, Z;
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public struct ObjectId
    {
        internal int Handle;
        internal ObjectId(int handle) { Handle = handle; }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase { get; set; } = new Database();
    }

    public class Database
    {
        internal readonly Dictionary<int, DBObject> Objects = new Dictionary<int, DBObject>();
        int nextHandle;

        public Database()
        {
            TransactionManager = new TransactionManager(this);
            TextStyleTableId = Register(new SymbolTable());
            LinetypeTableId = Register(new SymbolTable());
            foreach (string name in new[] { "Standard", "Annotative" })
                ((SymbolTable)Objects[TextStyleTableId.Handle]).Items.Add(Register(new TextStyleTableRecord { Name = name }));
            foreach (string name in new[] { "ByBlock", "ByLayer", "Continuous" })
                ((SymbolTable)Objects[LinetypeTableId.Handle]).Items.Add(Register(new LinetypeTableRecord { Name = name }));
        }

        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public TransactionManager TransactionManager { get; private set; }

        internal ObjectId Register(DBObject obj)
        {
            obj.Database = this;
            obj.ObjectId = new ObjectId(++nextHandle);
            Objects[obj.ObjectId.Handle] = obj;
            return obj.ObjectId;
        }
    }

    public class TransactionManager
    {
        readonly Database db;
        internal TransactionManager(Database db) { this.db = db; }
        public Transaction StartTransaction() { return new Transaction(db); }
    }

    public class Transaction : IDisposable
    {
        readonly Database db;
        readonly List<DBObject> added = new List<DBObject>();
        readonly List<DBObject> opened = new List<DBObject>();
        bool committed;

        internal Transaction(Database db) { this.db = db; }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = db.Objects[id.Handle];
            obj.IsWriteEnabled = mode == OpenMode.ForWrite;
            opened.Add(obj);
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj.Owner == null)
                throw new InvalidOperationException("eNotInDatabase");
            if (add) added.Add(obj);
        }

        public void Commit() { committed = true; }

        /// <summary>
        /// Without Commit, only newly added records are removed here, and changes to existing
        /// objects, such as a new TextSize, stay; AutoCAD's transaction rolls back every change
        /// made in it.
        /// </summary>
        public void Dispose()
        {
            if (!committed)
            {
                foreach (DBObject obj in added)
                {
                    obj.Owner.Items.Remove(obj.ObjectId);
                    db.Objects.Remove(obj.ObjectId.Handle);
                }
            }
            foreach (DBObject obj in opened) obj.IsWriteEnabled = false;
        }
    }

    public abstract class DBObject
    {
        public ObjectId ObjectId { get; internal set; }
        public Database Database { get; internal set; }
        public bool IsWriteEnabled { get; internal set; }
        internal SymbolTable Owner;
        public void UpgradeOpen() { IsWriteEnabled = true; }
    }

    public class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<ObjectId> Items = new List<ObjectId>();

        public ObjectId Add(SymbolTableRecord record)
        {
            if (!IsWriteEnabled)
                throw new InvalidOperationException("eNotOpenForWrite");
            ObjectId id = Database.Register(record);
            record.Owner = this;
            Items.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() { return new List<ObjectId>(Items).GetEnumerator(); }
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        public double TextSize { get; set; }
        public string FileName { get; set; }
    }

    public class LinetypeTableRecord : SymbolTableRecord
    {
    }
}
