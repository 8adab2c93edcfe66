/*
 * Serializable code-generation settings that add a source file, a target choice and a unit
 * category to the shared base fields. CalculatedTargetPlatform turns an InferPlatform choice into
 * a concrete target.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenBoltModel : BGCodeGenModel
    {
        public enum BoltCodeGenTarget
        {
            InferPlatform,
            UnityVisualScripting,
            Bolt,
        }

        public string SourceFile;
        public BoltCodeGenTarget TargetPlatform;

        public string UnitCategory = "BansheeGz";

        public BoltCodeGenTarget CalculatedTargetPlatform
        {
            get
            {
                var platform = TargetPlatform;
                // An explicit choice is returned as is, and only InferPlatform falls through to
                // the version check.
                if (platform != BoltCodeGenTarget.InferPlatform)
                    return platform;

                platform = BoltCodeGenTarget.UnityVisualScripting;

                var unityVer = UnityEngine.Application.unityVersion;
                if (unityVer?.Length >= 4)
                {
                    var unityYear = unityVer.Substring(0, 4);
                    if (int.TryParse(unityYear, out var pMajor))
                    {
                        // Only years 2017 to 2020 switch to Bolt. For example "2019.4.1f1" gives
                        // 2019 and Bolt, while "2021.3.0f1", a null version or non-numeric text
                        // keep UnityVisualScripting.
                        if (pMajor >= 2017 && pMajor <= 2020)
                            platform = BoltCodeGenTarget.Bolt;
                    }
                }
                return platform;
            }
        }
    }
}
