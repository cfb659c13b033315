/*
 * Runs the game headless from the command line: it takes an optional .wav file and a list of spawn
 * sides, builds the scene, then steps frames until 60 simulated seconds pass, or until every
 * listed enemy has spawned and none is still active. One enemy spawns per second, in argument
 * order. Each change in an enemy's state and each returned bullet is printed with its time. A
 * summary of score, robot stages, shader global, key velocity, visualizer bands and audio preview
 * is printed at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Klak.Timeline;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

var spawns = new Dictionary<string, Action<GameManager>> { ["right"] = game => game.SpawnToTheRight(), ["left"] = game => game.SpawnToTheLeft(), ["top"] = game => game.SpawnToTheTop() };
// The match is case-sensitive, so a file ending in ".WAV" is taken as a side name and fails the
// check below.
var file = args.FirstOrDefault(arg => arg.EndsWith(".wav"));
// Sides are every argument except the music file, and duplicates are kept, so "right right" spawns
// two enemies on the right; with no sides given, all three keys are used in dictionary order:
// right, left, top.
var sides = args.Any(arg => arg != file) ? args.Where(arg => arg != file).ToList() : spawns.Keys.ToList();
if (sides.Any(side => !spawns.ContainsKey(side)))
{
    Console.Error.WriteLine("usage: example [music.wav] [right|left|top ...]");
    return 2;
}

// Without a file, the music is one second of silent mono audio.
var music = Scene.Blank("Silence");
if (file != null)
{
    using var reader = new WaveFileReader(file);
    var format = reader.WaveFormat;
    // The buffer holds every channel's samples interleaved, which is the layout SetData copies
    // into the clip.
    var samples = new float[reader.SampleCount * format.Channels];
    reader.ToSampleProvider().Read(samples);
    music = AudioClip.Create(file, (int)reader.SampleCount, format.Channels, format.SampleRate, false);
    music.SetData(samples, 0);
}
var scene = Scene.Build(music);
// The mixer and preview are built only so the summary can print their input count and clip name.
var mixer = new AudioPreviewTrack().CreateTrackMixer(default, null, 1);
var preview = new AudioPreview { template = { clip = music } }.CreatePlayable(default, null);

var states = new Dictionary<object, string>();
var enemies = new List<T_RexScript>();
for (var next = 0; Time.time < 60 && (next < sides.Count || enemies.Any(rex => rex.gameObject.activeSelf));)
{
    scene.Step();
    if (next < sides.Count && Time.time >= next + 1)
    {
        spawns[sides[next]](scene.Manager);
        // The new enemy is the one live enemy not yet in the list; Single throws if a spawn
        // produced no new enemy or more than one.
        enemies.Add(Engine.Live<T_RexScript>().Single(rex => !enemies.Contains(rex)));
        // The indexer is evaluated before ++next, so the first enemy is named "right enemy 1" and
        // stored at index 0.
        enemies[next].gameObject.name = $"{sides[next]} enemy {++next}";
    }
    foreach (var rex in enemies)
    {
        // The first matching check wins, so an inactive enemy reads "despawns" even if its falling
        // particle is still playing.
        var state = !rex.gameObject.activeSelf ? "despawns" : rex.DeadFallingParticle.isPlaying ? "is killed"
            : rex.TimeBeforeReturn <= 0 ? "escapes" : rex.ShootParticle.isPlaying ? "shoots" : "spawns";
        // The first lookup gives null, so an enemy's first state is always printed; the assignment
        // inside the string records the new state.
        if (states.GetValueOrDefault(rex) != state)
            Console.WriteLine($"{Time.time,6:0.00}s  {rex.gameObject.name} {states[rex] = state}");
    }
    // Bullets share the states dictionary as keys, and TryAdd succeeds only once, so each
    // reflected bullet is reported once.
    foreach (var bullet in Engine.Live<Bullet>().Where(bullet => bullet.HasBeenReflect && states.TryAdd(bullet, "returned")))
        Console.WriteLine($"{Time.time,6:0.00}s  a bullet is returned");
}

Console.WriteLine($"""
    score: {scene.Manager.ScoringText.text}
    robot stages: {string.Join(" ", new[] { "S1", "S2", "S3", "S4" }.Where(scene.Manager.RobotAnimator.GetBool))}
    playerPos: {Shader.GetGlobalVector("playerPos")}
    key CurrentVelocity: {scene.Key.GetComponent<KeyManager>().CurrentVelocity}
    cubes: left {scene.Analyser.LeftParent.childCount}, right {scene.Analyser.RightParent.childCount}
    bands: {string.Join(" ", Enumerable.Range(0, 64).Select(band => scene.Analyser.LeftParent.GetChild(band).localScale.y.ToString("0.#")))}
    audio preview: clip {((ScriptPlayable<AudioPreviewPlayable>)preview).GetBehaviour().clip.name}, mixer inputs {mixer.GetInputCount()}
    """);
return 0;

// The scene that Unity would load from a file.
public class Scene
{
    public GameManager Manager;
    public AudioAnalyser Analyser;
    public Transform Player, Key;

    /// <summary>
    /// Clearing the object list lets each build start from an empty world, which the tests rely on
    /// when they build again.
    /// </summary>
    public static Scene Build(AudioClip music)
    {
        Engine.objects.Clear();
        // Prefabs are inactive, so their behaviours get no frames and Live skips them; their
        // clones come out active.
        var bullet = Prefab("Bullet", 9);
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<Collider>().radius = 0.25f;
        var enemy = Prefab("T_Rex");
        enemy.AddComponent<Collider>().radius = 1;
        var rex = enemy.AddComponent<T_RexScript>();
        (rex.MySource, rex.ShootSound, rex.Bullet, rex.DeadParticle) = (enemy.AddComponent<AudioSource>(), Blank("ShootSound"), bullet, Prefab("DeadParticle"));
        // The muzzle: within the enemy's collider.
        rex.BulletSpawnPos = Point(0, 0, -0.5f, enemy.transform);
        rex.ShootParticle = rex.BulletSpawnPos.gameObject.AddComponent<ParticleSystem>();
        rex.DeadFallingParticle = Point(0, 0, 0, enemy.transform).gameObject.AddComponent<ParticleSystem>();

        var scene = new Scene { Player = Point(0, 1.6f, 0), Key = Point(0, 1.2f, 1) };
        scene.Player.gameObject.AddComponent<PlayerPos>();
        var key = scene.Key.gameObject;
        key.layer = 8;
        key.AddComponent<KeyManager>();
        key.AddComponent<Collider>();

        var manager = Point(0, 0, 0).gameObject;
        manager.AddComponent<AudioSource>();
        var game = scene.Manager = manager.AddComponent<GameManager>();
        (game.Ennemies, game.ScoringText, game.RobotAnimator, game.LetsFuck) = (enemy, manager.AddComponent<Text>(), manager.AddComponent<Animator>(), Blank("LetsFuck"));
        // Targets 4 to 18 units from the key: a returned bullet is back in time.
        (game.RightSpawner, game.RightTargetPos, game.RightTargetEscapePos) = (Point(30, 5, 25), Point(7, 3, 7), Point(7, 3, 17));
        (game.LeftSpawner, game.LeftTargetPos, game.LeftTargetEscapePos) = (Point(-30, 5, 25), Point(-7, 3, 7), Point(-7, 3, 17));
        (game.TopSpawner, game.TopTargetPos, game.TopTargetEscapePos) = (Point(0, 30, 25), Point(0, 14, 12), Point(0, 14, 22));
        (game.RightTargetBullet, game.LeftTargetBullet, game.TopTargetBullet) = (scene.Key, scene.Key, Point(0, 6, 0));

        // The visualizer plays the music in a loop, so the analyser keeps getting spectrum data
        // after the clip ends.
        var visualizer = Point(0, 0, 10).gameObject;
        var source = visualizer.AddComponent<AudioSource>();
        (source.clip, source.loop) = (music, true);
        source.Play();
        var analyser = scene.Analyser = visualizer.AddComponent<AudioAnalyser>();
        (analyser.LeftParent, analyser.RightParent, analyser.AudioCube) = (Point(0, 0, 10), Point(0, 0, 10), Prefab("AudioCube"));
        return scene;
    }

    public void Step()
    {
        // The key sways along x with an amplitude of 0.1 before each frame, so KeyManager sees a
        // moving key; at t = 0.314 s, x = 0.1·sin(1.57) ≈ 0.1.
        Key.position = new(0.1f * Mathf.Sin(Time.time * 5), 1.2f, 1);
        Engine.Frame();
    }

    /// <summary>
    /// 44100 samples at 44100 Hz make one second of silence.
    /// </summary>
    public static AudioClip Blank(string name) => AudioClip.Create(name, 44100, 1, 44100, false);

    static GameObject Prefab(string name, int layer = 0) => new(name) { layer = layer, activeSelf = false };

    static Transform Point(float x, float y, float z, Transform parent = null)
    {
        // With no parent, the local position is the world position.
        var point = new GameObject("Point").transform;
        (point.parent, point.localPosition) = (parent, new(x, y, z));
        return point;
    }
}
