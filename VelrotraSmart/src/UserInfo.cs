/*
 * Account details returned by InitSession, including a demo flag and its period; IsReference keeps
 * object identity during serialization.
 */
using System.Runtime.Serialization;
using System;

namespace Velrotra.Smart
{
	[DataContract(IsReference = true)]
	public class UserInfo
	{
		[DataMember] public bool Demo;
		[DataMember] public DateTime DemoStart;
		[DataMember] public DateTime DemoEnd;
		[DataMember] public bool StaticReports;
		[DataMember] public string InfoURL;
	}
}
