/// <summary>The level scene GarsaTo_Dev_Level3: the level base and the point of entry where the train to the Earth
/// kingdom puts the player.</summary>
public class GarsaTo_Dev_Level3 : LevelBase
{
    protected override void BuildLevel()
    {
        EntryPoint("TrainEntryPoint", 0, -2, 4);
    }
}
