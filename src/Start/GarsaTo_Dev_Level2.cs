/// <summary>The level scene GarsaTo_Dev_Level2: the level base, the Dialogue System (LevelBase's part), the investments, the banker and
/// the bank's onboarding, and the points of entry
/// where level 1's end and the train put the player.</summary>
public partial class GarsaTo_Dev_Level2 : LevelBase
{
    protected override void BuildLevel()
    {
        BuildDialogueSystem();
        BuildInvestments();
        BuildBank();
        BuildOnBoarding();
        EntryPoint("EntryPoint", 0, -4, 2); // level 1's end
        EntryPoint("TrainEntryPoint", 3, -8, 2); // the train to the Water kingdom
    }
}
