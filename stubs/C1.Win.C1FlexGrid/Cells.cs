// Stands in for ComponentOne's C1FlexGrid (namespace C1.Win.C1FlexGrid): columns, cell styles and cell ranges
// as its callers in MISAREN.DCOM use them. This is the project's own code, not the vendor's.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class Column
    {
        private readonly C1FlexGrid grid;
        private int width = -1;
        internal readonly int Index;
        internal Control Editor;

        internal Column(C1FlexGrid grid, int index)
        {
            this.grid = grid;
            Index = index;
        }

        /// <summary>Width in pixels; the grid's default width until set.</summary>
        public int Width
        {
            get { return width < 0 ? grid.Cols.DefaultWidth : width; }
            set { width = value; grid.Invalidate(); }
        }

        /// <summary>Width as painted: the last column widens to the grid's edge when ExtendLastCol is set.</summary>
        public int WidthDisplay
        {
            get { return grid.DisplayWidth(this); }
        }

        /// <summary>null: text box; "a|b": list; a leading "|" lets text be typed; a trailing "..." adds a cell button.</summary>
        public string ComboList { get; set; }
    }

    public class ColumnCollection
    {
        private readonly C1FlexGrid grid;
        private readonly List<Column> list = new List<Column>();
        internal int Fixed;
        internal int DefaultWidth = 75;

        internal ColumnCollection(C1FlexGrid grid)
        {
            this.grid = grid;
        }

        internal int Count
        {
            get { return list.Count; }
            set
            {
                while (list.Count < value)
                {
                    list.Add(new Column(grid, list.Count));
                }
                list.RemoveRange(value, list.Count - value);
            }
        }

        public Column this[int index]
        {
            get { return list[index]; }
        }
    }

    /// <summary>A named style; the colours come from the grid's StyleInfo (empty: the grid's own).</summary>
    public class CellStyle
    {
        internal Color BackColor;
        internal Color ForeColor;

        internal CellStyle(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>Styles by name, created on first use.</summary>
    public class CellStyleCollection
    {
        private readonly Dictionary<string, CellStyle> styles = new Dictionary<string, CellStyle>();

        public CellStyle this[string name]
        {
            get
            {
                CellStyle style;
                if (!styles.TryGetValue(name, out style))
                {
                    styles[name] = style = new CellStyle(name);
                }
                return style;
            }
        }
    }

    /// <summary>Rows r1..r2 by columns c1..c2 of a grid; a range made with new CellRange() is not valid.</summary>
    public struct CellRange
    {
        private readonly C1FlexGrid grid;
        public int r1;
        internal int c1, r2, c2;

        internal CellRange(C1FlexGrid grid, int r1, int c1, int r2, int c2)
        {
            this.grid = grid;
            this.r1 = r1;
            this.c1 = c1;
            this.r2 = r2;
            this.c2 = c2;
        }

        public bool IsValid
        {
            get { return null != grid && r1 >= 0 && c1 >= 0 && r2 < grid.Rows.Count && c2 < grid.Cols.Count; }
        }

        /// <summary>The style of the range's first cell; setting it styles every cell of the range.</summary>
        public CellStyle Style
        {
            get { return grid.Rows[r1].GetCellStyle(c1); }
            set
            {
                for (int r = r1; r <= r2; r++)
                {
                    for (int c = c1; c <= c2; c++)
                    {
                        grid.Rows[r].SetCellStyle(c, value);
                    }
                }
            }
        }
    }
}
