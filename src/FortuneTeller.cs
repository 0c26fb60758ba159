/*
 * At random intervals, picks a line from a text asset and floats it across the canvas from one
 * edge toward the opposite one, tinted from the color correction ramp. While moving, the text
 * starts fully scrambled, clears around the halfway point and scrambles again before its object is
 * destroyed. Each line runs in its own coroutine, so several can be on screen at once.
 */
using System.Collections;
using System;
using System.Text;
using UnityEngine.UI;
using UnityEngine;

public class FortuneTeller : MonoBehaviour
{

    public TextAsset Strings;

    public float MinStringDelay = 5;
    public float MaxStringDelay = 25;
    public float MinStringDisplayTime = 2f;
    public float MaxStringDisplayTime = 5f;

    string[] _strings;
    float _nextStringDelay;
    float _timer;
    int _randomStringIdx;

    public GameObject TextPrefab;

    Texture2D _rampTexture;

    // Use this for initialization
    void Start()
    {
        // Lines are split on '\n' only.
        _strings = Strings.text.Split(new[] { '\n' });
        _nextStringDelay = UnityEngine.Random.Range(MinStringDelay, MaxStringDelay);
        _timer = 0;

        var colCorr = FindObjectOfType(typeof(ColorCorrectionEffect)) as ColorCorrectionEffect;
        if (colCorr != null)
        {
            _rampTexture = colCorr.textureRamp as Texture2D;
        }
    }

    // Update is called once per frame
    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer > _nextStringDelay)
        {
            _timer = 0;
            // The step is between 1 and Length − 2, so with three or more lines the same one never
            // shows twice in a row. For example, 10 lines, index 7 and step 5 give index 2.
            _randomStringIdx = (_randomStringIdx + UnityEngine.Random.Range(1, _strings.Length - 1)) % _strings.Length;


            Color textColor = Color.white;
            if (_rampTexture)
            {                
                // A sync value of 0 to 1 maps to ramp column 0 to 255.
                int rampSampleOffset = Mathf.FloorToInt(Singleton<GameManager>.Instance.DoubleTimeSyncValue.Value * 255.999f);
                textColor = _rampTexture.GetPixel(rampSampleOffset, 0);
            }

            StartCoroutine(DisplayString(_strings[_randomStringIdx], textColor));
            _nextStringDelay = UnityEngine.Random.Range(MinStringDelay, MaxStringDelay);
        }
    }

    IEnumerator DisplayString(string s, Color color)
    {
        s = s.ToUpper();

        GameObject textObject = Instantiate(TextPrefab) as GameObject;
        textObject.GetComponent<RectTransform>().SetParent(transform, true);
        textObject.transform.localScale = Vector3.one;

        // starting and ending positions
        Vector2 edgeOfScreen;
        Vector2 offScreenTarget;

        // choose left/right or top/bottom
        if (UnityEngine.Random.value < 0.5f)
        {
            // The text starts on the top or bottom edge at a random x and heads for the opposite
            // edge. C# % keeps the sign of the left side, so a start x of -400 with a draw of 100
            // targets -100, and 400 with a draw of 600 targets 200.
            edgeOfScreen.x = UnityEngine.Random.Range(-500f, 500f);
            edgeOfScreen.y = UnityEngine.Random.value < 0.5f ? 310f : -310f;

            offScreenTarget.x = (edgeOfScreen.x + 200f + UnityEngine.Random.Range(0f, 800f)) % 500f;
            offScreenTarget.y = -edgeOfScreen.y;
        }
        else
        {
            edgeOfScreen.x = UnityEngine.Random.value < 0.5f ? 500f : -500f;
            edgeOfScreen.y = UnityEngine.Random.Range(-310f, 310f);

            offScreenTarget.x = -edgeOfScreen.x;
            // Same scheme on the side edges, with 310 as the bound.
            offScreenTarget.y = (edgeOfScreen.y + 100f + UnityEngine.Random.Range(0f, 520f)) % 310f;
        }

        Vector2 moveVec = offScreenTarget - edgeOfScreen;



        textObject.transform.localPosition = edgeOfScreen;

        var textComponent = textObject.GetComponent<Text>();
        textComponent.color = color;
        textComponent.text = Corrupt(s, s, 1);

        float waitTime = UnityEngine.Random.Range(MinStringDisplayTime, MaxStringDisplayTime);
        // Lines over 50 characters stay longer: 100 characters doubles the time.
        waitTime *= Mathf.Max(1f, s.Length/50f);

        float timer = 0;
        while (timer < waitTime)
        {
            float percent = timer / waitTime;
            Vector3 currPos = edgeOfScreen + moveVec * percent;

            textObject.transform.localPosition = currPos;
            // The corruption level goes 1 → 0 → 1 as percent runs 0 → 0.5 → 1, so the line is
            // readable near the middle of its path.
            textComponent.text = Corrupt(textComponent.text, s, Mathf.Abs(1 - percent*2));
            

            timer += Time.deltaTime;
            yield return null;
        }

        // The object is destroyed wherever it is when time runs out, just short of the target.
        Destroy(textObject);
    }

    /// <summary>
    /// Builds a string as long as the original, where each character is scrambled with probability
    /// corruptPercent and otherwise restored. currString must be at least as long as
    /// uncorruptedString.
    /// </summary>
    public static string Corrupt(string currString, string uncorruptedString, float corruptPercent)
    {
        StringBuilder strBuilder = new StringBuilder(uncorruptedString.Length);
        for (int i = 0; i < uncorruptedString.Length; i++)
        {
            char uncorruptedChar = uncorruptedString[i];
            char currChar = currString[i];

            if (UnityEngine.Random.value < corruptPercent)
            {
                // A still-correct character is always replaced with a random code from 0 to 254.
                // An already scrambled one is re-randomized only a quarter of the time, so the
                // noise does not change every frame.
                if (currChar == uncorruptedChar || UnityEngine.Random.value < .25)
                {
                    strBuilder.Append((char)UnityEngine.Random.Range(0, 255));
                }
                else
                {
                    strBuilder.Append(currChar);
                }
            }
            else
            {
                strBuilder.Append(uncorruptedChar);
            }
        }

        return strBuilder.ToString();
    }
}
