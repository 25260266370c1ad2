/*
 * Animates one crumbling piece of a falling tile. DoFall swaps its material and enables
 * FixedUpdate. After delayEnableFallPhysics seconds, FixedUpdate releases the rigidbody with a
 * random spin, and after disableAfterTime seconds it deactivates the object. OnReuse puts the
 * piece back at the local position recorded on the first Init, makes the body kinematic again and
 * reactivates the object.
 */
using UnityEngine;

public class FallingTileCrumbleView : MonoBehaviour {
    public SwapMaterial swapMaterial;

    private bool falling = false;
    private float fallElapsedTime;

    private Vector3 initialPosition;
    private bool hasInitialized = false;

    public float delayEnableFallPhysics = .18f;
    public float disableAfterTime = 2.0f;

    private Rigidbody myRigidbody;

    public void DoFall() {
        swapMaterial.DoSwap();
        this.falling = true;
        this.enabled = true;
    }

    void FixedUpdate() {
        if(falling) {
            this.fallElapsedTime += Time.fixedDeltaTime;

            // The isKinematic check makes the torque a one-time kick, because the body stays
            // non-kinematic afterwards.
            if(myRigidbody.isKinematic && fallElapsedTime >= delayEnableFallPhysics) {
                myRigidbody.isKinematic = false;
                myRigidbody.AddTorque(new Vector3(Random.value, Random.value, Random.value) * 50);
            }
            if(fallElapsedTime >= disableAfterTime) {
                this.gameObject.SetActive(false);
            }
        }
    }

    public void OnReuse() {
        this.Init();

        swapMaterial.OnReuse();
        this.falling = false;
        this.enabled = false;

        this.fallElapsedTime = 0;

        Transform tx = this.transform;
        tx.localPosition = initialPosition;
        tx.localRotation = Quaternion.identity;

        if(myRigidbody != null) {
            myRigidbody.isKinematic = true;
        }

        this.gameObject.SetActive(true);
    }

    public void Awake() {
        this.Init();
        myRigidbody = this.rigidbody;
    }

    void Init() {
        if(!hasInitialized) {
            initialPosition = transform.localPosition;
            hasInitialized = true;
        }
        // Disabling the component keeps FixedUpdate from running until DoFall enables it.
        this.enabled = false;
    }
}
