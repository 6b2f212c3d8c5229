/*
 * Gives Tab and Shift+Tab focus movement to UI selectables by following Unity's navigation links
 * in any frame where a Tab press is seen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TabSelect : MonoBehaviour
{
    private EventSystem eventSystem;

	// Use this for initialization
	void Start ()
	{
	    eventSystem = EventSystem.current;
	}
	
	// Update is called once per frame
	void Update () {
        if(Input.GetKeyDown(KeyCode.Tab))
	    {
            
            Selectable next = null;
	        Selectable current = null;
            
	        // An inactive selected object counts as no selection, so focus falls back to the first
	        // entry of Selectable.allSelectables when any exist.
	        if (eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.activeInHierarchy) { 
	            current = eventSystem.currentSelectedGameObject.GetComponent<Selectable>(); 
	        }
             
	        if (current != null) {
                // Shift+Tab tries the left neighbour, then the one above; plain Tab tries the
                // right neighbour, then the one below. If neither exists, the selection stays
                // where it is.
                if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    next = current.FindSelectableOnLeft();

                    if(next == null)
                    {
                        next = current.FindSelectableOnUp();
                    }
                }
                else
                {
                    next = current.FindSelectableOnRight();

                    if (next == null)
                    {
                        next = current.FindSelectableOnDown();
                    }
                }
	        }
	        else
	        {
	            if(Selectable.allSelectables.Count > 0)
	            {
	                next = Selectable.allSelectables[0];
	            }
	        }
	        if (next != null)
	        {
	            next.Select();
	        }
	    }
	}
}
