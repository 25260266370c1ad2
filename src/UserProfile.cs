/*
 * Holds a player's identity, public profile fields, timezone, and SecureInt-wrapped high score and
 * coins. It converts them to and from a JSON object with short keys such as pid, fbid and tz. Two
 * getters derive a display name and a picture address from the stored fields.
 */
using System.Xml.Serialization;
using UnityEngine;
using SimpleJSON;

	public class UserProfile {

	public string playerId = string.Empty;
	public SecureInt highScore = new SecureInt( 0 );
	public SecureInt coins = new SecureInt( 0 );

	//What we store here is simply the Facebook ID.
	public string facebookId = string.Empty;

	//This is public facebook info.
	public string email = string.Empty;
	public string firstName = string.Empty;
	public string lastName = string.Empty;
	public string gender = string.Empty;
	public string link = string.Empty;
	public string locale = string.Empty;
	public string name = string.Empty;

	/// <summary>
	/// Picks the first one available: name; otherwise first and last name joined by two spaces,
	/// where either may be empty; otherwise "Anonymous " followed by playerId.
	/// </summary>
	public string userName {
		get {
			if(!string.IsNullOrEmpty( name )) {
				return name;
			}
			if( !string.IsNullOrEmpty(firstName) || !string.IsNullOrEmpty(lastName) ) {
				return firstName + "  " + lastName;
			}
			return "Anonymous " + playerId;
		}
	}

	public string userPic {
		get {
			// Builds a square 256-pixel picture address from facebookId, and returns an empty
			// string when there is none.
			if(!string.IsNullOrEmpty(facebookId)) {
				return "http://graph.facebook.com/" + facebookId + "/picture?width=256&height=256";
			}
			return string.Empty;
		}
	}

	public int timezone;

	public string ToJSON() {

	    JSONClass node = new JSONClass();

		//Not always populated but if it is, store it!
		if( playerId != null )
			node["pid"] = new JSONData( playerId );
		if( facebookId != null )
			node["fbid"] = new JSONData( facebookId );
		if( email != null )
			node["email"] = new JSONData( email );
		if( firstName != null )
			node["firstName"] = new JSONData( firstName );
		if( lastName != null )
			node["lastName"] = new JSONData( lastName );
		if( gender != null )
			node["gender"] = new JSONData( gender );
		if( link != null )
			node["link"] = new JSONData( link );
		if( locale != null )
			node["locale"] = new JSONData( locale );
		if( name != null )
			node["name"] = new JSONData( name );
		// tz, highScore and coins are always written, and the scores are unwrapped through Get so
		// that the JSON carries plain numbers.
		node["tz"] = new JSONData( timezone );
		node["highScore"] = new JSONData( highScore.Get() );
		node["coins"] = new JSONData( coins.Get() );

	    string ret = node.ToString();
	    // A result over 2048 characters only logs an error, and the full string is still returned.
	    if( ret.Length > 2048 ) {
	        Debug.LogError("Profile data loss is occuring on the leaderboard");
	    }
	    return ret;
	}

	public static UserProfile FromJSON( string data ) {
		UserProfile ret = new UserProfile();

		// If parsing yields null, the newly constructed profile is returned with its default
		// values.
		JSONNode node = JSON.Parse(data);
		if( node != null ) {
			ret.playerId = node["pid"];
			// Each score is wrapped again in a new SecureInt built from the parsed integer.
			ret.highScore = new SecureInt( node["highScore"].AsInt );
			ret.coins = new SecureInt( node["coins"].AsInt );
			ret.facebookId = node["fbid"];
			ret.email = node["email"];
			ret.firstName = node["firstName"];
			ret.lastName = node["lastName"];
			ret.gender = node["gender"];
			ret.link = node["link"];
			ret.locale = node["locale"];
			ret.name = node["name"];
			ret.timezone = node["tz"].AsInt;
		}

		return ret;
	}

	public override string ToString() {
		return	"[UserProfile] playerId: " + playerId +
				"\n  highScore: " + highScore.Get() +
				"\n  coins: " + coins.Get() +
				"\n  facebookId: " + facebookId +
				"\n  email: " + email +
				"\n  firstName: " + firstName +
				"\n  lastName: " + lastName +
				"\n  gender: " + gender + 
				"\n  link: " + link + 
				"\n  locale: " + locale +
				"\n  name: " + name +
				"\n  timezone: " + timezone;
	}
}
