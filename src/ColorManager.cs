using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands each player a colour no other player uses, while there are free ones.
/// </summary>
public class ColorManager : MonoBehaviour
{
    public static ColorManager instance;

    public List<Color> colors = new List<Color>()
    {
        new Color(0.91f, 0.30f, 0.24f), new Color(0.20f, 0.60f, 0.86f), new Color(0.18f, 0.80f, 0.44f),
        new Color(0.95f, 0.77f, 0.06f), new Color(0.61f, 0.35f, 0.71f), new Color(0.90f, 0.49f, 0.13f),
        new Color(0.10f, 0.74f, 0.61f), new Color(0.93f, 0.44f, 0.64f), new Color(0.20f, 0.29f, 0.37f),
        new Color(0.55f, 0.76f, 0.29f), new Color(0.47f, 0.33f, 0.28f), new Color(0.00f, 0.59f, 0.53f),
        new Color(0.40f, 0.23f, 0.72f), new Color(1.00f, 0.60f, 0.00f), new Color(0.80f, 0.86f, 0.22f),
        new Color(0.01f, 0.66f, 0.96f), new Color(0.96f, 0.26f, 0.21f), new Color(0.38f, 0.49f, 0.55f),
        new Color(0.99f, 0.85f, 0.21f), new Color(0.25f, 0.32f, 0.71f)
    };

    List<Color> usedColors = new List<Color>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A random free colour; once all are in use, any of them.
    /// </summary>
    public Color GetColor()
    {
        List<Color> freeColors = colors.FindAll(c => !usedColors.Contains(c));
        if (freeColors.Count == 0)
        {
            freeColors = colors;
        }
        Color color = freeColors[Random.Range(0, freeColors.Count)];
        usedColors.Add(color);
        return color;
    }

    public void ReleaseColor(Color c)
    {
        usedColors.Remove(c);
    }
}
