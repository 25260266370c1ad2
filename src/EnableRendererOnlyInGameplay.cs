/*
 * Each frame, shows the assigned renderer only during gameplay, and hides it once the post-death
 * UI state is reached.
 */
using UnityEngine;

public class EnableRendererOnlyInGameplay : MonoBehaviour
{
    public Renderer rendererToEnable;

    void Update()
    {
        if(rendererToEnable != null && AppStates.singleton != null)
        {
            rendererToEnable.enabled = AppStates.singleton.currentState == AppStates.State.Gameplay && GameController.singleton.currentState != GameController.State.DeadPostGameUI;
        }
    }

}
