/*
 * Sets a TextMeshPro text from the localisation row chosen by Key every time the object is
 * enabled. Either Chinese system language gets the Chinese font and the matching column, and every
 * other language gets the Roman font and the English text.
 */
using Google2u;
using TMPro;
using UnityEngine;

public class LocalisedText : MonoBehaviour
{
    public TMP_FontAsset RomanFontFile;
    public TMP_FontAsset ChineseFontFile;

    public Localisation.rowIds Key;

    private TextMeshProUGUI _text;

    private static SystemLanguage SystemLanguage
    {
        get
        {
            return Application.systemLanguage;
        }
    }

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        if (SystemLanguage == SystemLanguage.ChineseSimplified || SystemLanguage == SystemLanguage.ChineseTraditional)
        {
            _text.font = ChineseFontFile;
        }
        else
        {
            _text.font = RomanFontFile;
        }

        // Turns the two-character sequence backslash-n in the row text into a real line break, so
        // "A\nB" shows as two lines.
        _text.text = GetText(Localisation.Instance.GetRow(Key)).Replace(@"\n", "\n");
    }

    /// <summary>
    /// Any system language other than the two Chinese variants falls back to the English column.
    /// </summary>
    private static string GetText(LocalisationRow row)
    {
        switch (SystemLanguage)
        {
            case SystemLanguage.ChineseSimplified:
                return row._ChineseSimplified;

            case SystemLanguage.ChineseTraditional:
                return row._ChineseTraditional;

            default:
                return row._English;
        }
    }
}
