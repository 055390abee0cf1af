// Stands in for ComponentOne's C1FlexGrid (namespace C1.Win.C1FlexGrid): rows, tree nodes and the tree settings
// its callers in MISAREN.DCOM use. This is the project's own code, not the vendor's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    /// <summary>One grid row: cell values by column, an optional tree node and styles.</summary>
    public class Row
    {
        private readonly C1FlexGrid grid;
        private object[] data = new object[0];
        private Dictionary<int, CellStyle> cellStyles;
        private Node node;
        private CellStyle style;

        internal Row(C1FlexGrid grid)
        {
            this.grid = grid;
        }

        public int Index { get; internal set; }

        public object UserData { get; set; }

        public object this[int col]
        {
            get { return col < data.Length ? data[col] : null; }
            set
            {
                if (col >= data.Length)
                {
                    Array.Resize(ref data, col + 1);
                }
                data[col] = value;
                grid.OnCellChanged(Index, col);
            }
        }

        /// <summary>Setting true makes the row a tree node at level 0.</summary>
        public bool IsNode
        {
            get { return node != null; }
            set
            {
                if (value != IsNode)
                {
                    node = value ? new Node(grid, this) : null;
                    grid.Changed();
                }
            }
        }

        public Node Node
        {
            get { return node; }
        }

        public CellStyle Style
        {
            get { return style; }
            set { style = value; grid.Invalidate(); }
        }

        internal CellStyle GetCellStyle(int col)
        {
            CellStyle cellStyle = null;
            if (cellStyles != null)
            {
                cellStyles.TryGetValue(col, out cellStyle);
            }
            return cellStyle;
        }

        internal void SetCellStyle(int col, CellStyle cellStyle)
        {
            if (cellStyles == null)
            {
                cellStyles = new Dictionary<int, CellStyle>();
            }
            cellStyles[col] = cellStyle;
            grid.Invalidate();
        }
    }

    /// <summary>The grid's rows, the fixed header row first.</summary>
    public class RowCollection : IEnumerable
    {
        private readonly C1FlexGrid grid;
        private readonly List<Row> list = new List<Row>();

        internal RowCollection(C1FlexGrid grid)
        {
            this.grid = grid;
            list.Add(new Row(grid));
            DefaultSize = 18;
        }

        /// <summary>The header row is the one fixed row.</summary>
        public int Fixed
        {
            get { return 1; }
        }

        public int DefaultSize { get; set; }
        public int MaxSize { get; set; }
        public int MinSize { get; set; }

        public int Count
        {
            get { return list.Count; }
            set
            {
                while (list.Count < value)
                {
                    list.Add(new Row(grid));
                }
                list.RemoveRange(value, list.Count - value);
                Renumber(0);
            }
        }

        public Row this[int index]
        {
            get { return list[index]; }
        }

        public Row Add()
        {
            return Insert(list.Count);
        }

        public Row Insert(int index)
        {
            Row row = new Row(grid);
            list.Insert(index, row);
            Renumber(index);
            return row;
        }

        public void Remove(int index)
        {
            RemoveRange(index, 1);
        }

        internal void RemoveRange(int index, int count)
        {
            list.RemoveRange(index, count);
            Renumber(index);
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        private void Renumber(int from)
        {
            for (int i = from; i < list.Count; i++)
            {
                list[i].Index = i;
            }
            grid.Changed();
        }
    }

    /// <summary>
    /// A row seen as a tree node. The tree lives in the row order: a node's subtree is the rows after it up to
    /// the next node row at its level or above.
    /// </summary>
    public class Node
    {
        private readonly C1FlexGrid grid;
        private bool expanded = true;
        internal Image Image;

        internal Node(C1FlexGrid grid, Row row)
        {
            this.grid = grid;
            Row = row;
        }

        public Row Row { get; private set; }

        public int Level { get; set; }

        public object Key { get; set; }

        public bool Expanded
        {
            get { return expanded; }
            set { expanded = value; grid.Changed(); }
        }

        /// <summary>The number of direct children.</summary>
        public int Children
        {
            get
            {
                int count = 0;
                for (Node child = GetNode(NodeTypeEnum.FirstChild); null != child; child = child.GetNode(NodeTypeEnum.NextSibling))
                {
                    count++;
                }
                return count;
            }
        }

        public Node GetNode(NodeTypeEnum relation)
        {
            RowCollection rows = grid.Rows;
            int end = SubtreeEnd();
            switch (relation)
            {
                case NodeTypeEnum.Parent:
                    for (int i = Row.Index - 1; i >= rows.Fixed; i--)
                    {
                        if (rows[i].IsNode && rows[i].Node.Level < Level)
                        {
                            return rows[i].Node;
                        }
                    }
                    return null;
                case NodeTypeEnum.NextSibling:
                    return end < rows.Count && rows[end].Node.Level == Level ? rows[end].Node : null;
                case NodeTypeEnum.LastChild:
                    Node last = null;
                    for (Node child = GetNode(NodeTypeEnum.FirstChild); null != child; child = child.GetNode(NodeTypeEnum.NextSibling))
                    {
                        last = child;
                    }
                    return last;
                default:
                    for (int i = Row.Index + 1; i < end; i++)
                    {
                        if (rows[i].IsNode)
                        {
                            return rows[i].Node;
                        }
                    }
                    return null;
            }
        }

        public Node AddNode(NodeTypeEnum position, object data)
        {
            return AddNode(position, data, null, null);
        }

        /// <summary>Adds a child row one level down, as first child or else as last child, with data in the tree column.</summary>
        public Node AddNode(NodeTypeEnum position, object data, object key, Image image)
        {
            Row child = grid.Rows.Insert(NodeTypeEnum.FirstChild == position ? Row.Index + 1 : SubtreeEnd());
            child.IsNode = true;
            child.Node.Level = Level + 1;
            child.Node.Key = key;
            child.Node.Image = image;
            child[Math.Max(0, grid.Tree.Column)] = data;
            return child.Node;
        }

        /// <summary>Removes this node's row and its subtree.</summary>
        public void RemoveNode()
        {
            grid.Rows.RemoveRange(Row.Index, SubtreeEnd() - Row.Index);
        }

        private int SubtreeEnd()
        {
            RowCollection rows = grid.Rows;
            int i = Row.Index + 1;
            while (i < rows.Count && !(rows[i].IsNode && rows[i].Node.Level <= Level))
            {
                i++;
            }
            return i;
        }
    }

    /// <summary>
    /// Tree settings. Column is the column that shows the indented nodes (-1: none). Connecting lines are not
    /// drawn: the one grid that asks for them makes them transparent.
    /// </summary>
    public class GridTree
    {
        internal GridTree()
        {
            Column = -1;
            Indent = 16;
            Style = TreeStyleFlags.Symbols;
        }

        public int Column { get; set; }
        public int Indent { get; set; }
        public Image NodeImageCollapsed { get; set; }
        public Image NodeImageExpanded { get; set; }
        public Color LineColor { get; set; }
        public TreeStyleFlags Style { get; set; }
    }
}
