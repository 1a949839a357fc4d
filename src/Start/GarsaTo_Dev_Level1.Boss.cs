/*
 * Builds the level's boss encounter entirely in code, with no scene asset. It first makes prefabs
 * for the minion, the rock and the rock thrower, then the boss, whose components get their private
 * fields through Set by name, and then the boss's AIBrain states. A separate patrol character is
 * built with its own brain. The small helpers below create every decision, transition and state,
 * and each Go target must match a name given to State.
 */
using System.Collections.Generic;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using UnityEngine;

public partial class GarsaTo_Dev_Level1
{
    /// <summary>The boss, its summoning area and its patrol: what the pieces puzzle's win shows (bossElements).</summary>
    Transform bossArena;

    /// <summary>
    /// The boss's AI. Sleeping until the player comes near, it appears (the player frozen while it counts), summons
    /// minions in its area and throws rocks, is vulnerable once the minions are destroyed, summons again after two
    /// hits, and goes back to sleep when the player revives. Its patrol sends a player it spots back to the spawn
    /// point, and rests after two laps.
    /// </summary>
    void BuildBoss()
    {
        // Everything else is a child of the arena, placed at (-30, -8), so moving this one
        // position moves the whole encounter.
        bossArena = Object("BossArena").transform;
        bossArena.localPosition = new Vector3(-30, -8);
        var player = handleWeapon.transform;

        // The minion has 10 health, and Hurting gives it 10 damage on touch.
        var minion = Add<Health>("Minion", prefabs.transform);
        minion.InitialHealth = minion.MaximumHealth = 10;
        Hurting(minion.gameObject, 10);
        // The area sits 3 units below the arena. Both the creating component and the select action
        // use it, one as the spawn collider and the other as the parent of the minions.
        var area = Object("BossArea", bossArena).transform;
        area.localPosition = new Vector3(0, -3);

        var rock = Add<ThrownProjectiles>("BossRock", prefabs.transform);
        rock.Speed = 3;
        Set(rock, "timeThrowing", 1f);
        // The kinematic body and the 0.5 by 0.5 trigger let the rock report overlaps without being
        // pushed by physics.
        rock.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        var rockBox = rock.gameObject.AddComponent<BoxCollider2D>();
        rockBox.isTrigger = true;
        rockBox.size = new Vector2(0.5f, 0.5f);
        var thrower = Add<ProjectileWeapon>("BossRockThrower", prefabs.transform);
        thrower.Projectile = rock;
        // The rock spawns one unit to the left, the side the boss faces from the start (West).
        thrower.ProjectileSpawnOffset = new Vector3(-1, 0);
        // At most one throw every 3 seconds.
        thrower.TimeBetweenUses = 3;

        // ---------- the boss (the animation handler starts before the brain enters its first state) ----------
        var boss = Placed<Character>("Boss", 0, 0, bossArena);
        var go = boss.gameObject;
        var health = go.AddComponent<Health>();
        // With 40 health and 10 damage per hit, four hits bring the boss down.
        health.InitialHealth = health.MaximumHealth = 40;
        Hurting(go, 10);
        go.AddComponent<Animator>();
        go.AddComponent<CharacterAnimationHandler>();
        go.AddComponent<CharacterOrientation2D>().InitialFacingDirection = Character.FacingDirections.West;
        var handle = go.AddComponent<CharacterHandleWeapon>();
        handle.InitialWeapon = thrower;
        handle.WeaponAttachment = boss.transform;
        var create = go.AddComponent<CharacterCreateElements>();
        Set(create, "areaCreateCollider", area);
        Set(create, "timeCreating", 0.5f);
        Set(create, "creationRadius", 1f);
        // At most 2 minions are created, within a radius of 1 inside the area.
        Set(create, "maxCreationElement", 2);
        Set(create, "elementToCreate", minion.transform);
        Set(create, "positionType", CreatingKindType.RandomArea);
        Set(create, "gizmosColor", Color.red);
        player.GetComponent<Health>().OnRevive += create.CharacterRespawned; // the player's revive clears the last round's minions
        // Damage to the boss is switched off by the guard action and back on by the expose action.
        var invulnerable = go.AddComponent<EnemiesHealthInvulnerable>();
        Add<SpriteRenderer>("BossEyes", boss.transform).gameObject.AddComponent<BlinkSprite>();
        var brain = go.AddComponent<AIBrain>();
        brain.Target = player;

        var animation = go.AddComponent<AIActionAnimationHandler>();
        Set(animation, "animationData", new List<AnimationStateData>
        {
            Animation("Sleeping", "Sleeping", AnimatorControllerParameterType.Bool),
            Animation("Appear", "Appear", AnimatorControllerParameterType.Trigger),
            Animation("Summon", "Summoning", AnimatorControllerParameterType.Bool),
            Animation("Vulnerable", "Vulnerable", AnimatorControllerParameterType.Bool),
            Animation("Hurt", "Hurt", AnimatorControllerParameterType.Trigger),
        });
        // The guard runs in Sleeping and Summon and the expose action only in Vulnerable, so the
        // boss can be hurt only while its minions are gone.
        var guard = go.AddComponent<AIActionUnityEvents>();
        guard.TargetEvent.AddListener(invulnerable.SetEnemyDamageDisable);
        var expose = go.AddComponent<AIActionUnityEvents>();
        expose.TargetEvent.AddListener(invulnerable.SetEnemyDamageEnable);
        var appear = go.AddComponent<AIActionAppear>();
        var appearing = Add<AIActionCountingInState>("AppearCounter", boss.transform);
        var select = go.AddComponent<AIActionSelectElementToCreate>();
        Set(select, "elementToSpawn", minion.transform);
        Set(select, "elementParent", area);
        Set(select, "timeCreating", 0.5f);
        Set(select, "elementQuantity", 2);
        var summon = go.AddComponent<AIActionCreateElements>();
        var shoot = go.AddComponent<AIActionShoot2D>();
        var hurting = Add<AIActionCountingInState>("HitsCounter", boss.transform);

        // True when the player is within 4 units on both the X axis and the Y axis.
        var near = go.AddComponent<AIDecisionDistanceToTarget>();
        Set(near, "characterMovementDirection", CharacterMovement.Movements.Free);
        Set(near, "distanceToTargetX", 4f);
        Set(near, "distanceToTargetY", 4f);
        var appeared = Counting(go, appearing, 120); // frames: two seconds
        var cleared = go.AddComponent<AIDecisionElementDestroyed>();
        var hit = go.AddComponent<AIDecisionHitsMade>();
        var enoughHits = Counting(go, hurting, 2); // one frame in Hurt for each hit
        var revived = go.AddComponent<AIDecisionCharacterDead>();
        // the boss's damage feedback tells the brain it was hit
        health.DamageMMFeedbacks = Add<MoreMountains.Feedbacks.MMF_Player>("BossDamageFeedback", boss.transform);
        // Each damage feedback sets the hit flag, which moves the brain from Vulnerable to Hurt.
        health.DamageMMFeedbacks.Events.OnPlay.AddListener(() => hit.SetHitMade(true));

        // Sleeping goes to Appear when the player is near, and after 120 counts Appear goes to
        // Summon. Clearing the minions leads to Vulnerable and a hit leads to Hurt. In Hurt, the
        // first hit counts 1 of 2 and returns to Vulnerable; the second reaches 2 and goes to
        // Summon. Every state except Sleeping and Hurt falls back to Sleeping when the player
        // revives.
        brain.States = new List<AIState>
        {
            State("Sleeping", new AIAction[] { animation, guard }, Go(near, "Appear")),
            State("Appear", new AIAction[] { animation, appear, appearing }, Go(appeared, "Summon"), Go(revived, "Sleeping")),
            State("Summon", new AIAction[] { animation, guard, select, summon, shoot }, Go(cleared, "Vulnerable"), Go(revived, "Sleeping")),
            State("Vulnerable", new AIAction[] { animation, expose }, Go(hit, "Hurt"), Go(revived, "Sleeping")),
            State("Hurt", new AIAction[] { animation, hurting }, Go(enoughHits, "Summon", "Vulnerable")),
        };

        // ---------- its patrol: walks a loop; the first IAIDecisionMaker on it, the path, reports each lap ----------
        var patrol = Placed<Character>("BossPatrol", -4, -7, bossArena);
        var pgo = patrol.gameObject;
        // On the enemies layer with a trigger collider, the patrol overlaps the player without
        // physically blocking it.
        pgo.layer = LayerManager.EnemiesLayer;
        pgo.AddComponent<BoxCollider2D>().isTrigger = true;
        var path = pgo.AddComponent<MMPathMovementExtended>();
        path.MovementSpeed = 4;
        path.ReferenceMMPath = path; // its own points (left null, the loader would make a phantom reference path)
        path.PathElements = new List<MMPathMovementElement>();
        // The four points are the corners of a 4 by 2 rectangle, walked in order.
        foreach (var point in new[] { new Vector3(0, 0), new Vector3(4, 0), new Vector3(4, -2), new Vector3(0, -2) })
            path.PathElements.Add(new MMPathMovementElement { PathElementPosition = point });
        var laps = pgo.AddComponent<AIActionCountingInState>(); // in no state: only names the object whose laps count
        pgo.AddComponent<CharacterMovement>();
        var patrolBrain = pgo.AddComponent<AIBrain>();
        patrolBrain.Target = player;
        var directions = pgo.AddComponent<AIActionMovementDirections>();
        Set(directions, "characterMovementDirection", CharacterMovement.Movements.Strict4Directions);
        Set(directions, "movementSpeed", 4f);
        Set(directions, "changeVelocity", true);
        var spot = pgo.AddComponent<AIActionPatrollingCharacterDetection>();
        var resting = Add<AIActionCountingInState>("RestCounter", patrol.transform);
        // The patrol spots the player within 1.5 units on each axis, closer than the boss's range
        // of 4.
        var sees = pgo.AddComponent<AIDecisionDistanceToTarget>();
        Set(sees, "characterMovementDirection", CharacterMovement.Movements.Free);
        Set(sees, "distanceToTargetX", 1.5f);
        Set(sees, "distanceToTargetY", 1.5f);
        var lapsDone = Counting(pgo, laps, 2);
        var rested = Counting(pgo, resting, 240); // frames: four seconds
        // Spotted has no true state, so the brain stays there while the player is within range and
        // returns to Patrol once the player leaves it. Two laps lead to Rest, and 240 counts
        // return the patrol to Patrol.
        patrolBrain.States = new List<AIState>
        {
            State("Patrol", new AIAction[] { directions }, Go(sees, "Spotted"), Go(lapsDone, "Rest")),
            State("Spotted", new AIAction[] { spot }, Go(sees, null, "Patrol")),
            State("Rest", new AIAction[] { resting }, Go(rested, "Patrol")),
        };
    }

