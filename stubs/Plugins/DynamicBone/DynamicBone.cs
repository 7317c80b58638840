// Stands in for the DynamicBone plug-in: springy bone chains. There is no skinned drawing here, so
// a DynamicBone holds its settings and moves nothing.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
    public Transform m_Root;
    public float m_Damping = 0.1f;
    public float m_Elasticity = 0.1f;
    public float m_Stiffness = 0.1f;
    public float m_Inert;
    public float m_Radius;
}
