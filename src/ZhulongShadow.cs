/*
 * Switches two renderer groups to the textures for one stage index. Each group shares a single
 * material instance taken from its first renderer's material.
 */
using UnityEngine;

public class ZhulongShadow : MonoBehaviour
{

    public Texture[] texs1;
    public SkinnedMeshRenderer[] renders1;
    Material m1;
    
    public Texture[] texs2;
    public SkinnedMeshRenderer[] renders2;
    Material m2;

    /// <summary>
    /// The stage must be a valid index into both texs1 and texs2. The cached materials are reused
    /// across calls.
    /// </summary>
    public void ChangeStage( int stage)
    {
        foreach (var i in renders1)
        {
            if (m1 == null)
            {
                m1 = i.material;
            }
            m1.mainTexture = texs1[stage];
            i.sharedMaterial = m1;
        }

        foreach (var i in renders2)
        {
            if (m2 == null)
            {
                m2 = i.material;

            }
            m2.mainTexture = texs2[stage];
            i.sharedMaterial =m2;
        }
    }
}
