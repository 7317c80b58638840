using UnityEngine;

/// <summary>
/// Makes a person's model loaded from a mod (ResourceLoader, under an "NpcRoot" object) ready to be
/// animated: the root's Animator is bound to the bones of the model just put under it.
/// </summary>
public static class MyAvatarLoader
{
    public static void BuildAvatar(GameObject root)
    {
        if (root == null)
        {
            return;
        }
        Animator animator = root.GetComponent<Animator>();
        if (animator == null)
        {
            animator = root.AddComponent<Animator>();
        }
        animator.Rebind();
    }
}
