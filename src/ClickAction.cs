/*
 * Raises onClicked on each pointer click, doing nothing when no handler is attached.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickAction : MonoBehaviour, IPointerClickHandler {
    public event Action onClicked;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClicked != null)
            onClicked();
    }
}
