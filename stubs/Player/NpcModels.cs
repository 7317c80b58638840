// Stands in for the Unity player's prefabs of the people's body models (Mod/Npc/RACE/...): a beast's whole model, the rigged base
// of a race and the part models the resource loader swaps into it, each part a skinned mesh with a
// textured, masked material, named as the loader finds them.
using System.Text.RegularExpressions;
using UnityEngine;

namespace Player
{
    public static class NpcModels
    {
        // The slots of the base: clothes and limbs, trousers and feet, body, hands, head, hair and ornament.
        private static readonly string[] Slots = { "clothes", "Larms", "Rarms", "Lfoot1", "Lfoot2", "Rfoot1", "Rfoot2", "Llegs", "Rlegs", "trousers",
            "body", "Lhands", "Rhands", "head", "hair", "zhuangshi" };
        private static readonly string[] ClothesParts = { "clothes", "Larms", "Rarms", "Lfoot1", "Lfoot2", "Rfoot1", "Rfoot2", "Llegs", "Rlegs", "trousers" };
        // The rig: the bones the views bind effects, props and the talk bubble to (BipYun: where a
        // beast's flyer goes).
        private static readonly string[] Bones = { "Bip001 Spine", "Bip001 Spine1", "Bip001 Head", "Bip001 L Hand", "Bip001 R Hand", "Bip001 L Calf",
            "Bip001 R Calf", "Bip001 Prop1", "Bip001 Prop2", "point eyes", "point weapon1", "Dummy001", "BipYun" };
        private const int BodyTypes = 4;
        private const int Hairs = 20;
        private const int Ornaments = 20;

        public static void Register()
        {
            UnityPlayer.RegisterResource("Mod/Npc/", Build);
        }

        /// <summary>The model at PATH: Mod/Npc/RACE/Base, Mod/Npc/RACE/SEX/FILE for the parts, or Mod/Npc/RACE for a beast.</summary>
        private static Object Build(string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            var root = new GameObject(file);
            if (file == "Base")
            {
                root.AddComponent<Animator>();
                Transform hips = Child(root.transform, "Bip001");
                foreach (string bone in Bones)
                    Child(hips, bone);
                foreach (string slot in Slots)
                    Part(root.transform, "base_" + slot, hips);
                return root;
            }
            // The parts' own rig, outside the parts: the loader rebinds the parts' bones by name.
            Transform rig = Child(root.transform, "Bip001");
            // A beast's model (Mod/Npc/RACE) is whole: its rig holds the bones.
            if (path.Split('/').Length == 3)
            {
                foreach (string bone in Bones)
                    Child(rig, bone);
            }
            Match m;
            if ((m = Regex.Match(file, "^(lady|Man)(\\d{3})_(\\d+)$")).Success)
            {
                foreach (string part in ClothesParts)
                    Part(root.transform, Lower(m) + m.Groups[2].Value + "_" + m.Groups[3].Value + "_" + part, rig);
            }
            else if ((m = Regex.Match(file, "^(lady|Man)(\\d{3})_body$")).Success)
                Part(root.transform, Lower(m) + m.Groups[2].Value + "_body", rig);
            else if ((m = Regex.Match(file, "^(lady|Man)(\\d{3})_hand$")).Success)
            {
                Part(root.transform, Lower(m) + m.Groups[2].Value + "_Lhands", rig);
                Part(root.transform, Lower(m) + m.Groups[2].Value + "_Rhands", rig);
            }
            else if ((m = Regex.Match(file, "^(lady|Man)_head$")).Success)
            {
                for (int i = 0; i < BodyTypes; i++)
                    Part(root.transform, Lower(m) + i.ToString("000") + "_head", rig);
            }
            else if ((m = Regex.Match(file, "^(lady|Man)_hair$")).Success)
            {
                for (int i = 1; i <= Hairs; i++)
                    Part(root.transform, Lower(m) + "_hair" + i.ToString("000"), rig);
            }
            else if ((m = Regex.Match(file, "^(lady|Man)_zhuangshi$")).Success)
            {
                for (int i = 1; i <= Ornaments; i++)
                    Part(root.transform, Lower(m) + "_zhuangshi" + i.ToString("00"), rig);
            }
            return root;
        }

        private static string Lower(Match m) => m.Groups[1].Value.ToLowerInvariant();

        /// <summary>A skinned part: a four-corner mesh bound to the rig, its material textured and masked.</summary>
        private static void Part(Transform parent, string name, Transform rig)
        {
            Transform t = Child(parent, name);
            var render = t.gameObject.AddComponent<SkinnedMeshRenderer>();
            var mesh = new Mesh { name = name };
            mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            render.sharedMesh = mesh;
            render.bones = new[] { rig };
            render.rootBone = rig;
            var mat = new Material(Shader.Find("Npc/Body")) { name = name };
            mat.mainTexture = new Texture2D(32, 32) { name = name };
            mat.SetTexture("_MaskTex", new Texture2D(32, 32) { name = name + "_mask" });
            render.sharedMaterial = mat;
        }

        private static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go.transform;
        }
    }
}
