/*
 * Board piece that glides toward its moveTo target every frame; when clicked on a human player's
 * turn after the dice roll, it asks the board controller to move it, and in online games it also
 * sends the move.
 */
using UnityEngine;

public class Token : MonoBehaviour
{
    public GameObject obj;
    public int myTurn;
    public int myPos;
    public int myGlobalPos;
    public bool isDead = true;
    public bool isWon;
    public bool canMove;
    public Vector3 moveTo;
    public float elpasedTime;
    public int ID;
    public bool isKilling;
    public Vector3 originalScale;

    void Start()
    {

    }

    void Update()
    {
        if (isKilling)
        {
            if (moveTo != transform.position)
            {
                // A killing move uses a 0.12 second scale instead of 0.3, so the accumulated
                // interpolation factor reaches 1 sooner.
                elpasedTime += Time.deltaTime / 0.12f;
                transform.position = Vector3.Lerp(transform.position, moveTo, elpasedTime);
            }
            else
            {
                // Reset at the target so the next move eases from zero.
                elpasedTime = 0;
            }
        }
        else
        {
            if (moveTo != transform.position)
            {
                elpasedTime += Time.deltaTime / 0.3f;
                transform.position = Vector3.Lerp(transform.position, moveTo, elpasedTime);
            }
            else
            {
                elpasedTime = 0;
            }
        }
    }

    void OnMouseDown()
    {
        // Moving Condition
        if (GameManager.isOnline)
        {
            // Online, clicks work only on the local player's turn.
            if (BoardController.currentTurn != GameManager.myTurn)
                return;
        }

        if (canMove && BoardController.currentState == BoardController.gameState.DiceRolled && !BoardController.playerList[BoardController.currentTurn].isComputerPlayer)
        {
            BoardController.shouldSendOnlineData = true;
            BoardController.instance.MoveToken(gameObject);
            if (GameManager.isOnline)
            {
                // Sends the token ID, current turn and room name after the local move starts.
                MultiplayerHandler.instance.SendToken(ID, BoardController.currentTurn, GameManager.rommName);
            }
        }
    }
}
