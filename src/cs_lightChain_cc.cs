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
        if ((double) this.timer > (double) this.cycleTime)
        {
            this.timer -= this.cycleTime;
        }
        else
        {
            this.h = 360f / this.cycleTime * this.timer;
        }
        this.h /= 60f;
        int num1 = (int) Mathf.Floor(this.h);
        float num2 = this.h - (float) num1;
        float num3 = 0.0f;
        float num4 = (float) (1.0 * (1.0 - 1.0 * (double) num2));
        float num5 = (float) (1.0 * (1.0 - 1.0 * (1.0 - (double) num2)));
        Color color;
        switch (num1)
        {
            case 0:
                color = new Color(1f, num5, num3);
                break;
            case 1:
                color = new Color(num4, 1f, num3);
                break;
            case 2:
                color = new Color(num3, 1f, num5);
                break;
            case 3:
                color = new Color(num3, num4, 1f);
                break;
            case 4:
                color = new Color(num5, num3, 1f);
                break;
            default:
                color = new Color(1f, num3, num4);
                break;
        }
        cs_lightChain_cc.currentColor.r = color.r;
        cs_lightChain_cc.currentColor.g = color.g;
        cs_lightChain_cc.currentColor.b = color.b;
        cs_lightChain_cc.currentColor.a = 0.7f;
    }
}
