namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// How rows (or tables) of a source database are merged into a target database.
    /// </summary>
    public enum BGMergeModeEnum
    {
        /// <summary>
        /// Per table and field rules: add missing, remove orphaned and update matching, as the settings say.
        /// </summary>
        Synchronization,

        /// <summary>
        /// The data of every included table is erased in the target and the source rows are copied in their order.
        /// </summary>
        Transfer,

        /// <summary>
        /// The controller type (settings' ControllerType, a class implementing the receiver interfaces) decides:
        /// an operation is done only if the controller's receiver for it agrees. Table and field flags are not used.
        /// </summary>
        Type
    }
}
