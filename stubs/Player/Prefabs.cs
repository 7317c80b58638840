// Stands in for the Unity player's prefabs: the assets the game loads from Resources by name, each
// a GameObject holding the components and children the game's code reads from it.
using FoW;
using UnityEngine;

namespace Player
{
    public static class Prefabs
    {
        public static void Register()
        {
            UnityPlayer.RegisterResource("Npc", path =>
            {
                var go = new GameObject(path);
                NpcView view = go.AddComponent<NpcView>();
                view.RotHandle = Child(go, "Rot");
                view.ShadowHandle = Child(go, "Shadow");
                view.ShieldRoot = Child(go, "Shield");
                view.LineView = go.AddComponent<LineView>();
                view.fogunit = go.AddComponent<FogOfWarUnit>();
                view.col = go.AddComponent<BoxCollider2D>();
                view.Audio = go.AddComponent<AudioSource>();
                view.ViewCamera = Child(go, "Camera").gameObject.AddComponent<Camera>();
                return go;
            });
        }

        private static Transform Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.transform;
        }
    }
}
