/*
 * Holds serializable data classes for a chapter response: RootObject's Payload nests a Plan of
 * Elements, events and functions, a Place, and an Events block with promotion, bank and
 * next-chapter data. Each Element carries a name, media, animation and the Texts and Inputs
 * groups, whose entries sit in fixed named fields rather than lists. Element.DebugLog is the only
 * method with logic, turning an element into one log line.
 */
using System;
using System.Collections.Generic;

namespace ChapterDataResponse
{
	[Serializable]
	public class TextItem
	{
		public string text;
		public int value;
	}

	/// <summary>
	/// Answer slots are separate fields a0 to a10 rather than an array, so code that visits them,
	/// such as DebugLog, must name each field; any slot may be null.
	/// </summary>
	[Serializable]
	public class Texts
	{
		public TextItem a1;
		public TextItem a2;
		public TextItem a3;
		public TextItem a4;
		public TextItem a5;
		public TextItem a6;
		public TextItem a7;
		public TextItem a8;
		public TextItem a9;
		public TextItem a10;
		public TextItem a0;
	}

	[Serializable]
	public class Media
	{
		public string image;
		public string token;
		public string thumb;
	}

	[Serializable]
	public class InputLabel 
	{
		public string label;
		public string placeholder;
		public int index;
	}

	/// <summary>
	/// Input slots are likewise fixed fields a1 to a5, each holding a label, placeholder and index.
	/// </summary>
	[Serializable]
	public class Inputs
	{
		public InputLabel a1;
		public InputLabel a2;
		public InputLabel a3;
		public InputLabel a4;
		public InputLabel a5;
	}

	[Serializable]
	public class Animation
	{
		public string name;
	}

	[Serializable]
	public class Element
	{
		public string name;
		public string face;
		public int npc_id;
		public Texts texts;
		public bool zoom;
		public string gender;
		public Animation animation;
		public Media media;
		public bool speaker;
		public string type;
		public string thumb;
		public string name_alias;
		public Inputs inputs;
		
		/// <summary>
		/// Builds the line from name and type, then appends the text of each slot a1 through a10 in
		/// order, skipping slots that are null or have null text; for example name Bob, type say
		/// and only a2 set to Hi gives "el.name=Bob el.type = say a2.text=Hi ".
		/// </summary>
		public string DebugLog()
		{
			string result = "el.name=" + name + " ";
			result += "el.type = " + type + " ";
			
			// texts must be non-null before calling, since it is read without a check; only each
			// slot and its text are guarded.
			if (texts.a1 != null && texts.a1.text != null)
			{
				result += "a1.text=" + texts.a1.text + " ";
			}
			
			if (texts.a2 != null && texts.a2.text != null)
			{
				result += "a2.text=" + texts.a2.text + " ";
			}
			
			if (texts.a3 != null && texts.a3.text != null)
			{
				result += "a3.text=" + texts.a3.text + " ";
			}
			
			if (texts.a4 != null && texts.a4.text != null)
			{
				result += "a4.text=" + texts.a4.text + " ";
			}
			
			if (texts.a5 != null && texts.a5.text != null)
			{
				result += "a5.text=" + texts.a5.text + " ";
			}
			
			if (texts.a6 != null && texts.a6.text != null)
			{
				result += "a6.text=" + texts.a6.text + " ";
			}
			
			if (texts.a7 != null && texts.a7.text != null)
			{
				result += "a7.text=" + texts.a7.text + " ";
			}
			
			if (texts.a8 != null && texts.a8.text != null)
			{
				result += "a8.text=" + texts.a8.text + " ";
			}
			
			if (texts.a9 != null && texts.a9.text != null)
			{
				result += "a9.text=" + texts.a9.text + " ";
			}
			
			if (texts.a10 != null && texts.a10.text != null)
			{
				// The last entry adds no trailing space, unlike the others.
				result += "a10.text=" + texts.a10.text;
			}

			return result;
		}
	}

	[Serializable]
	public class PlanEvent
	{
		public string file;
		public string name;
		public string type;
		public List<string> parameters;
	}

	[Serializable]
	public class Function
	{
		public string method;
		public List<string> parameters;
	}

	[Serializable]
	public class Plan
	{
		public string id;
		public List<string> modes;
		public List<Element> elements;
		public List<string> filters;
		public List<PlanEvent> events;
		public bool first;
		public List<Function> functions;
		public int npc_id;
	}

	[Serializable]
	public class Place
	{
		public int id;
		public string token;
		public string image;
	}
	
	[Serializable]
	public class Urls
	{
		public string android;
		public string ios;
		public string web;
	}

	[Serializable]
	public class Promote
	{
		public string game;
		public string icon;
		public Urls urls;
	}
	
	[Serializable]
	public class Chapter
	{
		/// <summary>
		/// Nullable, so having no next chapter can be held as null rather than 0.
		/// </summary>
		public int? next;
		public string state;
	}
	
	[Serializable]
	public class Events
	{
		public Promote promote;
		public string bank;
		public Chapter chapter;
	}

	[Serializable]
	public class Payload
	{
		public Plan plan;
		public Place place;
		public Events events;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

	public class InputParamsSelectedAnswer
	{
		public string[] answers;

		public string serialize()
		{
			return string.Empty;
		}
	}

	[Serializable]
	public class InputParamsAnswer
	{
		public int value;
		public string api;
	}
}
