using UnityEngine;
using Xunit;

public class SceneFlowTests
{
    [Fact]
    public void SceneFadesInThenPlaysItsTrackToTheBeat()
    {
        Scenes.Load(() => Scenes.Play());
        var light = Object.FindObjectOfType<Light>();

        Host.Run(0.5f);
        Assert.InRange(light.intensity, 0.9f, 1.1f);

        Host.Run(1f);
        Assert.Equal(2f, light.intensity, 3);
        var music = Singleton<MusicManager>.Instance;
        Assert.True(music.SceneTrackIsPlaying());
        int beat = music.BeatCount;
        Host.Run(1f);
        Assert.True(music.BeatCount > beat);
        Assert.Empty(Host.Exceptions);
    }
}
