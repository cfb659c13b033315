// Stand-in for Unity's UI, Playables and Timeline.
using System;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.Playables
{
    public struct PlayableGraph;

    public class Playable
    {
        internal PlayableBehaviour behaviour;
        internal int inputCount;

        public int GetInputCount() => inputCount;
    }

    public abstract class PlayableBehaviour
    {
        internal PlayableBehaviour Copy() => (PlayableBehaviour)MemberwiseClone();
    }

    public class ScriptPlayable<T> : Playable where T : PlayableBehaviour, new()
    {
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template) => new() { behaviour = template.Copy() };
        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount) => new() { behaviour = new T(), inputCount = inputCount };
        public T GetBehaviour() => (T)behaviour;
    }

    public abstract class PlayableAsset : Object
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}

namespace UnityEngine.Timeline
{
    public enum ClipCaps
    {
        None,
        ClipIn
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public abstract class TrackAsset : Object
    {
        /// <summary>
        /// The base returns null in this stub, whereas Unity's creates a mixer playable with
        /// inputCount inputs.
        /// </summary>
        public virtual Playables.Playable CreateTrackMixer(Playables.PlayableGraph graph, GameObject go, int inputCount) => null;
    }

    public class TrackClipTypeAttribute(Type clipClass) : Attribute;

    public class TrackColorAttribute(float r, float g, float b) : Attribute;
}
