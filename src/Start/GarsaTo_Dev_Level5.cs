/// <summary>The level scene GarsaTo_Dev_Level5: the level base and the point of entry where the train to the Fire
/// kingdom puts the player.</summary>
public class GarsaTo_Dev_Level5 : LevelBase
{
    protected override void BuildLevel()
    {
        EntryPoint("TrainEntryPoint", 0, 2, -4);
    }
}
