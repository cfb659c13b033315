/*
 * xUnit tests for the game. Each test gets a freshly built silent scene from the field initializer
 * and advances time with Run. Spawn calls a GameManager spawn method by reflection and returns the
 * one live enemy. The tests check spawning and settling, shooting, escape and despawn, bullet
 * flight and reflection, key velocity, scoring stages, the shader global and the timeline preview.
 */
using System;
using System.Linq;
using Klak.Timeline;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

public class GameTests
{
    Scene scene = Scene.Build(Scene.Blank("Silence"));

    void Run(float seconds)
    {
        // This rounds to the nearest frame count: Run(2.9f) gives 2.9 / 0.02 = 145 frames, and the
        // 0.5 margin absorbs float error in that division.
        for (var frames = seconds / Time.deltaTime; frames > 0.5f; frames--)
            scene.Step();
    }

    T_RexScript Spawn(string side)
    {
        typeof(GameManager).GetMethod("SpawnToThe" + side).Invoke(scene.Manager, null);
        // Single assumes no other enemy is alive in this scene.
        return Engine.Live<T_RexScript>().Single();
    }

    [Fact]
    public void VisualizerRaisesTheBandThatHoldsTheTone()
    {
        // Bins of 21.5 Hz: 1000 Hz falls in band 31.
        var music = Scene.Blank("Music");
        music.SetData(Enumerable.Range(0, 44100).Select(i => MathF.Sin(2 * MathF.PI * 1000 * i / 44100)).ToArray(), 0);
        // Rebuilding replaces the silent scene that the field initializer built.
        scene = Scene.Build(music);
        Run(1);
        foreach (var parent in new[] { scene.Analyser.LeftParent, scene.Analyser.RightParent })
        {
            var bands = Enumerable.Range(0, 64).Select(band => parent.GetChild(band).localScale.y).ToList();
            // Each parent is expected to hold 1024 cubes, and of the first 64 the tallest must be
            // band 31.
            Assert.Equal((1024, 31), (parent.childCount, bands.IndexOf(bands.Max())));
        }
    }

    [Theory]
    [InlineData("Right")]
    [InlineData("Left")]
    [InlineData("Top")]
    public void SpawnPutsAnEnemyAtItsSideThatSettlesAtItsTarget(string side)
    {
        // Reads a field such as RightSpawner or TopTargetPos by joining the side with the name.
        Vector3 Place(string name) => ((Transform)typeof(GameManager).GetField(side + name).GetValue(scene.Manager)).position;
        var rex = Spawn(side);
        Assert.Equal(Place("Spawner"), rex.transform.position);
        Run(2.9f);
        Assert.True((rex.transform.position - Place("TargetPos")).magnitude < rex.ErrorPos * 2);
    }

    [Fact]
    public void EnemyShootsOnceAtItsBulletTarget()
    {
        var rex = Spawn("Top");
        Run(2.9f);
        // No bullet exists 2.9 s after the spawn, and exactly one exists a second later.
        Assert.Empty(Engine.Live<Bullet>());
        Run(1);
        var heading = (scene.Manager.TopTargetBullet.position - rex.transform.position).normalized;
        Assert.True((Engine.Live<Bullet>().Single().transform.forward - heading).magnitude < 0.01f);
        Assert.True(rex.MySource.oneShots.SequenceEqual([rex.ShootSound]) && rex.ShootParticle.isPlaying);
    }

    [Fact]
    public void EnemyWhoseBulletIsMissedEscapesThenDespawns()
    {
        var rex = Spawn("Top");
        // 3.1 s after the spawn the enemy is waiting at its target; by 18.9 s it has moved more
        // than 10 units yet is still active, and by 19.1 s it is gone and a DeadParticle is
        // active.
        Run(3.1f);
        var waiting = rex.transform.position;
        Run(15.8f);
        Assert.True((rex.transform.position - waiting).magnitude > 10 && rex.gameObject.activeSelf);
        Run(0.2f);
        Assert.True(!rex.gameObject.activeSelf && Engine.objects.Any(made => made.name == "DeadParticle" && made.activeSelf));
    }

