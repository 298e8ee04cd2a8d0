/*
 * Holds field-only serializable classes for a calendar response; RootObject's Payload carries the
 * current Calendar entry, the list of all entries, and integer rewardVideo and timer values.
 */
using System;
using System.Collections.Generic;

namespace CalendarResponse
{
	[Serializable]
	public class Calendar
	{
		public int days;
		public string name;
		public int reward;
		public int bonus;
		public bool completed;
	}

	[Serializable]
	public class Payload
	{
		public Calendar current;
		public List<Calendar> calendar;
		public int rewardVideo;
		public int timer;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}
