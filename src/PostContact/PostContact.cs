/*
 * Response shape whose payload carries only a message string.
 */
using System;

#pragma warning disable 0109
namespace PostContact {

	[Serializable]
	public class Payload {
		public string message;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}
}
