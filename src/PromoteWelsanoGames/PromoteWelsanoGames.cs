/*
 * Response shape for a single promoted game. Unlike the games-list response, the payload holds one
 * Item rather than a list, with the same name, logo, button, url, asset and store fields.
 */
using System;

#pragma warning disable 0109
namespace PromoteWelsanoGames {

	[Serializable]
	public class Store {
		public string android;
		public string ios;
	}

	[Serializable]
	public class Asset {
		public string src;
		public string type;
	}

	[Serializable]
	public class Item {
		public string name;
		public string logo;
		public string button;
		public string url;
		public Asset asset;
		public Store store;
	}

	[Serializable]
	public class Payload {
		public string type;
		public Item item;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}
