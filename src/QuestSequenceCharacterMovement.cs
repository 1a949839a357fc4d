/*
 * Moves story NPCs and the player between teleporter points when dialogue Lua calls
 * MoveNPCCharacter or MovePlayer. Both functions are registered in OnEnable and removed in
 * OnDisable. Points are looked up in a map keyed by each NPC's DialogueActor actor name, which
 * Start builds from npcStoryPoints, so calls need Start to have run. An NPC move plays a fade and
 * waits for the matching MMFadeOutEvent before changing position. The player move only configures
 * the shared TeleporterHandler with a current teleporter and a target.
 */
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Serialization;

public class QuestSequenceCharacterMovement : MonoBehaviour, MMEventListener<MMFadeOutEvent>
{

    [Header("Dependencies")]
    [SerializeField] private List<QuestSequenceData> npcStoryPoints;
    [SerializeField] private MMF_Player fadeFeedbacks;

    [Header("Settings")] 
    [SerializeField] private QuestSequenceSettingsSO settings;
    
    /// <summary>
    /// Filled once in CreateDictionary. Unknown names fall back to the first npcStoryPoints entry
    /// throughout.
    /// </summary>
    private Dictionary<string, QuestSequenceData> _npcStoryPointMap;
    
    private Transform _npcToMove;
    private Transform _npcPoint;
    
    private Character _character;
    private TeleporterExtended _currentTeleporter;
    private TeleporterExtended _characterTeleporterTarget;

    private TeleporterHandler _teleporterHandler;

    private void Awake()
    {
        _teleporterHandler = new TeleporterHandler();
    }

    private void Start()
    {
        CreateDictionary(); 
    }
    
    /// <summary>
    /// The parameter is a double because Lua passes numbers that way, and it is truncated to an
    /// index. Listening starts before the fade plays, so the fade-out event with settings.fadeID is
    /// caught and TeleportNPC moves the NPC to the chosen point.
    /// </summary>
    public void MoveNPCCharacter(string npcName, double referencePoint)
    {
        GetCharacterReference();
        
        _npcToMove = GetCharacterToMove(npcName);
        
        _currentTeleporter = GetPointToGo(npcName, (int)referencePoint);
        _teleporterHandler.SetCurrentTeleport(_currentTeleporter);
        
        _npcPoint = _currentTeleporter.transform;
        
        this.MMEventStartListening();
        
        fadeFeedbacks.PlayFeedbacks(_npcToMove.position);
    }

    public void MovePlayer(string npcName, double referencePoint)
    {
        GetCharacterReference();

        // Passing true selects the player's point list instead of the NPC's.
        _characterTeleporterTarget = GetPointToGo(npcName, (int)referencePoint, true);
        // The player leaves through the NPC's point of the same story step, whichever NPC moved last.
        _teleporterHandler.SetCurrentTeleport(GetPointToGo(npcName, (int)referencePoint));

        _teleporterHandler.SetTeleportTarget(_characterTeleporterTarget, _character.gameObject);
    }
    
    private void TeleportNPC()
    {
        _npcToMove.transform.position = _npcPoint.position;
        
        // Listening stops after one move, so later fades with the same ID do not move the NPC
        // again.
        this.MMEventStopListening();
    }

    private Transform GetCharacterToMove(string npcName)
    {
        Transform npc = null;

        if (_npcStoryPointMap.ContainsKey(npcName))
        {
            npc = _npcStoryPointMap[npcName].npcTransform;
        }
        else
        {
            npc = npcStoryPoints[0].npcTransform;
        }

        return npc;
    }
    
    private TeleporterExtended GetPointToGo(string npcName, int referencePoint, bool playerPoint = false)
    {
        TeleporterExtended point = null;
        int _npcPointStory = 0;
        int _characterPointStory = 0;

        if (_npcStoryPointMap.ContainsKey(npcName))
        {
            // Out-of-range indices fall back to 0, checked separately for each list. For example,
            // 5 with three NPC points gives point 0.
            _npcPointStory = referencePoint < _npcStoryPointMap[npcName].npcStoryPoints.Length && referencePoint >= 0 ? referencePoint : 0;
            _characterPointStory = referencePoint < _npcStoryPointMap[npcName].playerStoryPoints.Length && referencePoint >= 0 ? referencePoint : 0;

            point = !playerPoint ? _npcStoryPointMap[npcName].npcStoryPoints[_npcPointStory] : _npcStoryPointMap[npcName].playerStoryPoints[_characterPointStory];
        }
        else
        {
            point = npcStoryPoints[0].npcStoryPoints[0];
        }

        return point;

    }
    
    private void CreateDictionary()
    {
        if (_npcStoryPointMap == null)
        {
            _npcStoryPointMap = new Dictionary<string, QuestSequenceData>();

            foreach (var story in npcStoryPoints)
            {
                // The key is the actor name of the first DialogueActor under the NPC.
                // Dictionary.Add throws if two entries share an actor name.
                var dialogueActor = story.npcTransform.GetComponentInChildren<DialogueActor>();
                
                _npcStoryPointMap.Add(dialogueActor.actor, story);
            }
        }
    }

    private void GetCharacterReference()
    {
        if (_character == null)
        {
            // Cached on first use, so the first player in LevelManager at that moment stays the
            // target.
            _character = LevelManager.Instance.Players[0];
        }
    }

    private void OnEnable()
    {
        // The lambdas only identify the method signature to register; the arguments in them are
        // never used.
        Lua.RegisterFunction(nameof(MoveNPCCharacter), this,
            SymbolExtensions.GetMethodInfo(() => MoveNPCCharacter(string.Empty, 0)));
        
        Lua.RegisterFunction(nameof(MovePlayer), this,
            SymbolExtensions.GetMethodInfo(() => MovePlayer(string.Empty, 0)));
    }

    private void OnDisable()
    {
        Lua.UnregisterFunction(nameof(MoveNPCCharacter));
        Lua.UnregisterFunction(nameof(MovePlayer));
    }

    public void OnMMEvent(MMFadeOutEvent eventType)
    {
        // Fades with other IDs are ignored, so other fades in the scene leave the NPC in place.
        if (eventType.ID == settings.fadeID)
        {
            TeleportNPC();
        }
    }
    
}

/// <summary>
/// One NPC's transform and its teleporter points, indexed by story step for the NPC and for the
/// player.
/// </summary>
[System.Serializable]
public class QuestSequenceData
{
    public Transform npcTransform;
    public TeleporterExtended[] npcStoryPoints;
    public TeleporterExtended[] playerStoryPoints;
}
