/*
 * Remembers which inventory slot was last clicked. On each inventory Click event that carries an
 * item, it reads the event system's selected object and stores that object's InventorySlot
 * component. CurrentItemSelected returns the stored slot, which is null if the selected object has
 * no such component.
 */
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
using UnityEngine;
using UnityEngine.EventSystems;

public class InventorySelectionHandler : MonoBehaviour, MMEventListener<MMInventoryEvent>
{
	protected GameObject _currentSelection;

	[Header("Debug")] 
	[MMReadOnly]
	[SerializeField] protected InventorySlot _currentItemSelected;

	public InventorySlot CurrentItemSelected => GetCurrentItem();
		
	protected virtual void OnEnable()
	{
		this.MMEventStartListening<MMInventoryEvent>();
	}

	protected virtual void SetCurrentItemSelected()
	{
		_currentSelection = EventSystem.current.currentSelectedGameObject;
		// With nothing selected, the previously stored slot is kept rather than cleared.
		if (_currentSelection == null)
		{
			return;
		}
		_currentItemSelected = _currentSelection.gameObject.MMGetComponentNoAlloc<InventorySlot>();
	}
	
	/// <summary>
	/// Gets the item currently under its cursor
	/// </summary>
	/// <returns>The item.</returns>
	protected InventorySlot GetCurrentItem()
	{
		return _currentItemSelected;
	}
	
	public void OnMMEvent(MMInventoryEvent eventType)
	{
		// Events without an item are dropped and leave the stored slot as it was.
		if (eventType.EventItem == null)
		{
			return;
		}

		switch (eventType.InventoryEventType)
		{
			case MMInventoryEventType.Click:
				SetCurrentItemSelected();
				break;
		}
	}

	protected virtual void OnDisable()
	{
		this.MMEventStopListening<MMInventoryEvent>();
	}
}
