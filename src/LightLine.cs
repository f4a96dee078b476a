/*
 * Lays out light pairs evenly along the polyline through Points and scrolls a repeating on/off
 * Pattern across them. Start waits Delay seconds, then places one inactive and one active prefab
 * instance at each spaced position under a "Pairs" child. Update shifts the pattern offset Speed
 * times per second, and the sign of Speed sets the direction. Start and the selection gizmos both
 * use GetSpacedPoints, so the editor preview matches where lights spawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightLine : MonoBehaviour
{
    /// <summary>
    /// Shows one of its two objects at a time. It toggles the MeshRenderer when there is one, so
    /// the object stays active, and otherwise calls SetActive on the whole GameObject.
    /// </summary>
    private class LightPair
    {
        public LightPair( GameObject inactive, GameObject active )
        {
            InactiveRenderer = inactive.GetComponent<MeshRenderer>();
            ActiveRenderer = active.GetComponent<MeshRenderer>();
            InactiveGO = inactive;
            ActiveGO = active;
        }

        private GameObject InactiveGO { get; set; }
        private GameObject ActiveGO { get; set; }
        private MeshRenderer InactiveRenderer { get; set; }
        private MeshRenderer ActiveRenderer { get; set; }

        public void SetActive( bool visible )
        {
            if ( InactiveRenderer != null )
            {
                InactiveRenderer.enabled = !visible;
            }
            else
            {
                InactiveGO.SetActive( !visible );
            }
            if ( ActiveRenderer != null )
            {
                ActiveRenderer.enabled = visible;
            }
            else
            {
                ActiveGO.SetActive( visible );
            }
        }
    }

    public Transform[] Points;
    public GameObject InactivePrefab;
    public GameObject ActivePrefab;
    public float Delay = 0;
    public int Speed = 5;
    /// <summary>
    /// Entry k says whether a light is lit. It repeats along the line when it is shorter than the
    /// number of lights.
    /// </summary>
    public bool[] Pattern;
    [Range( 0.1f, 20.0f )]
    public float Spacing = 1.0f;

    private List<LightPair> Instances = new List<LightPair>();
    /// <summary>
    /// Pattern offset, kept in the range 0 to Instances.Count - 1 by the wrap-around in Update.
    /// </summary>
    private int CurrentIndex = 0;
    private float LastUpdate = 0.0f;

    private System.Collections.IEnumerator Start()
    {
        if ( InactivePrefab == null || ActivePrefab == null )
        {
            yield break;
        }

        yield return new WaitForSeconds( Delay );

        var pairs = new GameObject( "Pairs" );
        pairs.transform.parent = transform;
        pairs.transform.localPosition = Vector3.zero;

        foreach ( var pos in GetSpacedPoints() )
        {
            var active = Instantiate( ActivePrefab ) as GameObject;
            active.transform.position = pos;
            active.transform.parent = pairs.transform;
            active.SetActive( true );

            var inactive = Instantiate( InactivePrefab ) as GameObject;
            inactive.transform.position = pos;
            inactive.transform.parent = pairs.transform;
            inactive.SetActive( true );
           
            Instances.Add( new LightPair( inactive, active ) );
        }
    }

    private void Update()
    {
        if ( Instances.Count == 0 )
        {
            return;
        }

        if ( Speed == 0 )
        {
            return;
        }

        if ( Pattern.Length == 0 )
        {
            return;
        }

        // One step every 1/|Speed| seconds. For example, Speed 5 or -5 steps every 0.2 s.
        if ( Time.time >= LastUpdate + 1.0f / Mathf.Abs( Speed ) )
        {
            LastUpdate = Time.time;
            // A negative Speed moves the offset forward and a positive Speed moves it back, so the
            // pattern travels the opposite way along the line.
            if ( Speed < 0 )
            {
                CurrentIndex = ( CurrentIndex + 1 ) % Instances.Count;
            }
            else
            {
                CurrentIndex--;
                if ( CurrentIndex < 0 )
                {
                    CurrentIndex += Instances.Count;
                }
            }

            for ( var i = 0; i < Instances.Count; i++ )
            {
                // Light i reads Pattern[(i + offset) % Pattern.Length]. For example, with a
                // 3-entry pattern and offset 2, light 0 uses entry 2 and light 1 uses entry 0.
                var index = ( i + CurrentIndex ) % Pattern.Length;
                Instances[i].SetActive( Pattern[index] );
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        for ( int i = 1; i < Points.Length; i++ )
        {
            if ( Points[i - 1] == null || Points[i] == null )
            {
                continue;
            }
            Gizmos.color = Color.blue;
            Gizmos.DrawLine( Points[i - 1].position, Points[i].position );
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere( Points[i - 1].position, 0.3f );
            Gizmos.DrawSphere( Points[i].position, 0.3f );
        }
        Gizmos.color = Color.red;
        foreach ( var pos in GetSpacedPoints() )
        {
            Gizmos.DrawWireSphere( pos, 0.4f );
        }
    }

    /// <summary>
    /// Walks each segment and carries the leftover distance remDst into the next one, so spacing
    /// stays even across corners. A segment with a null end is skipped. A Spacing of zero or less
    /// yields no points.
    /// </summary>
    private Vector3[] GetSpacedPoints()
    {
        List<Vector3> pos = new List<Vector3>();
        if ( Spacing > 0 )
        {
            float remDst = 0;
            for ( int i = 1; i < Points.Length; i++ )
            {
                if ( Points[i - 1] == null || Points[i] == null )
                {
                    continue;
                }
                var p1 = Points[i - 1].position;
                var p2 = Points[i].position;
                var diff = p2 - p1;
                var dst = diff.magnitude;
                var dir = diff.normalized;

                // The first point of this segment sits remDst past its start, so only the rest of
                // the length is available for further points.
                dst -= remDst;
                int numPos = Mathf.FloorToInt( dst / Spacing );
                for ( int j = 0; j <= numPos; j++ )
                {
                    pos.Add( Points[i - 1].position + dir * ( j * Spacing + remDst ) );
                }
                // For example, points at 0 and 2.5 with Spacing 1 and remDst 0: numPos is 2,
                // giving points at 0, 1 and 2, and remDst becomes 1 - (2.5 - 2) = 0.5, so the next
                // segment starts 0.5 in.
                remDst = Spacing - ( dst - Spacing * numPos );
            }
        }

        return pos.ToArray();
    }
}
