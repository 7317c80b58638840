/*
 * Draws a timed beam between two points. Begin spawns a carrier object with this component, plus
 * start, beam and impact effect objects. Each Update follows the optional transforms, grows the
 * beam tip toward the end, and places the effects and the two-point line. The lifetime counts down
 * only while MainManager reports it is running. When it expires, the callback gets the tip
 * position and the carrier is destroyed, and OnDestroy recycles the three effect objects.
 */
using XiaWorld;
using System;
using UnityEngine;

public class BeamRender : MonoBehaviour
{

    private GameObject start;
    private GameObject beam;
    private GameObject hit;
    private LineRenderer linerender;

    private Action<Vector3> CallBack;


    private Transform begin;
    private Transform end;

    private Vector3 beginpos;
    private Vector3 endpos;

    /// <summary>
    /// Lifetime left, in seconds. At zero or below there is no countdown until Kill sets it
    /// positive again.
    /// </summary>
    private float T;
    private bool runing;

    /// <summary>
    /// Fraction of the beam that is drawn. It rises from 0 at 5 per second, so the beam reaches
    /// full length after 0.2 s.
    /// </summary>
    private float disf;

    void Start()
    {

    }


    public static BeamRender Begin(Vector3 from, Vector3 to, float t,
       Action<Vector3> cb = null, Transform begin = null, Transform end = null, Color? color = null,
       string start = "Effect/A/Prefabs/Beams/Start/ArcaneBeamStart",
       string beam = "Effect/A/Prefabs/Beams/Beam/Arcane Beam",
       string hit = "Effect/A/Prefabs/Beams/Impact/ArcaneBeamImpact")
    {
        GameObject obj = ResourceLoader.Inst.NewGameObject("Effect/System/BeamLine", string.Empty);

        BeamRender bm = obj.GetComponent<BeamRender>();
        // Reuses the component when the loaded object already carries one.
        if (bm == null)
            bm = obj.AddComponent<BeamRender>();

        bm.beginpos = from;
        bm.endpos = to;
        bm.begin = begin;
        bm.end = end;
        bm.CallBack = cb;

        bm.start = ResourceLoader.Inst.NewGameObject(start, string.Empty);
        bm.beam = ResourceLoader.Inst.NewGameObject(beam, string.Empty);
        bm.hit = ResourceLoader.Inst.NewGameObject(hit, string.Empty);

        bm.linerender = bm.beam.GetComponentInChildren<LineRenderer>();
        if (color != null)
            bm.SetColor(color.Value);

        bm.T = t;
        bm.runing = true;

        return bm;
    }

    public void SetColor(Color c)
    {

        linerender.startColor = c;
        linerender.endColor = c;
        ParticleSystem[] ps0 = GetComponentsInChildren<ParticleSystem>();
        foreach (var v in ps0)
        {
            // MainModule writes through to its particle system, so changing this copy recolors the
            // effect.
            ParticleSystem.MainModule x = v.main;
            x.startColor = c;
        }
    }

    public void Kill()
    {
        T = 0.01f;
    }

    void OnDestroy()
    {
        // Skips recycling when no loader instance exists.
        if (ResourceLoader.Inst == null)
            return;
        ResourceLoader.Inst.Recycle(start, 0f);
        ResourceLoader.Inst.Recycle(beam, 0f);
        ResourceLoader.Inst.Recycle(hit, 0f);
    }



    void Update()
    {
        if (!runing)
            return;
        Vector3 from = beginpos;
        Vector3 to = endpos;

        if (begin != null)
        {
            from = begin.position;
        }
        if (end != null)
        {
            to = end.position;
        }

        disf = Mathf.MoveTowards(disf, 1f, 5f * Time.deltaTime);

        // With disf at 0.5, the tip sits halfway between from and to.
        to = Vector3.Lerp(from, to, disf);

        if (T > 0)
        {
            if (MainManager.Instance.Runing == true)
            {
                T -= Time.deltaTime;
            }

            if (T <= 0)
            {
                if (CallBack != null)
                {
                    CallBack(to);
                }
                Destroy(gameObject);
                return;
            }
        }


        if (start != null)
            start.transform.position = from;
        if (hit != null)
            hit.transform.position = to;
        if (linerender != null)
        {
            linerender.positionCount = 2;
            linerender.SetPosition(0, from);
            linerender.SetPosition(1, to);
        }
    }
}
