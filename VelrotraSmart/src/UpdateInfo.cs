/*
 * Serializable description of an update: its version, whether it is required, a file name and a
 * description; Empty is an all-default instance.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Velrotra.Smart
{
	[DataContract]
	public struct UpdateInfo
	{
		[DataMember]
		public AppVersion Version;

		[DataMember]
		public bool Required;

		[DataMember]
		public string FileName;

		[DataMember]
		public string Description;

		public static UpdateInfo Empty = new UpdateInfo();
	}
}
