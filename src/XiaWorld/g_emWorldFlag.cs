/*
 * Names world flags; None is 0 and DaNeng_Begin is 5.
 */
namespace XiaWorld
{
    public enum g_emWorldFlag
    {
        None,
        Magic_Prophesy,
        Boss_FinishJiaoLong,
        Boss_FinishXiongFeng,
        Boss_FinishZhulong,
        DaNeng_Begin
    }
}
