/*
 * Holds a serializable response whose Payload is a single message string, on top of the shared
 * base fields.
 */
using System;

namespace ChapterLikeResponse
{
	[Serializable]
	public class Payload
	{
		public string message;
	}
	
	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
}