    /// <summary>An enemy body that hurts what it touches, except other enemies.</summary>
    static void Hurting(GameObject enemy, float damage)
    {
        enemy.layer = LayerManager.EnemiesLayer;
        enemy.AddComponent<BoxCollider2D>().isTrigger = true;
        var touch = enemy.AddComponent<DamageOnTouch>();
        // The minimum and maximum are equal, so every touch deals exactly this damage.
        touch.MinDamageCaused = touch.MaxDamageCaused = damage;
        touch.TargetLayerMask = ~LayerManager.EnemiesLayerMask;
    }

    /// <summary>
    /// Pairs an animator state with its parameter; the Bool entries hold a pose while the Trigger
    /// entries fire once.
    /// </summary>
    static AnimationStateData Animation(string state, string parameter, AnimatorControllerParameterType type) =>
        new AnimationStateData { stateName = state, animatorParameterName = parameter, animationType = type };

    /// <summary>
    /// The decision is added to the given object and compares the action's count with the maximum.
    /// </summary>
    static AIDecisionCountingLoops Counting(GameObject on, AIActionCountingInState action, int max)
    {
        var decision = on.AddComponent<AIDecisionCountingLoops>();
        Set(decision, "actionToDecide", action);
        Set(decision, "decisionMax", max);
        return decision;
    }

    /// <summary>
    /// The false state is null by default, so the transition fires only when the decision is true.
    /// </summary>
    static AITransition Go(AIDecision decision, string trueState, string falseState = null) =>
        new AITransition { Decision = decision, TrueState = trueState, FalseState = falseState };

    /// <summary>
    /// The arrays are copied into new lists, which the AIState holds.
    /// </summary>
    static AIState State(string name, AIAction[] actions, params AITransition[] transitions) =>
        new AIState { StateName = name, Actions = new List<AIAction>(actions), Transitions = new List<AITransition>(transitions) };
}
