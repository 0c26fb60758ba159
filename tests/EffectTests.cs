/*
 * Tests the music-driven effects by building each one in a loaded scene, advancing the host clock
 * and checking colours, transforms, alphas and shader values against numbers derived from the
 * track's loudness, beat sync values or song progress. Each test loads its objects inside
 * Scenes.Load, then alternates Host.Run or Host.Step with assertions. The assertions depend on the
 * timing in the class summary: the track starts after a one-second fade-in, so early samples see
 * silence. Every test ends by checking that Host.Exceptions is empty, so an effect that throws
 * during a frame fails the test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The music-driven effects in a playing scene (Scenes.Play: one second of fade-in, then the
/// scene track, a square wave whose RMS is half its volume once a second of it has played).
/// </summary>
public class EffectTests
{
    /// <summary>
    /// Checks that ColorFlashEffect shows white while the track is silent and moves to other
    /// entries in its colour list as the loudness rises.
    /// </summary>
    [Fact]
    public void ColorFlashIsWhiteInSilenceAndMovesAlongItsColoursAsTheMusicGetsLouder()
    {
        SceneInfo info = null;
        VoxelAnimController voxel = null;
        Scenes.Load(() =>
        {
            info = Scenes.Play();
            voxel = Voxel<VoxelAnimController>("Flashy", typeof(ColorFlashEffect));
        });
        // At 0.5 s the scene is still fading in and the track has not started, so the effect sees
        // silence.
        Host.Run(0.5f);
        Near(Color.white, voxel.GetMaterialColor());

        // RMS 0.125: exactly entry 2 of 5, one channel 1 and one drawn from 0.6..0.8.
        info.SceneTrack.volume = 0.25f;
        // At 3 s the track has played for 2 s, which is past the one second it needs before its
        // RMS settles.
        Host.Run(2.5f);
        Color middle = voxel.GetMaterialColor();
        Assert.Equal(1f, Mathf.Max(middle.r, Mathf.Max(middle.g, middle.b)), 0.001f);
        Assert.InRange(Mathf.Min(middle.r, Mathf.Min(middle.g, middle.b)), 0f, 0.8f);

        // RMS 0.5: the last entry, with a channel drawn from 0.2..0.6.
        info.SceneTrack.volume = 1f;
        // A single frame is enough for the new loudness to choose a different entry.
        Host.Step();
        Color loud = voxel.GetMaterialColor();
        Assert.InRange(Mathf.Min(loud.r, Mathf.Min(loud.g, loud.b)), 0f, 0.61f);
        Assert.NotEqual(middle, loud);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that a FlashEffect added at runtime goes to its target colour, comes back to white
    /// and then removes itself, and that a light with LightMatchColorEffect copies the voxel's
    /// colour.
    /// </summary>
    [Fact]
    public void FlashPulsesToItsColourAndBackThenGoesAndAMatchedLightFollows()
    {
        VoxelAnimController voxel = null;
        Light lamp = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            voxel = Voxel<VoxelAnimController>("Flashed");
            lamp = new GameObject("Lamp").AddComponent<Light>();
            lamp.gameObject.AddComponent<LightMatchColorEffect>().VoxelAnimController = voxel;
        });
        // The flash is added after the fade-in, while the track is already playing.
        Host.Run(1.5f);
        var flash = voxel.gameObject.AddComponent<FlashEffect>();
        flash.TargetColor = Color.red;

        // At 0.25 s after it was added, the flash is at its peak.
        Host.Run(0.25f);
        Near(Color.red, voxel.GetMaterialColor(), 0.02f);
        Near(Color.red, lamp.color, 0.02f);
        // At 0.4 s it is on the way back, so green has partly recovered but is not yet back to 1.
        Host.Run(0.15f);
        Assert.InRange(voxel.GetMaterialColor().g, 0.1f, 0.95f);
        // By 0.55 s the voxel is white again and the FlashEffect component has removed itself.
        Host.Run(0.15f);
        Near(Color.white, voxel.GetMaterialColor());
        Near(Color.white, lamp.color);
        Assert.Null(voxel.GetComponent<FlashEffect>());
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Compares fades that are driven by elapsed seconds with fades that are driven by the share of
    /// the song that has played, on voxels, a light's colour and range, and the ambient light.
    /// </summary>
    [Fact]
    public void ColoursAndLightsFadeTowardTheirTargetsOverTheSong()
    {
        VoxelAnimController overTime = null;
        VoxelAnimController bySong = null;
        Light lamp = null;
        Scenes.Load(() =>
        {
            // The ambient colour is set before Play so the ambient effect starts from it. At half
            // the song it is expected at half of this value.
            RenderSettings.ambientLight = new Color(0.4f, 0.2f, 0f);
            Scenes.Play(4f);
            overTime = Voxel<VoxelAnimController>("OverTime", typeof(ColorChangeOverTimeEffect));
            bySong = Voxel<VoxelAnimController>("BySong", typeof(ColorChangeOverSongLengthEffect));
            overTime.GetComponent<ColorChangeOverTimeEffect>().TargetColor = Color.black;
            bySong.GetComponent<ColorChangeOverSongLengthEffect>().TargetColor = Color.black;
            lamp = new GameObject("Lamp", typeof(AmbientLightChangeOverSongLengthEffect)).AddComponent<Light>();
            lamp.gameObject.AddComponent<LightChangeOverSongLengthEffect>().TargetRange = 20f;
        });

        // Before the track plays: seconds count from the first frame, the song's percent does not.
        Host.Run(0.5f);
        // 0.5 s of a 4 s fade is 0.125.
        Near(Color.Lerp(Color.white, Color.black, 0.125f), overTime.GetMaterialColor());
        Near(Color.white, bySong.GetMaterialColor());

        // 3 s in, 2 s of the 4 s track have played.
        Host.Run(2.5f);
        // 3 s of 4 s is 0.75. The song-based voxel is only at 0.5 because 2 of the track's 4 s
        // have played.
        Near(Color.Lerp(Color.white, Color.black, 0.75f), overTime.GetMaterialColor());
        Near(Color.Lerp(Color.white, Color.black, 0.5f), bySong.GetMaterialColor());
        Near(Color.Lerp(Color.white, Color.black, 0.5f), lamp.color);
        // Unity's default light range is 10, so at half the song the range is 10 + (20 − 10) × 0.5
        // = 15.
        Assert.Equal(15f, lamp.range, 0.1f);
        Near(new Color(0.2f, 0.1f, 0f), RenderSettings.ambientLight);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that three alpha effects set only alpha, between a minimum and a maximum, according
    /// to loudness, and leave the RGB channels as they were.
    /// </summary>
    [Fact]
    public void AlphaEffectsSetAlphaBetweenMinAndMaxByLoudnessAndKeepTheColour()
    {
        SceneInfo info = null;
        Material material = null;
        UiAlphaFlickerEffect ui = null;
        GUITexture video = null;
        Scenes.Load(() =>
        {
            info = Scenes.Play();
            var glow = new GameObject("Glow", typeof(MeshRenderer), typeof(AlphaFlickerEffect));
            material = glow.GetComponent<MeshRenderer>().material;
            material.color = Color.red;
            ui = new GameObject("Ui", typeof(GUITexture), typeof(RawImage)).AddComponent<UiAlphaFlickerEffect>();
            ui.GuiTexture = ui.GetComponent<GUITexture>();
            ui.RawImage = ui.GetComponent<RawImage>();
            video = new GameObject("Video").AddComponent<VideoAlphaEffect>().GetComponent<GUITexture>();
        });
        Host.Run(0.5f);
        // In silence each effect sits at its minimum: 0.05 for the glow and the UI, 0.1 for the
        // video.
        Near(new Color(1f, 0f, 0f, 0.05f), material.color);
        Near(new Color(0.5f, 0.5f, 0.5f, 0.05f), ui.GuiTexture.color);
        Near(new Color(1f, 1f, 1f, 0.05f), ui.RawImage.color);
        Near(new Color(0.5f, 0.5f, 0.5f, 0.1f), video.color);

        // RMS 0.05: a fifth of the way for RMS x4, 0.15 for the UI's RMS x3.
        info.SceneTrack.volume = 0.1f;
        Host.Run(2.5f);
        // 0.05 + 0.2 × (0.3 − 0.05) = 0.1, which fits a maximum of 0.3. The UI gives 0.05 + 0.15 ×
        // 0.25 = 0.0875. The video gives 0.1 + 0.2 × 0.2 = 0.14.
        Near(new Color(1f, 0f, 0f, 0.1f), material.color);
        Near(new Color(0.5f, 0.5f, 0.5f, 0.0875f), ui.GuiTexture.color);
        Near(new Color(1f, 1f, 1f, 0.0875f), ui.RawImage.color);
        Near(new Color(0.5f, 0.5f, 0.5f, 0.14f), video.color);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that the light's colour and intensity and the scene ambient colour move from their
    /// bases toward their targets by a loudness factor.
    /// </summary>
    [Fact]
    public void LightAndAmbientMoveTowardTheirTargetsWithLoudness()
    {
        SceneInfo info = null;
        Light lamp = null;
        Scenes.Load(() =>
        {
            info = Scenes.Play();
            lamp = new GameObject("Lamp").AddComponent<Light>();
            var music = lamp.gameObject.AddComponent<LightMusicEffect>();
            music.TargetIntensity = 2f;
            var ambient = lamp.gameObject.AddComponent<AmbientLightMusicEffect>();
            ambient.AmbientBaseColor = Color.blue;
            ambient.AmbientTargetColor = Color.red;
        });
        // The ambient colour is already the base colour after loading, before any frame has run.
        Near(Color.blue, RenderSettings.ambientLight);
        Host.Run(0.5f);
        Near(Color.white, lamp.color);

        // RMS 0.1 x 3 + 0.1: 0.4 of the way. GameManager's Awake dimmed every light for its
        // fade-in before the effect's Start read the base intensity, so that base is 0.
        info.SceneTrack.volume = 0.2f;
        Host.Run(2.5f);
        // A lerp from white to red at 0.4 gives (1, 0.6, 0.6). An intensity of 0 + 0.4 × 2 gives
        // 0.8. Blue to red at 0.4 gives (0.4, 0, 0.6).
        Near(new Color(1f, 0.6f, 0.6f), lamp.color);
        Assert.Equal(0.8f, lamp.intensity, 0.01f);
        Near(new Color(0.4f, 0f, 0.6f), RenderSettings.ambientLight);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that the beat effects follow GameManager's double-time, normal and half-time sync
    /// values, and that the chromatic aberration is zero whenever the track is not playing.
    /// </summary>
    [Fact]
    public void BeatEffectsFollowGameManagersSyncValues()
    {
        SceneInfo info = null;
        LightFlashToBeatEffect flash = null;
        LightFlashToBeatEffect byVolume = null;
        Transform wavey = null;
        Vignetting vignetting = null;
        Scenes.Load(() =>
        {
            info = Scenes.Play(6f);
            flash = FlashLight();
            flash.IntensityActive = true;
            flash.FlashIntensity = 2f;
            byVolume = FlashLight();
            byVolume.LinkToVolume = true;
            byVolume.UseDoubleTimeValue = false;
            wavey = new GameObject("Wavey", typeof(WaveyRotateEffect)).transform;
            vignetting = new GameObject("Fx").AddComponent<ChromaticAberrationEffect>().GetComponent<Vignetting>();
        });
        info.SceneTrack.volume = 0.2f;
        Host.Run(0.5f);
        // The track has not started yet, so no aberration is applied.
        Assert.Equal(0f, vignetting.chromaticAberration);

        // 4.5 s in, with 3.5 s of the 6 s track played.
        Host.Run(4f);
        var game = Singleton<GameManager>.Instance;
        float low = 1f, high = 0f;
        // Over 30 frames, each effect is compared with the sync values that GameManager holds in
        // that same frame.
        for (int i = 0; i < 30; i++)
        {
            Host.Step();
            float d = game.DoubleTimeSyncValue.Value, s = game.SyncValue.Value, h = game.HalfTimeSyncValue.Value;
            low = Mathf.Min(low, d);
            high = Mathf.Max(high, d);
            Near(Color.Lerp(Color.blue, Color.red, d), flash.GetComponent<Light>().color);
            Assert.Equal(2f * d, flash.GetComponent<Light>().intensity, 0.001f);
            // Scaled by the eased volume factor, RMS 0.1 x 3 + 0.1.
            Near(Color.Lerp(Color.blue, Color.red, s * 0.4f), byVolume.GetComponent<Light>().color);
            // The wavey tilt adds a half-time swing of ±2.8125° to a normal-time swing of
            // ±0.9375°.
            float tilt = Mathf.Lerp(-2.8125f, 2.8125f, h) + Mathf.Lerp(-0.9375f, 0.9375f, s);
            Assert.InRange(Quaternion.Angle(Quaternion.AngleAxis(tilt, Vector3.forward), wavey.localRotation), 0f, 0.1f);
            Assert.Equal(0.995f, wavey.localScale.x, 0.001f);
            Assert.Equal(1.5f * h + 0.5f * s, vignetting.chromaticAberration, 0.001f);
        }
        // This requires the double-time value to move by more than 0.5 across the sampled frames,
        // so the loop sees a real beat and not a constant value.
        Assert.True(high - low > 0.5f);

        // Inactive: the colour and intensity the light had at Start (its intensity then was 0).
        flash.Active = false;
        Host.Step();
        Near(Color.blue, flash.GetComponent<Light>().color);
        Assert.Equal(0f, flash.GetComponent<Light>().intensity);
        // By now the 6 s track has ended, so the aberration has returned to 0.
        Host.Run(3f);
        Assert.Equal(0f, vignetting.chromaticAberration);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that FloatEffect lifts an object with loudness and eases back down in silence, and
    /// that SineWaveBubbleEffect scales by loudness on a plain transform and on an entity.
    /// </summary>
    [Fact]
    public void FloatRisesWithLoudnessAndSettlesAndBubbleScalesByLoudness()
    {
        SceneInfo info = null;
        Transform floater = null;
        Transform bubble = null;
        EntityController blob = null;
        Scenes.Load(() =>
        {
            info = Scenes.Play(20f);
            floater = new GameObject("Floater", typeof(FloatEffect)).transform;
            floater.localPosition = new Vector3(0f, 1f, 0f);
            bubble = new GameObject("Bubble", typeof(SineWaveBubbleEffect)).transform;
            blob = Voxel<EntityController>("Blob", typeof(SineWaveBubbleEffect));
        });
        Host.Run(0.5f);
        // In silence the floater keeps its starting height and the bubble sits at its quiet scale
        // of 0.98.
        Assert.Equal(1f, floater.localPosition.y);
        Assert.Equal(0.98f, bubble.localScale.x, 0.001f);

        Host.Run(2.5f);
        Assert.InRange(floater.localPosition.y, 1.5f, 20f);
        // The track is at its default volume, and the bubble has grown to 1.025.
        Assert.Equal(1.025f, bubble.localScale.x, 0.001f);
        // Through the entity's ScaleAction: its frames are scaled, not its transform.
        Assert.Equal(1.025f, blob.transform.GetChild(0).localScale.x, 0.001f);
        Assert.Equal(1f, blob.transform.localScale.x);

        info.SceneTrack.volume = 0f;
        float last = floater.localPosition.y;
        // After the music goes silent, the height may only fall, one frame after another, and
        // never below its starting height of 1.
        for (int i = 0; i < 360; i++)
        {
            Host.Step();
            Assert.InRange(floater.localPosition.y, 1f, last);
            last = floater.localPosition.y;
        }
        // After 360 frames it has nearly returned to its starting height.
        Assert.InRange(last, 1f, 1.05f);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that TwirlToMusic drives TwirlEffect's angle from the beat and eases its radius
    /// toward a loudness-scaled target, and that both hold still once the track stops.
    /// </summary>
    [Fact]
    public void TwirlSwingsWithTheBeatAndEasesItsRadiusOnlyWhileTheSceneTrackPlays()
    {
        SceneInfo info = null;
        TwirlEffect twirl = null;
        Scenes.Load(() =>
        {
            info = Scenes.Play(5f);
            twirl = new GameObject("Camera Fx", typeof(TwirlEffect), typeof(TwirlToMusic)).GetComponent<TwirlEffect>();
        });
        info.SceneTrack.volume = 0f;
        Host.Run(0.5f);
        // The track has not started, so the angle and radius are still 0.
        Assert.Equal(0f, twirl.angle);
        Assert.Equal(0f, twirl.radius.x);

        // Silence: 0.1 of the way from 0.75 to 1.25 times BaseRadius 0.3.
        Host.Run(2f);
        // 0.3 × (0.75 + 0.1 × 0.5) = 0.24.
        Assert.Equal(0.24f, twirl.radius.x, 0.001f);
        info.SceneTrack.volume = 1f;
        Host.Step();
        // One frame after the volume rises, the radius is only part of the way toward its new
        // target.
        Assert.InRange(twirl.radius.y, 0.245f, 0.36f);
        Host.Run(1f);
        // One second later it has reached 0.3 × 1.25 = 0.375.
        Assert.Equal(0.375f, twirl.radius.y, 0.002f);
        Assert.Equal(Mathf.Lerp(-30f, 30f, Singleton<MusicManager>.Instance.TickTock), twirl.angle, 0.001f);

        info.SceneTrack.Stop();
        float angle = twirl.angle;
        Host.Run(0.5f);
        // With the track stopped, neither the angle nor the radius changes.
        Assert.Equal(angle, twirl.angle);
        Assert.Equal(0.375f, twirl.radius.y, 0.002f);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that RotateEffect turns about the axis it is given, and that
    /// RandomizeParticleRotation gives a random unit axis only to particles that are about to die.
    /// </summary>
    [Fact]
    public void RotateTurnsAboutItsAxisAndDyingParticlesGetRandomAxes()
    {
        Transform spinner = null;
        ParticleSystem sparks = null;
        Scenes.Load(() =>
        {
            Scenes.Play();
            var rotate = new GameObject("Spinner").AddComponent<RotateEffect>();
            rotate.RotationAxis = Vector3.right;
            spinner = rotate.transform;
            sparks = new GameObject("Sparks", typeof(ParticleSystem), typeof(RandomizeParticleRotation)).GetComponent<ParticleSystem>();
            // With a 0.5 s lifetime and 20 particles per second, about ten particles are alive at
            // once.
            sparks.startLifetime = 0.5f;
            sparks.emissionRate = 20f;
        });
        int randomized = 0;
        // The buffer is far larger than the number of live particles, so GetParticles returns all
        // of them.
        var particles = new ParticleSystem.Particle[1000];
        for (int frame = 0; frame < 60; frame++)
        {
            Host.Step();
            for (int i = sparks.GetParticles(particles) - 1; i >= 0; i--)
            {
                Vector3 axis = particles[i].axisOfRotation;
                // Particles with less than 0.05 s of life left must have a new unit axis. All
                // other particles keep the default z axis.
                if (particles[i].lifetime < 0.05f)
                {
                    randomized++;
                    Assert.Equal(1f, axis.magnitude, 0.001f);
                    Assert.NotEqual(new Vector3(0f, 0f, 1f), axis);
                }
                else
                {
                    Assert.Equal(new Vector3(0f, 0f, 1f), axis);
                }
            }
        }
        Assert.True(randomized > 0);
        // After 60 frames the spinner is expected at 90° about x.
        Assert.InRange(Quaternion.Angle(Quaternion.AngleAxis(90f, Vector3.right), spinner.localRotation), 0f, 0.1f);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Checks that GlitchScreenOverlayEffect starts glitching halfway through the song, that the
    /// gap between glitches shrinks from the start gap toward the end gap, and that the overlay
    /// clears when the track stops.
    /// </summary>
    [Fact]
    public void GlitchesShowBrieflyAtIntervalsShrinkingTowardTheEndAndClearWhenTheTrackStops()
    {
        SceneInfo info = null;
        ScreenOverlay overlay = null;
        var textures = new Texture2D[] { new Texture2D(1, 1), new Texture2D(1, 1) };
        Scenes.Load(() =>
        {
            info = Scenes.Play(20f);
            var glitch = new GameObject("Fx").AddComponent<GlitchScreenOverlayEffect>();
            glitch._glitchTextures = textures;
            glitch.GlitchStartPercentThroughSong = 0.5f;
            glitch.TimeBetweenGlitchesStartMin = glitch.TimeBetweenGlitchesStartMax = 4f;
            glitch.TimeBetweenGlitchesEndMin = glitch.TimeBetweenGlitchesEndMax = 1f;
            glitch.GlitchShowTimeMin = glitch.GlitchShowTimeMax = 0.1f;
            overlay = glitch.GetComponent<ScreenOverlay>();
        });
        var starts = new List<float>();
        var ends = new List<float>();
        Texture last = null;
        // The 25 s limit ends the loop even if fewer than four glitches ever appear.
        while (starts.Count < 4 && Time.time < 25f)
        {
            Host.Step();
            // The overlay must be enabled in exactly the frames in which it has a texture.
            Assert.Equal(overlay.texture != null, overlay.enabled);
            // A texture that appears after a frame without one marks the start of a glitch,
            // recorded in track time.
            if (overlay.texture != null && last == null)
            {
                starts.Add(info.SceneTrack.time);
                Assert.Contains(overlay.texture, textures);
            }
            else if (overlay.texture == null && last != null)
            {
                ends.Add(info.SceneTrack.time);
            }
            last = overlay.texture;
        }
        // From half-way (10 s of 20) the gap goes from 4 s toward 1 s: 4, then 4 - 3 x 0.4, 4 - 3 x 0.68.
        Assert.Equal(4, starts.Count);
        Assert.Equal(10f, starts[0], 0.05f);
        Assert.Equal(4f, starts[1] - starts[0], 0.05f);
        // The fraction comes from the track time at the previous start: (14 − 10) / (20 − 10) =
        // 0.4, then (16.8 − 10) / 10 = 0.68.
        Assert.Equal(2.8f, starts[2] - starts[1], 0.05f);
        Assert.Equal(1.96f, starts[3] - starts[2], 0.05f);
        // Each glitch stays on screen for its 0.1 s show time.
        Assert.Equal(0.1f, ends[0] - starts[0], 0.03f);

        info.SceneTrack.Stop();
        Host.Step();
        Assert.Null(overlay.texture);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>A VoxelAnimController (or subclass) on a new object, with one blank idle frame.</summary>
    private static T Voxel<T>(string name, params System.Type[] types) where T : VoxelAnimController
    {
        // Registers a one-frame idle animation under the name as a resource. The controller added
        // below loads it from that folder.
        Host.AddResource(name + "/Frame0", Host.Prefab("Frame", typeof(MeshRenderer)));
        // The extra component types are created together with the object, and T is added after
        // them.
        var controller = new GameObject(name, types).AddComponent<T>();
        controller.VoxelAnimInfo = new[] { new VoxelAnimInfo { AnimId = AnimId.Idle, AnimFolder = name, Looping = true } };
        return controller;
    }

    /// <summary>An active LightFlashToBeatEffect on a blue light, flashing red.</summary>
    private static LightFlashToBeatEffect FlashLight()
    {
        // The light starts blue, which is the colour the effect reverts to once it is made
        // inactive.
        var light = new GameObject("Flash").AddComponent<Light>();
        light.color = Color.blue;
        var flash = light.gameObject.AddComponent<LightFlashToBeatEffect>();
        flash.Active = true;
        flash.FlashColor = Color.red;
        return flash;
    }

    /// <summary>
    /// Compares all four channels, alpha included, each within the tolerance.
    /// </summary>
    private static void Near(Color expected, Color actual, float tolerance = 0.01f)
    {
        Assert.Equal(expected.r, actual.r, tolerance);
        Assert.Equal(expected.g, actual.g, tolerance);
        Assert.Equal(expected.b, actual.b, tolerance);
        Assert.Equal(expected.a, actual.a, tolerance);
    }
}
