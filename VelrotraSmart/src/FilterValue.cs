/*
 * Defines serializable filter values: an abstract base without members, one subclass holding a
 * start and end date for a period, and one holding a single date.
 */
using System;
using System.Runtime.Serialization;

namespace Velrotra.Smart
{
	[DataContract]
	public abstract class FilterValue
	{}

	[DataContract]
	public class PeriodFilter : FilterValue
	{
		public PeriodFilter(DateTime startDate, DateTime endDate)
		{
			StartDate = startDate;
			EndDate = endDate;
		}

		[DataMember]
		public readonly DateTime StartDate;

		[DataMember]
		public readonly DateTime EndDate;
	}

	[DataContract]
	public class DateFilter : FilterValue
	{
		public DateFilter(DateTime date)
		{
			Date = date;
		}

		[DataMember]
		public readonly DateTime Date;
	}
}
