// Stands in for FairyGUI: the enums its objects take.
namespace FairyGUI
{
    public enum ListLayoutType { SingleColumn, SingleRow, FlowHorizontal, FlowVertical, Pagination }
    public enum ListSelectionMode { Single, Multiple, Multiple_SingleClick, None }
    public enum ButtonMode { Common, Check, Radio }
    public enum AutoSizeType { None, Both, Height, Shrink }
    public enum AlignType { Left, Center, Right }
    public enum VertAlignType { Top, Middle, Bottom }
    public enum OverflowType { Visible, Hidden, Scroll }
    public enum FillType { None, Scale, ScaleMatchHeight, ScaleMatchWidth, ScaleFree, ScaleNoBorder }
    public enum FillMethod { None, Horizontal, Vertical, Radial90, Radial180, Radial360 }
    public enum ProgressTitleType { Percent, ValueAndMax, Value, Max }
    public enum PopupDirection { Auto, Up, Down }
    public enum ChildrenRenderOrder { Ascent, Descent, Arch }
    public enum GroupLayoutType { None, Horizontal, Vertical }
    public enum RelationType
    {
        Left_Left, Left_Center, Left_Right, Center_Center, Right_Left, Right_Center, Right_Right,
        Top_Top, Top_Middle, Top_Bottom, Middle_Middle, Bottom_Top, Bottom_Middle, Bottom_Bottom,
        Width, Height, LeftExt_Left, LeftExt_Right, RightExt_Left, RightExt_Right,
        TopExt_Top, TopExt_Bottom, BottomExt_Top, BottomExt_Bottom, Size
    }
}