    [Fact]
    public void BulletFliesUntilTimeLifeAndOnlyTheKeyTurnsItOnce()
    {
        // The wall sits between the bullet's start at z = −5 and the key at z = 1; passing it must
        // not reflect the bullet.
        new GameObject("Wall").AddComponent<Collider>().transform.position = new(0, 1.2f, -3);
        var bullet = UnityEngine.Object.Instantiate(scene.Manager.Ennemies.GetComponent<T_RexScript>().Bullet, new(0, 1.2f, -5), Quaternion.identity).GetComponent<Bullet>();
        Run(0.6f);
        // After 0.6 s the bullet is at z = −2, that is 3 units in 0.6 s; by 1.2 s it has reached
        // the key and been turned back toward −z.
        Assert.Equal((-2f, false), (MathF.Round(bullet.transform.position.z, 2), bullet.HasBeenReflect));
        Run(0.6f);
        Assert.True(bullet.HasBeenReflect && bullet.transform.forward.z < -0.99f);
        (bullet.transform.position, bullet.transform.rotation) = (new(0, 1.2f, -1), Quaternion.identity);
        Run(0.6f);
        Assert.True(bullet.transform.forward.z > 0.99f);
        Run(18);
        // The bullet is still active at 19.8 s of flight and gone by 20.2 s.
        Assert.True(bullet.gameObject.activeSelf);
        Run(0.4f);
        Assert.False(bullet.gameObject.activeSelf);
    }

    [Fact]
    public void KeyVelocityIsItsMoveInOneFrameOverDeltaTime()
    {
        Run(0.1f);
        var before = scene.Key.position;
        scene.Step();
        var move = scene.Key.position - before;
        // Velocity is compared with the key's move in the last frame divided by 0.02 s.
        Assert.True(move.magnitude > 0 && (scene.Key.GetComponent<KeyManager>().CurrentVelocity - move / Time.deltaTime).magnitude < 0.001f);
    }

    [Fact]
    public void ReturnedBulletKillsItsEnemyButItsOutgoingOneDoesNot()
    {
        var rex = Spawn("Right");
        Run(3.2f);
        Assert.False(rex.DeadFallingParticle.isPlaying);
        Run(11);
        Assert.True(scene.Manager.ScoringText.text == "200" && rex.DeadFallingParticle.isPlaying && !rex.gameObject.activeSelf);
    }

    [Fact]
    public void ScoreStagesRaiseTheRobotAndTheLastPlaysLetsFuck()
    {
        var game = scene.Manager;
        // Scores are cumulative: 5800 raises nothing, 6000 raises S1, 12000 S2, 18000 S3 and 24000
        // S4.
        foreach (var (add, raised) in new[] { (5800, ""), (200, "S1"), (6000, "S1 S2"), (6000, "S1 S2 S3"), (6000, "S1 S2 S3 S4") })
        {
            game.UpdateScore(add);
            Assert.Equal(raised, string.Join(" ", new[] { "S1", "S2", "S3", "S4" }.Where(game.RobotAnimator.GetBool)));
        }
        // The final total is 24000, and LetsFuck must have played exactly once, at the last stage.
        Assert.True(game.ScoringText.text == "24000" && game.GetComponent<AudioSource>().oneShots.SequenceEqual([game.LetsFuck]));
    }

    [Fact]
    public void PlayerPositionIsGivenToShaders()
    {
        scene.Step();
        Assert.Equal(scene.Player.position, Shader.GetGlobalVector("playerPos"));
    }

    [Fact]
    public void AudioPreviewCopiesItsTemplateAndTheTrackMixesItsInputs()
    {
        var asset = new AudioPreview { template = { clip = Scene.Blank("Music") } };
        var behaviour = ((ScriptPlayable<AudioPreviewPlayable>)asset.CreatePlayable(default, null)).GetBehaviour();
        // The behaviour must be a different object from the template while sharing its clip.
        Assert.True(behaviour.clip == asset.template.clip && behaviour != asset.template && asset.clipCaps == ClipCaps.ClipIn);
        Assert.Equal(3, new AudioPreviewTrack().CreateTrackMixer(default, null, 3).GetInputCount());
    }
}
