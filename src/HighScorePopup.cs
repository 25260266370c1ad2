/*
 * Fills the post-death popup with the formatted score, a headline and a death-cause message. Its
 * share button raises OnSharePressed for subscribers to handle. The button is shown only when
 * SOCIAL_SHARE_ENABLED is set, and this is checked each time the popup is enabled.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class HighScorePopup : APopup
{
    public Button shareButton;
    public Text scoreLabel;
    public Text scoreMessageLabel;
    public Text deathMessageLabel;

    public event Action OnSharePressed;

    void OnEnable() {
        shareButton.gameObject.SetActive(true && FeatureFlags.SOCIAL_SHARE_ENABLED);
    }

    public void Share() {
        if (OnSharePressed != null) {
            OnSharePressed();
        }
    }

    /// <summary>
    /// The headline depends on Score.singleton.justGotHighScore. The message is chosen by
    /// deathInfo.deathBy, and any value not listed falls back to "R.I.P.".
    /// </summary>
    public void SetDeathInfo(DeathInfo deathInfo) {
        scoreLabel.text = GetFormattedScore();
        if (Score.singleton.justGotHighScore) {
            scoreMessageLabel.text = "NEW TOP!";
        }
        else {
            scoreMessageLabel.text = "GREAT SCORE!";
        }

        Debug.Log("SetDeathInfo: deathBy: " + deathInfo.deathBy);
        string messageText = null;
        switch (deathInfo.deathBy) {
            case DeathInfo.DeathBy.Precipice: {
                messageText = "Death by precipice";
            }
            break;
            case DeathInfo.DeathBy.FallingTile: {
                messageText = "Died by crumbling ground";
            }
            break;
            case DeathInfo.DeathBy.SpringboardToNowhere: {
                messageText = "Killed by level design";
            }
            break;
            case DeathInfo.DeathBy.SupergoatImpossibleJump: {
                messageText = "Leap of Fate";
            }
            break;
            case DeathInfo.DeathBy.Lightning: {
                // Lightning text depends on the active tileset: "temple" and "blocktoy" replace
                // the default wording, and any other id keeps "Killed by lightning".
                string tilesetId = TilesetCatalog.singleton.activeTilesetId;
                Debug.Log("SetDeathInfo: Lightning stuff, tileid: " + tilesetId);

                messageText = "Killed by lightning";
                if (tilesetId == "temple") {
                    messageText = "Killed by spikes";
                }
                else if (tilesetId == "blocktoy") {
                    messageText = "Killed by crushing block";
                }
            }
            break;
            case DeathInfo.DeathBy.Boulder: {
                messageText = "Boulder Bashed";
            }
            break;
            case DeathInfo.DeathBy.Log: {
                messageText = "Leveled by Log";
            }
            break;
            case DeathInfo.DeathBy.Drowning: {
                messageText = "Death by drowning";
            }
            break;
            case DeathInfo.DeathBy.Starving: {
                messageText = "Starved to death";
            }
            break;
            default: {
                messageText = "R.I.P.";
            }
            break;
        }
        deathMessageLabel.text = messageText;
    }

    /// <summary>
    /// Adds one thousands separator. For example, 12045 gives thousands 12 and remainder 45,
    /// formatted "12,045". Larger values keep a single comma, so 1234567 gives "1234,567".
    /// </summary>
    private string GetFormattedScore() {
        int score = Score.singleton.score;
        if (score < 1000) {
            return score.ToString();
        }

        int thousands = score / 1000;
        int hundreds = score - (thousands * 1000); // should never be greater than 999
        return thousands + "," + hundreds.ToString("000");
    }
}
