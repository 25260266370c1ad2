using UnityEngine;
using System;

/**
 * Maintains the score for the overall game.
 */
public class Score : MonoBehaviour {
    private int _coins;
    private bool _justGotHighScore = false;

    /** Singleton-ish reference  */
    private static Score _singleton;

    /** Public event that fires when anything in the score changes  */
    public event Action<Score> OnScoreChanged;

    /** Current score of the game */
    public int score { get; set; }

    /** High score */
    public int highScore { get; set; }

    /** Count of coins that the player has at their disposal */
    public int coins { 
        get{
            return _coins;
        }
        set{
            _coins = value;
        }
    }

    /** This returns true if the player just got a new high score */
    public bool justGotHighScore {
        get{return _justGotHighScore;}
    }

    /** Call when you are ready to reset the score for a new game */
    public void ResetForNewGame() {
        score = 0;
        _justGotHighScore = false;
    }

    /// <summary>
    /// Saves on pause as well as on quit, so values persist if a suspended app is never resumed.
    /// </summary>
    private void OnApplicationPause(bool paused) {
        Save();
    }

    private void OnApplicationQuit() {
        Save();
    }

    /**
    * Adds coins.
    * 
    * Fires the OnScoreChanged event.
    */
    public void AddCoins(int amount) {
        // The Golden Goat doubles the award before it is added, e.g. 5 coins become 10.
        if (ItemCatalog.singleton.HasGoldenGoat()) {
            amount *= 2;
        }
        coins += amount;
        if(OnScoreChanged != null) {
            OnScoreChanged(this);
        }
    }

    /*! \brief Removes coins and then saves user preferences.
     *
     * Fires the OnScoreChanged event.
     */
    public void RemoveCoins(int amount) {
        coins -= amount;
        Save();
        if(OnScoreChanged != null) {
            OnScoreChanged(this);
        }
    }

    /** Adds a specified amount to the score  */
    public void AddScore(int amount) {
        SetScore(score+amount);
    }

    /** Sets the score to a specified value */
    public void SetScore(int value) {
        score = value;
        // Strict comparison, so tying the high score does not set justGotHighScore. The flag stays
        // true until ResetForNewGame.
        if(highScore < score) {
            highScore = score;
            _justGotHighScore = true;
        }
        if(OnScoreChanged != null) {
            OnScoreChanged(this);
        }
    }

    /**
     * Save player prefs.
     */
    public void Save() {
        // These keys must match the ones Load reads.
        PlayerPrefs.SetInt("high_score", highScore);
        PlayerPrefs.SetInt("coin_count", coins);
        PlayerPrefs.Save();
    }

    /**
     * Loads preferences.
     */
    public void Load() {
        // GetInt returns 0 for a missing key, so a first run starts with zero.
        highScore = PlayerPrefs.GetInt("high_score");
        coins = PlayerPrefs.GetInt("coin_count");
        if(OnScoreChanged != null) {
            OnScoreChanged(this);
        }
    }

    /// <summary>
    /// The singleton is set here, before Load, so other scripts should read Score.singleton from
    /// Start onward.
    /// </summary>
    private void Awake() {
        _singleton = this;
        Load();
        
    }

    public static Score singleton {
        get {
            return _singleton;
        }
    }
}
