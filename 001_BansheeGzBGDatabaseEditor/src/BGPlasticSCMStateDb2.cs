/*
 * Resolves the second database location on the server by choosing one processor per update. By
 * default the processor follows the workspace branch. When the server address is overridden, the
 * processor works by branch, changeset or label.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMStateDb2 : BGPlasticSCMStateDbA
    {
        public int ChangeSet;
        public string ServerPath;
        public string Branch;
        public CustomServerAddressEnum CustomServerAddress;

        public string CustomBranch;
        public string CustomChangeSet;
        public string CustomLabel;

        public bool ServerAddressOverride;
        public bool ServerPathOverride;
        public string CustomServerPath;

        public enum CustomServerAddressEnum : byte
        {
            Branch,
            Changeset,
            Label
        }

        public BGPlasticSCMStateDb2(BGPlasticSCMState state) : base(state)
        {
        }

        /// <summary>
        /// The override flag picks CustomServerPath over the looked-up ServerPath, and the file
        /// listings use this value.
        /// </summary>
        public string RealServerPath => ServerPathOverride ? CustomServerPath : ServerPath;

        /// <summary>
        /// Only looked-up values are cleared. The custom fields and override flags survive a reset,
        /// so those choices carry over to the next update.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            ChangeSet = -1;
            ServerPath = null;
            Branch = null;
        }

        public override void Update()
        {
            BGPlasticSCMStateProcessorA processor;
            if (!ServerAddressOverride)
            {
                processor = new BGPlasticSCMStateProcessorSameBranch(this);
            }
            else
            {
                switch (CustomServerAddress)
                {
                    case CustomServerAddressEnum.Branch:
                        processor = new BGPlasticSCMStateProcessorBranch(this);
                        break;
                    case CustomServerAddressEnum.Changeset:
                        processor = new BGPlasticSCMStateProcessorCs(this);
                        break;
                    case CustomServerAddressEnum.Label:
                        processor = new BGPlasticSCMStateProcessorLabel(this);
                        break;
                    default:
                        // Reached only for a value outside the three enum members, such as a byte
                        // cast to the enum.
                        throw new System.ArgumentOutOfRangeException();
                }
            }

            processor.Process();
        }
    }
}
