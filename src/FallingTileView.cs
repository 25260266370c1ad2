using UnityEngine;

/// <summary>
/// Tile view that plays the fall. DoFall plays the sound when sfx is enabled in settings, spawns
/// fallVfx at the tile position plus positionOffset facing up, and makes each crumbleObjects piece
/// fall. OnReuse resets those pieces.
/// </summary>
public class FallingTileView : TileView {
    public AudioSource fallSfx;
    public GameObject fallVfx;
    public Vector3 positionOffset;

    public FallingTileCrumbleView[] crumbleObjects;

    public override void OnReuse () {
        base.OnReuse ();
        for(var n = 0; n < crumbleObjects.Length; n++) {
            crumbleObjects[n].OnReuse();
        }
    }

    public virtual void DoFall() {
        PlaySfx();
        PlayVfx();

        for(var n = 0; n < crumbleObjects.Length; n++) {
            crumbleObjects[n].DoFall();
        }
    }

    private void PlayVfx() {
        if(fallVfx != null) {
            Transform tx = this.transform;
            Object.Instantiate(fallVfx, tx.position + positionOffset, Quaternion.LookRotation(Vector3.up) );
        }
    }

    private void PlaySfx() {
        if(SettingsScreen.SfxEnabled && fallSfx != null) {
            fallSfx.Play();
        }
    }
}
