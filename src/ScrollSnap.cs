/*
 * Snaps a horizontal ScrollRect to its children: while Moving, Update tracks the child nearest the
 * snap point and fires onDeselect and onSelect as that changes. After a drag, or after Refresh,
 * OnEndDrag waits for the holder to slow below sliderStopSpeed and then calls SnapToIndex.
 * SnapToIndex eases the holder along snapCurve, then sets the index, clears Moving and calls
 * onSelect. Drags do nothing until Refresh has collected the children and set initialised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public ScrollRect buttonScroll;
    
    public RectTransform buttonHolder;

    public float snapTime = 0.5f;
    
    public AnimationCurve snapCurve;

    public bool Moving { get; private set; }

    public float sliderStopSpeed = 200f;
    
    private bool initialised;
    
    private List<Transform> currentContents;
    
    private IEnumerator snapIe;
    
    private float lastSliderPos;

    private Action<int> onSelect, onDeselect;

    private int closestIndex;
    
    public void Refresh(int _startAtIndex, Action<int> _onSelect, Action<int> _onDeselect)
    {
        onSelect = _onSelect;
        onDeselect = _onDeselect;
        
        //set fields
        currentContents = new List<Transform>();
        for (int i = 0; i < buttonHolder.childCount; i++)
            currentContents.Add(buttonHolder.GetChild(i));
        initialised = true;

        closestIndex = _startAtIndex;
        
        OnEndDrag(null);
    }

    private void Update()
    {
        // adjust icons when finger lifted
        if (Moving)
        {
            //find closest to centre
            int prevClosestIndex = closestIndex;
            float closestDistance = float.PositiveInfinity;
            for (int i = 0; i < currentContents.Count; i++)
            {
                // A child is centred when its x plus the holder's x is 0, which is where
                // SnapToIndex puts it: a child at 600 with the holder at -550 is 50 away.
                float distance = Mathf.Abs(currentContents[i].GetComponent<RectTransform>().anchoredPosition.x + buttonHolder.anchoredPosition.x);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = i;
                }
            }
            
            //call on select/deselect
            if (prevClosestIndex != closestIndex)
            {
                onDeselect?.Invoke(prevClosestIndex);
                onSelect?.Invoke(closestIndex);
                AudioController.Play("UI_Tick");
            }
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if(!initialised)
            return;
        if (snapIe != null)
        {
            StopCoroutine(snapIe);
            // Stopping a snap mid-way restores the inertia that SnapToIndex turned off.
            buttonScroll.inertia = true;
        }
        Moving = true;
    }

    public void OnEndDrag(PointerEventData data)
    {
        if(!initialised)
            return;

        // Starting at negative infinity makes the first measured speed infinite, so the wait
        // cannot finish on its first check.
        lastSliderPos = float.NegativeInfinity;
        // Speed is in pixels per second: with 200 at 60 fps, moving less than about 3.3 pixels a
        // frame counts as stopped.
        StartCoroutine(snapIe = EdUtils.RepeatTilCondition(()=>
            Mathf.Abs((buttonHolder.anchoredPosition.x - lastSliderPos)/Time.deltaTime) <= sliderStopSpeed, () =>
        {
            lastSliderPos = buttonHolder.anchoredPosition.x;
        }, () => SnapToIndex(closestIndex)));
    }

    public void SnapToIndex(int _index,bool _immediate = false)
    {
        // Inertia is off so the ScrollRect does not keep moving the holder during the eased
        // movement.
        buttonScroll.inertia = false;
        Vector2 origPos = buttonHolder.anchoredPosition;
        Vector2 targetPos = EdUtils.SetX(buttonHolder.anchoredPosition,
            -currentContents[_index].GetComponent<RectTransform>().anchoredPosition.x);
        
        // _immediate gives the timer a zero duration; completion sets the exact target and calls
        // onSelect even if Update already reported this index.
        StartCoroutine(snapIe = EdUtils.TimerLoop(_immediate?0:snapTime,t =>
            {
                buttonHolder.anchoredPosition = Vector2.Lerp(origPos, targetPos,snapCurve.Evaluate(t));
            },()=>
            {
                closestIndex = _index;
                buttonHolder.anchoredPosition = targetPos;
                Moving = false;
                onSelect?.Invoke(_index);
            }));
    }
}
