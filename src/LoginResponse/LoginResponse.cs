/*
 * Data shapes for login. The response wraps a message, a token and the User record. The INPUT
 * region holds request bodies for plain, Facebook, email-login and signup requests. Every request
 * body extends InputParams, so each one carries adId and gameCenterId alongside its own
 * credentials.
 */
using System;

#pragma warning disable 0109

namespace LoginResponse {

	[Serializable]
	public class Media {
		public string picture;
		public string cover;
	}

	[Serializable]
	public class LoggedAt {
	}

	/// <summary>
	/// Server-side user record: currencies, purchase count and state are plain ints, and several
	/// loosely typed fields are declared as object.
	/// </summary>
	[Serializable]
	public class User {
		public int id;
		public object device_id;
		public string ad_id;
		public bool guest;
		public string email;
		public string ip;
		public string country;
		public string username;
		public object gender;
		public object firstname;
		public object lastname;
		public string birthday;
		public int currency_soft;
		public int currency_hard;
		public Media media;
		public System.Collections.Generic.List<int> game_played_ids;
		public int purchases;
		public object facebook_id;
		public object referral_code;
		public object referral_completed;
		public object referral_id;
		public object description;
		public int notifications_unread;
		public object platforms;
		public object reset_password_code;
		public int state;
		public bool email_notification;
		public object password_reset_at;
		public object activated_at;
		public LoggedAt logged_at;
		public string created_at;
		public System.Collections.Generic.List<object> transactions;
	}

	[Serializable]
	public class Payload
	{
		public string message;
		public string token;
		public User user;
	}

	[Serializable]
	public class RootObject : poco.BaseRootObject
	{
		public Payload payload;
	}

    #region INPUT
	[Serializable]
	public class InputParams {
		public string adId;
		public string gameCenterId;

		/// <summary>
		/// Returns the object as indented JSON through JsonUtility with prettyPrint enabled; every
		/// subclass below inherits this override.
		/// </summary>
		public override string ToString() {
			return UnityEngine.JsonUtility.ToJson(this, true);
		}
	}

	/// <summary>
	/// Facebook body: profile id, email, username and access token, on top of adId and
	/// gameCenterId.
	/// </summary>
	[Serializable]
	public class FBInputParams : InputParams {
		public string facebook_id;
		public string email;
		public string username;
		public string accessToken;
	}

	[Serializable]
	public class WelsanoLoginInputParams : InputParams
	{
		public string email;
		public string password;
	}
	
	[Serializable]
	public class WelsanoSignupInputParams : InputParams
	{
		public string email;
		public string password;
		public string username;
	}
    #endregion
}
