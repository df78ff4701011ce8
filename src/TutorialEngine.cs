using UnityEngine;

/// <summary>
/// Shows the first drag of a game: its finger moves from the character to the enemy, over and
/// over, until the player has dragged once. Animated here rather than with LeanTween, since a
/// running tween blocks all input.
/// </summary>
public class TutorialEngine : MonoBehaviour
{
    public GameObject finger;
    public bool isDragTutorialCompleted;
    public float dragDuration = 1.5f;

    private Board board;
    private float elapsed;

    public void startTutorial()
    {
        board = Game.Instance().getBoard();
        // The tutorial belongs to its board and goes with it on a restart.
        transform.SetParent(board.transform);
        elapsed = 0f;
        finger.SetActive(!isDragTutorialCompleted);
    }

    public void HideFinger()
    {
        finger.SetActive(false);
    }

    void Update()
    {
        if (isDragTutorialCompleted || board == null)
        {
            return;
        }

        elapsed += Time.deltaTime;
        float progress = (elapsed % dragDuration) / dragDuration;
        Vector3 source = board.getTutorialSource().transform.position;
        Vector3 target = board.getTutorialTarget().transform.position;
        finger.transform.position = source + (target - source) * progress + new Vector3(0f, 0f, -1f);
    }
}
