/*
 * Shows an animated marker that follows the pointer while a touch is held. Update spots the start
 * of a touch by comparing GameInput's touch state with the one from the last frame, and then
 * restarts IndicatorRoutine. That routine moves the first child to the pointer each frame, plays
 * the hide animation on release and deactivates the child once the "Exit" state has nearly
 * finished. Pressing M hides the image until the next left click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LANNEREL;

public class TouchIndicator : MonoBehaviour {

    RectTransform _rt;
    RectTransform _trans;
    Animator _animator;
    Image _image;
    Coroutine _routine;
    bool _oldTouching;

    void Awake()
    {
        _rt = (RectTransform)transform;
        _trans = (RectTransform)transform.GetChild(0);
        _animator = _trans.GetComponent<Animator>();
        _image = GetComponentInChildren<Image>();
    }

	void Update()
    {
        if(_image == null)
        {
            _image = GetComponentInChildren<Image>();
        }

        if (Input.GetKeyDown(KeyCode.M) && _image)
        {
            _image.enabled = false;
        }
        else if (Input.GetMouseButtonDown(0) && _image)
        {
            _image.enabled = true;
        }

        if (GameInput.Instance.Touching() && !_oldTouching)
        {
            // Stopping the old routine keeps a new touch during the fade-out from leaving two
            // routines moving the same marker.
            if(_routine != null)
            {
                StopCoroutine(_routine);
            }

            _trans.gameObject.SetActive(false);
            _routine = StartCoroutine(IndicatorRoutine());
        }

        _oldTouching = GameInput.Instance.Touching();
    }

    IEnumerator IndicatorRoutine()
    {
        _trans.gameObject.SetActive(true);
        _animator.SetBool("Show", true);

        while (GameInput.Instance.Touching())
        {
            Vector2 pos;
            // A null camera is the form this call takes for a screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rt, Input.mousePosition, null, out pos);
            _trans.anchoredPosition = pos;

            yield return null;
        }

        _animator.SetBool("Show", false);

        yield return new WaitUntil(() =>
        {
            var currentAnim = _animator.GetCurrentAnimatorStateInfo(0);
            // Waits until the layer-0 state named "Exit" has passed 99% of its normalized time
            // before the marker is hidden.
            return currentAnim.normalizedTime > 0.99f && currentAnim.IsName("Exit");
        });

        _trans.gameObject.SetActive(false);
    }
}
