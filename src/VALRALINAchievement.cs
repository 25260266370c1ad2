/*
 * Builds an achievement record whose display name and description come from a fixed table keyed by
 * achievement id.
 */
using System.Collections.Generic;

public class VALRALINAchievement {
	public string id;
	public string name;
	public string description;
	
	public int compareValue;
	public double percent;
	
	/// <summary>
	/// Each entry holds the display name at index 0 and the description at index 1. Because this is
	/// an instance field, the table is rebuilt for every achievement created.
	/// </summary>
	Dictionary<string, List<string>> values = new Dictionary<string, List<string>>{	
			{"SpringBoards6", new List<string>{"Spring in your Step", "Hit 6 consecutive springboards!"}},
			{"GameMeters10", new List<string>{"Hops", "Climbed 10 meters in a single game!"}},
	        {"GameMeters100", new List<string>{"High", "Climbed 100 meters in a single game!"}},
            {"GameMeters500", new List<string>{"Higher", "Climbed 500 meters in a single game!"}},
            {"GameMeters1000", new List<string>{"Highest", "Climbed 1000 meters in a single game!"}},
			{"FallingSquares10", new List<string>{"Daredevil", "Caused 10 squares to crumble in a single game!"}},
			{"LightningSquares5", new List<string>{"Sparky", "Hopped on 5 distinct lightning squares in a single game!"}},
            {"GameGold100", new List<string>{"Goat for the Gold", "Collected 100 coins in a single game!"}},
            {"JumpSquaresUp4", new List<string>{"High Jump", "Jumped at least 4 squares up from a springboard."}},
            {"JumpSquaresForward6", new List<string>{"Long Jump", "Jumped at least 6 squares forward from a springboard."}},
            {"GameTallGrass10", new List<string>{"The Munchies", "Ate at least 10 tall grasses in a single game!"}},
            {"DeathFirstHop", new List<string>{"Wrong Way!", "Died on first hop!"}},
            {"DeathLightning", new List<string>{"Electrifying!", "Died by lightning."}},
            {"DeathLog", new List<string>{"Logged!", "Died by log."}},
            {"DeathBoulder", new List<string>{"Rocked!", "Died by boulder."}},
            {"DeathWater", new List<string>{"Drowned!", "Died by water."}},
            {"DeathGrass", new List<string>{"Starved!", "Died by running out of grass."}},
            {"TotalHats5", new List<string>{"Wear Many Hats!", "Equipped at least 5 unique hats!"}},
            {"TotalMeters10000", new List<string>{"Everest!", "Climbed a total of 10,000 meters!"}},
            {"TotalTallGrass1000", new List<string>{"Grass Madness", "Ate a total of 1,000 tall grasses!"}},
            {"TotalGold1000", new List<string>{"Hoarder", "Collected a total of 1,000 coins!"}},
            {"TotalCans100", new List<string>{"Super Goat", "Collected a total of 100 Super Goat Springs!"}},
    	};

    public VALRALINAchievement(string identifier){
		// Defaults used when the id is not in the table: the id doubles as the name, and the
		// description is a generic message.
		id = identifier;
		name = identifier;
		description = "You got an achievement!";
		
		// A matching entry overwrites both defaults, so the table's text wins for known ids.
		if(values.ContainsKey(identifier)){
			List<string> entry = values[identifier];
			name = entry[0];
			description = entry[1];
		}
	}
}
