// Stands in for ComponentOne's C1FlexGrid (namespace C1.Win.C1FlexGrid): the event arguments, handlers and
// setting enums its callers in MISAREN.DCOM use. This is the project's own code, not the vendor's.
using System;
using System.Drawing;

namespace C1.Win.C1FlexGrid
{
    public delegate void RowColEventHandler(object sender, RowColEventArgs e);
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);
    public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);
    public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);

    /// <summary>A cell an edit or change is about; Cancel stops the edit (BeforeEdit).</summary>
    public class RowColEventArgs : EventArgs
    {
        internal RowColEventArgs(int row, int col) { Row = row; Col = col; }
        public int Row { get; private set; }
        public int Col { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>The edited cell before its value is taken; Cancel keeps the editor open.</summary>
    public class ValidateEditEventArgs : RowColEventArgs
    {
        internal ValidateEditEventArgs(int row, int col) : base(row, col) { }
    }

    /// <summary>The selection the cursor moves to.</summary>
    public class RangeEventArgs : EventArgs
    {
        internal RangeEventArgs(CellRange newRange) { NewRange = newRange; }
        public CellRange NewRange { get; private set; }
    }

    /// <summary>One cell being painted. A handler that calls DrawCell paints the cell itself, in parts.</summary>
    public class OwnerDrawCellEventArgs : EventArgs
    {
        private readonly C1FlexGrid grid;
        internal bool Drawn;

        internal OwnerDrawCellEventArgs(C1FlexGrid grid, Graphics graphics, int row, int col, Rectangle bounds)
        {
            this.grid = grid;
            Graphics = graphics;
            Row = row;
            Col = col;
            Bounds = bounds;
        }

        public int Row { get; private set; }
        public int Col { get; private set; }
        public Rectangle Bounds { get; private set; }
        public Graphics Graphics { get; private set; }

        public void DrawCell(DrawCellFlags flags)
        {
            grid.DrawCellParts(Graphics, Row, Col, Bounds, flags);
            Drawn = true;
        }
    }

    [Flags]
    public enum DrawCellFlags { Background = 1, Border = 2, Content = 4 }

    public enum NodeTypeEnum { FirstChild, LastChild, NextSibling, Parent }

    // The grid neither drags, resizes nor sorts; None, the only setting the callers make, is what it does.
    public enum AllowDraggingEnum { None }
    public enum AllowResizingEnum { None }
    public enum AllowSortingEnum { None }

    public enum AllowMergingEnum { None, Nodes }

    public enum HighLightEnum { Always, Never, WithFocus }

    [Flags]
    public enum ScrollFlags { None = 0, ShowScrollTips = 1 }

    public enum SelectionModeEnum { Cell, Row }

    public enum FocusRectEnum { None, Solid }

    public enum DrawModeEnum { Normal, OwnerDraw }

    [Flags]
    public enum TreeStyleFlags { None = 0, Lines = 1, Symbols = 2 }
}
