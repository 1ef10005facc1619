/*
 * Holds one process-wide DbProviderFactory and connection string in static fields, so any caller
 * reads back whatever was last set; both stay null until their setters run, and nothing
 * synchronizes access.
 */
using System.Data.SqlClient;
using System.Data.Common;
using System.Windows.Forms;

namespace CALRILOR.Public
{
	public class DatabaseHelperFactory
	{
		private static DbProviderFactory dbProviderFactory;
		private static string databaseConnectionString;

		private DatabaseHelperFactory()
		{
		}

		public static DbProviderFactory getDbProviderFactory()
		{
			return dbProviderFactory;
		}
		public static void setDbProviderFactory(DbProviderFactory dbProvider)
		{
			dbProviderFactory = dbProvider;
		}

		public static string getDbConnectionString()
		{
			return databaseConnectionString;
		}
		public static void setDbConnectionString(string connectionString)
		{
			databaseConnectionString = connectionString;
		}
	}
}
