using UnityEngine;

namespace DigitalRuby.FastLineRenderer
{
    /// <summary>
    /// Used to define a group of lines in the inspector
    /// </summary>
    [System.Serializable]
    public struct LineGroupList
    {
        /// <summary>
        /// Description - NOT saved at runtime
        /// </summary>
        [Tooltip("Description. Not saved when built.")]
        public string Description;

        /// <summary>
        /// Offset for all lines in this group
        /// </summary>
        [Tooltip("Offset for all lines in this group")]
        public Vector3 Offset;

        /// <summary>
        /// Line radius.
        /// </summary>
        [Tooltip("Line radius")]
        [Range(0.01f, 100.0f)]
        public float LineRadius;

        /// <summary>
        /// Line color
        /// </summary>
        [Tooltip("Line color")]
        public Color32 LineColor;

        /// <summary>
        /// Glow width multiplier
        /// </summary>
        [Tooltip("Glow width multiplier")]
        [Range(0.0f, 64.0f)]
        public float GlowWidthMultiplier;

        /// <summary>
        /// Glow intensity
        /// </summary>
        [Tooltip("Glow intensity")]
        [Range(0.0f, 4.0f)]
        public float GlowIntensity;

        /// <summary>
        /// Add a start cap
        /// </summary>
        [Tooltip("Whether to add a start cap")]
        public bool AddStartCap;

        /// <summary>
        /// Add an end cap
        /// </summary>
        [Tooltip("Whether to add an end cap")]
        public bool AddEndCap;

        /// <summary>
        /// Line join
        /// </summary>
        [Tooltip("Join type")]
        public FastLineRendererLineJoin LineJoin;

        /// <summary>
        /// Contiguous lines
        /// </summary>
        [Tooltip("Continuous. If true, line points append. If false, every two points is an individual line.")]
        public bool Continuous;

        /// <summary>
        /// Points
        /// </summary>
        [ReorderableList("List of points for the lines.")]
        public ReorderableList_Vector3 Points;

        /// <summary>
        /// Default group
        /// </summary>
        /// <returns>Default group</returns>
        public static LineGroupList Default()
        {
            // Fields not listed keep their defaults: Description is null, Offset is zero and
            // Points is unset. A GlowWidthMultiplier of 0 gives a default group no glow width.
            return new LineGroupList
            {
                LineRadius = 2.0f,
                LineColor = Color.green,
                GlowWidthMultiplier = 0.0f,
                GlowIntensity = 0.40f,
                AddStartCap = true,
                AddEndCap = true,
                LineJoin = FastLineRendererLineJoin.Round,
                Continuous = true
            };
        }
    }

    /// <summary>
    /// Line properties
    /// </summary>
    public class FastLineRendererProperties
    {
        /// <summary>
        /// Start point of line. At creation time, does not move even if velocity is not zero.
        /// </summary>
        public Vector3 Start;
        /// <summary>
        /// End point of line. At creation time, does not move even if velocity is not zero.
        /// </summary>
        public Vector3 End;
        /// <summary>
        /// Velocity
        /// </summary>
        public Vector3 Velocity;
        /// <summary>
        /// Radius of the line
        /// </summary>
        public float Radius = 4.0f;
        /// <summary>
        /// Color of the line
        /// </summary>
        public Color32 Color = UnityEngine.Color.white;
        /// <summary>
        /// Width multiplier for the glow
        /// </summary>
        public float GlowWidthMultiplier = 4.0f;
        /// <summary>
        /// Intensity multiplier for the glow
        /// </summary>
        public float GlowIntensityMultiplier = 0.5f;
        /// <summary>
        /// Lifetime of the line
        /// x = creation time, y = fade seconds, z = life time, w = angular velocity
        /// </summary>
        public Vector4 LifeTime = LifeTimeInfinite();
        /// <summary>
        /// Line join
        /// </summary>
        public FastLineRendererLineJoin LineJoin = FastLineRendererLineJoin.AdjustPosition;
        /// <summary>
        /// Line type
        /// </summary>
        public FastLineRendererLineSegmentType LineType = FastLineRendererLineSegmentType.Full;

