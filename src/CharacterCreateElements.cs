/*
 * A character ability that spawns copies of a prefab under a parent transform, one per coroutine
 * step with a pause between spawns, and tracks each copy's Health. Callers may set the count,
 * prefab, parent and delay, then call CreateElements. It refuses to start while a run is in
 * progress and destroys the parent's existing children first. Each spawned Health reports its
 * death here, and ElementsDestroyed compares those deaths with the number spawned so far, so
 * callers can tell when a wave is cleared. RestartElementDestroyed resets both counters between
 * waves.
 */
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Feedbacks;
using MoreMountains.TopDownEngine;
using UnityEngine;

public class CharacterCreateElements : CharacterAbility
{   
    [Header("CreateAreaCollider")]
    [SerializeField] protected Transform areaCreateCollider;
    [Header("Settings")]
    [SerializeField] protected float timeCreating;
    [SerializeField] protected float creationRadius;
    [SerializeField] protected int maxCreationElement;
    [SerializeField] protected Transform elementToCreate;
    [SerializeField] protected CreatingKindType positionType;
    [SerializeField] protected Color gizmosColor;

    /// <summary>
    /// Never null, because the getter creates the list on first use.
    /// </summary>
    public List<Health> ElementsCreated => GetElementsCreated();
    
    protected List<Health> _elementsCreated;
    /// <summary>
    /// Deaths reported by spawned elements, clamped to the spawned count.
    /// </summary>
    protected int _destroyedCounted;
    /// <summary>
    /// Number of Health-bearing elements spawned in the current run, updated after each spawn.
    /// </summary>
    protected int _elementCounts;
    protected bool _isCreating;
    
    public virtual void SetMaxCreationElement(int countCreation)
    {
        maxCreationElement = countCreation;
    }

    public virtual void SetElementToSpawn(Transform elementToSpawn)
    {
        elementToCreate = elementToSpawn;
    }
    
    public virtual void SetElementParent(Transform elementParent)
    {
        areaCreateCollider = elementParent;
    }
    
    public virtual void SetTimeElementSpawn(float timeCreating)
    {
        this.timeCreating = timeCreating;
    }
    
    /// <summary>
    /// Old entries are dropped and the parent emptied before the coroutine starts, but the death
    /// counters are not reset here.
    /// </summary>
    public virtual void CreateElements()
    {
        if(_isCreating)
            return;
        
        _elementsCreated ??= new List<Health>();
        _elementsCreated.Clear();
        _isCreating = true;
        ClearElementParent();
        StartCoroutine(SubCreatingElement());
    }

    public virtual void CharacterRespawned()
    {
        ClearElementParent();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling stops the spawn coroutine, so a later CreateElements may start again.
        _isCreating = false;
    }
    
    /// <summary>
    /// Destroy is deferred to the end of the frame, so destroying children while iterating over
    /// them is allowed.
    /// </summary>
    protected virtual void ClearElementParent()
    {
        foreach (Transform child in areaCreateCollider)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// The count is read once at the start, so SetMaxCreationElement during a run does not change
    /// it. With 3 elements and a 2-second delay, spawns happen at about 0, 2 and 4 seconds and the
    /// run ends near 6.
    /// </summary>
    protected virtual IEnumerator SubCreatingElement()
    {
        int elementsToCreate = maxCreationElement;
        int countCreating = 0;
        while (countCreating < elementsToCreate)
        {
            // CreateElement returns true on every path, so each WaitUntil ends after a single
            // spawn.
            yield return new WaitUntil(() => CreateElement(countCreating));
            _elementCounts = _elementsCreated.Count;
            yield return new WaitForSeconds(timeCreating);
            countCreating += 1;
        }
        
        _isCreating = false;
    }
    
    /// <summary>
    /// The element is parented before it is moved, and only x and y come from the chosen point; z
    /// stays at the parent's z.
    /// </summary>
    protected virtual bool CreateElement(int elementReference)
    {
        var pass = true;
        if(MaxElementsCreated(elementReference))
            return pass;
        
        Vector3 randomPosition = Vector3.zero;
        var element = Instantiate(elementToCreate, areaCreateCollider);
        AddToList(element);
        switch (positionType)
        {
            case CreatingKindType.RandomArea:
                // A random point inside a sphere of creationRadius around the parent; with radius
                // 2 it can lie up to 2 units away before z is flattened.
                randomPosition = areaCreateCollider.transform.position + Random.insideUnitSphere * creationRadius;
                break;
            case CreatingKindType.SinglePoint:
                randomPosition = areaCreateCollider.transform.position;
                break;
        }
        
        element.position = new Vector3(randomPosition.x, randomPosition.y, areaCreateCollider.position.z);
        PlayAbilityStartFeedbacks();
        return pass;
    }

    /// <summary>
    /// Elements without a Health component are spawned but neither listed nor counted.
    /// </summary>
    protected virtual void AddToList(Transform elementCreated)
    {
        if (elementCreated.TryGetComponent(out Health characterHealth))
        {
            characterHealth.OnDeath += ElementDestroyed;
            _elementsCreated.Add(characterHealth);
        }
    }
    
    protected virtual void ElementDestroyed()
    {
        _destroyedCounted++;
        // Ties the death count to the spawn count: with 3 spawned, a fourth death report still
        // leaves it at 3.
        _destroyedCounted = Mathf.Clamp(_destroyedCounted, 0, _elementCounts);//prevent potentional bugs
    }

    protected virtual bool MaxElementsCreated(int elementCount)
    {
        return elementCount > maxCreationElement;
    }

    protected virtual List<Health> GetElementsCreated()
    {
        _elementsCreated ??= new List<Health>();
        return _elementsCreated;
    }
    
    public virtual void RestartElementDestroyed()
    {
        _destroyedCounted = 0;
        _elementCounts = 0;
    }

    /// <summary>
    /// Also true before anything has spawned, since 0 &gt;= 0.
    /// </summary>
    public virtual bool ElementsDestroyed()
    {
        if(_destroyedCounted >= _elementCounts)
            return true;
        
        return false;
    }
    
    protected virtual void OnDrawGizmos()
    {
        Gizmos.color = gizmosColor;
        Vector3 cubeSize = Vector3.one;
        if(areaCreateCollider != null)
            Gizmos.DrawSphere(areaCreateCollider.position, creationRadius);
    }
}
