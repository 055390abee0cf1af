/*
 * Two C1FlexGrid subclasses: one ignores mouse-wheel input through an empty OnMouseWheel override,
 * and the other adds no behaviour.
 */
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace MISAREN.DCOM
{
    /// <summary>
    /// 主窗口的表格：不随鼠标滚轮滚动
    /// </summary>
    public class NoMouseWheelGrid : C1FlexGrid
    {
        /// <summary>
        /// Because the base method is not called, the MouseWheel event is not raised either.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
        }
    }

    /// <summary>
    /// 参数配置窗口的分组表格
    /// </summary>
    public class DCOMFlexGrid : C1FlexGrid
    {
    }
}
