/*
 * Response shape for a picture page: a list of items, each with an id, name, media reference and
 * an unlocked flag.
 */
using System;

#pragma warning disable 0109
namespace PicturePageResponse {

	[Serializable]
	public class Items {
		public int id;
		public string name;
		public string media;
		public bool unlocked;
	}

	[Serializable]
	public class Payload {
		public System.Collections.Generic.List<Items> items;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}
