/*
 * Sweeps a hue through the colour wheel once every cycleTime seconds at full saturation and value,
 * converts it to RGB each frame, and stores it with alpha 0.7 in the static currentColor that the
 * light chains read.
 */
using UnityEngine;

public class cs_lightChain_cc : MonoBehaviour
{
    private const float s = 1f;
    private const float v = 1f;
    public float cycleTime;
    [HideInInspector]
    public static Color currentColor;
    private float timer;
    private float h;

    private void Start()
    {
        this.timer = 0.0f;
        this.h = 0.0f;
    }

    private void Update()
    {
        this.timer += Time.deltaTime;
        if (this.timer > this.cycleTime)
        {
            this.timer -= this.cycleTime;
        }
        else
        {
            // h is in degrees here and becomes a position within a 60-degree sector after the
            // division.
            this.h = 360f / this.cycleTime * this.timer;
        }
        this.h /= 60f;
        // The sector, 0 to 5, picks which channel rises or falls. At a quarter of cycleTime h is
        // 90, then 1.5, so the sector is 1, the fraction is 0.5 and the colour is (0.5, 1, 0).
        int hueSector = (int) Mathf.Floor(this.h);
        float hueFraction = this.h - (float) hueSector;
        float low = 0.0f;
        // With saturation and value fixed at 1, low is always 0 and falling and rising run between
        // 0 and 1.
        float falling = (float) (1.0 * (1.0 - 1.0 * hueFraction));
        float rising = (float) (1.0 * (1.0 - 1.0 * (1.0 - hueFraction)));
        Color color;
        switch (hueSector)
        {
            case 0:
                color = new Color(1f, rising, low);
                break;
            case 1:
                color = new Color(falling, 1f, low);
                break;
            case 2:
                color = new Color(low, 1f, rising);
                break;
            case 3:
                color = new Color(low, falling, 1f);
                break;
            case 4:
                color = new Color(rising, low, 1f);
                break;
            default:
                color = new Color(1f, low, falling);
                break;
        }
        cs_lightChain_cc.currentColor.r = color.r;
        cs_lightChain_cc.currentColor.g = color.g;
        cs_lightChain_cc.currentColor.b = color.b;
        cs_lightChain_cc.currentColor.a = 0.7f;
    }
}
