/*
 * Lays out text labels around a wheel and spins the wheel sprite so it comes to rest on a chosen
 * slice. PopulateWheel must run first: it stores the slices, gives each an angle in proportion to
 * its SliceSize and builds one text mesh per slice under TextLayer. SpinWheel then works out, from
 * the current angle, how long to accelerate and cruise and which angle to stop near. Update
 * advances speed and angle each frame until the wheel is slow and close to that angle, or has
 * halted. ResetWheel returns the angle to zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Engine;
using UnityEngine;


public class SpinningWheel : MonoBehaviour
{
    public tk2dSprite WheelSprite;

    public GameObject TextLayer;

    public float SymbolDistance;

    public tk2dFont WheelTextFont;

    public float FontScale;

    public float FontLineSpacing;

    public bool IsSideways;

    public bool StartsBetweenSlices;
    public const float TwoPi = 6.28318548f;

    public int Direction;

    private const float Acceleration = 2.4f;

    private const float Deceleration = 0.64f;

    private const float MaxSpeed = 4f;

    private const float MinSpeed = 0.05f;

    private const float NearZero = 0.4f;

    private const float NearZeroDist = 0.4f;

    private List<SpinningWheelSlice> m_wheelSlices;

    private List<tk2dTextMesh> m_wheelText;

    /// <summary>
    /// Radians per unit of SliceSize: 2π divided by the summed size of all slices.
    /// </summary>
    private float m_wheelSliceRads;

    private bool m_isSpinning;

    private bool m_isSlowing;

    private float m_rotationInRadians;

    private float m_speed;

    private float m_elapsedTime;

    /// <summary>
    /// Elapsed seconds after which the wheel stops accelerating or cruising and starts to
    /// decelerate.
    /// </summary>
    private float m_whenToStopSpinning;

    /// <summary>
    /// Target angle, in the same [0, 2π) range as m_rotationInRadians, that Update must come near
    /// before it stops.
    /// </summary>
    private float m_endPos;

    public void PopulateWheel(List<SpinningWheelSlice> wheelSlices)
    {
        m_wheelSlices = wheelSlices;
        m_wheelText = new List<tk2dTextMesh>();
        float totalSize = 0f;
        foreach (SpinningWheelSlice slice in wheelSlices)
        {
            totalSize += (float)slice.SliceSize;
        }
        // With sizes 1, 1 and 2 the total is 4, so each size unit spans π/2 radians. A zero total
        // makes this infinite.
        m_wheelSliceRads = 6.28318548f / totalSize;
        float halfSliceRads = m_wheelSliceRads / 2f;
        // Starting at -1 centres slice 0 on angle 0; after slice i, sliceEnd holds the running
        // total minus one.
        double sliceEnd = -1.0;
        for (int i = 0; i < wheelSlices.Count; i++)
        {
            sliceEnd += wheelSlices[i].SliceSize;
            GameObject gameObject = new GameObject();
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.rotation = Quaternion.identity;
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            gameObject.AddComponent<tk2dTextMesh>();
            tk2dTextMesh textMesh = gameObject.GetComponent<tk2dTextMesh>();
            textMesh.font = WheelTextFont.data;
            textMesh.maxChars = 20;
            textMesh.scale = new Vector3(FontScale, FontScale, FontScale);
            textMesh.LineSpacing = FontLineSpacing;
            textMesh.anchor = TextAnchor.UpperCenter;
            gameObject.transform.parent = TextLayer.transform;
            gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            m_wheelText.Add(textMesh);
            float sliceSize = (float)wheelSlices[i].SliceSize;
            // Midpoint of the slice in size units times radians per unit. For sizes 1, 1 and 2
            // this gives 0, π/2 and 2.5 × π/2.
            float angle = ((float)sliceEnd - (sliceSize - 1f) / 2f) * m_wheelSliceRads;
            if (StartsBetweenSlices)
            {
                angle += halfSliceRads;
            }
            // Sine for x and cosine for y measure the angle clockwise from straight up, at
            // SymbolDistance from the centre.
            m_wheelText[i].transform.localPosition = new Vector3(SymbolDistance * Mathf.Sin(angle), SymbolDistance * Mathf.Cos(angle), -0.0001f);
            // Rotating by the negative angle, in degrees, turns each label so its top points away
            // from the centre.
            m_wheelText[i].transform.localRotation = Quaternion.AngleAxis((0f - angle) * 57.29578f, Vector3.forward);
            string text = wheelSlices[i].GetText();
            if (IsSideways)
            {
                // A line break goes between characters so the word reads top to bottom. The text
                // needs at least one character, because text[0] is read first.
                string sidewaysText = string.Empty;
                sidewaysText += text[0];
                for (int j = 1; j < text.Length; j++)
                {
                    sidewaysText += "\n";
                    sidewaysText += text[j];
                }
                m_wheelText[i].text = sidewaysText;
            }
            else
            {
                m_wheelText[i].text = text;
            }
            // TextColor holds four colon-separated 0–255 values, red:green:blue:alpha. For
            // example, 255:128:0:255 gives about (1, 0.5, 0, 1). Fewer than four parts, or a part
            // that is not a number, throws.
            string[] colorParts = wheelSlices[i].TextColor.Split(':');
            float red = float.Parse(colorParts[0], NumberFormatInfo.InvariantInfo);
            float green = float.Parse(colorParts[1], NumberFormatInfo.InvariantInfo);
            float blue = float.Parse(colorParts[2], NumberFormatInfo.InvariantInfo);
            float alpha = float.Parse(colorParts[3], NumberFormatInfo.InvariantInfo);
            m_wheelText[i].color = new Color(red / 255f, green / 255f, blue / 255f, alpha / 255f);
        }
    }

    /// <summary>
    /// Stops any spin and snaps the sprite back to angle zero; Direction and the slice layout stay
    /// as they are.
    /// </summary>
    public void ResetWheel()
    {
        m_isSpinning = false;
        m_elapsedTime = 0f;
        m_speed = 0f;
        m_rotationInRadians = 0f;
        WheelSprite.transform.localRotation = Quaternion.AngleAxis(m_rotationInRadians * 57.29578f, Vector3.forward);
    }

    public int GetWheelTextCount()
    {
        return m_wheelText.Count;
    }

    public tk2dTextMesh GetWheelTextMesh(int index)
    {
        return m_wheelText[index];
    }

    public bool IsWheelSpinning()
    {
        return m_isSpinning;
    }

    /// <summary>
    /// stopIndex must index m_wheelSlices, so PopulateWheel has to run first. m_speed is not reset,
    /// so a call made during a spin carries on from the current speed.
    /// </summary>
    public void SpinWheel(int stopIndex)
    {
        m_whenToStopSpinning = CalculateWhenToStopSpinning(m_rotationInRadians, stopIndex, Direction);
        m_endPos = CalculateWhereToStopSpinning(m_rotationInRadians, stopIndex);
        m_elapsedTime = 0f;
        m_isSpinning = true;
    }

    private float CalculateWhenToStopSpinning(float currentRotationInRadians, int endIndex, int direction)
    {
        double slicesBefore = 0.0;
        for (int i = 0; i < endIndex; i++)
        {
            slicesBefore += m_wheelSlices[i].SliceSize;
        }
        float sliceSize = (float)m_wheelSlices[endIndex].SliceSize;
        float sliceCenter = ((float)slicesBefore + sliceSize / 2f) * m_wheelSliceRads;
        float offset = 6.28318548f - sliceCenter;
        if (!StartsBetweenSlices)
        {
            offset += m_wheelSliceRads / 2f;
        }
        // This is the distance to turn for Direction 1, which lowers the angle each frame.
        float distance = NormalizeRadians(offset + currentRotationInRadians);
        if (direction == -1)
        {
            // Direction -1 raises the angle, so the distance is measured the other way round the
            // wheel: the offset minus the current angle, wrapped into one turn.
            sliceCenter = ((float)slicesBefore + 1f + sliceSize / 2f) * m_wheelSliceRads;
            offset = sliceCenter;
            if (!StartsBetweenSlices)
            {
                offset += m_wheelSliceRads / 2f;
            }
            distance = NormalizeRadians(offset + (6.28318548f - currentRotationInRadians));
        }
        // 3.3333333 is MaxSpeed² / (2 × Acceleration), the radians covered speeding up from rest.
        // 12.5 is MaxSpeed² / (2 × Deceleration), the radians covered slowing to rest. Whole turns
        // are added until some cruise distance remains; a distance of 1 needs three turns,
        // reaching about 19.85.
        while (distance - 3.3333333f - 12.5f <= 0f)
        {
            distance += 6.28318548f;
        }
        float cruiseDistance = distance - 3.3333333f - 12.5f;
        float cruiseTime = cruiseDistance / MaxSpeed;
        // 1.6666666 is MaxSpeed / Acceleration, the seconds needed to reach full speed. With 19.85
        // radians, the cruise is 4.02 / 4 ≈ 1.0 s, so this returns about 2.67 s.
        return cruiseTime + 1.6666666f;
    }

    private float CalculateWhereToStopSpinning(float currentRotationInRadians, int endIndex)
    {
        double slicesBefore = 0.0;
        for (int i = 0; i < endIndex; i++)
        {
            slicesBefore += m_wheelSlices[i].SliceSize;
        }
        float sliceSize = (float)m_wheelSlices[endIndex].SliceSize;
        float sliceCenter = ((float)slicesBefore + sliceSize / 2f) * m_wheelSliceRads;
        // The slice centre matches the timing calculation for Direction 1, shifted half a unit
        // unless StartsBetweenSlices.
        if (!StartsBetweenSlices)
        {
            sliceCenter += m_wheelSliceRads / 2f;
        }
        return sliceCenter;
    }

    private void Update()
    {
        if (!m_isSpinning)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        m_elapsedTime += deltaTime;
        // Speed stays non-negative; the sign of Direction alone decides which way the angle moves.
        m_speed = CalculateRotationOffset(m_whenToStopSpinning, m_speed);
        m_rotationInRadians = NormalizeRadians(m_rotationInRadians - m_speed * (float)Direction * deltaTime);
        WheelSprite.transform.localRotation = Quaternion.AngleAxis(m_rotationInRadians * 57.29578f, Vector3.forward);
        bool timeUp = m_whenToStopSpinning - m_elapsedTime <= 0f;
        // The spin ends once deceleration has begun, speed is below NearZero and the angle is
        // within NearZeroDist of m_endPos.
        if (timeUp && m_speed < NearZero && Mathf.Abs(m_endPos - m_rotationInRadians) <= NearZeroDist)
        {
            m_isSpinning = false;
        }
        // Deceleration keeps running until speed is clamped to zero, which also ends the spin when
        // the angle has passed m_endPos.
        if (Mathf.Approximately(m_speed, 0f))
        {
            m_isSpinning = false;
        }
    }

    private float CalculateRotationOffset(float whenToStopSpinning, float speed)
    {
        // Going from 0 to MaxSpeed takes 4 / 2.4 ≈ 1.67 s of frames; slowing from MaxSpeed to 0
        // takes 4 / 0.64 = 6.25 s.
        bool shouldSlow = whenToStopSpinning - m_elapsedTime <= 0f;
        if (shouldSlow)
        {
            speed -= Deceleration * Time.deltaTime;
        }
        else
        {
            speed += Acceleration * Time.deltaTime;
        }
        // Clamps speed to the range 0 to MaxSpeed.
        if (speed < 0f)
        {
            speed = 0f;
        }
        else if (speed > MaxSpeed)
        {
            speed = MaxSpeed;
        }
        return speed;
    }

    /// <summary>
    /// Maps any angle into [0, 2π) by adding or removing whole turns. For example, -1 becomes about
    /// 5.28 and 7 becomes about 0.72.
    /// </summary>
    private float NormalizeRadians(float rads)
    {
        if (rads < 0f)
        {
            while (rads < 0f)
            {
                rads += 6.28318548f;
            }
        }
        else if (rads > 0f)
        {
            while (rads >= 6.28318548f)
            {
                rads -= 6.28318548f;
            }
        }
        return rads;
    }
}
