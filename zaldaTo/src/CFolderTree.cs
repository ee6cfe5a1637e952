/*
 * Holds a folder hierarchy as linked nodes: each node points to its parent, first child and both
 * siblings, and every node is also kept in the flat m_Nodes list. Add links a node as its parent's
 * last child, and FindNode searches the flat list. TrimLeafNodes prunes non-uploadable branches
 * bottom-up, and GetNextNode walks the tree in depth-first pre-order. m_SelLeafNode remembers the
 * first uploadable node added.
 */
using System.Collections.Generic;

namespace zaldaTo
{
    public class CFolderNode
    {
        /// <summary>
        /// A child is accepted only when its m_nPID equals the parent's m_nID; the root keeps ID 0
        /// and PID -1.
        /// </summary>
        public int m_nPID;
        public int m_nID;
        public string m_strName;
        public bool m_bUploadable;
        public CFolderNode m_Parent;
        public CFolderNode m_FirstChild;
        public CFolderNode m_PrevSibling;
        public CFolderNode m_NextSibling;
    }

    public class CFolderTree
    {
        public CFolderNode m_RootNode;
        public CFolderNode m_SelLeafNode;
        /// <summary>
        /// The constructor and Clear put the root at index 0, and TrimLeafNodes skips that index.
        /// </summary>
        public List<CFolderNode> m_Nodes;

        // Public functions
        public CFolderTree()
        {
            m_Nodes = new List<CFolderNode>();
            m_RootNode = new CFolderNode();
            m_RootNode.m_nPID = -1;
            m_Nodes.Add(m_RootNode);
        }

        public void Clear()
        {
            // Every node's links are cut, so no removed node still reaches the tree.
            while (m_Nodes.Count > 0)
            {
                CFolderNode node = m_Nodes[0];
                node.m_FirstChild = null;
                node.m_PrevSibling = null;
                node.m_NextSibling = null;
                node.m_Parent = null;
                m_Nodes.Remove(node);
            }
            m_RootNode = null;
            m_SelLeafNode = null;

            m_RootNode = new CFolderNode();
            m_RootNode.m_nPID = -1;
            m_Nodes.Add(m_RootNode);
        }

        public bool Add(CFolderNode node, CFolderNode pNode)
        {
            if (node == null) return false;
            // pNode must not be null; it is read before any check on it.
            if (node.m_nPID != pNode.m_nID) return false;

            // IDs are unique across the tree, root included, so a node with ID 0 is refused.
            if (FindNode(node.m_nID) != null) return false;

            node.m_PrevSibling = GetLastChild(pNode);
            if (node.m_PrevSibling != null)
            { // There are other children
                node.m_PrevSibling.m_NextSibling = node;
            }
            else
            { // No child
                pNode.m_FirstChild = node;
            }
            node.m_Parent = pNode;

            // The first uploadable node added stays selected; later ones do not replace it.
            if (node.m_bUploadable && (m_SelLeafNode == null))
            {
                this.m_SelLeafNode = node;
            }

            m_Nodes.Add(node);
            return true;
        }

        public void TrimLeafNodes()
        {
            // Walks from the end so that a parent added before its children is visited after them,
            // and a parent left childless by this pass is removed too. Example: non-uploadable A
            // whose only child is non-uploadable leaf B; B goes first, A's m_FirstChild becomes
            // null, then A goes.
            for (int i = m_Nodes.Count - 1; i >= 1; i--)
            {
                CFolderNode node = m_Nodes[i];
                // Uploadable nodes, and any node that still has children, stay.
                if (node.m_bUploadable == false && node.m_FirstChild == null)
                {
                    if (node.m_PrevSibling != null)
                        node.m_PrevSibling.m_NextSibling = node.m_NextSibling;
                    if (node.m_NextSibling != null)
                        node.m_NextSibling.m_PrevSibling = node.m_PrevSibling;
                    if (node == node.m_Parent.m_FirstChild)
                        node.m_Parent.m_FirstChild = node.m_NextSibling;
                    m_Nodes.Remove(node);
                }
            }
        }

        // Private functions
        private CFolderNode GetLastChild(CFolderNode pNode)
        {
            if (pNode.m_FirstChild == null)
                return null;

            CFolderNode node = pNode.m_FirstChild;
            while (node.m_NextSibling != null)
                node = node.m_NextSibling;
            return node;
        }

        public CFolderNode GetNextNode(CFolderNode refNode)
        {
            CFolderNode node = refNode;
            EDirection direction = EDirection.ToChild;

            // Each pass moves one step. continue repeats only while climbing, and the break after
            // the switch returns the first node reached by a child or sibling step.
            while (node != null)
            {
                switch (direction)
                {
                    default:
                    case EDirection.ToChild:
                    case EDirection.ToSibling:
                        // Example: root has A (with child A1) and B. From A1 there is no child or
                        // sibling, so it climbs to A and takes A's sibling B. From B it climbs to
                        // root, which has no sibling or parent, so the result is null.
                        if (node.m_FirstChild == null)
                        {
                            if (node.m_NextSibling == null)
                            {
                                node = node.m_Parent;
                                direction = EDirection.ToParent;
                                continue;
                            }
                            node = node.m_NextSibling;
                        }
                        else
                            node = node.m_FirstChild;
                        break;
                    // When climbing, the parent's children are already visited, so only its next
                    // sibling is taken.
                    case EDirection.ToParent:
                        if (node.m_NextSibling == null)
                        {
                            node = node.m_Parent;
                            direction = EDirection.ToParent;
                            continue;
                        }
                        node = node.m_NextSibling;
                        break;
                }
                break;
            }
            return node;
        }

        /// <summary>
        /// Linear scan in insertion order; returns null when no node has the ID.
        /// </summary>
        public CFolderNode FindNode(int nDstID)
        {
            foreach (CFolderNode node in m_Nodes)
            {
                if (node.m_nID == nDstID)
                {
                    return node;
                }
            }
            return null;
        }
    }

}
