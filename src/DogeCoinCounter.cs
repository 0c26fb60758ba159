/*
 * Shows a centered row of spinning coins, one per GameManager.CoinCount, all starting dimmed and
 * small. Each frame it compares GameManager.CoinCollectedCount with the count it last saw. For
 * each newly collected index it plays a delayed pop: brighten and scale up with one sound, then
 * shrink to the active scale with another. Both tween configs are built once in Start and shared
 * by all coins.
 */
using UnityEngine;

public class DogeCoinCounter : MonoBehaviour
{
    public DogeCoinData DogeCoinData;
    public Vector3 DogeCoinLocalPosition = new Vector3(0, 2f, 0);
    public AudioSource BwoingSound;
    public AudioSource CoinSound;

    int _coinCount;

    GameObject[] _coinArray;
    int _currentCoinActiveCount;
    GoTweenConfig _refillScaleUpConfig;
    GoTweenConfig _refillScaleDownConfig;

    // Use this for initialization
    void Start()
    {
        if (DogeCoinData != null && DogeCoinData.DogeCoinPrefab != null)
        {
            _refillScaleUpConfig = new GoTweenConfig().scale(Vector3.one * DogeCoinData.RefillTweenScale);
            _refillScaleDownConfig = new GoTweenConfig().scale(Vector3.one * DogeCoinData.ActiveScale);

            _coinCount = Singleton<GameManager>.Instance.CoinCount;
            _coinArray = new GameObject[_coinCount];

            // Centers the row on the parent: 5 coins give centerOffset 2, so offsets run from -2
            // to 2 times DogeCoinArrayPositionOffset.
            float centerOffset = (_coinCount - 1) * 0.5f;

            for (int i = 0; i < _coinCount; ++i)
            {
                float currOffset = i - centerOffset;
                GameObject dogeCoinObject = (GameObject)Instantiate(DogeCoinData.DogeCoinPrefab);
                if (dogeCoinObject != null)
                {
                    dogeCoinObject.transform.parent = transform;
                    dogeCoinObject.transform.position = transform.position;
                    dogeCoinObject.transform.rotation = transform.rotation;
                    dogeCoinObject.transform.localPosition = DogeCoinLocalPosition + DogeCoinData.DogeCoinArrayPositionOffset * currOffset;
                    RotateEffect rotate = dogeCoinObject.AddComponent<RotateEffect>();
                    if (rotate != null)
                    {
                        rotate.RotationPerSec = 360;
                        // Each coin spins 360 degrees per second about its own random axis.
                        rotate.RotationAxis = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)).normalized;
                    }

                    _coinArray[i] = dogeCoinObject;
                    _coinArray[i].GetComponentInChildren<Renderer>().material.color = DogeCoinData.DogeCoinInactiveColor;
                    _coinArray[i].transform.localScale = new Vector3(DogeCoinData.InactiveScale, DogeCoinData.InactiveScale, DogeCoinData.InactiveScale);
                }
            }

            // Starting at the full count means the first Update with fewer collected just records
            // that number without animating. From then on, each rise animates.
            _currentCoinActiveCount = _coinCount;           
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_coinArray != null)
        {
            int currentCoinCollectedCount = Singleton<GameManager>.Instance.CoinCollectedCount;
            if (currentCoinCollectedCount != _currentCoinActiveCount)
            {
                for (int i = 0; i < _coinCount; ++i)
                {
                    GameObject coin = _coinArray[i];

                    // Only indices between the old and new counts animate: going from 1 to 3
                    // collected pops coins 1 and 2. A drop in the count only updates the stored
                    // number.
                    if (i < currentCoinCollectedCount && i >= _currentCoinActiveCount)
                    {
                        GoTweenChain chain = new GoTweenChain();
                        // The 2 second delay comes before the scale up, and each half of the pop
                        // takes half of RefillTweenDuration.
                        chain.appendDelay(2f);
                        // animation up
                        GoTween scaleUpTween = new GoTween(coin.transform, DogeCoinData.RefillTweenDuration * 0.5f, _refillScaleUpConfig);
                        // The color switches when the scale up begins. BwoingSound and CoinSound
                        // are played without a null check, so both must be assigned.
                        scaleUpTween.setOnBeginHandler((AbstractGoTween t) =>
                        {
                            BwoingSound.Play();
                            coin.GetComponentInChildren<Renderer>().material.color = DogeCoinData.DogeCoinActiveColor;
                        });
                        chain.append(scaleUpTween);

                        // animation down
                        GoTween scaleDownTween = new GoTween(coin.transform, DogeCoinData.RefillTweenDuration * 0.5f, _refillScaleDownConfig);
                        scaleDownTween.setOnBeginHandler((AbstractGoTween t) =>
                        {
                            CoinSound.Play();
                        });
                        chain.append(scaleDownTween);

                        chain.play();
                    }
                }

                _currentCoinActiveCount = currentCoinCollectedCount;
            }
        }
    }
}