        /// <summary>
        /// Creates a lifetime vector property that is infinite beginning now.
        /// </summary>
        /// <returns>Lifetime vector property with the creation time set to now.</returns>
        public static Vector4 LifeTimeInfinite()
        {
            // A 1e9-second lifetime (about 31 years) stands in for "infinite", and fade and
            // angular velocity start at 0. The creation time uses the level clock, so it is
            // relative to the current level load.
            return new Vector4(Time.timeSinceLevelLoad, 0.0f, 1000000000.0f, 0.0f);
        }

        /// <summary>
        /// Adds seconds to the creation time.
        /// Useful for when you want to offset a line to start later.
        /// </summary>
        /// <param name="seconds">Number of seconds to add to the creation time.</param>
        public void AddCreationTimeSeconds(float seconds)
        {
            // Only the start moves; LifeTime.z is unchanged, so the whole lifetime window shifts.
            // For example, x = 10 plus 2.5 seconds gives x = 12.5. A negative value makes the line
            // appear to have been created earlier.
            LifeTime.x += seconds;
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Copy of the properties</returns>
        public FastLineRendererProperties Clone()
        {
            // Every member is a struct or enum, so the copy shares no state with the source.
            // AngularVelocity writes LifeTime.w, which LifeTime has already carried over, so the
            // same value is stored again.
            return new FastLineRendererProperties
            {
                Start = Start,
                End = End,
                Radius = Radius,
                Color = Color,
                GlowWidthMultiplier = GlowWidthMultiplier,
                GlowIntensityMultiplier = GlowIntensityMultiplier,
                LifeTime = LifeTime,
                Velocity = Velocity,
                AngularVelocity = AngularVelocity,
                LineJoin = LineJoin,
                LineType = LineType
            };
        }

        /// <summary>
        /// Angular velocity - same as setting lifetime.w
        /// </summary>
        public float AngularVelocity
        {
            // Angular velocity is packed into the lifetime vector so that one Vector4 carries the
            // timing and the rotation together.
            get { return LifeTime.w; }
            set { LifeTime.w = value; }
        }

        /// <summary>
        /// Set the life time of these properties
        /// </summary>
        /// <param name="creationTime">Creation time. Use Time.timeSinceLevelLoad.</param>
        /// <param name="lifeTime">Number of seconds this line persists. 0 for infinite. 0 for permanent lines that are not used as second pass and never removed.</param>
        /// <param name="fadeSeconds">Number of seconds to fade in and out for. 0 for no fade. Fading is treated as a second pass and therefore not batched.</param>
        public void SetLifeTime(float creationTime, float lifeTime, float fadeSeconds)
        {
            // LifeTime.w is not touched, so an AngularVelocity set earlier survives this call.
            LifeTime.x = creationTime;
            LifeTime.y = fadeSeconds;
            LifeTime.z = lifeTime;
        }

        /// <summary>
        /// Set the life time of these properties with the creation time to now
        /// </summary>
        /// <param name="lifeTime">Number of seconds this line persists. 0 for infinite. 0 for permanent lines that are not used as second pass and never removed.</param>
        /// <param name="fadeSeconds">Number of seconds to fade in and out. 0 for no fade. Fading is treated as a second pass and therefore not batched.</param>
        public void SetLifeTime(float lifeTime, float fadeSeconds)
        {
            // The creation time uses the same level-relative clock as LifeTimeInfinite, so it
            // restarts at zero when a new level loads.
            LifeTime.x = Time.timeSinceLevelLoad;
            LifeTime.y = fadeSeconds;
            LifeTime.z = lifeTime;
        }

        /// <summary>
        /// Set the life time of these properties without a fade and the creation time to now
        /// </summary>
        /// <param name="lifeTime">Number of seconds this line persists. 0 for infinite. 0 for permanent lines that are not used as second pass and never removed.</param>
        public void SetLifeTime(float lifeTime)
        {
            // The fade is forced to 0; any fade set earlier is discarded, while LifeTime.w is
            // kept.
            LifeTime.x = Time.timeSinceLevelLoad;
            LifeTime.y = 0.0f;
            LifeTime.z = lifeTime;
        }
    }
}
