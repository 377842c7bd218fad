/*
 * Plays a configured sound each time the Button on the same object is clicked, using a listener
 * that is registered in Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonSFX : MonoBehaviour
{
    public string onClickSFX;

    private Button b;

    // Use this for initialization
    void Start()
    {
        b = GetComponent<Button>();
        b.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        // An empty or unset id keeps the button silent.
        if (!string.IsNullOrEmpty(onClickSFX))
        {
            SoundManager.instance.PlayClip(onClickSFX);
        }
    }
}
