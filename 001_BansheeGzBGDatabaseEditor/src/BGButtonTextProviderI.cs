/*
 * Contract for supplying button text from a BGButtonTextRequest.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public interface BGButtonTextProviderI
    {
        BGButtonTextResponse GetButtonText(BGButtonTextRequest request);
    }
}
