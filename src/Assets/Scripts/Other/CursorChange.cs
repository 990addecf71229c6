/*
 * Shows the hover cursor while the pointer is over this UI control and the normal cursor on exit
 * or when the component is disabled; on exit it also clears the event system's selection. Each
 * handler does nothing when no CursorManager instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;



[RequireComponent(typeof(UnityEngine.UI.Selectable))]
public class CursorChange : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (CursorManager.Instance == null) return;
        CursorManager._SetCurserCenter(CursorManager.Instance._HoverCursor);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CursorManager.Instance == null) return;
        CursorManager._SetCurserCenter(CursorManager.Instance._NormalCursor);
        if (GetComponent<UnityEngine.UI.Selectable>()) UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    private void OnDisable()
    {
        if (CursorManager.Instance == null) return;
        CursorManager._SetCurserCenter(CursorManager.Instance._NormalCursor);
    }

}
