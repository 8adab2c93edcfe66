/*
 * Carries a provider's result back to the caller: the Text and an Empty flag.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGButtonTextResponse
    {
        public string Text;
        public bool Empty;
    }
}
