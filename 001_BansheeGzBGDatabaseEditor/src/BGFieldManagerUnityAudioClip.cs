/*
 * Field manager for AudioClip assets, built on the generic single-asset base and supplying the
 * audio file extensions it reports as supported formats.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
    // =========== UnityEngine.AudioClip
    //https://www.wisdomjobs.com/e-university/unity-programming-tutorial-438/loading-resources-from-disk-9544.html
    //https://docs.unity3d.com/Manual/AudioFiles.html
    //https://forum.unity.com/threads/supported-audio-file-formats-and-source-code-available-now.49776/
    public class BGFieldManagerUnityAudioClip : BGFieldManagerUnityAssetA<UnityEngine.AudioClip> {
        public override string SupportedFileFormats => "mp3,ogg,wav,aiff,aif,mod,it,s3m,xm";

    }
}
