/// <summary>
/// Six template names with implicit values 0 through 5, in declaration order.
/// </summary>
public enum LevelUITemplate
{
    Template1_2x,
    Template2_3x,
    Template3_3x,
    Template4_2x,
    Template5_1x,
    Template6_1x
}
