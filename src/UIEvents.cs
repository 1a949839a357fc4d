/*
 * Defines event payload structs dispatched through MMEventManager, each carrying a type or value
 * plus an optional sender or item. Listeners registered for a struct type receive every Trigger of
 * that type. Each static Trigger overwrites every field of one shared static instance and
 * dispatches it, so firing an event builds no new instance; the constructors create standalone
 * instances for callers that dispatch their own.
 */
using GallaTix.GarsaTo.Gameplay;
using MoreMountains.InventoryEngine;
using MoreMountains.Tools;
using PixelCrushers.DialogueSystem;

public struct UIEvent 
{
    public UIEventTypes EventType;
    public BaseElementInteractable EventSender;

    /// <summary>
    /// Shared by all Trigger calls of this type; it is passed to TriggerEvent by value, so
    /// listeners get a copy holding the values set just before.
    /// </summary>
    static UIEvent e;
    public UIEvent(UIEventTypes eventType, BaseElementInteractable sender)
    {
        EventType = eventType;
        EventSender = sender;
    }

    /// <summary>
    /// Both fields are overwritten on every call, so nothing from an earlier trigger carries into
    /// the next one.
    /// </summary>
    public static void Trigger(UIEventTypes eventType, BaseElementInteractable sender)
    {
        e.EventType = eventType;
        e.EventSender = sender;
        MMEventManager.TriggerEvent(e);
    }
}

public struct SliderUIEvent
{
    public float Value;
    public BaseElementInteractable EventSender;

    static SliderUIEvent e;
    public SliderUIEvent(float value, BaseElementInteractable sender)
    {
        Value = value;
        EventSender = sender;
    }
    
    /// <summary>
    /// Value is forwarded exactly as given; no range is applied here.
    /// </summary>
    public static void Trigger(float value, BaseElementInteractable sender)
    {
        e.Value = value;
        e.EventSender = sender;
        MMEventManager.TriggerEvent(e);
    }
}

public struct TimeCounterEvent
{
    public TimeCounterTypes EventType;
    public float CurrentTime;
    /// <summary>
    /// Set only by Trigger; the constructor takes no sender, so an instance built with it keeps
    /// EventSender at its default null.
    /// </summary>
    public TimerCounter EventSender;

    static TimeCounterEvent e;
    public TimeCounterEvent(TimeCounterTypes eventType, float currentTime)
    {
        EventType = eventType;
        CurrentTime = currentTime;
    }

    public static void Trigger(TimeCounterTypes eventType, float currentTime, TimerCounter sender)
    {
        e.EventType = eventType;
        e.CurrentTime = currentTime;
        e.EventSender = sender;
        MMEventManager.TriggerEvent(e);
    }
}

public struct BankEvent
{
    public BankTransactionsTypes EventType;
    public InvestData EventItem;

    static BankEvent e;
    public BankEvent(BankTransactionsTypes eventType, InvestData item)
    {
        EventType = eventType;
        EventItem = item;
    }

    /// <summary>
    /// Listeners run inside TriggerEvent, before this method returns, so they see the static
    /// instance before any later Trigger changes it.
    /// </summary>
    public static void Trigger(BankTransactionsTypes eventType, InvestData item)
    {
        e.EventType = eventType;
        e.EventItem = item;
        MMEventManager.TriggerEvent(e);
    }
}

public struct QuestEvent
{
    public QuestState EventType;
    public string QuestName;

    static QuestEvent e;
    public QuestEvent(QuestState eventType, string questName)
    {
        EventType = eventType;
        QuestName = questName;
    }

    /// <summary>
    /// QuestName is passed through unchanged; a null or empty name is not checked here.
    /// </summary>
    public static void Trigger(QuestState eventType, string questName)
    {
        e.EventType = eventType;
        e.QuestName = questName;
        MMEventManager.TriggerEvent(e);
    }
}

public struct DropValuEvent
{
    public DropValueTypes EventType;
    public float CurrentValue;

    static DropValuEvent e;
    public DropValuEvent(DropValueTypes eventType, float currentValue)
    {
        EventType = eventType;
        CurrentValue = currentValue;
    }

    public static void Trigger(DropValueTypes eventType, float currentValue)
    {
        e.EventType = eventType;
        e.CurrentValue = currentValue;
        MMEventManager.TriggerEvent(e);
    }
}

public struct TimeOfDayEvent
{
    public TimeOfDay EventType;
    public int CurrentDay;

    static TimeOfDayEvent e;
    public TimeOfDayEvent(TimeOfDay eventType, int currentDay)
    {
        EventType = eventType;
        CurrentDay = currentDay;
    }

    public static void Trigger(TimeOfDay eventType, int currentDay)
    {
        e.EventType = eventType;
        e.CurrentDay = currentDay;
        MMEventManager.TriggerEvent(e);
    }
}

public struct PlayerOnRoomEvent
{
    public bool playerOnRoom;

    static PlayerOnRoomEvent e;
    public PlayerOnRoomEvent(bool _playerOnRoom)
    {
        playerOnRoom = _playerOnRoom;
    }

    public static void Trigger(bool _playerOnRoom)
    {
        e.playerOnRoom = _playerOnRoom;
        // With a single field, each trigger fully replaces the shared instance's state.
        MMEventManager.TriggerEvent(e);
    }
}

public struct ChestEvent
{
    public Chest ItemChest;
    public ChestActionType EventType;

    static ChestEvent e;
    public ChestEvent(Chest chest, ChestActionType chestAction)
    {
        ItemChest = chest;
        EventType = chestAction;
    }

    /// <summary>
    /// The chest comes first and the action second, unlike the type-first order of most other
    /// Trigger methods here.
    /// </summary>
    public static void Trigger(Chest chest, ChestActionType chestAction)
    {
        e.ItemChest = chest;
        e.EventType = chestAction;
        MMEventManager.TriggerEvent(e);
    }
}

public struct MinigameTutorialEvent
{
    public MinigameTutorialType EventType;

    static MinigameTutorialEvent e;
    public MinigameTutorialEvent(MinigameTutorialType tutorialAction)
    {
        EventType = tutorialAction;
    }

    /// <summary>
    /// Carries only the tutorial action, so listeners cannot tell what raised it.
    /// </summary>
    public static void Trigger(MinigameTutorialType tutorialAction)
    {
        e.EventType = tutorialAction;
        MMEventManager.TriggerEvent(e);
    }
}
