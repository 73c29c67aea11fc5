// Stands in for Spine's AnimationState and TrackEntry: one animation per track; a track that does not loop ends once
// its animation's duration has passed, and a track that ends, is cleared or is replaced raises End.
using System.Collections.Generic;

namespace Spine
{
    public delegate void StartEndDelegate(AnimationState state, int trackIndex);

    public class TrackEntry
    {
        public TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
        }

        public Animation Animation { get; private set; }

        public bool Loop { get; set; }

        public float Time { get; set; }

        /// <summary>
        /// End is the only event here; Spine's TrackEntry also raises Start, Complete and Event.
        /// </summary>
        public event StartEndDelegate End;

        internal void OnEnd(AnimationState state, int trackIndex)
        {
            if (End != null)
                End(state, trackIndex);
        }
    }

    public class AnimationState
    {
        readonly List<TrackEntry> mTracks = new List<TrackEntry>();

        public event StartEndDelegate End;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < mTracks.Count ? mTracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            ClearTrack(trackIndex);
            while (mTracks.Count <= trackIndex)
                mTracks.Add(null);
            TrackEntry entry = new TrackEntry(animation, loop);
            mTracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry entry = GetCurrent(trackIndex);
            if (entry == null)
                return;
            mTracks[trackIndex] = null;
            entry.OnEnd(this, trackIndex);
            if (End != null)
                End(this, trackIndex);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < mTracks.Count; ++i)
                ClearTrack(i);
        }

        public void Update(float delta)
        {
            for (int i = 0; i < mTracks.Count; ++i)
            {
                TrackEntry entry = mTracks[i];
                if (entry == null)
                    continue;
                entry.Time += delta;
                // Spine keeps a finished track that does not loop on its last frame and raises
                // Complete; this stub clears it instead.
                if (!entry.Loop && entry.Time >= entry.Animation.Duration)
                    ClearTrack(i);
            }
        }
    }
}
