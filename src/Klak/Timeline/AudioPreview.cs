/*
 * Declares a Timeline track whose clips each hold an AudioClip reference. Each clip builds its
 * playable from template, and the track joins its clips through a mixer behaviour that has no
 * overrides.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Klak.Timeline
{
    [Serializable]
    public class AudioPreview : PlayableAsset, ITimelineClipAsset
    {
        public AudioPreviewPlayable template = new AudioPreviewPlayable();

        public ClipCaps clipCaps
        {
            // Only ClipIn is offered, so a clip can start partway into its content but gets no
            // blending, looping or speed settings.
            get { return ClipCaps.ClipIn; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return ScriptPlayable<AudioPreviewPlayable>.Create(graph, template);
        }
    }

    [Serializable]
    public class AudioPreviewPlayable : PlayableBehaviour
    {
        public AudioClip clip;
    }

    [Serializable]
    class AudioPreviewMixer : PlayableBehaviour
    {
    }

    [TrackClipType(typeof(AudioPreview))]
    [TrackColor(0.8f, 0.3f, 0.4f)]
    public class AudioPreviewTrack : TrackAsset
    {
        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return ScriptPlayable<AudioPreviewMixer>.Create(graph, inputCount);
        }
    }
}
