/*
 * Response shape for a games list. The payload has a type string and a list of Items, each with a
 * name, logo, button text, link, a media Asset and per-platform store links.
 */
using System;

#pragma warning disable 0109
namespace OurGamesResponse {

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
	public class Items {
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
		public System.Collections.Generic.List<Items> items;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

}
