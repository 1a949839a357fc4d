/// <summary>The level scene GarsaTo_Dev_Level2: the level base.</summary>
public class GarsaTo_Dev_Level2 : LevelBase
{
    protected override void BuildLevel()
    {
    }
}
