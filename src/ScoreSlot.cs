using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A leaderboard row or high-score bar: image is the bar, whose width is a fraction of its parent.
/// </summary>
public class ScoreSlot : MonoBehaviour
{
    public Image image;
    public Text positionText;
    public Text nicknameText;
    public Text pointsText;

    public void SetColor(Color color)
    {
        image.color = color;
    }

    public void SetNicknameColor(Color color)
    {
        nicknameText.color = color;
    }

    public void SetPosition(int rank)
    {
        positionText.text = (rank + 1).ToString();
    }

    public void SetPoints(int score, string name)
    {
        nicknameText.text = name;
        SetHighScorePoints(score);
    }

    public void SetHighScorePoints(int score)
    {
        pointsText.text = GameManager.ScoreIntToPercent(score).ToString("F2") + "%";
    }

    public void SetWidth(float prop)
    {
        image.GetComponent<RectTransform>().anchorMax = new Vector2(Mathf.Min(prop, 1.0f), 1);
    }

    public void setHighscoreWidth(float prop)
    {
        SetWidth(prop);
    }
}
