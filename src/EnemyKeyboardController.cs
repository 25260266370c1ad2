/*
 * Moves the sibling Character one diagonal step when a configured key is pressed, taking at most
 * one key per frame.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public class EnemyKeyboardController : MonoBehaviour
{
    Character myCharacter;

    public KeyCode upLeftKey = KeyCode.I;
    public KeyCode upRightKey = KeyCode.O;
    public KeyCode downLeftKey = KeyCode.K;
    public KeyCode downRightKey = KeyCode.L;

    void Awake()
    {
        myCharacter = GetComponent<Character>();
    }

    void Update()
    {
        // The else-if chain gives priority in the order up-left, up-right, down-left, down-right
        // when keys are pressed in the same frame.
        if (Input.GetKeyDown(upLeftKey))
        {
            myCharacter.MoveInDirection(Character.Direction.UpLeft);
        }
        else if (Input.GetKeyDown(upRightKey))
        {
            myCharacter.MoveInDirection(Character.Direction.UpRight);
        }
        else if (Input.GetKeyDown(downLeftKey))
        {
            myCharacter.MoveInDirection(Character.Direction.DownLeft);
        }
        else if (Input.GetKeyDown(downRightKey))
        {
            myCharacter.MoveInDirection(Character.Direction.DownRight);
        }
    }
}
