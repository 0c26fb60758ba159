/*
 * Tests for the game's UI and scene pieces: coin counter, typed and corrupted text, floating
 * fortunes, the war and peace switch, 16:9 boxing, screen-anchored models, deer, the seed bank
 * mammoth sequence, doge particles and random audio. Each test builds a level with Scenes.Load,
 * often on top of Scenes.Play, then steps Host and checks the results. Ramp adds a colour
 * correction whose lookup returns its input, so colours driven by sync values can be checked.
 * Ui<T> creates objects carrying a RectTransform. Most tests finish by requiring no exception from
 * Host.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    /// <summary>A ColorCorrectionEffect whose 256-wide ramp has red = x / 255.</summary>
    private static void Ramp()
    {
        // Pixel x has red x / 255, so a lookup returns the index it was sampled at. A value of 0.5
        // samples floor(0.5·255.999) = 127 and gives 127/255 ≈ 0.498.
        var ramp = new Texture2D(256, 1);
        for (int x = 0; x < 256; x++)
        {
            ramp.SetPixel(x, 0, new Color(x / 255f, 0f, 0f, 1f));
        }
        new GameObject("Ramp").AddComponent<ColorCorrectionEffect>().textureRamp = ramp;
    }

    private static T Ui<T>(string name) where T : Component
    {
        // The RectTransform is created with the object, so UI components go onto a RectTransform
        // rather than a plain Transform.
        return new GameObject(name, typeof(RectTransform)).AddComponent<T>();
    }

    [Fact]
    public void CoinCounterPopsEachNewlyCollectedCoinAfterTwoSeconds()
    {
        DogeCoinCounter counter = null;
        Scenes.Load(() =>
        {
            Scenes.Play(60f);
            Object.FindObjectOfType<GameManager>().CoinCount = 3;
            counter = new GameObject("Counter").AddComponent<DogeCoinCounter>();
            counter.DogeCoinData = counter.gameObject.AddComponent<DogeCoinData>();
            counter.DogeCoinData.DogeCoinPrefab = Host.Prefab("Coin", typeof(MeshRenderer));
            counter.BwoingSound = Scenes.Track("Bwoing", 1f);
            counter.CoinSound = Scenes.Track("Coin", 1f);
        });
        // The first frame builds one coin per CoinCount, 0.5 apart and centred at height 2: x =
        // -0.5, 0 and 0.5.
        Host.Step();
        var coins = counter.GetComponentsInChildren<RotateEffect>().Select(r => r.transform).ToArray();
        Assert.Equal(3, coins.Length);
        Assert.Equal(new Vector3(-0.5f, 2f, 0f), coins[0].localPosition);
        Assert.Equal(new Vector3(0.5f, 2f, 0f), coins[2].localPosition);
        Quaternion turn = coins[0].localRotation;
        // RotateEffect turns each coin every frame.
        Host.Step();
        Assert.NotEqual(turn, coins[0].localRotation);

        // After one coin is collected, it is still half size and grey at 1.9 s. At 2.4 s it has
        // popped to 1.5–2 in white with the bwoing. At 3.1 s it is back to 1 with the coin sound.
        // The second coin is untouched.
        Singleton<GameManager>.Instance.CoinCollectedCount = 1;
        Host.Run(1.9f);
        Assert.Equal(Vector3.one * 0.5f, coins[0].localScale);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), coins[0].GetComponent<Renderer>().material.color);
        Host.Run(0.5f);
        Assert.InRange(coins[0].localScale.x, 1.5f, 2f);
        Assert.Equal(Color.white, coins[0].GetComponent<Renderer>().material.color);
        Assert.True(counter.BwoingSound.isPlaying);
        Assert.False(counter.CoinSound.isPlaying);
        Host.Run(0.7f);
        Assert.Equal(1f, coins[0].localScale.y, 3);
        Assert.True(counter.CoinSound.isPlaying);
        Assert.Equal(Vector3.one * 0.5f, coins[1].localScale);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TypeOutTextUncorruptsThenBlinksItsPrompt()
    {
        TypeOutText typer = null;
        Scenes.Load(() =>
        {
            var text = Ui<Text>("Text");
            text.text = "> HELLO";
            typer = text.gameObject.AddComponent<TypeOutText>();
            typer.UncorruptTime = 1f;
            typer.FlashFirstCharacterAfterUncorrupt = true;
        });
        var label = typer.GetComponent<Text>();
        // Until TypeOut is set, the label stays empty.
        Host.Run(0.5f);
        Assert.Equal("", label.text);

        typer.TypeOut = true;
        // One frame later the text has its full 7 characters but is garbled.
        Host.Step();
        Assert.Equal(7, label.text.Length);
        Assert.NotEqual("> HELLO", label.text);
        // After the 1 s UncorruptTime the text reads clear.
        Host.Run(1.2f);
        Assert.Equal("> HELLO", label.text);
        // Flashing drops the first character for 0.5 s and then brings it back.
        Host.Run(0.5f);
        Assert.Equal(" HELLO", label.text);
        Host.Run(0.5f);
        Assert.Equal("> HELLO", label.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FortuneTellerDriftsARandomLineAcrossTheScreen()
    {
        FortuneTeller teller = null;
        Scenes.Load(() =>
        {
            Scenes.Play(60f);
            Ramp();
            teller = Ui<FortuneTeller>("Canvas");
            teller.Strings = new TextAsset("alpha\nbeta\ngamma");
            // Fixed delay and display times make each line wait 2 s and then show for 1 s.
            teller.MinStringDelay = teller.MaxStringDelay = 2f;
            teller.MinStringDisplayTime = teller.MaxStringDisplayTime = 1f;
            teller.TextPrefab = Host.Prefab("Line", typeof(RectTransform), typeof(Text));
        });
        var lines = new[] { "ALPHA", "BETA", "GAMMA" };
        string last = null;
        for (int shown = 0; shown < 3; shown++)
        {
            // Frames are stepped until the next line is spawned under the canvas.
            while (teller.GetComponentInChildren<Text>() == null)
            {
                Host.Step();
            }
            var text = teller.GetComponentInChildren<Text>();
            Vector3 start = text.transform.localPosition;
            // A line starts on an edge, at 500 across or 310 up or down, and first appears
            // garbled.
            Assert.True(Mathf.Abs(start.x) == 500f || Mathf.Abs(start.y) == 310f);
            Assert.DoesNotContain(text.text, lines);
            // The line's red comes from the ramp sampled by DoubleTimeSyncValue.
            Assert.Equal(text.color.r, Mathf.Floor(Singleton<GameManager>.Instance.DoubleTimeSyncValue.Value * 255.999f) / 255f, 3);

            // At 0.5 s the line reads as one of the upper-cased strings, differs from the previous
            // line and has moved.
            Host.Run(0.5f);
            Assert.Contains(text.text, lines);
            Assert.NotEqual(last, text.text);
            last = text.text;
            Assert.NotEqual(start, text.transform.localPosition);
            // At 0.95 s it is garbled again, and at 1.05 s it has been removed.
            Host.Run(0.45f);
            Assert.DoesNotContain(text.text, lines);
            Host.Run(0.1f);
            Assert.Null(teller.GetComponentInChildren<Text>());
        }
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CorruptKeepsOrGarblesCharactersByTheShare()
    {
        Host.Reset();
        string clear = new string('A', 200);
        // A share of 0 keeps every character and 1 keeps none. A share of 0.5 should keep about
        // 100 of 200, so 70–130 is accepted.
        Assert.Equal(clear, FortuneTeller.Corrupt(clear, clear, 0f));
        Assert.DoesNotContain('A', FortuneTeller.Corrupt(new string('A', 20), "AAAAAAAAAAAAAAAAAAAA", 1f));
        int kept = FortuneTeller.Corrupt(clear, clear, 0.5f).Count(c => c == 'A');
        Assert.InRange(kept, 70, 130);
    }

    [Fact]
    public void FoodWarSwitchesBetweenWarAndPeace()
    {
        FoodWar war = null;
        Scenes.Load(() =>
        {
            Scenes.Play(60f);
            Ramp();
            war = Ui<FoodWar>("FoodWar");
            war.Text = Ui<Text>("Text");
            war.BackgroundImage = Ui<Image>("Background");
            war.RotateEffect = war.gameObject.AddComponent<RotateEffect>();
            war.RendererToColourize = new GameObject("Plate").AddComponent<MeshRenderer>();
            war.PeaceAudio = Scenes.Track("Peace", 30f);
            war.WarAudio = Scenes.Track("War", 30f);
            war.WarAudio.Play();
        });
        // The first frame sets peace even though WarAudio was playing: peace text, peace audio and
        // 180° a second.
        Host.Step();
        Assert.Equal(war.PeaceText, war.Text.text);
        Assert.True(war.PeaceAudio.isPlaying);
        Assert.False(war.WarAudio.isPlaying);
        Assert.Equal(180f, war.RotateEffect.RotationPerSec);

        Host.Run(1f);
        // Two seconds after the War button, the war text, audio and 450° a second are in place.
        // Text red is near 1, text and background reds sum to 1, and the plate takes the text
        // colour.
        Host.PressButton("War");
        Host.Run(2f);
        Assert.Equal(war.WarText, war.Text.text);
        Assert.True(war.WarAudio.isPlaying);
        Assert.False(war.PeaceAudio.isPlaying);
        Assert.Equal(450f, war.RotateEffect.RotationPerSec);
        Assert.InRange(war.Text.color.r, 0.9f, 1f);
        Assert.Equal(1f, war.Text.color.r + war.BackgroundImage.color.r, 3);
        Assert.Equal(war.Text.color, war.RendererToColourize.material.color);

        // Peace is restored on the next frame, with the background now the red one.
        Host.PressButton("Peace");
        Host.Step();
        Assert.Equal(war.PeaceText, war.Text.text);
        Assert.True(war.PeaceAudio.isPlaying);
        Assert.False(war.WarAudio.isPlaying);
        Assert.Equal(180f, war.RotateEffect.RotationPerSec);
        Assert.InRange(war.BackgroundImage.color.r, 0.9f, 1f);
        Assert.Equal(1f, war.Text.color.r + war.BackgroundImage.color.r, 3);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AspectUtilityBoxesTheCameraToSixteenByNine()
    {
        // 1280×720 is already 16:9. At 2560×1080 the width becomes 1920, giving an x offset of
        // (2560−1920)/2 = 320. At 1280×1024 the height becomes 720, giving a y offset of
        // (1024−720)/2 = 152.
        int[][] screens = { new[] { 1280, 720 }, new[] { 2560, 1080 }, new[] { 1280, 1024 } };
        var rects = new[] { new Rect(0, 0, 1280, 720), new Rect(320, 0, 1920, 1080), new Rect(0, 152, 1280, 720) };
        for (int i = 0; i < 3; i++)
        {
            Camera main = null;
            Scenes.Load(() =>
            {
                Host.SetScreen(screens[i][0], screens[i][1]);
                main = new GameObject("Camera", typeof(Camera), typeof(AspectUtility)).GetComponent<Camera>();
            });
            Host.Step();
            Rect r = AspectUtility.ScreenRect;
            Assert.Equal(rects[i].x, r.x, 0);
            Assert.Equal(rects[i].y, r.y, 0);
            Assert.Equal(rects[i].width, r.width, 0);
            Assert.Equal(rects[i].height, r.height, 0);
            // The integer width and offsets may come out one below the rect values.
            Assert.InRange(AspectUtility.ScreenWidth, (int)rects[i].width - 1, (int)rects[i].width);
            Assert.InRange(AspectUtility.XOffset + AspectUtility.YOffset, (int)(rects[i].x + rects[i].y) - 1, (int)(rects[i].x + rects[i].y));
            var background = GameObject.Find("BackgroundCam");
            // A background camera exists only when the box leaves bars. It clears to black, culls
            // nothing and draws beneath the main camera.
            Assert.Equal(i > 0, background != null);
            if (background != null)
            {
                var cam = background.GetComponent<Camera>();
                Assert.Equal(Color.black, cam.backgroundColor);
                Assert.Equal(0, cam.cullingMask);
                Assert.True(cam.depth < main.depth);
            }
        }
        Assert.Empty(Host.Exceptions);
        // With no camera, Awake reaches its own check ("No camera available") and throws nothing.
        Scenes.Load(() => new GameObject("NoCamera").AddComponent<AspectUtility>());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PlaceAtScreenPosStaysInFrontOfItsUiElement()
    {
        RectTransform attach = null;
        PlaceAtScreenPos place = null;
        Scenes.Load(() =>
        {
            attach = (RectTransform)new GameObject("Attach", typeof(RectTransform)).transform;
            attach.position = new Vector3(3f, 4f, 0f);
            place = new GameObject("Model").AddComponent<PlaceAtScreenPos>();
            place.AttachRectTransform = attach;
        });
        Host.Step();
        // The model sits 5 units toward -z from its element: (3, 4, 0) gives (3, 4, -5), and (1,
        // 2, 3) gives (1, 2, -2).
        Assert.Equal(new Vector3(3f, 4f, -5f), place.transform.position);
        attach.position = new Vector3(1f, 2f, 3f);
        Host.Step();
        Assert.Equal(new Vector3(1f, 2f, -2f), place.transform.position);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DeerAppearsNearThePlayerThenLeaves()
    {
        Deer seen = null;
        Deer hidden = null;
        Scenes.Load(() =>
        {
            Scenes.Play(60f);
            seen = new GameObject("Deer", typeof(MeshRenderer)).AddComponent<Deer>();
            hidden = new GameObject("Deer2").AddComponent<Deer>();
            foreach (var deer in new[] { seen, hidden })
            {
                // 0.05 of a 60 s song is 3 s. The track starts after the 1 s fade-in, so the deer
                // appear around 4 s.
                deer.PercentThroughSongToStartAppearing = 0.05f;
                deer.RelocateMinTimeOnScreen = deer.RelocateMaxTimeOnScreen = 2f;
                deer.RelocateSound = Scenes.Track("Sound", 0.5f);
            }
        });
        // At 3.9 s the deer are still parked at OffScreenPosition.
        Host.Run(3.9f);
        Assert.True(seen.IsOffScreen);
        Assert.Equal(seen.OffScreenPosition, seen.transform.position);
        Host.Run(0.2f);
        Vector3 player = GameObject.FindWithTag(Const.Tag.Player).transform.position;
        // Both deer, with and without a renderer, appear 20 units from the player, face it and
        // play their sound.
        foreach (var deer in new[] { seen, hidden })
        {
            Assert.False(deer.IsOffScreen);
            Assert.Equal(20f, Vector3.Distance(player, deer.transform.position), 3);
            Assert.True(Vector3.Dot(deer.transform.forward, (player - deer.transform.position).normalized) > 0.999f);
            Assert.True(deer.RelocateSound.isPlaying);
        }

        // A deer moved to 9 units from the player leaves on the next frame with its sound. The
        // other deer stays until its 2 s on screen run out.
        hidden.transform.position = player + Vector3.right * 9f;
        Host.Step();
        Assert.True(hidden.IsOffScreen);
        Assert.Equal(hidden.OffScreenPosition, hidden.transform.position);
        Assert.True(hidden.RelocateSound.isPlaying);
        Assert.False(seen.IsOffScreen);
        Host.Run(2f);
        Assert.True(seen.IsOffScreen);
        Assert.Equal(seen.OffScreenPosition, seen.transform.position);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MammothTriggerPlaysTheDreamPullsThePlayerIntoThePodAndEndsTheScene()
    {
        SeedBankMammothTrigger trigger = null;
        PlayerController player = null;
        Light podLight = null;
        DogeItPanel panel = null;
        Transform snow = null;
        Scenes.Load(() =>
        {
            Scenes.Play(60f);
            player = Object.FindObjectOfType<PlayerController>();
            // The player starts 20 units left of the trigger collider at the origin.
            player.transform.position = Vector3.left * 20f;
            snow = new GameObject("Snow", typeof(ParticleSystem), typeof(SeedbankSnow)).transform;
            snow.position = Vector3.up * 10f;
            // The trigger's own AudioSource holds the dream song.
            trigger = Scenes.Track("Dream", 10f).gameObject.AddComponent<SeedBankMammothTrigger>();
            trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            trigger.Mammoth = Scenes.Track("Mammoth", 60f).gameObject;
            trigger.Mammoth.GetComponent<AudioSource>().Play();
            trigger.MammothDream = new GameObject("Dream").AddComponent<GUITexture>();
            trigger.MammothDream.gameObject.SetActive(false);
            trigger.MammothDream.texture = new MovieTexture(3f);
            trigger.LightsToDim = new[] { Object.FindObjectOfType<Light>() };
            trigger.PodGameObject = new GameObject("Pod");
            trigger.PodGameObject.transform.position = Vector3.right * 10f;
            podLight = new GameObject("PodLight").AddComponent<Light>();
            podLight.enabled = false;
            podLight.transform.parent = trigger.PodGameObject.transform;
            var particle = Host.Prefab("DogeIt", typeof(ParticleSystem), typeof(AudioSource), typeof(DogeParticle));
            particle.GetComponent<DogeParticle>().CoinSound = particle.GetComponent<AudioSource>();
            trigger.DogeItParticlePrefab = particle;
            panel = new GameObject("Panel").AddComponent<DogeItPanel>();
            panel.TitleText = Ui<TypeOutText>("Title");
            panel.DogeItText = Ui<TypeOutText>("DogeIt");
            foreach (var typer in new[] { panel.TitleText, panel.DogeItText })
            {
                typer.gameObject.AddComponent<Text>().text = "DOGE";
                typer.transform.parent = panel.transform;
            }
        });
        Host.Run(1.5f);
        // Entering the trigger stops the mammoth audio and starts the dream song, and the dream
        // video is shown and played.
        player.transform.position = Vector3.zero;
        Host.Step();
        var song = trigger.GetComponent<AudioSource>();
        Assert.False(trigger.Mammoth.GetComponent<AudioSource>().isPlaying);
        Assert.True(song.isPlaying);
        Assert.True(trigger.MammothDream.gameObject.activeSelf);
        Assert.True(((MovieTexture)trigger.MammothDream.texture).isPlaying);
        // The light dims from 2 to 0 over 1 s and the ambient colour turns black. The player is
        // pulled toward the pod at x = 10, and the snow follows the player's x at height 10.
        Host.Run(0.5f);
        Assert.InRange(trigger.LightsToDim[0].intensity, 0.9f, 1.1f);
        Host.Run(0.6f);
        Assert.Equal(0f, trigger.LightsToDim[0].intensity);
        Assert.Equal(Color.black, RenderSettings.ambientLight);
        Assert.InRange(player.transform.position.x, 0.3f, 1f);
        Assert.Equal(player.transform.position.x, snow.position.x, 1);
        Assert.Equal(10f, snow.position.y);

        // Gravity is turned on so the pod can be seen turning it off.
        player.GetComponent<Rigidbody>().useGravity = true;
        // The pod light comes on before the player is pulled in. About 0.4 s later the player is
        // parented at the pod's origin, with gravity off and MoveSpeed 0.
        Host.Run(7.75f);
        Assert.True(podLight.enabled);
        Assert.Null(player.transform.parent);
        Host.Run(0.4f);
        Assert.Equal(trigger.PodGameObject.transform, player.transform.parent);
        Assert.Equal(Vector3.zero, player.transform.localPosition);
        Assert.False(player.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(0f, player.MoveSpeed);

        Host.Run(0.6f);
        Host.Step(0.2f);
        // The title types first, and the DogeIt text starts about 3 s later and reads clear after
        // 3 s more.
        Assert.True(panel.TitleText.TypeOut);
        Assert.False(panel.DogeItText.TypeOut);
        Host.Run(3.1f);
        Assert.True(panel.DogeItText.TypeOut);
        Host.Run(3f);
        Assert.Equal("DOGE", panel.DogeItText.GetComponent<Text>().text);
        Assert.True(panel.gameObject.activeSelf);
        // Return hides the panel and spawns the first particle at the player.
        Host.Press(KeyCode.Return);
        Host.Step();
        Assert.False(panel.gameObject.activeSelf);
        var first = Object.FindObjectOfType<DogeParticle>();
        Assert.Equal(player.transform.position, first.transform.position);
        // 5.2 s later a second particle exists with a higher EndPitch, and 6.5 s after that
        // Transition is loaded.
        Host.Run(5.2f);
        var particles = Object.FindObjectsOfType<DogeParticle>();
        Assert.Equal(2, particles.Length);
        Assert.True(particles[1].EndPitch > first.EndPitch);
        Host.Run(6.5f);
        Assert.Equal("Transition", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DogeParticleRestartsItsCoinSoundAsThePitchRises()
    {
        DogeParticle doge = null;
        Scenes.Load(() =>
        {
            doge = Scenes.Track("Coin", 1f).gameObject.AddComponent<DogeParticle>();
            doge.CoinSound = doge.GetComponent<AudioSource>();
            doge.CoinPlayDelay = 0.1f;
        });
        Host.Step();
        // The starting pitch falls between 0.5 and 1.
        Assert.InRange(doge.CoinSound.pitch, 0.5f, 1f);
        int plays = 0;
        // Over 40 frames the pitch rises for the first 29 and then holds. A restart is counted
        // when the sound plays at time 0, giving 4–5 restarts and an end pitch of 1.85–1.9.
        for (int i = 0; i < 40; i++)
        {
            float pitch = doge.CoinSound.pitch;
            Host.Step();
            plays += doge.CoinSound.isPlaying && doge.CoinSound.time == 0f ? 1 : 0;
            Assert.True(i < 29 ? doge.CoinSound.pitch > pitch : doge.CoinSound.pitch == pitch);
        }
        Assert.InRange(plays, 4, 5);
        Assert.InRange(doge.CoinSound.pitch, 1.85f, 1.9f);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AudioArrayPlaysOneOfItsClips()
    {
        Host.Reset();
        var source = new GameObject("Array").AddComponent<AudioSource>();
        var array = source.gameObject.AddComponent<AudioArray>();
        // With no clips, nothing plays and nothing is thrown.
        array.PlayRandomAudio();
        Assert.False(source.isPlaying);
        array.AudioClipArray = new[] { 1, 2, 3 }.Select(i => AudioClip.Create("Clip", 100, 1, 100, false)).ToArray();
        // Select is deferred, so the plays happen when Distinct enumerates it. Thirty draws from
        // three clips make missing one very unlikely.
        var picked = Enumerable.Range(0, 30).Select(i =>
        {
            array.PlayRandomAudio();
            Assert.True(source.isPlaying);
            return source.clip;
        });
        Assert.Equal(3, picked.Distinct().Count(c => array.AudioClipArray.Contains(c)));
    }
}
