using System.Data;
using System.Data.Common;
using SharedStructures;

namespace MaterialLibraryCOM.Handlers {
	/// <summary>
	/// Manages database connections
	/// </summary>
	public static class ConnectionHandler {
		/// <summary>
		/// One shared connection for the whole process, used by every handler.
		/// </summary>
		private static DbConnection conn;

		/// <summary>
		/// Opens the connection on first use of the type, so any connection failure surfaces as a
		/// TypeInitializationException.
		/// </summary>
		static ConnectionHandler() {
			GetConnection();
		}

		/// <summary>
		/// Gets or creates the connection to the database
		/// </summary>
		public static DbConnection GetConnection() {
			// Reuses the connection only while it is open; a closed or broken connection is
			// replaced by a new one.
			if (conn != null && conn.State == ConnectionState.Open) {
				return conn;
			}

			conn = Database.CreateSQLConn("SQLite", null);
			conn.Open();
            
			return conn;
		}
	}
}
