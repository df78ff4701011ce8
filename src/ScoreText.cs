using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD number. Set writes it into the Text beside it, at once or counting up or down to it.
/// </summary>
public class ScoreText : MonoBehaviour
{
    public float countDuration = 0.5f;

    private int shown;
    private int from;
    private int target;
    private float elapsed;

    public void Set(int value, bool animate = true)
    {
        target = value;
        if (!animate)
        {
            Show(value);
            elapsed = countDuration;
            return;
        }
        from = shown;
        elapsed = 0f;
    }

    void Update()
    {
        if (shown == target && elapsed >= countDuration)
        {
            return;
        }
        elapsed += Time.deltaTime;
        float progress = Mathf.Clamp01(elapsed / countDuration);
        Show(Mathf.RoundToInt(from + (target - from) * progress));
    }

    private void Show(int value)
    {
        shown = value;
        GetComponent<Text>().text = value.ToString();
    }
}
