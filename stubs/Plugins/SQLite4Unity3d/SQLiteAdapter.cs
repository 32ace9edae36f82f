// Stands in for the SQLite4Unity3d plug-in: its connection, command and [PrimaryKey], over sqlite-net-pcl.
// [PrimaryKey] is sqlite-net's own attribute, as sqlite-net recognises no other type.
global using PrimaryKeyAttribute = SQLite.PrimaryKeyAttribute;
using System.Collections.Generic;

namespace SQLite4Unity3d
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        public SQLiteConnection(string path, SQLiteOpenFlags flags, bool storeDateTimeAsTicks)
            : base(path, (SQLite.SQLiteOpenFlags)flags, storeDateTimeAsTicks) { }

        public new SQLiteCommand CreateCommand(string sql, params object[] args) => new SQLiteCommand(base.CreateCommand(sql, args));
    }

    public class SQLiteCommand
    {
        readonly SQLite.SQLiteCommand cmd;
        internal SQLiteCommand(SQLite.SQLiteCommand cmd) { this.cmd = cmd; }
        public int ExecuteNonQuery() => cmd.ExecuteNonQuery();
        public List<T> ExecuteQuery<T>() => cmd.ExecuteQuery<T>();
    }
}
