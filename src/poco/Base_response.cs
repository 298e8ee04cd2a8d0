/*
 * Declares the envelope the response RootObject classes extend: an errors list, a status string, a
 * Failback with message and logout flag, and a Session carrying avatar energy and chapter data
 * plus ad switches.
 */
using System;
using System.Collections.Generic;

namespace poco
{
	[Serializable]
	public class Ads
	{
		public bool intertistial;
		public bool banner;
		public bool native;
	}

	[Serializable]
	public class Avatar
	{
		public int id;
		public int energy_daily;
		public int energy_premium;
		public int chapter_id;
	}

	[Serializable]
	public class Session
	{
		public bool promote;
		public bool dailyRewards;
		public Avatar avatar;
		public bool expired;
		public Ads ads;
	}

	[Serializable]
	public class Failback
	{
		public string message;
		public bool logout;
	}

	[Serializable]
	public class BaseRootObject
	{
		public List<string> errors;
		public Failback failback;
		public string status;
		public Session session;
	}
}
