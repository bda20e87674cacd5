/*
 * Binary-tree bin packing of the thumbnail boxes into the root area: the tallest box goes first,
 * each placed box splits its free node into the space to its right and the space below it. A box
 * that fits nowhere keeps a null position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModeSwitcher.Utilities
{
    public class DsProtoBinPack
    {
        public class Position
        {
            public int pos_x;
            public int pos_y;
        }

        public class Box
        {
            public int height;
            public int width;
            public IntPtr hwnd;
            public Position position;
        }

        public class Node
        {
            public int pos_x;
            public int pos_y;
            public int height;
            public int width;
            public bool isOccupied;
            public Node rightNode;
            public Node bottomNode;
        }

        public List<Box> _boxes = new List<Box>();
        public Node rootNode;

        public void Pack()
        {
            foreach (Box box in _boxes.OrderByDescending(b => b.height).ThenByDescending(b => b.width))
            {
                Node node = FindNode(rootNode, box.width, box.height);
                box.position = (node == null) ? null : SplitNode(node, box.width, box.height);
            }
        }

        private static Node FindNode(Node node, int width, int height)
        {
            if (node == null)
                return null;
            if (node.isOccupied)
                return FindNode(node.rightNode, width, height) ?? FindNode(node.bottomNode, width, height);
            return (width <= node.width && height <= node.height) ? node : null;
        }

        private static Position SplitNode(Node node, int width, int height)
        {
            node.isOccupied = true;
            node.bottomNode = new Node { pos_x = node.pos_x, pos_y = node.pos_y + height, width = node.width, height = node.height - height };
            node.rightNode = new Node { pos_x = node.pos_x + width, pos_y = node.pos_y, width = node.width - width, height = height };
            return new Position { pos_x = node.pos_x, pos_y = node.pos_y };
        }
    }
}
