/*
 * Reveals a UI Text gradually: Start stores and blanks it, and while TypeOut is set each frame
 * feeds it to FortuneTeller.Corrupt with an amount shrinking to 0 over UncorruptTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class TypeOutText : MonoBehaviour 
{
    private Text _textObject;
    private string _text;
    public float UncorruptTime = 2f;
    public bool FlashFirstCharacterAfterUncorrupt;
    public bool TypeOut = false;
    private float _typeTimer;

    private void Start()
    {
        _textObject = GetComponent<Text>();
        _text = _textObject.text;
        _textObject.text = string.Empty;
    }

    private void Update()
    {
        if (!TypeOut)
        {
            return;
        }

        // Read before the timer advances: with UncorruptTime 2 and the timer at 0.5, the corrupt
        // amount is 0.75.
        float progress = _typeTimer/UncorruptTime;

        _typeTimer += Time.deltaTime;

        if (progress < 1.0f)
        {
            if (string.IsNullOrEmpty(_textObject.text))
            {
                _textObject.text = _text;
            }
            _textObject.text = FortuneTeller.Corrupt(_textObject.text, _text, 1.0f - Mathf.Clamp(progress, 0.0f, 1.0f));
        }
        else
        {
            _textObject.text = _text;
            if (FlashFirstCharacterAfterUncorrupt)
            {
                // Leading '>' characters are hidden in the second half of each second, as at 3.7
                // s.
                if ((_typeTimer%1f) > 0.5f)
                {
                    _textObject.text = _text.TrimStart('>');
                }
                else
                {
                    _textObject.text = _text;
                }
            }
        }
    }

}
