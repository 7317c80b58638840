using FairyGUI;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XiaWorld.UI.InGame;

public class Panel_ResTree : Panel_Base
{
    static Dictionary<g_emItemLable, int> LableType = new Dictionary<g_emItemLable, int>()
    {
        {g_emItemLable.Food,1 },
        {g_emItemLable.Ingredient,1 },
        {g_emItemLable.Meat,1 },

        {g_emItemLable.Drug,2 },

        {g_emItemLable.Wood,3 },
        {g_emItemLable.WoodBlock,3 },

        {g_emItemLable.Rock,4 },
        {g_emItemLable.RockBlock,4},

        {g_emItemLable.Metal,5 },
        {g_emItemLable.MetalBlock,5 },

        {g_emItemLable.PlantProduct,6 },
        {g_emItemLable.Leather,6 },
        {g_emItemLable.Cloth,6 },

        {g_emItemLable.LingStone,7 },
        {g_emItemLable.SpellPaper,7 },
        {g_emItemLable.Spell,7 },
        {g_emItemLable.Dan,7 },
        {g_emItemLable.SoulCrystal,7 },
    };

    static List<string> GroupNames = new List<string>()
    {
        TFMgr.Get("食物"),
        TFMgr.Get("药物"),
        TFMgr.Get("木头"),
        TFMgr.Get("石头"),
        TFMgr.Get("金属"),
        TFMgr.Get("皮毛布料"),
        TFMgr.Get("修行相关"),
    };
    static List<string> GroupIcon = new List<string>()
    {
        "object_food001",
        "object_herbal",
        "object_wood",
        "object_stone",
        "object_ironingot",
        "object_ApieceOfFur",
        "object_fuzhou03b",
    };
    Dictionary<string, TreeNode> NodeObjs = new Dictionary<string, TreeNode>();

    UI_panel_Res Panel;
    TreeViewRes Restree;
    int lastItemupdate;
    List<string> ItemNeedUpdate = new List<string>();

    public Panel_ResTree(UI_panel_Res p)
    {
        Panel = p;

        p.m_n76.foldInvisibleItems = true;

        p.m_n76.defaultItem = UI_ResTreeNode.URL;
        Restree = new TreeViewRes(p.m_n76);
        Restree.treeNodeRender = RenderTreeNode;
        Restree.OnAfterExpanded += OnAfterExpanded;

        Panel.opaque = false;
        p.m_n76.opaque = false;
    }

    TreeNode GetNode(string key)
    {
        TreeNode node = null;
        if (!NodeObjs.TryGetValue(key, out node))
        {
            node = new TreeNode(false);
            NodeObjs[key] = node;
        }
        return node;
    }

    string GetGroupName(int index)
    {
        return GroupNames[index - 1];
    }

    public void Init()
    {
        Restree.root.RemoveChildren(0,-1);

        int index = 1;
        foreach (var group in GroupNames)
        {
            var group_node = GetNode(group);

            group_node.ndata = index;
            group_node.SetHasChild(true);
            Restree.root.AddChild(group_node);

            group_node.cell.visible = false;
            index++;
        }

        foreach (var name in World.Instance.Warehouse.m_mapItemsAtGround)
        {
            var item_node = GetItemNode(name.Key);
            if (item_node != null)
            {
                item_node.parent.cell.visible = true;
            }
        }

        UpdateLableCount();
    }

    public override void OnShow(object[] objs = null)
    {
        EventMgr.Instance.RegisterEvent(g_emEvent.WarehouseItemChange, OnWarehouseItemChange);
    }

    private void OnWarehouseItemChange(Thing sender, object[] obs)
    {
        ItemNeedUpdate.Add((string)obs[0]);
    }

    void UpdateLableCount()
    {
        int[] counts = new int[7];
        int[] outcounts = new int[7];
        foreach (var label in LableType)
        {
            var item_count = World.Instance.Warehouse.GetItemLableData(label.Key);
            if (item_count != null)
            {
                counts[label.Value - 1] += item_count[0];
                outcounts[label.Value - 1] += item_count[1];
            }
        }

        for (int i = 0; i < counts.Length; i++)
        {
            var n = GetGroupName(i + 1);
            var node = GetNode(n);
            node.cell.asButton.title = string.Format("{0}", counts[i]);
        }
    }

