/*
 * Abstract Plastic SCM merge view that callers can ask to reset its wizard, with or without
 * animation.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGPlasticSCMDelegateA : BGView
    {
        public abstract void ResetWizard(bool showAnimation);
    }
}
