// Stand-in for the Jet OLE DB provider (System.Data.OleDb with Microsoft.Jet.OLEDB.4.0), which can't
// be had here: only the members that the code calls, handing on to Mono.Data.Sqlite. The Data Source
// of the connection string names a SQLite file; ? parameters bind by position, whatever their name.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection
	{
		internal SqliteConnection db;
		public string ConnectionString;
		public OleDbConnection() {}
		public OleDbConnection(string cs) { ConnectionString = cs; }
		public void Open()
		{
			DbConnectionStringBuilder cs = new DbConnectionStringBuilder();
			cs.ConnectionString = ConnectionString;
			db = new SqliteConnection("Data Source=" + cs["Data Source"]);
			db.Open();
		}
		public void Close() { db.Close(); }
	}

	public class OleDbParameterCollection
	{
		internal SqliteCommand cmd;
		public void AddWithValue(string name, object value) { cmd.Parameters.Add(new SqliteParameter { Value = value }); }
	}

	public class OleDbCommand
	{
		SqliteCommand cmd;
		public OleDbParameterCollection Parameters = new OleDbParameterCollection();
		public OleDbCommand(string sql, OleDbConnection conn) { Parameters.cmd = cmd = new SqliteCommand(sql, conn.db); }
		public OleDbDataReader ExecuteReader() { return new OleDbDataReader { reader = cmd.ExecuteReader() }; }
		public int ExecuteNonQuery() { return cmd.ExecuteNonQuery(); }
	}

	public class OleDbDataReader
	{
		internal SqliteDataReader reader;
		public bool Read() { return reader.Read(); }
		public object this[string name] { get { return reader[name]; } }
		public void Close() { reader.Close(); }
	}

	public class OleDbDataAdapter
	{
		SqliteDataAdapter adapter;
		public OleDbDataAdapter(string sql, OleDbConnection conn) { adapter = new SqliteDataAdapter(sql, conn.db); }
		public int Fill(DataSet ds, string table) { return adapter.Fill(ds, table); }
	}
}
