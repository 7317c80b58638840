// Stands in for FairyGUI: TreeNode and TreeViewRes, a tree of nodes shown as the items of a list.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    /// <summary>
    /// TreeNode holds the hierarchy, and TreeViewRes shows its expanded part as cells taken from
    /// the list's pool. Each cell is inserted after the last visible node before it in tree order
    /// and is indented by (level - 1) * indent. Collapsing or removing a node returns the cells of
    /// its whole subtree to the pool. The root is expanded in the constructor and never gets a
    /// cell, so its children at level 1 are the unindented top rows.
    /// </summary>
    public delegate void TreeNodeRenderDelegate(TreeNode node);
    public delegate void TreeNodeWillExpandDelegate(TreeNode node, bool expand);

    public class TreeNode
    {
        List<TreeNode> _children;
        bool _expanded;

        public object data;
        public object data2;
        public object data3;
        public int ndata;
        public TreeNode parent { get; private set; }
        public TreeViewRes tree { get; internal set; }
        public GComponent cell { get; internal set; }
        public int level { get; private set; }

        public TreeNode(bool hasChild)
        {
            if (hasChild)
                _children = new List<TreeNode>();
        }

        public bool isFolder { get { return _children != null; } }

        /// <summary>Makes the node a folder (able to hold children) or a leaf.</summary>
        public void SetHasChild(bool value)
        {
            if (value && _children == null)
                _children = new List<TreeNode>();
            else if (!value)
                _children = null;
        }

        public bool expanded
        {
            get { return _expanded; }
            set
            {
                if (_children == null || _expanded == value)
                    return;
                _expanded = value;
                if (tree != null)
                {
                    if (_expanded)
                        tree.AfterExpanded(this);
                    else
                        tree.AfterCollapsed(this);
                }
            }
        }

        public string text { get { return cell?.text; } }

        public int numChildren { get { return _children == null ? 0 : _children.Count; } }

        public TreeNode AddChild(TreeNode child) { return AddChildAt(child, numChildren); }

        public TreeNode AddChildAt(TreeNode child, int index)
        {
            if (_children == null)
                _children = new List<TreeNode>();
            if (child.parent == this)
            {
                _children.Remove(child);
                _children.Insert(Math.Min(index, _children.Count), child);
                return child;
            }
            child.parent?.RemoveChild(child);
            _children.Insert(index, child);
            child.parent = this;
            child.level = level + 1;
            child.SetTree(tree);
            if (tree != null && (this == tree.root || (cell != null && _expanded)))
                tree.AfterInserted(child);
            return child;
        }

        public TreeNode RemoveChild(TreeNode child)
        {
            int i = _children == null ? -1 : _children.IndexOf(child);
            if (i != -1)
                RemoveChildAt(i);
            return child;
        }

        public TreeNode RemoveChildAt(int index)
        {
            TreeNode child = _children[index];
            _children.RemoveAt(index);
            child.parent = null;
            if (tree != null)
            {
                tree.AfterRemoved(child);
                child.SetTree(null);
            }
            return child;
        }

        public void RemoveChildren() { RemoveChildren(0, -1); }

        public void RemoveChildren(int beginIndex, int endIndex)
        {
            if (_children == null)
                return;
            if (endIndex < 0 || endIndex >= _children.Count)
                endIndex = _children.Count - 1;
            for (int i = beginIndex; i <= endIndex; ++i)
                RemoveChildAt(beginIndex);
        }

        public TreeNode GetChildAt(int index) { return _children[index]; }
        public int GetChildIndex(TreeNode child) { return _children == null ? -1 : _children.IndexOf(child); }

        internal List<TreeNode> children { get { return _children; } }

        internal void SetTree(TreeViewRes value)
        {
            tree = value;
            if (value == null)
                cell = null;
            if (_children != null)
                foreach (TreeNode c in _children)
                    c.SetTree(value);
        }
    }

    /// <summary>A tree shown in a list: each visible node has a cell, an item of the list.</summary>
    public class TreeViewRes : EventDispatcher
    {
        public GList list { get; private set; }
        public TreeNode root { get; private set; }
        public int indent = 30;
        public TreeNodeRenderDelegate treeNodeRender;
        public TreeNodeWillExpandDelegate treeNodeWillExpand;
        public event Action<TreeNode> OnAfterExpanded;
        public event Action<TreeNode> OnAfterCollapsed;

        public TreeViewRes(GList list)
        {
            this.list = list;
            list.RemoveChildrenToPool();
            root = new TreeNode(true);
            root.tree = this;
            root.expanded = true;
        }

        internal void AfterInserted(TreeNode node)
        {
            CreateCell(node);
            int index = GetInsertIndexForNode(node);
            list.AddChildAt(node.cell, Math.Min(index, list.numChildren));
            treeNodeRender?.Invoke(node);
            if (node.isFolder && node.expanded)
                foreach (TreeNode c in node.children)
                    AfterInserted(c);
        }

        internal void AfterRemoved(TreeNode node)
        {
            RemoveNode(node);
        }

        internal void AfterExpanded(TreeNode node)
        {
            if (node != root)
                treeNodeWillExpand?.Invoke(node, true);
            if (node.cell == null && node != root)
                return;
            if (node.cell != null)
                treeNodeRender?.Invoke(node);
            foreach (TreeNode c in node.children)
                if (c.cell == null)
                    AfterInserted(c);
            OnAfterExpanded?.Invoke(node);
        }

        internal void AfterCollapsed(TreeNode node)
        {
            if (node != root)
                treeNodeWillExpand?.Invoke(node, false);
            if (node.cell != null)
                treeNodeRender?.Invoke(node);
            foreach (TreeNode c in node.children)
                RemoveNode(c);
            OnAfterCollapsed?.Invoke(node);
        }

        void RemoveNode(TreeNode node)
        {
            if (node.cell != null)
            {
                if (node.cell.parent != null)
                    list.RemoveChildToPool(node.cell);
                node.cell.data = null;
                node.cell = null;
            }
            if (node.isFolder)
                foreach (TreeNode c in node.children)
                    RemoveNode(c);
        }

        void CreateCell(TreeNode node)
        {
            GComponent cell = list.GetFromPool(null) as GComponent;
            cell.data = node;
            node.cell = cell;
            if (cell.GetChild("indent") is GObject indentObj)
                indentObj.width = (node.level - 1) * indent;
            if (cell.GetController("expanded") is Controller c)
                c.selectedIndex = node.expanded ? 1 : 0;
            if (cell.GetController("leaf") is Controller leaf)
                leaf.selectedIndex = node.isFolder ? 0 : 1;
        }

        int GetInsertIndexForNode(TreeNode node)
        {
            TreeNode prev = GetPrevVisible(node);
            if (prev == null)
                return 0;
            return list.GetChildIndex(prev.cell) + 1;
        }

        /// <summary>The last node with a cell shown before node in tree order.</summary>
        TreeNode GetPrevVisible(TreeNode node)
        {
            TreeNode p = node.parent;
            int i = p.GetChildIndex(node);
            while (i > 0)
            {
                TreeNode sib = p.GetChildAt(--i);
                TreeNode last = GetLastVisible(sib);
                if (last != null)
                    return last;
            }
            return p == root || p.cell == null ? null : p;
        }

        TreeNode GetLastVisible(TreeNode node)
        {
            if (node.isFolder && node.expanded)
                for (int i = node.numChildren - 1; i >= 0; i--)
                {
                    TreeNode n = GetLastVisible(node.GetChildAt(i));
                    if (n != null)
                        return n;
                }
            return node.cell != null ? node : null;
        }
    }
}
