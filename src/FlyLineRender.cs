/*
 * Moves a spawned effect object along a curve from a start point to an end point over a set time,
 * then calls an optional callback with the final position and destroys the object. A Fly overload
 * loads the prefab, adds the component when it is missing, applies an optional colour, stores
 * optional begin and end transforms and calls Begin. While the flight runs, Update re-reads those
 * transforms every frame, so the endpoints follow moving objects.
 */
using System;
using System.Linq;
using UnityEngine;
using XiaWorld;

public class FlyLineRender : MonoBehaviour
{
    public TrailRenderer line;
    private float MaxT;
    private float T;
    private bool runing;
    float wait;
    float finish;
    Action<Vector3> CallBack;
    Transform begin;
    Transform end;
    Bezier myBezier = new Bezier();
    void Start()
    {
    }
    public static FlyLineRender Fly(Vector3 from, Vector3 to, float t,
        Action<Vector3> cb = null,
        Transform begin = null,
        Transform end = null,
        string obj = "Effect/System/FlyLine")
    {
        var eff = ResourceLoader.Inst.NewGameObject(obj, string.Empty);
        var flr = eff.GetComponent<FlyLineRender>();
        if (flr == null)
            flr = eff.AddComponent<FlyLineRender>();
        // The transforms are assigned before Begin, because Begin uses their positions in place of
        // from and to.
        flr.begin = begin;
        flr.end = end;
        flr.Begin(from, to, t, cb);
        return flr;
    }
    public static FlyLineRender Fly(Vector3 from, Vector3 to, float t, Color color,
        Action<Vector3> cb = null,
        Transform begin = null,
        Transform end = null,
        string obj = "Effect/System/FlyLine")
    {
        var eff = ResourceLoader.Inst.NewGameObject(obj, string.Empty);
        var flr = eff.GetComponent<FlyLineRender>();
        if (flr == null)
            flr = eff.AddComponent<FlyLineRender>();
        flr.SetColor(color);
        flr.begin = begin;
        flr.end = end;
        flr.Begin(from, to, t, cb);
        return flr;
    }
    public void SetColor(Color c)
    {
        var trail = GetComponentInChildren<TrailRenderer>();
        var par = GetComponentInChildren<ParticleSystem>();
        if (trail!=null)
        {
            trail.startColor = c;
            // The trail fades from the given colour to a fully transparent copy of it.
            trail.endColor = new Color(c.r, c.g, c.b, 0);
        }
        if(par!=null)
        {
            var main = par.main;
            main.startColor = c;
        }
    }
    public void Begin(Vector3 form, Vector3 to, float t, Action<Vector3> cb = null)
    {
        transform.position = form;

        myBezier.p0 = form;
        myBezier.p3 = to;
        // The middle curve points are fixed values, so every flight gets the same bend however far
        // apart the endpoints are.
        myBezier.p1 = new Vector3(3, 3);
        myBezier.p2 = new Vector3(-3, 3);
        if (begin != null)
            myBezier.p0 = begin.position;
        if (end != null)
            myBezier.p3 = end.position;
        MaxT = t;
        runing = true;
        if (line != null)
        {
            line.Clear();
            line.enabled = true;
        }
        CallBack = cb;
    }
    // Update is called once per frame
    void Update()
    {
        if (!runing)
            return;
        if (begin != null || end!=null)
        {
            if (begin != null)
                myBezier.p0 = begin.position;
            if (end != null)
                myBezier.p3 = end.position;
        }
        T += Time.deltaTime;
        // Progress is clamped at 1, so the object stays at the end point during the linger period;
        // with t = 0 the first frame lands on the end point.
        Vector3 pos = myBezier.GetPointAtTime(Mathf.Min(1, T / MaxT));
        transform.position = pos;
        // After arrival the object lingers for the trail's time (or 0.1 s without a trail) so the
        // trail can fade, then it is destroyed. With a positive linger time the callback fires
        // only once.
        if (finish > 0)
        {
            finish -= Time.deltaTime;
            if (finish <= 0)
                Destroy(gameObject);
        }
        else if (T >= MaxT)
        {
            if (CallBack != null)
                CallBack(transform.position);
            if (line != null)
            {
                finish = line.time;
            }
            else
                finish = 0.1f;
        }
    }
}
