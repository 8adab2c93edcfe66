/*
 * Result page of the Plastic SCM merge wizard; it adds nothing to the base merge result page.
 */
namespace BansheeGz.BGDatabase.Editor {
    public class BGPlasticSCMPageResult : BGMerge3PageResult {
        public BGPlasticSCMPageResult(BGMerge3Wizard wizard) : base(wizard) {
        }

        protected override void MyGui() {
            base.MyGui();
        }
    }
}
