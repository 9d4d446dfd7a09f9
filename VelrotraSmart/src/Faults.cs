/*
 * Defines serializable structs of fault details: a user name for logon, and a data source with a
 * database for SQL and multidimensional connections; each holds only fields and a constructor.
 */
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Velrotra.Smart
{
	[DataContract]
	public struct LogonFault
	{
		[DataMember]
		public string UserName;

		public LogonFault(string userName)
		{
			UserName = userName;
		}
	}

	[DataContract]
	public struct SqlConnFault
	{
		[DataMember]
		public string DataSource;

		[DataMember]
		public string Database;

		public SqlConnFault(string dataSource, string database)
		{
			DataSource = dataSource;
			Database = database;
		}
	}

	[DataContract]
	public struct MDConnFault
	{
		[DataMember]
		public string DataSource;

		[DataMember]
		public string Database;

		public MDConnFault(string dataSource, string database)
		{
			DataSource = dataSource;
			Database = database;
		}
	}
}
