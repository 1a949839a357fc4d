/// <summary>The level scene GarsaTo_Dev_Level2: the level base, the investments and the banker.</summary>
public partial class GarsaTo_Dev_Level2 : LevelBase
{
    protected override void BuildLevel()
    {
        BuildInvestments();
        BuildBank();
    }
}