    void OnAfterExpanded(TreeNode node)
    {
        for (int i = 0; i < node.numChildren; i++)
        {
            var item = node.GetChildAt(i) as TreeNode;
            UpdateItem((string)item.data2);
        }
    }

    void UpdateData()
    {
    }

    void RenderTreeNode(TreeNode node)
    {
        var itemObj = node.cell as UI_ResTreeNode;
        itemObj.onClick.Clear();
        if (node.data2 != null)
        {
            var def = ThingMgr.Instance.GetDef(g_emThingType.Item, (string)node.data2);
            itemObj.icon = string.Format("thing://{0},{1},{2}", (int)def.Type, def.Name, null);
            itemObj.m_icon.color = def.Color;
            itemObj.data3 = def.Name;
            itemObj.onClick.Add(OnClick);
            itemObj.tooltips = def.ThingName + "\n" + def.Desc;
        }

        if (node.ndata != 0)
        {
            itemObj.icon = "res\\Sprs\\object\\" + GroupIcon[node.ndata - 1];
            itemObj.tooltips = GetGroupName(node.ndata);
        }
        itemObj.onClick.Add(delegate () 
        {
            node.expanded = !node.expanded;
        });
    }

    void OnClick(EventContext context)
    {
        var obj = (GButton)context.sender;
        var name = (string)obj.data3;

        var allitems = ThingMgr.Instance.GetThingList(g_emThingType.Item);
        lastindex = Mathf.Clamp(lastindex, 0, allitems.Count - 1);
        for (int i = 0; i < allitems.Count; i++)
        {
            lastindex++;
            if (lastindex == allitems.Count) // loop
            {
                lastindex = 0;
            }

            var item = allitems[lastindex] as ItemThing;
            if (item != null && item.AtG && item.BeFound && item.def.Name == name)
            {
                UILogicMode_Select.Instance.SelectThing(allitems[lastindex]);
                MapCamera.Instance.LookKey(allitems[lastindex].Key);
                break;
            }
        }
    }

    public override void OnHide()
    {
    }

    TreeNode GetItemNode(string name)
    {
        TreeNode node = null;
        if (!NodeObjs.TryGetValue(name, out node))
        {
            var def = ThingMgr.Instance.GetDef(g_emThingType.Item, name);

            int index = 0;
            if (!LableType.TryGetValue(def.Item.Lable, out index))
            {
                return null;
            }

            node = GetNode(name);
            node.data2 = name;
            var pnode = GetNode(GetGroupName(index));
            pnode.AddChild(node);
            return node;
        }

        return node;
    }

    void UpdateItem(string name)
    {
        TreeNode node = GetItemNode(name);
        if(node == null)
        {
            return;
        }

        node.parent.cell.visible = true;
        if (node.cell == null || !node.cell.visible)
        {
            return;
        }

        var item_count = World.Instance.Warehouse.GetItemData(name);
        int count = 0;
        int outcount = 0;
        if (item_count != null)
        {
            count = item_count[0];
            outcount = item_count[1];
        }

        var str = string.Format("{0}{1}", count, outcount > 0 ? string.Format("(-{0})", outcount) : string.Empty);
        if (count < outcount)
        {
            str = GameDefine.BindUBBColor(Color.red, str);
        }
        node.cell.asButton.title = str;
    }

    public override void OnUpdate(float dt)
    {
        if (lastItemupdate >= World.Instance.FrameCount)
        {
            return;
        }

        lastItemupdate = World.Instance.FrameCount + 3;

        foreach (var item_name in ItemNeedUpdate)
        {
            UpdateItem(item_name);
        }

        if (ItemNeedUpdate.Count > 0)
        {
            UpdateLableCount();
        }
        ItemNeedUpdate.Clear();
    }

    int lastindex = -1;
}
