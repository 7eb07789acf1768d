// Stand-in for Spine / Spine.Unity (spine-unity runtime): the asset members the tolua wrap uses. No skeleton parser.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    // Plain skeleton data: only the name of the JSON asset it was made from.
    public class SkeletonData
    {
        public string Name;
    }

    // Mix durations between named animations.
    public class AnimationStateData
    {
        /// <summary>
        /// Keyed by name pairs with no lookup, so any names are accepted; Spine's
        /// AnimationStateData.SetMix looks each name up in the skeleton data and throws for one it
        /// cannot find.
        /// </summary>
        public readonly Dictionary<(string, string), float> mixes = new Dictionary<(string, string), float>();
        public SkeletonData SkeletonData;
        public float DefaultMix;
    }
}

namespace Spine.Unity
{
    public class AtlasAssetBase : ScriptableObject
    {
    }

    public class SkeletonDataModifierAsset : ScriptableObject
    {
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public float scale = 0.01f;
        public TextAsset skeletonJSON;
        public List<SkeletonDataModifierAsset> skeletonDataModifiers = new List<SkeletonDataModifierAsset>();
        public string[] fromAnimation = new string[0];
        public string[] toAnimation = new string[0];
        public float[] duration = new float[0];
        public float defaultMix;
        public RuntimeAnimatorController controller;

        SkeletonData skeletonData;
        AnimationStateData stateData;

        public bool IsLoaded => skeletonData != null;

        public static SkeletonDataAsset CreateRuntimeInstance(TextAsset skeletonDataFile, AtlasAssetBase atlasAsset, bool initialize, float scale = 0.01f) =>
            CreateRuntimeInstance(skeletonDataFile, new[] { atlasAsset }, initialize, scale);

        public static SkeletonDataAsset CreateRuntimeInstance(TextAsset skeletonDataFile, AtlasAssetBase[] atlasAssets, bool initialize, float scale = 0.01f)
        {
            var asset = new SkeletonDataAsset { skeletonJSON = skeletonDataFile, atlasAssets = atlasAssets, scale = scale };
            if (initialize)
            {
                asset.GetSkeletonData(true);
            }
            return asset;
        }

        public void Clear() => (skeletonData, stateData) = (null, null);

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonJSON == null)
            {
                if (!quiet)
                {
                    Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
                }
                return null;
            }
            if (skeletonData == null)
            {
                skeletonData = new SkeletonData { Name = skeletonJSON.name };
                stateData = new AnimationStateData { SkeletonData = skeletonData };
                FillStateData();
            }
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null)
            {
                GetSkeletonData(false);
            }
            return stateData;
        }

        public void FillStateData()
        {
            if (stateData == null)
            {
                return;
            }
            stateData.DefaultMix = defaultMix;
            // Stops at the shortest of the three arrays and stores empty names too; spine-unity's
            // loop runs over fromAnimation and skips a pair with an empty name.
            for (int i = 0; i < fromAnimation.Length && i < toAnimation.Length && i < duration.Length; i++)
            {
                stateData.mixes[(fromAnimation[i], toAnimation[i])] = duration[i];
            }
        }
    }
}
