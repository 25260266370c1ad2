/*
 * Runs the free-gift screen as a timed state machine. Reset enters Entering, Update moves on by
 * elapsed time through the chest drop and the opening, and the public handlers for the chest,
 * back, play and popup buttons drive the other transitions. Every change goes through SetState,
 * which runs the entry work for the new state and then zeroes stateElapsedTime, so each duration
 * is measured from the moment its state began. The coin meter built in Awake is shared: the
 * Entering step loads the stored total into it, and the chest receives it in Opening. Exiting ends
 * in Done, which deactivates the object and so stops Update until the next Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class FreeGiftScreen : MonoBehaviour
{
    /// <summary>
    /// Update advances Entering, DroppingChest, Opening and the two exit states by time alone,
    /// while WaitingForTap, OpenWaiting and NotificationsPopup wait for input.
    /// </summary>
    private enum State
    {
        Entering,
        DroppingChest,
        WaitingForTap,
        Opening,
        OpenWaiting,
        NotificationsPopup,
        BackingOut,
        Exiting,
        Done
    }

    public event Action OnBackPressed;

    public event Action OnPlayPressed;

    public Canvas foregroundUIRoot;
    public Animator topGroup;
    public Animator bottomGroup;
    public Button backButton;
    public Button playButton;
    public GameObject coinRewardGroup;
    public Text coinRewardLabel;
    public Text freeGiftTimeLabel;

    public FreeGiftChest chest;
    public Button chestButton;
    public FlareReset flareGroup;

    public NotificationsPopup notificationsPopupPrefab;

    public UICoinMeter coinMeterPrefab;
    public AudioClip chestDropSfx;
    public AudioClip chestOpenSfx;

    /// <summary>
    /// SetState(Entering) writes to this, so it must exist before the first Reset. If the object is
    /// still inactive, the SetActive(true) call in that step runs Awake before the coins are set.
    /// </summary>
    private HudCoins coinsTotal;

    /// <summary>
    /// These are seconds per timed state. With the defaults the chest starts dropping 0.7 s after
    /// Reset and becomes tappable 0.8 s later, at 1.5 s.
    /// </summary>
    public float enterScreenDuration = 0.7f;
    public float chestDropDuration = 0.8f;
    public float chestOpenDuration = 2.0f;
    public float exitScreenDuration = 0.7f;

    private State currentState;
    private float stateElapsedTime;

    private NotificationsPopup notificationsPopup;

    /// <summary>
    /// Restarts the sequence from Entering, whatever state the screen was left in.
    /// </summary>
    public void Reset()
    {
        SetState(State.Entering);
    }

    /// <summary>
    /// The entry actions for newState run first and the state is recorded last, so inside the
    /// branches currentState still holds the state being left, which the popup check relies on.
    /// </summary>
    private void SetState(State newState)
    {
        // if we're leaving the notifications popup state, make sure it's closed
        if (currentState == State.NotificationsPopup)
        {
            // This also runs when NotificationsPopup is entered again; the popup is hidden here
            // and then shown again by that branch.
            notificationsPopup.Hide();
        }

        if (newState == State.Entering)
        {
            gameObject.SetActive(true);
            topGroup.gameObject.SetActive(false);
            bottomGroup.gameObject.SetActive(false);
            coinRewardGroup.SetActive(false);
            chest.gameObject.SetActive(false);
            chestButton.interactable = false;
            flareGroup.Reset();
            // The stored total is shown before the Opening step adds the reward.
            coinsTotal.SetCoins(Score.singleton.coins, false);
        }
        else if (newState == State.DroppingChest)
        {
            chest.gameObject.SetActive(true);
            chest.Drop();
            flareGroup.FadeIn();
            if (SettingsScreen.SfxEnabled && chestDropSfx != null)
            {
                AudioSource.PlayClipAtPoint(chestDropSfx, Vector3.zero);
            }
        }
        else if (newState == State.WaitingForTap)
        {
            // From here Update also polls the hardware back key.
            chestButton.interactable = true;
            backButton.interactable = true;
        }
        else if (newState == State.Opening)
        {
            topGroup.Play("out");
            backButton.interactable = false;
            chestButton.interactable = false;
            if (SettingsScreen.SfxEnabled && chestOpenSfx != null)
            {
                AudioSource.PlayClipAtPoint(chestOpenSfx, Vector3.zero);
            }
            
			// LOGIC:
            // 1. Decide what the actual reward will be.
            int reward = FreeGiftController.GetReward();
            
			// 2. Reward the player right away, so that if the user chooses to quit early and relaunch the app,
			//    (or if the app is killed,) the reward isn't lost.
			Score.singleton.AddCoins(reward);
               
			// 3. Open the chest, passing back in the reward to be counted toward the counter off screen.
           	chest.Open(reward, coinsTotal);

            // NOTE: The reward can vary if the player has the "golden goat" item.
            Dictionary<string, object> parameters;
			// The doubling changes only the local value used for the label and the tracked
			// coinReward. AddCoins and chest.Open were already called with the value from
			// GetReward, so a base of 50 with the item shows and reports 100.
			if (ItemCatalog.singleton.HasGoldenGoat())
			{
				reward *= 2;
			}

			coinRewardLabel.text = reward.ToString();
            parameters = new Dictionary<string, object>
			{
				{ "coinReward", reward }
			};
			OurTracking.SendEvent("freegift_opened", parameters);

            // This runs after the reward is granted and before OpenWaiting reads the remaining
            // time for its label.
            FreeGiftController.ScheduleNext();
        }
        else if (newState == State.OpenWaiting)
        {
            bottomGroup.gameObject.SetActive(true);
            bottomGroup.Play("in");
            playButton.interactable = true;
            coinRewardGroup.SetActive(true);
            // Only players registered for local notifications see the countdown label; for others
            // it is hidden.
            if(LocalNotificationController.IsRegistered())
            {
                freeGiftTimeLabel.gameObject.SetActive(true);
                freeGiftTimeLabel.text = FreeGiftController.GetRemainingTimeString();
            }
            else
            {
                freeGiftTimeLabel.gameObject.SetActive(false);
            }
        }
        else if (newState == State.NotificationsPopup)
        {
            bottomGroup.Play("out");
            playButton.interactable = false;
            // The popup is created on first use and reused afterward. Subscribing only at creation
            // keeps each handler attached once, and OnDestroy detaches them.
            if (notificationsPopup == null)
            {
                notificationsPopup = Instantiate(notificationsPopupPrefab) as NotificationsPopup;
                notificationsPopup.OnYes += HandleNotificationPopupYes;
                notificationsPopup.OnNo += HandleNotificationPopupNo;
            }
            notificationsPopup.SetTimeSpan(FreeGiftController.GetLastTimeSpan());
            notificationsPopup.Show();
        }
        else if (newState == State.BackingOut || newState == State.Exiting)
        {
            // Both exit paths share the outro animations and disable all three buttons, so no
            // second transition can start during the exit. Back also sends a tracking event, and
            // each path raises its own event.
            topGroup.Play("out");
            bottomGroup.Play("out");
            flareGroup.FadeOut();
            backButton.interactable = false;
            playButton.interactable = false;
            chestButton.interactable = false;

            if (newState == State.BackingOut)
            {
                OurTracking.SendEvent("freegift_backpressed");

                // Listeners are notified when the outro starts, not when it ends; Done follows
                // exitScreenDuration later.
                if (OnBackPressed != null)
                {
                    OnBackPressed();
                }
            }
            else
            {
                if (OnPlayPressed != null)
                {
                    OnPlayPressed();
                }
            }
        }
        else if (newState == State.Done)
        {
            // Deactivating stops Update, so the screen stays in Done until Reset is called again.
            flareGroup.Reset();
            gameObject.SetActive(false);
        }

        currentState = newState;
        // This is zeroed on every transition, including a repeat of the current state.
        stateElapsedTime = 0f;
    }

    private void Update()
    {
        // Scaled deltaTime is used, so every duration stretches or pauses with Time.timeScale.
        stateElapsedTime += Time.deltaTime;

        // Only one branch runs per frame, so at most one transition happens each frame.
        if (currentState == State.Entering && stateElapsedTime >= enterScreenDuration)
        {
            SetState(State.DroppingChest);
        }
        else if (currentState == State.DroppingChest && stateElapsedTime >= chestDropDuration)
        {
            SetState(State.WaitingForTap);
        }
        else if (currentState == State.WaitingForTap && AndroidUtil.BackPressed())
        {
            HandleBackPressed();
        }
        else if (currentState == State.Opening && stateElapsedTime >= chestOpenDuration)
        {
            SetState(State.OpenWaiting);
        }
        else if (currentState == State.OpenWaiting && AndroidUtil.BackPressed())
        {
            // rather than back out here, we play the game since there's a chance
            // the notifications screen will pop up and the user could tap the "no"
            // button and back out that way.
            HandlePlayPressed();
        }
        else if (currentState == State.NotificationsPopup && AndroidUtil.BackPressed())
        {
            // The hardware back key in the popup counts as declining; null is passed because the
            // handler ignores its argument.
            HandleNotificationPopupNo(null);
        }
        else if (currentState == State.BackingOut || currentState == State.Exiting)
        {
            // Both exit paths wait here for exitScreenDuration, then finish in Done.
            if (stateElapsedTime >= exitScreenDuration)
            {
                SetState(State.Done);
            }
        }
    }

    public void HandleChestPressed()
    {
        // Taps outside WaitingForTap are ignored, so a second tap during Opening cannot grant the
        // reward twice.
        if (currentState == State.WaitingForTap)
        {
            SetState(State.Opening);
        }
    }

    public void HandleBackPressed()
    {
        // Unlike HandleChestPressed this does not check the state; the back key in Update reaches
        // it only from WaitingForTap.
        SetState(State.BackingOut);
    }

    public void HandlePlayPressed()
    {
        // show the notifications popup if we're able. If the user is
        // not registered for local notifications, and if we haven't
        // already sent them 2 (i.e., initial and last) notifications for the
        // free gift...
        if(!LocalNotificationController.IsRegistered() && FreeGiftController.GetGiftCount() > 1)
        {
            SetState(State.NotificationsPopup);
        }
        else
        {
            SetState(State.Exiting);
        }
    }

    public void HandleNotificationPopupYes(YesNoPopup popup)
    {
        // Registration is requested before leaving, and the transition out of NotificationsPopup
        // then hides the popup.
        LocalNotificationController.Register();
        bottomGroup.gameObject.SetActive(false); // so AndroidUtil doesn't catch back and call HandleNotificationPopupNo
        SetState(State.Exiting);
    }

    public void HandleNotificationPopupNo(YesNoPopup popup)
    {
        bottomGroup.gameObject.SetActive(false); // so AndroidUtil doesn't catch back and call HandleNotificationPopupNo again.
        SetState(State.Exiting);
    }

    private void Awake()
    {
        InitCoinMeter();
    }

    private void InitCoinMeter()
    {
        // Only the meter's label is moved under foregroundUIRoot; passing false keeps its local
        // position and rotation, and its scale is then reset to one.
        var coinMeterInstance = Instantiate(coinMeterPrefab) as UICoinMeter;
        coinMeterInstance.label.transform.SetParent(foregroundUIRoot.transform, false);
        coinMeterInstance.label.transform.localScale = Vector3.one;
        coinsTotal = coinMeterInstance.label.GetComponent<HudCoins>();
    }

    void OnDestroy()
    {
        // The popup exists only if the NotificationsPopup state was ever entered.
        if (notificationsPopup != null)
        {
            notificationsPopup.OnYes -= HandleNotificationPopupYes;
            notificationsPopup.OnNo -= HandleNotificationPopupNo;
        }
    }
}
