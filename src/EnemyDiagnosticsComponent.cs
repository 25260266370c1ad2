/*
 * Draws the sibling Enemy's direction, Character state and Character tick count in the top-left
 * corner each GUI pass.
 */
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class EnemyDiagnosticsComponent : MonoBehaviour
{
    Enemy myEnemy;

    void Start()
    {
        myEnemy = GetComponent<Enemy>();
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 200, 20), "direction = " + myEnemy.currentDirection);
        GUI.Label(new Rect(0, 20, 200, 20), "state = " + myEnemy.currentState);
        GUI.Label(new Rect(0, 40, 200, 20), "elapsed ticks = " + myEnemy.elapsedStateFixedUpdates);
    }
}
