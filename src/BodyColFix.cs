/*
 * Each frame places this object at its parent's origin, 10 units along negative world z.
 */
using UnityEngine;

public class BodyColFix : MonoBehaviour
{
    void Update()
    {
        Vector3 p = transform.parent.TransformPoint(Vector3.zero);
        p.z = p.z - 10;
        transform.localPosition = transform.parent.InverseTransformPoint(p);
    }
}
