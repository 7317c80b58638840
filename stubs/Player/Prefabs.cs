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
                // On layer 10, the one the code's masks pick people on (1 << 10, 1024).
                var go = new GameObject(path) { layer = 10 };
                NpcView view = go.AddComponent<NpcView>();
                view.RotHandle = Child(go, "Rot");
                view.ShadowHandle = Child(go, "Shadow");
                view.ShieldRoot = Child(go, "Shield");
                view.LineView = go.AddComponent<LineView>();
                // The fog unit's object follows the turning handle (NpcView.LateUpdate), so it is a child.
                view.fogunit = Child(go, "Fog").gameObject.AddComponent<FogOfWarUnit>();
                view.col = go.AddComponent<BoxCollider2D>();
                view.Audio = go.AddComponent<AudioSource>();
                view.ViewCamera = Child(go, "Camera").gameObject.AddComponent<Camera>();
                return go;
            });
            // The map's views of items and plants make their own sprites when they wake.
            UnityPlayer.RegisterResource("Item/ItemTemplate", path => Holding<ItemView>(path));
            UnityPlayer.RegisterResource("Item/ItemFabaoTemplate", path => Holding<ItemView>(path));
            // A fabao in flight: its item view and the line that ties it to its owner's hand.
            UnityPlayer.RegisterResource("Item/ItemFabao", path =>
            {
                var go = Holding<ItemView>(path);
                FabaoHelper helper = go.AddComponent<FabaoHelper>();
                helper.View = go.GetComponent<ItemView>();
                helper.HandLine = go.AddComponent<LineRenderer>();
                return go;
            });
            UnityPlayer.RegisterResource("Plant/PlantTemplate", path => Holding<PlantView>(path));
            UnityPlayer.RegisterResource("Building/BuildingTemplate", path =>
            {
                var go = Holding<BuildingView>(path);
                BuildingView view = go.GetComponent<BuildingView>();
                view.Spr = Child(go, "Spr").gameObject.AddComponent<SpriteRenderer>();
                view.Door = Child(go, "Door").gameObject.AddComponent<SpriteRenderer>();
                return go;
            });
            // The scaffold shown on each cell of a building under construction, played to the build's progress.
            UnityPlayer.RegisterResource("BuildAni", path => Holding<Animator>(path));
            // A thing's icon over its view: a sprite on a child of the root.
            foreach (string icon in new[] { "ItemIcon", "NpcIcon", "BuildingIcon" })
            {
                UnityPlayer.RegisterResource(icon, path =>
                {
                    var go = new GameObject(path);
                    Child(go, "Icon").gameObject.AddComponent<SpriteRenderer>();
                    return go;
                });
            }
            // An effect on the map (EffectPool.GetEffect): its helper loads the effect's art under the handle.
            foreach (string effect in new[] { "Effect", "EffectNoRot" })
            {
                UnityPlayer.RegisterResource(effect, path =>
                {
                    var go = Holding<EffectHelper>(path);
                    go.GetComponent<EffectHelper>().Handle = Child(go, "Handle");
                    return go;
                });
            }
            // What a person flies on (NpcView._EnterFly): the weapon he stands on goes on its first child.
            UnityPlayer.RegisterResource("Mod/FlyPoint/", path =>
            {
                var go = new GameObject(path);
                Child(go, "Point");
                return go;
            });
            NpcModels.Register();
            // The stage a person is shown on in the windows: the window adds the view, the camera films it.
            UnityPlayer.RegisterResource("NpcShow", path =>
            {
                var go = new GameObject(path);
                Child(go, "Camera").gameObject.AddComponent<Camera>();
                return go;
            });
        }

        private static GameObject Holding<T>(string path) where T : Component
        {
            var go = new GameObject(path);
            go.AddComponent<T>();
            return go;
        }

        private static Transform Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.transform;
        }
    }
}
