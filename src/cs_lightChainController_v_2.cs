/*
 * Hangs lightsCount SingleLight copies below this object over length and fires each light's glow,
 * lights and shine bursts once per cycle at staggered times. Start builds, orders, times and
 * spaces the lights. Update advances one shared timer, tints every light with the colour
 * cs_lightChain_cc publishes and clears the fired flags when a cycle ends.
 */
using UnityEngine;

public class cs_lightChainController_v_2 : MonoBehaviour
{
    public float cycleTime;
    public int lightsCount;
    public float length;
    public SingleLight _light;
    private SingleLight[] _child;
    private float[] glowTime;
    private float[] lightsTime;
    private float[] shineTime;
    private bool[] glowBurst;
    private bool[] lightsBurst;
    private bool[] shineBurst;
    private float timer;
    private Transform _t;

    private void Start()
    {
        this._t = this.transform;
        int index = 0;
        this.timer = 0.0f;
        this._child = new SingleLight[this.lightsCount];
        this.glowTime = new float[this.lightsCount];
        this.lightsTime = new float[this.lightsCount];
        this.shineTime = new float[this.lightsCount];
        this.glowBurst = new bool[this.lightsCount];
        this.lightsBurst = new bool[this.lightsCount];
        this.shineBurst = new bool[this.lightsCount];
        for (index = 0; index < this.lightsCount; ++index)
        {
            this._child[index] = (SingleLight) Object.Instantiate((Object) this._light);
            this._child[index]._t.position = this._t.position;
            this._child[index]._t.parent = this._t;
        }
        // Only the last light is moved, length below the origin, so lightsCount must be at least
        // one.
        Vector3 position = this._t.position;
        position.y = position.y - this.length;
        this._child[this._child.Length - 1]._t.position = position;
        // Bubble sort by ascending y. With a positive length the lowered light moves to index 0,
        // so index 0 is the bottom light and the last light sits at this object's position.
        for (index = 0; index < this._child.Length; ++index)
        {
            for (int left = 0; left < this._child.Length - index - 1; ++left)
            {
                if (this._child[left]._t.position.y > this._child[left + 1]._t.position.y)
                {
                    SingleLight leftLight = this._child[left];
                    this._child[left] = this._child[left + 1];
                    this._child[left + 1] = leftLight;
                }
            }
        }
        for (index = 0; index < this._child.Length; ++index)
        {
            // Mathf.Repeat wraps each time into [0, cycleTime). For n=4 and cycleTime=2 the raw
            // glow times 2, 1, 0 and 1 become 0, 1, 0 and 1; lights and shine follow 0.05 and 0.1
            // s later.
            this.glowTime[index] = Mathf.Repeat(this.cycleTime / (float) this._child.Length * Mathf.Abs((float) (this._child.Length / 2 - index)) * 2f, this.cycleTime);
            this.lightsTime[index] = Mathf.Repeat(this.cycleTime / (float) this._child.Length * Mathf.Abs((float) (this._child.Length / 2 - index)) * 2f + 0.05f, this.cycleTime);
            this.shineTime[index] = Mathf.Repeat(this.cycleTime / (float) this._child.Length * Mathf.Abs((float) (this._child.Length / 2 - index)) * 2f + 0.1f, this.cycleTime);
            this.glowBurst[index] = false;
            this.lightsBurst[index] = false;
            this.shineBurst[index] = false;
        }
        // Respaces upward from the bottom light with a step of span/n + span/n²; for n=4 and a
        // length of 10 the offsets from this object are -10, -6.875, -3.75 and -0.625.
        float firstY = this._child[0]._t.position.y;
        float lastY = this._child[this._child.Length - 1]._t.position.y;
        for (index = 0; index < this._child.Length; ++index)
        {
            position = this._child[index]._t.position;
            position.y = firstY + (lastY - firstY) / (float) this._child.Length * (float) index + (lastY - firstY) / Mathf.Pow((float) this._child.Length, 2f) * (float) index;
            this._child[index]._t.position = position;
        }
    }

    private void Update()
    {
        // A burst time of 0 fires on the first frame of each cycle, because the wrapped timer is
        // never negative.
        this.timer += Time.deltaTime;
        for (int index = 0; index < this._child.Length; ++index)
        {
            this._child[index].SetColor(cs_lightChain_cc.currentColor);
            if (this.timer >= this.glowTime[index] && !this.glowBurst[index])
            {
                this._child[index].EmitGlow();
                this.glowBurst[index] = true;
            }
            if (this.timer >= this.lightsTime[index] && !this.lightsBurst[index])
            {
                this._child[index].EmitLights();
                this.lightsBurst[index] = true;
            }
            if (this.timer >= this.shineTime[index] && !this.shineBurst[index])
            {
                this._child[index].EmitShine();
                this.shineBurst[index] = true;
            }
        }
        // Past cycleTime the timer wraps but keeps its overshoot, and all flags clear.
        if (this.timer <= this.cycleTime)
            return;
        this.timer -= this.cycleTime;
        for (int index = 0; index < this._child.Length; ++index)
        {
            this.glowBurst[index] = false;
            this.lightsBurst[index] = false;
            this.shineBurst[index] = false;
        }
    }
}
