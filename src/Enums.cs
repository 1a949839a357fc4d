/// <summary>
/// Declares the shared int-backed enumerations used by the game, from transaction and currency
/// kinds to UI events, platform choices and visual options. Members get values 0, 1, 2 and so on in
/// the order they are declared. Reordering or inserting a member therefore changes the number of
/// every member after it.
/// </summary>
public enum ActionType
{
    CashIn, CashOut
}

public enum Actions
{
    Win, Lose, Get, Open
}

/// <summary>
/// None is the last member here, so it is 2 and default(AnswerType) is Yes (0); an unset field
/// reads as Yes, not None.
/// </summary>
public enum AnswerType
{
    Yes, No, None
}
public enum BankTransactionsTypes
{
    SellInvestment, Invest, InterestRate, Mortgage, Contribute
}

public enum CanvasGroupType
{
    HUD, Health, Fuel, TimeCounter, MoneyCounter, OrcMoneyCounter
}

public enum ChestActionType
{ 
    Closed,
    Open,
    OpenSave,
    InventoryFilled
}

/// <summary>
/// Pink is 0 and Blue is 5, set by position alone.
/// </summary>
public enum ColorType {
    Pink,
    Black,
    White,
    Yellow,
    Green,
    Blue
} 

public enum CreatingKindType
{
    RandomArea, SinglePoint
}

/// <summary>
/// Has the same members and values as MoneyType (Common 0, Orc 1), but the two are distinct types
/// and converting between them needs a cast.
/// </summary>
public enum CurrencyType
{
    Common,
    Orc
}

public enum CurrentBaseState
{
    None, SetPrevious, Initialize, Action, Conclude
}

public enum DropValueTypes
{
    DropStarted, 
    DroppingUpdated, 
    DropEnded, 
    Percentage
}
public enum EnvironmentType
{
    Dev, Qa, Prod, Local
}

public enum GenderVideo
{
    Male,Female
}

public enum InvestStates
{
    None, Bought, Sold, Mortgaged
}

public enum KingdomName
{
    SunKingdom, WaterKingdom, EarthKingdom, FireKingdom
}

public enum LeanProp { position, localPosition, x, y, z, localX, localY, localZ, scale, color }


public enum MinigameTutorialType { ShowPanel, ShowInstructions, HidePanel, HideInstructions, ShowPanelPopUp, HidePauseButton, ShowPauseButton}

public enum MoneyType
{   
    Common,
    Orc
}
public enum MultipleChoiceAnswerType { None, A, B, C, D }
public enum OilLightStates {
        None,
        Equiped,
        Using,
        Recharging,
        Empty,
        Unequipped,
        NoOil
    }

public enum PiecesPuzzleKind {

    Corner,
    T_type,
    Line,
    Empty
}

public enum PlatformSelection
{
    PC, Mobile, WebGL
}

public enum ReferenceForSequencer
{
    Background, 
    Foreground
}

public enum SpecialSurfaces
{
    OutOfSurface, MovingOnSurface, StopMovingOnSurface
}

public enum StorageIcons
{
    None, CloudIcon, LocalIcon
}

public enum StoreType
{
    None, 
    Buy,
    Sell
}

public enum TimeCounterTypes
{
    TimerStarted, TimerUpdated, TimerEnded
}

public enum TimeOfDay
{
    Day, Night
}

/// <summary>
/// Shares names with BankTransactionsTypes but not values: Mortgage is 0 here and 3 there, and
/// Contribute is 2 here and 4 there.
/// </summary>
public enum TransactionBankTypes
{
    Mortgage, Sell, Contribute, Scam, Investment, Loan, Performance, Debt
}

public enum TransactionEntity
{
    Blacksmiths, Bank, Transport, Trader, Orc, Chest, Enemy, NPC, Puzzle, Other
}

public enum TransactionTypes
{
    Merchants, Consumables, Motion, Conversion, Quest, Pickup
}
public enum Types
{
    Fight, Chest, Lifes, Challenges, Riddles
}
/// <summary>
/// None sits in the middle, so its value is 34 and default(UIEventTypes) is Accept (0), not None.
/// </summary>
public enum UIEventTypes
{
    Accept, Back, Buy, Cancel, Clear, Close, CloseAudio, CloseInvestment, CloseMinimap, 
    Contribute, HoverExit, HoverIn, HoverInMinimap, HoverOutMinimap, Improve, Mortgage, 
    Open, OpenAudio, OpenMissionsPanel, Select, SelectFemale, SelectMale, Sell, SellInvestment, 
    TravelToSun, TravelToWater, TravelToFire, TravelToEarth, ConfirmDestination,CloseForge,OpenForge, CloseBank, ShowQuests, OpenMinimap,
    None, ClosePuzzle, CloseGame, MinimapInterestLocation, ElementClicked, MissionClicked
}
